/*
 * Carries a personalization action and its data stream to event handlers, plus a Handled flag they
 * can set. All three values sit in plain fields behind read/write properties.
 */
using System;
using System.IO;

namespace ChartFX.WinForms
{
    public sealed class PersonalizeEventArgs : EventArgs
    {
        PersonalizeAction action;
        Stream stream;
        bool handled;

        /// <summary>
        /// Only code in this assembly can create it. The constructor sets its values through the
        /// public setters, and handled starts as false.
        /// </summary>
        internal PersonalizeEventArgs(PersonalizeAction action, Stream stream)
        {
            Action = action;
            Stream = stream;
        }

        public PersonalizeAction Action
        {
            get
            {
                for(;;)
                {
                    return action;
                }
            }
            set
            {
                for(;;)
                {
                    action = value;
                    break;
                }
            }
        }    

        /// <summary>
        /// The reference is stored as given, so handlers work on the same stream object the event
        /// was raised with, and its position is not touched here.
        /// </summary>
        public Stream Stream
        {
            get
            {
                for(;;)
                {
                    return stream;
                }
            }
            set
            {
                for(;;)
                {
                    stream = value;
                    break;
                }
            }
        }

        public bool Handled
        {
            get
            {
                for(;;)
                {
                    return handled;
                }
            }
            set 
            {
                for(;;)
                {
                    handled = value;
                    break;
                }
            }
        }
    }
}
