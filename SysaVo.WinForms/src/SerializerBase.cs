/*
 * Holds the state and helpers that serializers share: assembly name-to-version pairs, lookup of
 * assemblies and types by name, creation of objects during reading, and parsing of color text.
 * Names are normalized by ReplaceComponentType, which rewrites a known component segment after
 * "ChartFX." or "SysaVo." to "WinForms", before versions are looked up or assemblies resolved.
 * Start should run with the root object first, so MainAssembly, MainNamespace and MainAssemblyName
 * are set. DefaultAssemblyVersion is cached on its first read once MainAssemblyName is set, so
 * versions added after that read do not change it.
 */
#region === USING ===

using System;
using System.Globalization;
using System.Reflection;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

#endregion

namespace SysaVo.WinForms.Internal
{
	#region === SerializerBase ===

	public abstract class SerializerBase
	{
		#region === VARIABLES ===

		public const int DefaultFontSize = 8;
		public const string DefaultFontName = "Segoe UI";

		private static PointConverter m_PointConverter;
		private static SizeConverter m_SizeConverter;
		private static CultureInfoConverter m_CultureInfoConverter;

		private Version m_DefaultVersion;
		private Dictionary<string, Version> m_AssemblyVersions;
		/// <summary>
		/// Must stay sorted, because ReplaceComponentType searches it with Array.BinarySearch.
		/// </summary>
		private static readonly string[] m_componentTypes = { "NetIEClient", "ReportingServices", "WebForms", "WinForms" };

		#endregion	

		#region === CONSTRUCTION ===

		public SerializerBase()
		{
			FileContents = 0x7fffffff;//int.MaxValue;
		}

		#endregion

		#region === PROPERTIES ===

		private PersistableStyle m_style;
		public PersistableStyle Style
		{
			get{return m_style;}
			set{m_style = value;}
		}
		
		private int m_FileContents;
		public int FileContents
		{
			get{return m_FileContents;}
			set{m_FileContents = value;}
		}

		private int m_FileVersion;
		public int FileVersion
		{
			get{return m_FileVersion;}
			set{m_FileVersion = value;}
		}

		private SerializationType m_SerializationType;
		public SerializationType SerializationType
		{
			get{return m_SerializationType;}
			set{m_SerializationType = value;}
		}

		/// <summary>
		/// True for the binary readers and writers.
		/// </summary>
		public virtual bool UsingBinaryFormatter
		{
			get{return false;}
		}

		private EventHandler m_CreateObjectDelegate;
		public EventHandler CreateObjectDelegate
		{
			get{return m_CreateObjectDelegate;}
			set{m_CreateObjectDelegate = value;}
		}

		private Assembly m_MainAssembly;
		protected Assembly MainAssembly
		{
			get{return m_MainAssembly;}
			private set{m_MainAssembly = value;}
		}

		private string m_MainAssemblyName;
		protected string MainAssemblyName
		{
			get{return m_MainAssemblyName;}
			set{m_MainAssemblyName = value;}
		}

		private string m_MainNamespace;
		protected string MainNamespace
		{
			get{return m_MainNamespace;}
			private set{m_MainNamespace = value;}
		}

		/// <summary>
		/// Created on first use, so m_AssemblyVersions may still be null; ResolveAssembly(string,
		/// bool) reads the field directly so that it does not create the dictionary just to find
		/// nothing.
		/// </summary>
		private Dictionary<string, Version> AssemblyVersions
		{
			get
			{
				if(m_AssemblyVersions == null)
					m_AssemblyVersions = new Dictionary<string, Version>();

				return m_AssemblyVersions;
			}
		}
		#endregion

		#region === METHODS ===

		public void AddAssemblyReference(AssemblyName assemblyName)
		{
			AssemblyVersions[assemblyName.Name] = assemblyName.Version;
		}

		public void AddAssemblyReference(string name, Version version)
		{
			AssemblyVersions[name] = version;
		}

		/// <summary>
		/// A null mainObject leaves the main assembly fields as they were, but the executing
		/// assembly's version is still recorded.
		/// </summary>
		protected void Start(object mainObject)
		{
			if(mainObject != null)
			{
				Type type = mainObject.GetType();

				MainAssembly = type.Assembly;
				MainNamespace = type.Namespace;

				AssemblyName mainAssemblyName = MainAssembly.GetName();
				MainAssemblyName = mainAssemblyName.Name;
				AddAssemblyReference(mainAssemblyName);
			}
			AddAssemblyReference(Assembly.GetExecutingAssembly().GetName());
		}

