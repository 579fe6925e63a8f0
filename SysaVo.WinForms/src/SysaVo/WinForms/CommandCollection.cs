/*
 * Keeps commands in insertion order with a lookup by ID, creates and fills them lazily from a
 * ResourceSet, and routes toolbar and menu actions to its events. Init only records the resources
 * and ID range and marks a load as pending. The first member that needs the commands calls
 * EnsureLoaded, which runs Load; Load creates the commands, parses their resource entries, radio
 * groups and icon strip, and hands the strip to a lazily created painter. Later Init calls turn
 * loads into reloads that refresh only texts. Every change ends in OnCommandChange, which raises
 * Changed. Persistence writes only commands carrying dirty bits, keyed by ID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Resources;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms
{
    /// <summary>
    /// The commands of a chart or bar, addressed by command ID. Toolbars and menus built on it
    /// raise CommandEvent when a command is chosen.
    /// </summary>
    public sealed class CommandCollection : ICommandCollection, IEnumerable<Command>, IPersistable, IDisposable
    {
        /// <summary>Size of one icon in the "Images" strip of the command resources.</summary>
        private const int ImageSize = 16;

        /// <summary>
        /// _list keeps insertion order for enumeration and positions; _byId gives the same commands
        /// by ID. Add, Remove and Load keep the two in step.
        /// </summary>
        private readonly List<Command> _list = new List<Command>();
        private readonly Dictionary<int, Command> _byId = new Dictionary<int, Command>();
        /// <summary>
        /// Each member ID of a radio group maps to the same shared array of that group's IDs, in
        /// resource order.
        /// </summary>
        private readonly Dictionary<int, int[]> _groupOf = new Dictionary<int, int[]>();

        private ResourceSet _resources;
        /// <summary>
        /// _pending is set by Init and cleared at the start of Load. _loaded records that a first
        /// load happened, so every later load is a reload.
        /// </summary>
        private bool _pending;
        private bool _loaded;
        private int _groupCount;
        private int _firstId;
        private int _lastId;
        /// <summary>
        /// _reservedId is the first ID not created by Load; _nextReserved is the next ID
        /// ReserveCommands hands out.
        /// </summary>
        private int _reservedId;
        private int _nextReserved;

        private bool _ignoreDirty;
        private bool _interactive = true;
        private PaintXP _painter;

        private CommandEventHandler _commandEvent;
        private DrawItemCmdEventHandler _drawItem;
        private MeasureItemCmdEventHandler _measureItem;

        /// <summary>
        /// Raised by OnCommandChange; the toolbars repaint on it.
        /// </summary>
        internal event EventHandler Changed;

        public CommandCollection()
        {
        }

        /// <summary>
        /// The menu and drop-down UI shared by all collections.
        /// </summary>
        public static ICommandUI CmdUI
        {
            get { return PaintXP.commandUi; }
            set { PaintXP.commandUi = value; }
        }

        #region Public members

        /// <summary>
        /// The command with the given ID, or null.
        /// </summary>
        public Command this[int id]
        {
            get
            {
                // Reading a command triggers any pending load first, so an ID from the resources
                // is found even before anything else asked for the commands.
                EnsureLoaded();

                Command command;
                _byId.TryGetValue(id, out command);
                return command;
            }
        }

        public int Count
        {
            get
            {
                EnsureLoaded();
                return _list.Count;
            }
        }

        /// <summary>
        /// Adds the command, replacing one with the same ID.
        /// </summary>
        public void Add(Command command)
        {
            EnsureLoaded();

            Command old;
            // A replacement takes the old command's list position. With [5, 7, 9], adding a new 7
            // gives [5, new 7, 9] rather than appending it.
            if (_byId.TryGetValue(command.ID, out old))
                _list[_list.IndexOf(old)] = command;
            else
                _list.Add(command);

            _byId[command.ID] = command;
            command.Attach(this);
            OnCommandChange(this, command.ID, -1, -1, -1, true);
        }

        public void Remove(int id)
        {
            Command command;

            if (!_byId.TryGetValue(id, out command))
                return;

            _byId.Remove(id);
            _list.Remove(command);
            OnCommandChange(this, id, -1, -1, -1, true);
        }

        public IEnumerator<Command> GetEnumerator()
        {
            EnsureLoaded();
            return new CommandCollectionEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            if (_painter != null)
            {
                _painter.Dispose();
                _painter = null;
            }

            _commandEvent = null;
            _drawItem = null;
            _measureItem = null;
            Changed = null;
        }

        #endregion

        #region Internals

        /// <summary>
        /// Indexes _list directly without loading first; an out-of-range position throws.
        /// </summary>
        internal Command getCommandAt(int position)
        {
            return _list[position];
        }

        /// <summary>
        /// Raises CommandEvent for a command chosen on a toolbar or menu. Disabled commands are
        /// refused. A member of a radio group is reported as the group's first command with its
        /// position in the group as sub-command, so nID2 tells which member was chosen.
        /// </summary>
        internal bool RaiseCommand(object source, int position, int id, int subPosition, int subId, ICommandContext context)
        {
            Command command = this[id];

            // The command is looked up through the indexer, so a pending load runs here; unknown
            // and disabled IDs return false without raising anything.
            if (command == null || !command.Enabled)
                return false;

            int[] group;

            // Only a direct pick (subId -1) is translated. With group [10, 11, 12] and id 12,
            // subPosition and subId become 2 and id becomes 10.
            if (subId == -1 && _groupOf.TryGetValue(id, out group))
            {
                subPosition = subId = Array.IndexOf(group, id);
                id = group[0];
            }

            CommandsEventArgs e = new CommandsEventArgs(source, position, id, subPosition, subId);
            e.context = context;

            if (_commandEvent != null)
                _commandEvent(source, e);

            // Returns true once the command is accepted, whether or not a handler is attached.
            return true;
        }

        internal void UncheckGroup(int id)
        {
            int[] group;

            if (!_groupOf.TryGetValue(id, out group))
                return;

            foreach (int member in group)
            {
                Command command;

                if (member != id && _byId.TryGetValue(member, out command))
                    command.Checked = false;
            }
        }

        private void EnsureLoaded()
        {
            if (_pending)
                Load();
        }

        /// <summary>
        /// Creates the commands firstId..reservedId-1 (the IDs from reservedId to lastId are handed
        /// out by ReserveCommands) and fills them from the resources:
        /// "ID" = "Text|Style|ImageIndex|SubCommands|ControlType|AlternateText" (trailing parts
        /// optional; SubCommands are IDs separated by blanks, -1 a separator, "*n" a virtual list
        /// of n entries), "Group0".."Group(groupCount-1)" = the IDs of one radio group, and
        /// "Images" = the icon strip (16x16 per icon).
        /// </summary>
        private void Load()
        {
            // Cleared first, so anything reached during the load that calls EnsureLoaded, such as
            // a Changed handler reading a command, does not start Load again.
            _pending = false;

            bool reload = _loaded;
            // The reserved ID is used as the end only when firstId < reservedId <= lastId + 1.
            // With firstId 100, lastId 199 and reservedId 150, commands 100..149 are created; with
            // reservedId 0, 100..199.
            int end = (_reservedId > _firstId && _reservedId <= _lastId + 1) ? _reservedId : _lastId + 1;
            int maxImage = -1;

            for (int id = _firstId; id < end; id++)
            {
                Command command;

                if (!_byId.TryGetValue(id, out command))
                {
                    command = new Command(id);
                    _list.Add(command);
                    _byId[id] = command;
                    command.Attach(this);
                }

                // Resources are looked up by the invariant decimal ID. A missing or non-string
                // entry still leaves the command created, just unfilled.
                string entry = (_resources != null) ? (_resources.GetObject(id.ToString(CultureInfo.InvariantCulture)) as string) : null;

                if (entry == null)
                    continue;

                string[] parts = entry.Split('|');
                int[] subCommands = null;
                int virtualCount = -1;
                string sub = Part(parts, 3);

                // A part such as "*5" gives a virtual list of 5 entries. Malformed numbers here
                // and in the other numeric parts make int.Parse throw.
                if (sub.StartsWith("*", StringComparison.Ordinal))
                    virtualCount = int.Parse(sub.Substring(1), CultureInfo.InvariantCulture);
                else if (sub.Length > 0)
                    subCommands = ParseIds(sub);

                int imageIndex = (Part(parts, 2).Length > 0) ? int.Parse(Part(parts, 2), CultureInfo.InvariantCulture) : -1;
                // maxImage tracks the highest icon index used, so the blank strip below is wide
                // enough for it.
                maxImage = Math.Max(maxImage, imageIndex);

                // Dirty marking is switched off while the resource values go in, and the caller's
                // setting is put back afterwards.
                bool ignore = _ignoreDirty;
                _ignoreDirty = true;
                // Split always yields at least one part, so parts[0], the text, is present even
                // for an entry without '|'.
                command.LoadResource(reload, parts[0],
                    (CommandStyles)((Part(parts, 1).Length > 0) ? int.Parse(Part(parts, 1), CultureInfo.InvariantCulture) : 0),
                    imageIndex, subCommands, virtualCount,
                    (Part(parts, 4).Length > 0) ? Part(parts, 4) : null,
                    (Part(parts, 5).Length > 0) ? Part(parts, 5) : null);
                _ignoreDirty = ignore;
            }

            // Radio groups and the icon strip are set up only on the first load; reloads refresh
            // texts alone.
            if (!reload)
            {
                for (int n = 0; n < _groupCount && _resources != null; n++)
                {
                    string ids = _resources.GetObject("Group" + n.ToString(CultureInfo.InvariantCulture)) as string;

                    if (ids == null)
                        continue;

                    int[] group = ParseIds(ids);

                    // An ID listed in two groups ends up in the later one.
                    foreach (int id in group)
                        _groupOf[id] = group;
                }

                Image images = (_resources != null) ? (_resources.GetObject("Images") as Image) : null;

                // Without an icon strip a blank one stands in, wide enough for every index used.
                if (images == null)
                    images = new Bitmap(ImageSize * (maxImage + 1) + 1, ImageSize);

                PainterXP.SetImage(images, ImageSize, ImageSize);
            }

            _loaded = true;
            // ID -1 reports the whole collection as changed.
            OnCommandChange(this, -1, -1, -1, -1, true);
        }

        private PaintXP PainterXP
        {
            get
            {
                if (_painter == null)
                    _painter = new PaintXP();
                return _painter;
            }
        }

        private static string Part(string[] parts, int n)
        {
            // Missing trailing parts read as empty, and present parts are trimmed.
            return (n < parts.Length) ? parts[n].Trim() : String.Empty;
        }

        private static int[] ParseIds(string text)
        {
            // Blanks and commas both separate IDs, and empty items are dropped, so "1 2, -1 3"
            // gives [1, 2, -1, 3].
            string[] items = text.Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            int[] ids = new int[items.Length];

            for (int n = 0; n < items.Length; n++)
                ids[n] = int.Parse(items[n], CultureInfo.InvariantCulture);

            return ids;
        }

        #endregion

        #region ICommandCollection members

        public event CommandEventHandler CommandEvent
        {
            add { _commandEvent += value; }
            remove { _commandEvent -= value; }
        }

        public event DrawItemCmdEventHandler DrawItem
        {
            add { _drawItem += value; }
            remove { _drawItem -= value; }
        }

        public event MeasureItemCmdEventHandler MeasureItem
        {
            add { _measureItem += value; }
            remove { _measureItem -= value; }
        }

        public bool IgnoreDirty
        {
            get { return _ignoreDirty; }
            set { _ignoreDirty = value; }
        }

        public bool Interactive
        {
            get { return _interactive; }
            set { _interactive = value; }
        }

        ICommandPaint ICommandCollection.Painter
        {
            get
            {
                EnsureLoaded();
                return PainterXP;
            }
        }

        ICommand ICommandCollection.GetCommandFromIndex(int index)
        {
            // The index is relative to firstId: with firstId 100, index 3 is command 103.
            return this[_firstId + index];
        }

        void ICommandCollection.Init(ResourceSet resources, int groupCount, int firstId, int lastId, int reservedId)
        {
            // Negative arguments keep the previous value, but the resources are always replaced
            // and a load is always marked pending. A new reservedId also restarts ReserveCommands
            // from it.
            if (groupCount >= 0)
                _groupCount = groupCount;

            if (firstId >= 0)
                _firstId = firstId;

            if (lastId >= 0)
                _lastId = lastId;

            if (reservedId >= 0)
                _reservedId = _nextReserved = reservedId;

            _resources = resources;
            _pending = true;
        }

        /// <summary>
        /// Loads the commands now when Init left them pending and load is set; returns whether a
        /// load was pending.
        /// </summary>
        bool ICommandCollection.DelayedInit(bool load)
        {
            if (!_pending)
                return false;

            if (load)
                Load();

            return true;
        }

        /// <summary>
        /// Hands out consecutive IDs without creating commands. With _nextReserved 150,
        /// ReserveCommands(5) returns 150 and the next call starts at 155.
        /// </summary>
        int ICommandCollection.ReserveCommands(int count)
        {
            int id = _nextReserved;
            _nextReserved += count;
            return id;
        }

        void ICommandCollection.OnDrawItem(Graphics g, Font font, int commandId, int subId, int x, int y, int width, int height, DrawItemCmdState state, int param)
        {
            if (_drawItem != null)
                _drawItem(this, new DrawItemCmdEventArgs(g, font, new Rectangle(x, y, width, height), commandId, state, subId, param));
        }

        void ICommandCollection.OnMeasureItem(MeasureItemCmdEventArgs e)
        {
            if (_measureItem != null)
                _measureItem(this, e);
        }

        /// <summary>
        /// The arguments are not used; every change raises the same Changed event.
        /// </summary>
        public void OnCommandChange(object source, int commandId, int position, int subCommandId, int subPosition, bool layout)
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        void ICommandCollection.PushCommand(object source, int position, ICommand cmd, Point ptLocation, Rectangle rcItem, CommandEventHandler handler, CommandMenuFlags flags, CommandEventHandler handlerSetup, ICommandContext context)
        {
            // A null or disabled command opens no menu.
            if (cmd == null || !cmd.Enabled)
                return;

            CmdUI.ShowMenu(source, ptLocation, this, cmd, handler, flags, handlerSetup, context, null, null, null);
        }

        void ICommandCollection.ShowCommandMenu(string title, int index, object source, Point ptLocation, CommandEventHandler handler, CommandMenuFlags flags, CommandEventHandler handlerSetup, ICommandContext context, EventHandler handlerClosed, EventHandler handlerClosing)
        {
            // The index is turned into an ID relative to firstId, and an unknown command shows
            // nothing.
            ICommand cmd = ((ICommandCollection)this).GetCommandFromIndex(index);

            if (cmd == null)
                return;

            CmdUI.ShowMenu(source, ptLocation, this, cmd, handler, flags, handlerSetup, context, handlerClosed, handlerClosing, title);
        }

        #endregion

        #region IPersistable members

        /// <summary>
        /// Writes the commands changed since they were loaded (Dirty state), each after its ID;
        /// loading reads them into the commands with those IDs, adding the missing ones.
        /// </summary>
        void IPersistable.Save(IPersistWriter writer)
        {
            EnsureLoaded();

            // Selects the commands with Dirty or DirtyList set, in list order. The count is
            // written first so Load knows how many ID and command pairs follow.
            List<Command> changed = _list.FindAll(delegate(Command c) { return (c.State & (CommandStates.Dirty | CommandStates.DirtyList)) != 0; });

            writer.Write("Count", changed.Count);

            foreach (Command command in changed)
            {
                writer.Write("ID", command.ID);
                writer.WriteObject("Command", command, typeof(Command));
            }
        }

        void IPersistable.Load(IPersistReader reader)
        {
            int count = 0;

            EnsureLoaded();
            reader.Read("Count", ref count);

            for (int n = 0; n < count; n++)
            {
                int id = 0;
                bool read;

                reader.Read("ID", ref id);

                // An existing command is loaded in place. A new one is added only when the reader
                // reports it read the command, so a failed read adds nothing.
                Command command = this[id];
                bool add = (command == null);

                if (add)
                    command = new Command(id);

                reader.ReadObject("Command", command, typeof(Command), out read);

                if (add && read)
                    Add(command);
            }

            // Raised once for the whole load, since Command.Load itself does not notify.
            OnCommandChange(this, -1, -1, -1, -1, true);
        }

        #endregion
    }
}
