using System;
using System.Collections.Generic;

namespace SysaVo.WinForms.Internal
{	
    /// <summary>
    /// A multiton is a class that can create more than one unique instance of itself. 
    /// It is essentially a multiple, named, Singleton.
    /// </summary>
    /// <typeparam name="T">Type for which to create instances.</typeparam>
	public abstract class Multiton<T> where T : Multiton<T>, new()
	{
        /// <summary>
        /// Both statics are per closed generic type, so each T has its own lock and its own key
        /// table.
        /// </summary>
        private static readonly object _syncRoot;
        private static readonly Dictionary<string, T> _instances;

	    /// <summary>
	    /// Gets the multiton key which identifies this instance.
	    /// </summary>
	    /// <value>The multiton key.</value>
		public string MultitonKey
		{
		    get { return _multitonKey; }
            private set { _multitonKey = value; }
		}

	    /// <summary>
	    /// Gets the instance of T specified by key.
	    /// </summary>
	    /// <param name="key">The key.</param>
	    /// <returns>The instance.</returns>
	    /// <remarks>
        /// If an instance is not present with the specified key a new instance is created and added to the internal
        /// collection.  If a matching instance is present, that matching instance is returned.
	    /// </remarks>
		public static T GetInstance(string key)
		{
			// The lookup and the insert share one lock, so two threads asking for the same key get
			// the same instance.
			lock(_syncRoot)
			{
                T instance;
                // A null key makes TryGetValue throw ArgumentNullException, which leaves the lock
                // and reaches the caller.
                if (!_instances.TryGetValue(key, out instance))
                {
                    // The new() constraint lets the base build T, and the private key setter is
                    // reachable here because T derives from this class.
                    instance = new T()
                                   {
                                       MultitonKey = key                                       
                                   };

                    _instances.Add(key, instance);
                }

                return instance;
			}
		}

        /// <summary>
        /// Prevents a default instance of the <see cref="Multiton&lt;T&gt;"/> class from being created.  
        /// Use <see cref="GetInstance"/> instead.
        /// </summary>
		protected Multiton()
		{
		}

        static Multiton()
		{  
			_syncRoot = new object();
		    _instances = new Dictionary<string, T>();
		}

        private string _multitonKey;
	}
}