		/// <summary>
		/// Looks up the main assembly's version under its normalized name, falling back to the
		/// executing assembly's version; stays null and uncached while MainAssemblyName is null.
		/// </summary>
		private Version DefaultAssemblyVersion
		{
			get
			{
				if(m_DefaultVersion == null && MainAssemblyName != null)
				{
					if(!AssemblyVersions.TryGetValue(ReplaceComponentType(MainAssemblyName), out m_DefaultVersion))
						m_DefaultVersion = Assembly.GetExecutingAssembly().GetName().Version;
				}
				return m_DefaultVersion;
			}
		}

		/// <summary>
		/// When the assembly does not know the name, only "System.Int32[]" and "System.Double[]"
		/// are mapped; Substring(7, Length-9) drops "System." and "[]", so "System.Double[]" (15
		/// chars) gives Substring(7, 6) = "Double".
		/// </summary>
		protected static Type GetTypeFromAssembly(Assembly assembly, string typeName)
		{
			Type type = assembly.GetType(typeName);
			if(type != null) 
				return type;

			if(typeName.EndsWith("[]") && typeName.StartsWith("System."))
			{
				typeName = typeName.Substring(7, typeName.Length-9);
				switch(typeName)
				{
					case "Int32": return typeof(int[]);
					case "Double": return typeof(double[]);
				}
			}
			return null;
		}

		/// <summary>
		/// Arrays give null. Next, the delegate is called with a null sender and may supply the
		/// object. Then a parameterless constructor of any visibility is used. Without one, a type
		/// that does not implement IPersistable gives null and one that does throws.
		/// </summary>
		protected static object GetUninitializedObject(Type type, EventHandler createDelegate, Assembly mainAssembly)
		{
			if(type.IsArray)
				return null;

			if(createDelegate != null)
			{
				CreateSerializedObjectEventArgs ea = new CreateSerializedObjectEventArgs(type, mainAssembly);
				createDelegate(null, ea);
				object obj = ea.Object;
				if(obj != null)
					return obj;
			}

			ConstructorInfo constructorInfo = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if(constructorInfo != null)
				return constructorInfo.Invoke(BindingFlags.Default, null, new object[0], null);

			if(type.GetInterface(typeof(IPersistable).FullName) == null)
				return null;

			throw new MissingMethodException("Empty constructor could not be found for type " +  type.FullName +
				" and it is required for serialization");
		}

		protected static string ResolveNamespace(string nameSpace)
		{
			return ReplaceComponentType(nameSpace);
		}

		protected static string ComponentType
		{
			get
			{
				return "WinForms";
			}
		}

		protected static bool IsBuiltInType(Type type)
		{
			return	type == typeof(string)	||
					type.IsPrimitive		||
					type == typeof(Color)	||
					type == typeof(Point);
		}

		/// <summary>
		/// Reads at most digits characters from pos and stops at the first non-digit, leaving pos
		/// on it; pos must stay within line. Example: "1F" in hex gives 1*16+15 = 31.
		/// </summary>
		private static int GetNextNumber(string line, ref int pos, int digits, bool hex)
		{
			int radix = hex ? 16 : 10;
			int sum = 0;
			for(int i=0; i<digits; ++i)
			{
				char ch = line[pos];

				if((ch>='0') && (ch<='9'))
					sum = sum*radix+(ch-'0');
				else if(hex && (ch>='A') && (ch<='F'))
					sum = sum*radix+(ch-'A'+10);
				else if(hex && (ch>='a') && (ch<='f'))
					sum = sum*radix+(ch-'a'+10);
				else
					break;

				++pos;
			}
			return sum;
		}

		/// <summary>
		/// Keeps the text before the first comma, so "System.Drawing, Culture=neutral" gives
		/// "System.Drawing".
		/// </summary>
		private static string GetType(string type)
		{
			int n = type.IndexOf(',');
			return n == -1 ? type : type.Substring(0, n);
		}

		public static Font DefaultFont()
		{
			return new Font(DefaultFontName, 8, FontStyle.Regular);
		}

		/// <summary>
		/// Static and created on first read, so all instances share the same converter objects.
		/// </summary>
		protected static PointConverter PointConverter
		{
			get {return m_PointConverter ?? (m_PointConverter = new PointConverter());}
		}
		protected static SizeConverter SizeConverter
		{
			get {return m_SizeConverter ?? (m_SizeConverter = new SizeConverter());}
		}
		protected static CultureInfoConverter CultureInfoConverter
		{
			get {return m_CultureInfoConverter ?? (m_CultureInfoConverter = new CultureInfoConverter());}
		}

