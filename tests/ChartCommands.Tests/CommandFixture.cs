/*
 * Builds command collections for the tests from an in-memory resource set. Resources writes the
 * default entries plus any key/value overrides through ResourceWriter and reopens them as a
 * ResourceSet. Create installs the static CommandUI if it is missing, then initialises a new
 * collection with IDs 100..131 and reservations starting at 120.
 */
using System.Collections.Generic;
using System.IO;
using System.Resources;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using Xunit;

// The tests open WinForms windows, which must stay on one thread.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChartCommands.Tests
{
    /// <summary>
    /// Builds a command collection from a resource set in the format CommandCollection.Init reads.
    /// </summary>
    internal static class CommandFixture
    {
        /// <summary>
        /// IDs from First up to Reserved - 1 come from resources; Reserved onward is handed out by
        /// ReserveCommands.
        /// </summary>
        public const int First = 100;
        public const int Last = 131;
        public const int Reserved = 120;

        public const int Save = 100;
        public const int Bold = 101;
        public const int Gone = 102;
        public const int Colors = 103;
        public const int More = 104;
        public const int AlignLeft = 105;
        public const int AlignCenter = 106;
        public const int AlignRight = 107;

        public static ResourceSet Resources(params string[] extra)
        {
            Dictionary<string, string> entries = new Dictionary<string, string>();

            // Fields are pipe-separated. The last field of Colors and More gives their sub-command
            // list: *8 for an eight-entry virtual list, or space-separated IDs that include a -1
            // entry. Group0 makes 105..107 one radio group.
            entries["100"] = "Save|0|0";
            entries["101"] = "Bold|0|1";
            entries["102"] = "Gone|0|2";
            entries["103"] = "Colors|10|3|*8";
            entries["104"] = "More|0|-1|105 -1 106 107";
            entries["105"] = "Left";
            entries["106"] = "Center";
            entries["107"] = "Right";
            entries["Group0"] = "105 106 107";

            // extra holds key/value pairs; a trailing key without a value is ignored, and a key
            // already present overrides the default entry.
            for (int n = 0; n + 1 < extra.Length; n += 2)
                entries[extra[n]] = extra[n + 1];

            MemoryStream stream = new MemoryStream();
            ResourceWriter writer = new ResourceWriter(stream);

            foreach (KeyValuePair<string, string> entry in entries)
                writer.AddResource(entry.Key, entry.Value);

            writer.Generate();
            // The stream is rewound so ResourceSet reads from the start.
            stream.Position = 0;
            return new ResourceSet(stream);
        }

        public static CommandCollection Create()
        {
            // CmdUI is static, so it is created only on the first call and shared by later
            // collections.
            if (CommandCollection.CmdUI == null)
                CommandCollection.CmdUI = new CommandUI();

            CommandCollection commands = new CommandCollection();
            ((ICommandCollection)commands).Init(Resources(), 1, First, Last, Reserved);
            return commands;
        }
    }
}
