// Stand-in for the Standalone File Browser's file panel (its ExtensionFilter and WindowWrapper are
// the project's own copy in src/SFB). There is no dialog here: a panel answers with the paths a
// test or the start set in PathsToPick, once, and with nothing picked (an empty array) otherwise.
using System;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        /// <summary>What the user picks at the next file panel; taken by that panel.</summary>
        public static string[] PathsToPick { get; set; } = new string[0];

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect) => Pick();

        // TFilter is the project's SFB.ExtensionFilter, which this assembly can't name; the filters
        // don't narrow the picked paths.
        public static string[] OpenFilePanel<TFilter>(string title, string directory, TFilter[] extensions, bool multiselect) => Pick();

        /// <summary>Calls back at once, on the calling thread, with the picked paths.</summary>
        public static void OpenFilePanelAsync<TFilter>(string title, string directory, TFilter[] extensions, bool multiselect, Action<string[]> cb) => cb(Pick());

        static string[] Pick()
        {
            var paths = PathsToPick ?? new string[0];
            PathsToPick = new string[0];
            return paths;
        }
    }
}
