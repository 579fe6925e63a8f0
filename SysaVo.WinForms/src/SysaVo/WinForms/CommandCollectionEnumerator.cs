/*
 * Walks a CommandCollection by position. The index starts before the first item, and MoveNext
 * advances it and compares it against the collection's Count, which is read on each call. Both
 * Current properties fetch the command at that index through getCommandAt.
 */
using System.Collections;
using System.Collections.Generic;

namespace SysaVo.WinForms
{
    internal sealed class CommandCollectionEnumerator : IEnumerator<Command>
    {
        private int _index;

        private CommandCollection mCommands;

        public CommandCollectionEnumerator(CommandCollection commands)
        {
            this.mCommands = commands;
            // Starting at -1 makes the first MoveNext land on index 0. Reset restores this same
            // starting position.
            _index = -1;
        }

        Command IEnumerator<Command>.Current
        {
            get
            {
                return mCommands.getCommandAt(_index);
            }
        }

        public bool MoveNext()
        {
            _index++;
            return _index < mCommands.Count;
        }

        public void Reset()
        {
            _index = -1;
        }

        object IEnumerator.Current
        {
            get
            {
                return ((IEnumerator<Command>)this).Current;
            }
        }

        void System.IDisposable.Dispose()
        {
        }
    }
}
