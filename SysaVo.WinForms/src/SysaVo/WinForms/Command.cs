/*
 * Holds one command of a CommandCollection: its ID, texts, style, state bits, visibility, image
 * index and sub-commands. Setters that change a value go through Changed. When the command is
 * attached to a collection, Changed ORs a dirty bit into the state unless the collection ignores
 * dirty marking, and then reports the change through OnCommandChange. Before Attach, setters only
 * store the value. The collection fills the command through LoadResource without marking it dirty,
 * and saves only dirty commands through the IPersistable members, which write the state including
 * its dirty bits.
 */
using System;
using System.Collections.Generic;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms
{
    /// <summary>
    /// A command of a CommandCollection: text, image, state and sub-commands, shown by toolbars
    /// and menus.
    /// </summary>
    public sealed class Command : ICommand, IPersistable
    {
        private int _id;
        private string _text;
        private string _alternateText;
        private string _controlTypeName;
        private CommandStyles _style;
        private CommandStates _state;
        /// <summary>
        /// Visibility is its own field, not a CommandStates bit.
        /// </summary>
        private bool _visible;
        private int _imageIndex;
        private int _selectedItemIndex;
        private int _fixedMenuSize;
        private SubCommandCollection _subCommands;
        private CommandCollection _commands;
        private Action<FillCommandMenuSubItemsArgs> _fillMenuSubItems;

        /// <summary>
        /// Indexes and the menu size start at -1. The sub-command list knows this ID but no
        /// collection until Attach supplies one.
        /// </summary>
        public Command(int id)
        {
            _id = id;
            _visible = true;
            _imageIndex = -1;
            _selectedItemIndex = -1;
            _fixedMenuSize = -1;
            _subCommands = new SubCommandCollection(id, null);
        }

        #region Properties

        public int ID
        {
            get { return _id; }
        }

        public string Text
        {
            get { return _text; }
            set { if (_text != value) { _text = value; Changed(CommandStates.Dirty); } }
        }

        public string AlternateText
        {
            get { return _alternateText; }
            set { if (_alternateText != value) { _alternateText = value; Changed(CommandStates.Dirty); } }
        }

        /// <summary>
        /// Unlike Text, setting this neither marks the command dirty nor notifies the collection;
        /// SelectedItemIndex and FixedMenuSize behave the same way.
        /// </summary>
        public string ControlTypeName
        {
            get { return _controlTypeName; }
            set { _controlTypeName = value; }
        }

        public CommandStyles Style
        {
            get { return _style; }
            set { if (_style != value) { _style = value; Changed(CommandStates.Dirty); } }
        }

        /// <summary>
        /// Setting the state keeps the Dirty bits, which only record that the command changed.
        /// </summary>
        public CommandStates State
        {
            get { return _state; }
            set
            {
                const CommandStates dirtyBits = CommandStates.Dirty | CommandStates.DirtyList;

                // Only the bits other than Dirty and DirtyList are compared. With _state =
                // Dirty|Checked and value = Disabled|DirtyList, they differ, so _state becomes
                // Disabled|Dirty and then Changed adds Dirty again. A value that differs only in
                // dirty bits changes nothing, so State can never clear them.
                if ((_state & ~dirtyBits) != (value & ~dirtyBits))
                {
                    _state = (value & ~dirtyBits) | (_state & dirtyBits);
                    Changed(CommandStates.Dirty);
                }
            }
        }

        public bool Enabled
        {
            // Enabled is stored inverted as the Disabled bit, so a fresh state of zero means
            // enabled.
            get { return (_state & CommandStates.Disabled) == 0; }
            set { SetState(CommandStates.Disabled, !value); }
        }

        /// <summary>
        /// Checking a command of a radio group (see CommandCollection.Init) unchecks the others.
        /// </summary>
        public bool Checked
        {
            get { return (_state & CommandStates.Checked) != 0; }
            set
            {
                // The other group members are cleared first through their own Checked setter with
                // false, which does not reach UncheckGroup again. An unattached command has no
                // group.
                if (value && _commands != null)
                    _commands.UncheckGroup(_id);

                SetState(CommandStates.Checked, value);
            }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value)
                    return;

                _visible = value;
                Changed(CommandStates.Dirty);
            }
        }

        public int ImageIndex
        {
            get { return _imageIndex; }
            set { if (_imageIndex != value) { _imageIndex = value; Changed(CommandStates.Dirty); } }
        }

        public int SelectedItemIndex
        {
            get { return _selectedItemIndex; }
            set { _selectedItemIndex = value; }
        }

        public int FixedMenuSize
        {
            get { return _fixedMenuSize; }
            set { _fixedMenuSize = value; }
        }

        public SubCommandCollection SubCommands
        {
            get { return _subCommands; }
        }

        public CommandCollection Commands
        {
            get { return _commands; }
        }

        ICommandCollection ICommand.Commands
        {
            get { return _commands; }
        }

        /// <summary>
        /// When set, it fills the command's menu in place of the sub-command list.
        /// </summary>
        public Action<FillCommandMenuSubItemsArgs> FillMenuSubItemsDelegate
        {
            get { return _fillMenuSubItems; }
            set { _fillMenuSubItems = value; }
        }

        public bool HasMenuSubItems
        {
            // True when a fill delegate is set, even if the sub-command list is empty.
            get { return _fillMenuSubItems != null || _subCommands.Count > 0; }
        }

        #endregion

        #region Methods

        public void FillMenuSubItems(ICommandCollection cmdBar, IList<IContextMenuItem> menuItems, CommandEventHandler handler, bool externalHandler, CommandEventHandler handlerSetup, ICommandContext context)
        {
            // With a delegate, only menuItems and context reach it; cmdBar, the handlers and
            // externalHandler are used only on the sub-command path.
            if (_fillMenuSubItems != null)
                _fillMenuSubItems(new FillCommandMenuSubItemsArgs(menuItems, context));
            else
                CommandMenuItem.GetItems(cmdBar, this, menuItems, handler, externalHandler, handlerSetup, context);
        }

        /// <summary>
        /// Marks the given bits (for example DirtyList) through Changed, so IgnoreDirty is
        /// respected and the collection is notified.
        /// </summary>
        internal void addState(CommandStates state)
        {
            Changed(state);
        }

        /// <summary>
        /// Besides linking the command, this points its sub-command list at the same collection and
        /// resets that list's command ID to this command's ID.
        /// </summary>
        internal void Attach(CommandCollection commands)
        {
            _commands = commands;
            _subCommands.Commands = commands;
            _subCommands.CommandId = _id;
        }

        /// <summary>
        /// Fills the command from its resource entry (see CommandCollection.Init). A reload (new
        /// culture) takes only the texts, so changes made to the command since are kept.
        /// </summary>
        internal void LoadResource(bool reload, string text, CommandStyles style, int imageIndex, int[] subCommands, int virtualCount, string controlType, string alternateText)
        {
            // Assigned straight to the fields, bypassing Changed, so loading neither dirties nor
            // notifies.
            _text = text;
            _alternateText = alternateText;

            if (reload)
                return;

            _style = style;
            _imageIndex = imageIndex;
            _controlTypeName = controlType;

            // A virtual count of zero or more takes precedence over an explicit sub-command list;
            // -1 means none was given.
            if (virtualCount >= 0)
            {
                // A virtual list reads back position n as n; its items are kept too, so Count and
                // SelectedIndex cover the whole list.
                _subCommands.Reinitialize(virtualCount);
                for (int n = 0; n < virtualCount; n++)
                    _subCommands.InsertOrReplace(n, n);
            }
            else if (subCommands != null)
            {
                // Reinitialize(-1) clears the list before the explicit IDs, separators included,
                // are appended in order.
                _subCommands.Reinitialize(-1);
                _subCommands.AddRange(subCommands);
            }
        }

        private void SetState(CommandStates bit, bool on)
        {
            // For example, turning on Checked when it is already set gives the same state, so
            // nothing is dirtied or reported.
            CommandStates state = on ? (_state | bit) : (_state & ~bit);

            if (state == _state)
                return;

            _state = state;
            Changed(CommandStates.Dirty);
        }

        private void Changed(CommandStates dirty)
        {
            // An unattached command records nothing and notifies no one.
            if (_commands == null)
                return;

            // With IgnoreDirty set the collection is still notified; only the dirty bits are left
            // out.
            if (!_commands.IgnoreDirty)
                _state |= dirty;

            ((ICommandCollection)_commands).OnCommandChange(this, _id, -1, -1, -1, false);
        }

        #endregion

        #region IPersistable members

        /// <summary>
        /// The ID is written by the collection. The sub-commands are written only when the list
        /// was changed; otherwise the resources give them.
        /// </summary>
        void IPersistable.Save(IPersistWriter writer)
        {
            // State is written with its dirty bits. Load assigns it back whole, so a command
            // restored as dirty is picked again by the collection's next Save.
            bool listChanged = (_state & CommandStates.DirtyList) != 0;

            writer.Write("Text", _text);
            writer.Write("Style", (int)_style);
            writer.Write("State", (int)_state);
            writer.Write("Visible", _visible);
            writer.Write("ImageIndex", _imageIndex);
            writer.Write("ListChanged", listChanged);

            if (listChanged)
                writer.WriteObject("SubCommands", _subCommands, typeof(SubCommandCollection));
        }

        void IPersistable.Load(IPersistReader reader)
        {
            // Style and State go through int locals seeded with the current values, because the
            // reader has int overloads but none for these enums.
            int style = (int)_style;
            int state = (int)_state;
            bool listChanged = false;
            bool read;

            reader.Read("Text", ref _text);
            reader.Read("Style", ref style);
            reader.Read("State", ref state);
            reader.Read("Visible", ref _visible);
            reader.Read("ImageIndex", ref _imageIndex);
            reader.Read("ListChanged", ref listChanged);

            // The sub-commands are read into the existing list instance, and only when the stream
            // says the list was changed.
            if (listChanged)
                reader.ReadObject("SubCommands", _subCommands, typeof(SubCommandCollection), out read);

            // Plain field assignments that bypass Changed; the collection raises a single change
            // notification after its own Load.
            _style = (CommandStyles)style;
            _state = (CommandStates)state;
        }

        #endregion
    }
}
