using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// A thread safe wrapper around the generic Dictionary.
	/// </summary>
    /// <typeparam name="TKey">The type of the key.</typeparam>
    /// <typeparam name="TValue">The type of the value.</typeparam>
    /// <remarks>
    /// Returns default(TValue) instead of throwing exceptions.
    /// This is because the dictionary is often used for UI management,
    /// where it's not of huge importance to be reset. The biggest impact
    /// would be elements not behaving as expected.
    /// </remarks>
	public class ThreadSafeDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
	{
        /// <summary>
        /// With the timeouts below, a writer waits up to 5 x 200 ms = 1 s and a reader up to 5 x
        /// 100 ms = 0.5 s before giving up.
        /// </summary>
        private const int MaxLockAttempts = 5;

        #region ThreadSafeDictionary()

        /// <summary>
        /// Initializes a new instance of the <see cref="ThreadSafeDictionary&lt;TKey, TValue&gt;"/> class.
        /// </summary>
        public ThreadSafeDictionary()
        {
            _lock = new ReaderWriterLock();
            _dict = new Dictionary<TKey, TValue>();
        }

        #endregion

        #region Locking

        #region WriteLock()

        /// <summary>
        /// Acquires the writer lock.
        /// </summary>
        /// <returns></returns>
        private bool WriteLock()
        {
            // A timeout raises ApplicationException; each failed attempt is traced as a warning
            // and the last one as an error.
            for (int attempts = 1; attempts <= MaxLockAttempts; attempts++)
            {
                try
                {
                    _lock.AcquireWriterLock(200);
                    return true;
                }
                catch (ApplicationException)
                {
                    TraceManager.TraceEvent(
                        attempts < MaxLockAttempts ? TraceEventType.Warning : TraceEventType.Error,
                        "ThreadSafeDictionary: Timeout acquiring writer lock ({0}/{1})",
                        attempts,
                        MaxLockAttempts);
                }
            }
            // Callers treat false as "do nothing", so a write that times out is dropped without
            // notice.
            return false; //can't get writer lock
        }

        #endregion

        #region ReadLock()

        /// <summary>
        /// Acquires the reader lock.
        /// </summary>
        /// <returns></returns>
        private bool ReadLock()
        {
            for (int attempts = 1; attempts <= MaxLockAttempts; attempts++)
            {
                try
                {
                    // Readers wait half as long per attempt as writers.
                    _lock.AcquireReaderLock(100);
                    return true;
                }
                catch (ApplicationException)
                {
                    TraceManager.TraceEvent(
                        attempts < MaxLockAttempts ? TraceEventType.Warning : TraceEventType.Error,
                        "ThreadSafeDictionary: Timeout acquiring reader lock ({0}/{1})",
                        attempts,
                        MaxLockAttempts);
                }
            }
            return false; //can't get reader lock
        }

        #endregion

        #endregion

        #region Indexers

        /// <summary>
        /// Access to the dictionary's indexer
        /// </summary>
        /// <value></value>
        public TValue this[TKey key]
        {
            get
            {
                // A lock timeout and a missing key both give default(TValue), so the two cases
                // cannot be told apart here.
                if (!ReadLock())
                {
                    return default(TValue);
                }

                try
                {
                    TValue v;
                    // A missing key does not throw, unlike the plain Dictionary indexer.
                    return _dict.TryGetValue(key, out v) ? v : default(TValue);
                }
                catch (Exception ex)
                {
                    TraceManager.TraceEvent(TraceEventType.Error, "Cannot read from ThreadSafeDictionary ({0})", ex.Message);
                }
                finally
                {
                    // Release happens only after a successful acquire, because the lock-failure
                    // path has already returned.
                    _lock.ReleaseReaderLock();
                }
                
                // Reached only when the lookup itself threw, for example with a null key.
                return default(TValue);
            }
            set
            {
                if (WriteLock())
                {
                    try
                    {
                        // Adds or overwrites; a duplicate key simply replaces the old value.
                        _dict[key] = value;
                    }
                    catch (Exception ex)
                    {
                        TraceManager.TraceEvent(TraceEventType.Error, "Cannot write to ThreadSafeDictionary ({0})", ex.Message);
                    }
                    finally
                    {
                        _lock.ReleaseWriterLock();
                    }
                }
            }
        }

        #endregion

        #region Remove()

        /// <summary>
        /// Removes the specified key from the dictionary.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>True if the element is successfully removed, otherwise False.</returns>
        public bool Remove(TKey key)
        {
            if (WriteLock())
            {
                try
                {
                    return _dict.Remove(key);
                }
                catch (Exception ex)
                {
                    TraceManager.TraceEvent(TraceEventType.Error, "Cannot remove from ThreadSafeDictionary ({0})", ex.Message);
                }
                finally
                {
                    _lock.ReleaseWriterLock();
                }
            }
            // False covers a lock timeout, a thrown exception and a key that was not present.
            return false;
        }

        #endregion

        #region TryGetValue()

        /// <summary>
        /// Attempts to obtain this value associated with the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns>True if the value was found, otherwise False.</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            if (ReadLock())
            {
                try
                {
                    return _dict.TryGetValue(key, out value);
                }
                catch (Exception ex)
                {
                    TraceManager.TraceEvent(TraceEventType.Error, "Cannot read from ThreadSafeDictionary ({0})", ex.Message);
                }
                finally
                {
                    _lock.ReleaseReaderLock();
                }
            }
            // Both the lock-timeout path and the exception path end here with the out value
            // cleared.
            value = default(TValue);
            return false;
        }

        #endregion

        #region Clear()

        /// <summary>
        /// Removes all of the key-value pairs from the dictionary.
        /// </summary>
        public void Clear()
        {
            if (WriteLock())
            {
                try
                {
                    _dict.Clear();
                }
                catch (Exception ex)
                {
                    TraceManager.TraceEvent(TraceEventType.Error, "Cannot clear ThreadSafeDictionary ({0})", ex.Message);
                }
                finally
                {
                    _lock.ReleaseWriterLock();
                }
            }
        }

        #endregion

        #region ContainsKey()

        /// <summary>
        /// Determines whether the dictionary contains a value associated with the specified key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>
        /// True if the dictionary contains this key, otherwise False.
        /// </returns>
        public bool ContainsKey(TKey key)
        {
            if (ReadLock())
            {
                try
                {
                    return _dict.ContainsKey(key);
                }
                catch (Exception ex)
                {
                    TraceManager.TraceEvent(TraceEventType.Error, "Cannot perform key lookup in ThreadSafeDictionary ({0})", ex.Message);
                }
                finally
                {
                    _lock.ReleaseReaderLock();
                }
            }
            // A lock timeout reports the key as absent even if it is present.
            return false;
        }

        #endregion

        #region Count

        /// <summary>
        /// Gets the number of key-value pairs in the dictionary.
        /// </summary>
        /// <value>The number of key-value pairs in the dictionary.</value>
        public int Count
        {
            get
            {
                if (ReadLock())
                {
                    try
                    {
                        return _dict.Count;
                    }
                    catch (Exception ex)
                    {
                        TraceManager.TraceEvent(TraceEventType.Error, "Cannot obtain count ThreadSafeDictionary ({0})", ex.Message);
                    }
                    finally
                    {
                        _lock.ReleaseReaderLock();
                    }
                }
                // A lock timeout reports an empty dictionary.
                return 0;
            }
        }

        #endregion

        #region GetEnumerator()

        /// <summary>
        /// Provides a generic enumerator for the dictionary.
        /// </summary>
        /// <returns>
        /// An enumerator for the dictionary.
        /// </returns>
        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            // The reader lock is held for the whole enumeration and is freed only when it
            // completes or the enumerator is disposed; a loop left undisposed keeps writers
            // blocked.
            if (ReadLock())
            {
                try
                {
                    // Writes cannot happen during the loop because they need the writer lock, so
                    // the inner enumerator never sees a change.
                    foreach (KeyValuePair<TKey, TValue> kvp in _dict)
                    {
                        yield return kvp;
                    }
                }
                finally
                {
                    _lock.ReleaseReaderLock();
                }
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.
        /// </returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            // Goes through the generic version so both enumerators use the same locking.
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)this).GetEnumerator();
        }

        #endregion

        private ReaderWriterLock _lock;
        private Dictionary<TKey, TValue> _dict;
	}
}
