using System.Collections.Generic;

namespace BravoRa.FilesSources {
    /// <summary>
    /// What a tree node lists: its designs, and the text shown when it has none.
    /// </summary>
    interface IFilesSource {
        string Path { get; }

        IEnumerable<string> GetFilenames();

        string EmptyDescription { get; }
    }
}
