/*
 * Converts paths to and from the Windows extended-length "\\?\" form so long paths can be opened,
 * and forces a file extension. ToUnc and FromUnc undo each other for local and network paths, and
 * both return the input unchanged when the separator is '/'.
 */
using System.IO;

namespace BravoRa
{
    static class ShellHelpers
    {
        public static string ToUnc(this string src)
        {
            if (src == null)
                return null;
            // The prefix opens nothing where the separator is '/' (Mono on Linux).
            if (src.StartsWith("\\\\?\\") || Path.DirectorySeparatorChar == '/')
                return src;
            // A network path takes the UNC form: \\server\share becomes \\?\UNC\server\share.
            if (src.StartsWith("\\\\"))
                return "\\\\?\\UNC\\" + src.Substring(2);
            return "\\\\?\\" + src;
        }

        public static string FromUnc(this string src)
        {
            if (src == null)
                return null;
            if (!src.StartsWith("\\\\?\\") || Path.DirectorySeparatorChar == '/')
                return src;
            if (src.StartsWith("\\\\?\\UNC\\"))
                return "\\\\" + src.Substring(8);
            // Drops the four-character "\\?\" prefix.
            return src.Substring(4);
        }

        public static string EnsureExtension(string path, string expectedExt)
        {
            // The check is case-sensitive, so "a.JSON" with ".json" goes through ChangeExtension
            // and becomes "a.json".
            if (path.EndsWith(expectedExt))
                return path;
            return Path.ChangeExtension(path, expectedExt);
        }
    }
}
