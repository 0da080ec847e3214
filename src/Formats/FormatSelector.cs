/*
 * Maps lower-case file extensions to format descriptors and opens files through them. The static
 * constructor registers each reader once. Every lookup lowercases the result of Path.GetExtension,
 * so "a.DST" finds the ".dst" entry. An unregistered extension gives null, or false from
 * IsOpenable.
 */
using BravoRa.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace BravoRa.Formats
{
    static class FormatSelector
    {
        /// <summary>
        /// Keyed by extension including the dot, such as ".pes".
        /// </summary>
        private static readonly Dictionary<string, FormatDescriptor> creators;

        static FormatSelector()
        {
            creators = new Dictionary<string, FormatDescriptor>();

            RegisterFormat(new FormatDescriptor("HQV", ".hqv", s => new HqvReader(s), Resources.FormatHQV));
            RegisterFormat(new FormatDescriptor("HQF", ".hqf", s => new HqfReader(s), Resources.FormatHQF));

            RegisterFormat(new FormatDescriptor("QLI", ".qli", s => new QliReader(s), Resources.FormatQLI));
            RegisterFormat(new FormatDescriptor("HQWA", ".hqwa", s => new HqwaReader(s), Resources.FormatHQWA));
            RegisterFormat(new FormatDescriptor("PES", ".pes", s => new PesReader(s), Resources.FormatPES));
            RegisterFormat(new FormatDescriptor("DST", ".dst", s => new DstReader(s), Resources.FormatDST));
            RegisterFormat(new FormatDescriptor("PCS", ".pcs", s => new PcsReader(s), Resources.FormatPCS));
            RegisterFormat(new FormatDescriptor("JEF", ".jef", s => new JefReader(s), Resources.FormatJEF));
        }

        public static void RegisterFormat(FormatDescriptor d)
        {
            // Dictionary.Add throws on a second descriptor with the same extension, so a format
            // can be registered only once.
            creators.Add(d.Extension, d);
        }

        public static bool IsOpenable(string s)
        {
            string ext = Path.GetExtension(s).ToLower();
            // A file counts as openable only when its extension is both enabled in
            // Settings.OpenableFormats and registered.
            if (!Settings.Instance.OpenableFormats.Contains(ext))
                return false;

            return creators.ContainsKey(ext);
        }
        public static Func<Stream, IRenderable> GetCreatorFunc(string s)
        {
            string ext = Path.GetExtension(s).ToLower();
            if (!creators.TryGetValue(ext, out FormatDescriptor desc))
                return null;

            return desc.CreatorFunc;
        }

        public static IRenderable OpenFile(Stream stream, string s)
        {
            string ext = Path.GetExtension(s).ToLower();
            if (creators.TryGetValue(ext, out FormatDescriptor desc))
            {
                // Any exception from a reader yields an EmptyRenderer, so a broken file still gets
                // a placeholder image; an unknown extension still gives null.
                try
                {
                    IRenderable renderer = desc.CreatorFunc.Invoke(stream);
                    return renderer;
                }
                catch
                {
                    return new EmptyRenderer();
                }
            }
            else
                return null;
        }
        public static IRenderable OpenFile(string s)
        {
            string ext = Path.GetExtension(s).ToLower();
            if (creators.TryGetValue(ext, out FormatDescriptor desc))
            {
                // Unlike the stream overload, this one catches no exceptions. The file is closed
                // as soon as the reader's constructor returns, so a reader must take everything it
                // needs before then.
                using (Stream stream = new FileStream(ShellHelpers.ToUnc(s), FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    IRenderable renderer = desc.CreatorFunc.Invoke(stream);
                    return renderer;
                }
            }
            else
                return null;
        }

        public static IEnumerable<string> EnumerateSupportedExtensions()
        {
            // Lazy view over the live registry keys.
            return creators.Select(k => k.Key);
        }

        public static Image GetFormatOverlay(string s)
        {
            string ext = Path.GetExtension(s).ToLower();
            if (!creators.TryGetValue(ext, out FormatDescriptor desc))
                return null;

            return desc.Icon;
        }

        /// <summary>
        /// Ties a format's name and extension to the function that builds its renderer from a
        /// stream and to its overlay icon.
        /// </summary>
        public class FormatDescriptor
        {
            public string Name { get; }
            public string Extension { get; }
            public Func<Stream, IRenderable> CreatorFunc { get; }
            public Image Icon { get; }

            public FormatDescriptor(string name, string extension, Func<Stream, IRenderable> creatorFunc, Image icon)
            {
                Name = name;
                Extension = extension;
                this.CreatorFunc = creatorFunc;
                this.Icon = icon;
            }
        }
    }
}