		/// <summary>
		/// "#RRGGBB" takes alpha 255 and "#AARRGGBB" reads alpha first, so "#80FF0000" gives a=128,
		/// r=255, g=0, b=0; any other length after '#' gives Black. Text without '#' is passed
		/// untrimmed to Color.FromName.
		/// </summary>
		public static Color StringToColor(string s)
		{
			string text = s.Trim();
			if(text[0] == '#')
			{
				int length = text.Length - 1;
				int pos = 1;
				int a;
				if(length == 8)
					a = GetNextNumber(text, ref pos, 2, true);
				else if(length == 6)
					a = 255;
				else
					return Color.Black;

				int r = GetNextNumber(text, ref pos, 2, true);
				int g = GetNextNumber(text, ref pos, 2, true);
				int b = GetNextNumber(text, ref pos, 2, true);
				return Color.FromArgb(a, r, g, b);
			}
			return Color.FromName(s);
		}

		#endregion

		#region === ASSEMBLY HELPERS ===

		public static Assembly ResolveAssembly(string assemblyName)
		{
			return ResolveAssembly(ref assemblyName);
		}

		/// <summary>
		/// Writes the normalized name back through ref, so the instance overload can use it as the
		/// key for versions. The four framework names map to the assemblies of known types, names
		/// starting with "System.Data.Linq" are looked for among loaded assemblies, and any other
		/// name gives null.
		/// </summary>
		private static Assembly ResolveAssembly(ref string assemblyName)
		{
			assemblyName = GetType(assemblyName);
			assemblyName = ReplaceComponentType(assemblyName);

			switch(assemblyName)
			{
				case "mscorlib": return typeof(int).Assembly;
				case "System.Drawing": return typeof(System.Drawing.Color).Assembly;
				case "System": return typeof(System.ComponentModel.PropertyDescriptor).Assembly;
				case "System.Windows.Forms": return typeof(System.Windows.Forms.BorderStyle).Assembly;
			}

			if(assemblyName.StartsWith("System.Data.Linq"))
				return ResolveAssembly2(assemblyName);

			return null;
		}

		/// <summary>
		/// Returns the first loaded assembly whose simple name matches and that AssemblyAuthorizer
		/// accepts, or null.
		/// </summary>
		private static Assembly ResolveAssembly2(string assemblyName)
		{
			Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
			for(int i=0; i<assemblies.Length; ++i)
			{
				Assembly assembly = assemblies[i];
				if(assemblyName == GetType(assembly.FullName) && AssemblyAuthorizer.IsAuthorized(new AssemblyName(assembly.FullName)))
					return assembly;
			}
			return null;
		}

		/// <summary>
		/// Falls back to loading by name with the invariant culture. With matchAssembly, the
		/// version comes from the recorded versions or else DefaultAssemblyVersion. A
		/// FileLoadException is rethrown only if no matching loaded assembly is found.
		/// </summary>
		public Assembly ResolveAssembly(string assemblyName, bool matchAssembly)
		{
			Assembly assembly = ResolveAssembly(ref assemblyName);
			if(assembly != null)
				return assembly;

			AssemblyName name = new AssemblyName(assemblyName) { CultureInfo = CultureInfo.InvariantCulture };

			if(matchAssembly)
			{
				if(this.m_AssemblyVersions != null && this.m_AssemblyVersions.ContainsKey(assemblyName))
					name.Version = this.m_AssemblyVersions[assemblyName];
				else
					name.Version = DefaultAssemblyVersion;
			}

			try
			{
				return AssemblyAuthorizer.LoadAssembly(name);
			}
			catch(System.IO.FileLoadException)
			{
				Assembly resolved = ResolveAssembly2(assemblyName);
				if(resolved != null)
					return resolved;
				throw;
			}
		}

		/// <summary>
		/// Only the first prefix found is handled: the method returns after it even when the
		/// following segment is not a component type, so a name holding "ChartFX." is never checked
		/// for "SysaVo.". The segment runs from the end of the prefix to the next dot or the end of
		/// the name.
		/// </summary>
		public static string ReplaceComponentType(string name)
		{
			string[] replacedComponents = new string[2];
			replacedComponents[0] = "ChartFX.";
			replacedComponents[1] = "SysaVo.";

			for(int i=0; i<replacedComponents.Length; ++i)
			{
				string prefix = replacedComponents[i];
				// The prefix may sit anywhere in the name, not just at the start.
				// "Acme.SysaVo.WebForms.Chart" becomes "Acme.SysaVo.WinForms.Chart".
				int start = name.IndexOf(prefix);
				if(start < 0)
					continue;

				start += prefix.Length;
				int end = name.IndexOf('.', start);
				if(end < 0)
					end = name.Length;

				string prefix2 = name.Substring(start, end - start);
				if(Array.BinarySearch(m_componentTypes, prefix2) >= 0)
				{
					name = name.Remove(start, end-start);
					// ComponentType is always "WinForms", so a name that already says "WinForms"
					// comes back unchanged.
					name = name.Insert(start, ComponentType);
				}
				return name; 
			}
			return name;
		}
		#endregion
	}

	#endregion
}
