// Stand-in for Standalone File Browser (gkngkc's asset, not available here): the "dialog" asks on the
// console and reads the chosen path from standard input; an empty line or the end of input cancels.
using System;
using System.IO;
using System.Linq;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public static class StandaloneFileBrowser
    {
        /// <summary>The chosen file, relative ones taken from directory; empty when cancelled.</summary>
        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            var filters = string.Join("; ", extensions.Select(f => f.Name + " (" + string.Join(", ", f.Extensions) + ")"));
            Console.WriteLine($"{title} [{filters}] in {directory}:");
            var line = Console.In.ReadLine();
            if (string.IsNullOrWhiteSpace(line)) return new string[0];
            return new[] { Path.GetFullPath(Path.Combine(directory, line.Trim())) };
        }
    }
}
