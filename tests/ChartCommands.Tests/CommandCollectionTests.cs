/*
 * Exercises the command collection that CommandFixture builds: loading from resources on first
 * use, reserving IDs, reloading with new texts, radio groups, state flags, raising commands,
 * sub-command lists and binary persistence. Each test starts from a fresh fixture collection.
 * Record hooks CommandEvent through ICommandCollection to capture raised events in the order they
 * arrive.
 */
using System.Collections.Generic;
using System.IO;
using SysaVo.WinForms;
using SysaVo.WinForms.Internal;
using Xunit;

namespace ChartCommands.Tests
{
    public class CommandCollectionTests
    {
        /// <summary>
        /// Returns the same list the handler appends to, so events raised after this call show up
        /// in it.
        /// </summary>
        private static List<CommandsEventArgs> Record(CommandCollection commands)
        {
            List<CommandsEventArgs> events = new List<CommandsEventArgs>();
            ((ICommandCollection)commands).CommandEvent += delegate(object sender, CommandsEventArgs e) { events.Add(e); };
            return events;
        }

        [Fact]
        public void InitLoadsTheResourceCommandsOnFirstUse()
        {
            CommandCollection commands = CommandFixture.Create();
            ICommandCollection cmds = commands;

            // Nothing is loaded until the commands are used; DelayedInit reports the pending load.
            Assert.True(cmds.DelayedInit(false));
            // Index 1 maps to ID 101 (First + 1), whose resource text is Bold; reading it forces
            // the load, so the second DelayedInit call returns false.
            Assert.Equal("Bold", cmds.GetCommandFromIndex(1).Text);
            Assert.False(cmds.DelayedInit(true));

            // IDs First..Reserved-1 exist; the reserved IDs are handed out by ReserveCommands.
            Assert.Equal(CommandFixture.Reserved - CommandFixture.First, commands.Count);
            // With First 100 and Reserved 120 the count is 20 and ID 120 is empty. Reserving two
            // returns 120, and the next reservation starts at 122.
            Assert.Null(commands[CommandFixture.Reserved]);
            Assert.Equal(CommandFixture.Reserved, cmds.ReserveCommands(2));
            Assert.Equal(CommandFixture.Reserved + 2, cmds.ReserveCommands(1));
        }

        [Fact]
        public void ReinitWithNewResourcesTakesTextsAndKeepsChanges()
        {
            CommandCollection commands = CommandFixture.Create();
            // More starts with four entries (105, -1, 106, 107) from its resource string; adding
            // Save makes five, which the reload must keep.
            commands[CommandFixture.More].SubCommands.Add(CommandFixture.Save);
            commands[CommandFixture.Bold].Checked = true;

            ((ICommandCollection)commands).Init(CommandFixture.Resources("101", "Fett|0|1", "104", "Mehr"), -1, -1, -1, -1);

            // Passing -1 for every range keeps the IDs from the first Init, while the new strings
            // replace Bold's and More's texts; the checked state and the added sub-command
            // survive.
            Assert.Equal("Fett", commands[CommandFixture.Bold].Text);
            Assert.True(commands[CommandFixture.Bold].Checked);
            Assert.Equal(5, commands[CommandFixture.More].SubCommands.Count);
        }

        [Fact]
        public void CheckingARadioGroupMemberUnchecksTheOthers()
        {
            CommandCollection commands = CommandFixture.Create();

            // 105, 106 and 107 form Group0 in the fixture, so checking AlignRight clears
            // AlignLeft.
            commands[CommandFixture.AlignLeft].Checked = true;
            commands[CommandFixture.AlignRight].Checked = true;

            Assert.False(commands[CommandFixture.AlignLeft].Checked);
            Assert.True(commands[CommandFixture.AlignRight].Checked);
        }

        [Fact]
        public void StateChangesMarkTheCommandDirtyUnlessIgnored()
        {
            CommandCollection commands = CommandFixture.Create();
            Command bold = commands[CommandFixture.Bold];

            // While IgnoreDirty is set, disabling adds only the Disabled flag; once it is cleared,
            // the next change adds Dirty as well.
            commands.IgnoreDirty = true;
            bold.Enabled = false;
            Assert.Equal(CommandStates.Disabled, bold.State);

            commands.IgnoreDirty = false;
            bold.Checked = true;
            Assert.Equal(CommandStates.Disabled | CommandStates.Checked | CommandStates.Dirty, bold.State);
            Assert.False(bold.Enabled);
        }

