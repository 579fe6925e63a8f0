/*
 * Provides shared infrastructure for the rest of the program. It defines event arguments carrying
 * a requested Type and main assembly, with a slot for the created object. A static helper accepts
 * assemblies whose public key token matches one of two fixed tokens. There is a lazily created
 * singleton base, and a product-info base on top of it that reads install details from a
 * per-version registry key and builds assembly paths from them.
 */
using System;
using System.Diagnostics;
using System.Reflection;

namespace SysaVo.WinForms.Internal
{
	/// <summary>
	/// Type and MainAssembly are set only by the constructor; Object stays null until something
	/// assigns it.
	/// </summary>
	public class CreateSerializedObjectEventArgs : EventArgs
    {
        private Type _type;
        public Type Type
        {
            get { return _type; }
            private set { _type = value; }
        }

        private Assembly _main;
        public Assembly MainAssembly
        {
            get { return _main; }
            private set { _main = value; }
        }

        private object _serialized;
        public Object Object
        {
            get { return _serialized; }
            set { _serialized = value; }
        }

        public CreateSerializedObjectEventArgs(Type type, Assembly mainAssembly)
        {
            Type = type;
            MainAssembly = mainAssembly;
        }
    }

    public static class AssemblyAuthorizer
    {
        private static readonly byte[] SysaVoToken = new byte[] { 0xA1, 0x87, 0x8E, 0x20, 0x52, 0xC0, 0x8D, 0xCE };
        private static readonly byte[] TestToken = new byte[] { 0x31, 0xBF, 0x38, 0x56, 0xAD, 0x36, 0x4E, 0x35 };

        /// <summary>
        /// A name without a token yields null or empty bytes, which match neither eight-byte token.
        /// </summary>
        public static bool IsAuthorized(AssemblyName assemblyName)
        {
            byte[] t = assemblyName.GetPublicKeyToken();
            if (AreEqual(t, SysaVoToken))
                return true;
            else
                return AreEqual(t, TestToken);
        }

        /// <summary>
        /// The same reference, including two nulls, counts as equal; a single null or differing
        /// lengths count as unequal.
        /// </summary>
        private static bool AreEqual(byte[] a, byte[] b)
        {
            if (a == b) return true;
            if (a == null || b == null) return false;
            if (a.Length != b.Length) return false;
            int count = a.Length;
            for (int i = 0; i < count; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Overwrites the token on the caller's AssemblyName object itself before loading.
        /// </summary>
        public static Assembly LoadAssembly(AssemblyName name)
        {
            name.SetPublicKeyToken(SysaVoToken);
            return Assembly.Load(name);
        }

        /// <summary>
        /// Replaces each {0} placeholder, e.g. "Lib.{0}.Grid" becomes "Lib.WinForms.Grid";
        /// unbalanced braces make String.Format throw FormatException.
        /// </summary>
        public static string ResolveControlType(string controltype)
        {
            return String.Format(controltype, "WinForms");
        }
	}

    public abstract class Singleton<T> where T: Singleton<T>, new()
    {
        private static volatile T _instance;
        private static object _lock;

        public static T Instance
        {
            get
            {
                // Double-checked locking: the inner test stops two threads that both saw null from
                // creating two instances, and volatile publishes the reference to other threads.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                            _instance = new T();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Creates the lock in the static constructor so it exists before any thread reaches
        /// Instance.
        /// </summary>
        static Singleton()
        {
            _lock = new object();
        }

        protected Singleton()
        { }
    }

    [CLSCompliant(false)]
    public abstract class ProductInfoBase<T> : Singleton<T>,
        IProductInfo
        where T : Singleton<T>, new()
    {
        private string _installPath;
        private string _assemblyFolder;
        private string _version;
        private string _name;

        public string AssemblyFolder
        {
            get { return _assemblyFolder; }
            set { _assemblyFolder = value; }
        }

        public string Version
        {
            get { return _version; }
            protected set { _version = value; }
        }

        public string Name
        {
            get { return _name; }
            protected set { _name = value; }
        }

        /// <summary>
        /// With Name "App" and Version "2.8", the key ends in \App\2.8; InvariantCulture keeps the
        /// text independent of the current culture.
        /// </summary>
        public string InstallRegistryKey
        {
            get
            {
                return String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    @"Software\SysaVo, Inc.\{0}\{1}", this.Name, this.Version);
            }
        }

        public string InstallPath
        {
            get
            {
                // A missing PathName value is cached as an empty string, but a failed reader is
                // not cached, so the next call tries the registry again.
                if (_installPath == null)
                {
                    IPersistReader reader = this.ReadInstallRegistryKey(null);
                    if (reader != null)
                    {
                        reader.Read("PathName", ref _installPath);
                        reader.Dispose();
                        if (_installPath == null)
                            _installPath = String.Empty;
                    }
                    else
                    {
                        return String.Empty;
                    }
                }
                return _installPath;
            }
        }

        /// <summary>
        /// If Start fails, a PersistInit reader is returned instead; null is returned only when an
        /// exception is thrown, after it is traced.
        /// </summary>
        public IPersistReader ReadInstallRegistryKey(string key)
        {
            string name = this.InstallRegistryKey;

            if (key != null)
            {
                // "Options" and "\Options" both give ...\Options. An empty key throws
                // IndexOutOfRangeException here, outside the try block.
                if (key[0] != '\\')
                    name += @"\";
                name += key;
            }

            try
            {
                IPersistReader reader = new PersistRegistryRead(Microsoft.Win32.Registry.LocalMachine, name);
                if ((reader == null) || (reader.Start(null, null) == false))
                    reader = new PersistInit(PersistableStyle.KeepOldValues);
                return reader;
            }
            catch (Exception ex)
            {
                TraceManager.TraceEvent(TraceEventType.Error, ex, "Could not initialize {0} configuration", this.Name);
                return null;
            }
        }

        /// <summary>
        /// A set AssemblyFolder wins; otherwise the code uses InstallPath\bin, or just "bin" when
        /// the install path is empty.
        /// </summary>
        public string GetAssemblyPath(string name)
        {
            string folder = AssemblyFolder;
            if (folder == null)
                folder = System.IO.Path.Combine(InstallPath, "bin");
            return System.IO.Path.Combine(folder, name);
        }

        public string GetAssemblyPath(string name, bool uri)
        {
            string path = GetAssemblyPath(name);
            if (uri)
                return "file:///" + path.Replace(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            else
                return path;
        }

        /// <summary>
        /// Both outputs stay null when no reader is available.
        /// </summary>
        public void ReadUserInfo(out string name, out string company)
        {
            company = name = null;
            IPersistReader reader = this.ReadInstallRegistryKey(null);

            name = company = null;
            if (reader == null)
                return;

            reader.Read("CompanyName", ref company);
            reader.Read("UserName", ref name);

            reader.Dispose();
        }
    }

    internal class ProductConstants
    {
        public const string VersionSuffix = ".8";
    }
}
