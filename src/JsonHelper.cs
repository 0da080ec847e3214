/*
 * Reads and writes JSON files with Newtonsoft's JsonSerializer and its default settings, streaming
 * straight from or to the file. SerializeToFile creates or overwrites the target file and indents
 * the output only when format is true.
 */
using Newtonsoft.Json;
using System.IO;

namespace BravoRa
{
    static class JsonHelper
    {
        public static T DeserializeFromFile<T>(string path) where T : class
        {
            var js = new JsonSerializer();

            using (TextReader textReader = new StreamReader(path))
            using (JsonReader jsonReader = new JsonTextReader(textReader))
            {
                return js.Deserialize<T>(jsonReader);
            }
        }

        public static void SerializeToFile(string path, object target, bool format = false)
        {
            var js = new JsonSerializer();
            if (format)
                js.Formatting = Formatting.Indented;

            using (TextWriter textWriter = new StreamWriter(path))
            {
                js.Serialize(textWriter, target);
            }
        }
    }
}