        [Fact]
        public void RaisedCommandsReportTheirIdAndDisabledOnesAreRefused()
        {
            CommandCollection commands = CommandFixture.Create();
            List<CommandsEventArgs> events = Record(commands);
            // Gone is disabled, so the second RaiseCommand returns false and raises no event,
            // leaving only Save's click in the list.
            commands[CommandFixture.Gone].Enabled = false;

            Assert.True(commands.RaiseCommand(this, 0, CommandFixture.Save, -1, -1, null));
            Assert.False(commands.RaiseCommand(this, 2, CommandFixture.Gone, -1, -1, null));

            Assert.Single(events);
            Assert.Equal(CommandFixture.Save, events[0].nID);
            Assert.Equal(CommandEventNotify.Click, events[0].nNotify);
        }

        [Fact]
        public void ARadioGroupMemberIsReportedAsTheGroupWithItsPosition()
        {
            CommandCollection commands = CommandFixture.Create();
            List<CommandsEventArgs> events = Record(commands);

            // AlignRight is the third member of Group0 (105 106 107), so the event names the
            // group's first ID, AlignLeft, with zero-based position 2.
            commands.RaiseCommand(this, 0, CommandFixture.AlignRight, -1, -1, null);

            Assert.Equal(CommandFixture.AlignLeft, events[0].nID);
            Assert.Equal(2, events[0].nID2);
        }

        [Fact]
        public void ChangingSubCommandsMarksTheParentsList()
        {
            CommandCollection commands = CommandFixture.Create();
            Command more = commands[CommandFixture.More];

            // Index 1 is the -1 entry in More's list, so the remaining IDs are 105, 106 and 107;
            // the change sets DirtyList on the owning command.
            more.SubCommands.RemoveAt(1);

            Assert.NotEqual(0, (int)(more.State & CommandStates.DirtyList));
            Assert.Equal(new int[] { 105, 106, 107 }, new List<int>(more.SubCommands).ToArray());
            // 999 lies outside the 100..131 range the fixture gives Init, and Add rejects it with
            // ArgumentOutOfRangeException.
            Assert.Throws<System.ArgumentOutOfRangeException>(() => more.SubCommands.Add(999));
        }

        [Fact]
        public void AVirtualListReadsBackItsPositions()
        {
            // Colors' resource ends in *8, which gives a list of eight positions; entry 5 reads
            // back as 5, and reading past the end gives -1.
            Command colors = CommandFixture.Create()[CommandFixture.Colors];

            Assert.Equal(8, colors.SubCommands.Count);
            Assert.Equal(5, colors.SubCommands[5]);
            Assert.Equal(-1, colors.SubCommands[8]);

            // An index beyond the list is clamped to the last position, 7.
            colors.SubCommands.SelectedIndex = 20;
            Assert.Equal(7, colors.SubCommands.SelectedIndex);
        }
        [Fact]
        public void SavedCommandsReadBackIntoAnotherCollection()
        {
            CommandCollection saved = CommandFixture.Create();
            saved[CommandFixture.Bold].Checked = true;
            saved[CommandFixture.Save].Text = "Store";
            saved[CommandFixture.More].SubCommands.Add(CommandFixture.Save);

            MemoryStream stream = new MemoryStream();
            using (PersistBinaryWrite writer = new PersistBinaryWrite(stream))
            {
                // The reader's Start later gets the same CFX tag and returns true.
                writer.Start(saved, "CFX");
                writer.WriteObject("Commands", saved, typeof(CommandCollection));
            }

            // The writer leaves the stream at its end, so it is rewound before reading.
            stream.Position = 0;
            // The target is a fresh fixture collection, so the asserted changes can only come from
            // the stream.
            CommandCollection loaded = CommandFixture.Create();
            using (PersistBinaryRead reader = new PersistBinaryRead(stream))
            {
                Assert.True(reader.Start(loaded, "CFX"));
                bool read;
                reader.ReadObject("Commands", loaded, typeof(CommandCollection), out read);
            }

            Assert.True(loaded[CommandFixture.Bold].Checked);
            Assert.Equal("Store", loaded[CommandFixture.Save].Text);
            Assert.Equal(5, loaded[CommandFixture.More].SubCommands.Count);
            // The loaded command's Commands points at the collection it was read into.
            Assert.Same(loaded, ((ICommand)loaded[CommandFixture.More]).Commands);
        }
    }
}
