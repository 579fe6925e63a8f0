/*
 * Holds an ordered list of integer command ids belonging to one parent command and exposes it as
 * IList<int> and ICollection. It saves and loads the list as an "Items" array. Once it is given a
 * CommandCollection and a parent id, Add and Insert validate each new id against that collection.
 * The public members that change the list mark the parent command with DirtyList. Reinitialize
 * switches the indexer into a separator mode, where it returns positions instead of stored ids.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using SysaVo.WinForms.Internal;

namespace SysaVo.WinForms
{
    /// <summary>
    /// Implements a strongly-typed collection of command ids.
    /// </summary>
    /// 
    public sealed class SubCommandCollection : IList<int>, ICollection, ISubCommandList, IPersistable
    {
        //
        // Member variables
        //
        private List<int> _items;
        /// <summary>
        /// Starts at -1 and becomes 0 after Reinitialize. The setter always clamps it to at least
        /// 0.
        /// </summary>
        private int _selectedIndex;
        /// <summary>
        /// At -1 the indexer reads _items. Any other value puts the indexer in separator mode.
        /// </summary>
        private int _separatorIndex;
        private CommandCollection _commands;
        /// <summary>
        /// Id of the parent command that dirtyParent looks up in _commands.
        /// </summary>
        private int _commandId;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the command collection class.
        /// </summary>
        /// 
        public SubCommandCollection()
        {
            _items = new List<int>();
            _selectedIndex = -1;
            _separatorIndex = -1;
        }

        /// <summary>
        /// Initializes a new instance of the command collection class.
        /// </summary>
        /// 
        internal SubCommandCollection(int commandId, CommandCollection commands) : this()
        {
            _commands = commands;
            _commandId = commandId;
        }

        #endregion

        #region IPersistable members

        void IPersistable.Save(IPersistWriter writer)
        {
            writer.WriteArray("Items", _items.ToArray(), typeof(int[]), typeof(int));
        }

        void IPersistable.Load(IPersistReader reader)
        {
            bool found;

            int[] items = (int[])reader.ReadArray("Items", null, typeof(int[]), typeof(int), out found);

            // Clearing first means that a missing array leaves the collection empty instead of
            // keeping the old ids. Loading does not mark the parent dirty.
            _items.Clear();

            if (found)
            {
                _items.AddRange(items);
            }
        }

        #endregion

        #region Internals

        /// <summary>
        /// An index below Count overwrites that slot, and an index equal to Count appends. No id
        /// check runs here and no dirty flag is set.
        /// </summary>
        internal void InsertOrReplace(int index, int commandId)
        {
            if (index < _items.Count)
            {
                _items[index] = commandId;
            }
            else
            {
                _items.Insert(index, commandId);
            }
        }

        /// <summary>
        /// Empties the list and enables separator mode. For example, Reinitialize(3) makes this[0],
        /// this[1] and this[2] return 0, 1 and 2, and this[3] return -1, whatever ids are stored.
        /// </summary>
        internal void Reinitialize(int index)
        {
            _separatorIndex = index;
            _items.Clear();
            _selectedIndex = 0;
        }

        internal int CommandId
        {
            get
            {
                return _commandId;
            }
            set
            {
                _commandId = value;
            }
        }

        internal CommandCollection Commands
        {
            get
            {
                return _commands;
            }
            set
            {
                _commands = value;
            }
        }

        #endregion

        /// <summary>
        /// Does nothing while no CommandCollection is attached. Otherwise it finds the parent by
        /// _commandId and adds DirtyList to its state.
        /// </summary>
        private void dirtyParent()
        {
            if (_commands == null)
                return;

            Command parentCommand = _commands[_commandId];
            parentCommand.addState(CommandStates.DirtyList);
        }

        /// <summary>
        /// The null-collection check comes first, so a detached collection rejects every Add or
        /// Insert, even -1. An id of -1 is accepted without a lookup, while any other id must
        /// resolve to a non-null command.
        /// </summary>
        private void checkNewCommand(int commandId)
        {
            if (_commands == null)
                throw new InvalidOperationException("The command must be added to the Commands collection");

            if (commandId == -1)
                return;

            if (_commands[commandId] == null)
                throw new ArgumentOutOfRangeException("commandId");
        }

        #region Public properties

        /// <summary>
        /// Gets or sets the command id at the specified zero-based index.
        /// </summary>
        /// <param name="n">A zero-based index of the command to get or set.</param>
        /// <returns>The command id at the specified zero-based index.</returns>
        /// 
        public int this[int n]
        {
            get
            {
                if (_separatorIndex != -1)
                {
                    // In separator mode a position below the separator index returns itself. For
                    // example, with a separator index of 2, n = 1 gives 1 and n = 2 gives -1.
                    return n < _separatorIndex ? n : -1;
                }
                else
                {
                    // An index at or past Count returns -1 instead of throwing.
                    return n < _items.Count ? _items[n] : -1;
                }
            }
            set
            {
                // Writes through InsertOrReplace, so the setter bypasses checkNewCommand and can
                // append at index Count.
                this.dirtyParent();

                this.InsertOrReplace(n, value);
            }
        }

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }
            set
            {
                // Clamps the value into 0..Count-1, with 0 as the floor. With 3 items, 5 becomes 2
                // and -4 becomes 0. With an empty list, Count-1 is -1, which is then raised to 0.
                _selectedIndex = Math.Max(Math.Min(value, this.Count - 1), 0);
            }
        }


        #endregion

        #region IList Members

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)_items).CopyTo(array, index);
        }

        bool ICollection.IsSynchronized
        {
            get { return ((ICollection)_items).IsSynchronized; }
        }

        object ICollection.SyncRoot
        {
            get { return ((ICollection)_items).SyncRoot; }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public void AddRange(int[] commands)
        {
            // Unlike Add, this does not call checkNewCommand, so ids are stored without validation
            // even when the collection is detached.
            _items.AddRange(commands);
            this.dirtyParent();
        }

        public void Add(int commandId)
        {
            this.checkNewCommand(commandId);

            _items.Add(commandId);
            this.dirtyParent();
        }

        public void Insert(int index, int commandId)
        {
            this.checkNewCommand(commandId);

            _items.Insert(index, commandId);
            this.dirtyParent();
        }

        public void CopyTo(int[] items, int index)
        {
            _items.CopyTo(items, index);
        }

        public void Clear()
        {
            // The parent is marked dirty before the items are cleared.
            this.dirtyParent();
            _items.Clear();
        }

        public void RemoveAt(int index)
        {
            this.dirtyParent();
            _items.RemoveAt(index);
        }

        public int IndexOf(int commandId)
        {
            // A linear scan that returns the first match, so when ids are duplicated the earliest
            // position wins.
            int numItems = _items.Count;

            for (int n = 0; n < numItems; n++)
            {
                if (commandId == _items[n])
                    return n;
            }

            return -1;
        }

        public bool Contains(int commandId)
        {
            return IndexOf(commandId) >= 0;
        }

        bool ICollection<int>.IsReadOnly
        {
            get { return false; }
        }

        bool ICollection<int>.Remove(int item)
        {
            // Only the first matching id is removed. Going through RemoveAt also marks the parent
            // dirty.
            int index = IndexOf(item);

            if (index >= 0)
            {
                this.RemoveAt(index);
                return true;
            }

            return false;
        }

        IEnumerator<int> IEnumerable<int>.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        #endregion
    }
}
