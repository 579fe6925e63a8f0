/*
 * Loads border images, icons and packed binary records from .NET resources. A ResourceStore reads
 * one resource set, which comes either from a named .resources file or from a ResourceManager in
 * this assembly. ResolveSources turns a qualifier string into either one derived store or a
 * CompositeResources chain of them. The chain answers image and icon lookups from the first source
 * that has the item, and sends every other call to its first source. Record data is read in a
 * fixed order: Contains opens a named record, GetLevel and GetName then read from it in sequence,
 * and Reset closes it.
 */
using System;
using System.Resources;
using System.Drawing;
using System.IO;
using System.Collections;
using System.Drawing.Imaging;
using System.Text;
using System.Threading;
using System.Reflection;

namespace ChartFX.WinForms.Adornments {

	/// <summary>
	/// Initialize stores the target and creates a new Mutex, and leaves BorderKind at its default
	/// value.
	/// </summary>
	internal struct RenderState {
		public void Initialize(Adornment target) {
			this.Target = target;
			this.SyncLock = new Mutex();
		}
		internal Adornment Target;
		internal ImageBorderType BorderKind;
		internal Mutex SyncLock;
	}

	internal interface IBorderStyleSource : IDisposable  {
		Icon GetIcon(String name);
		Image GetImage(String name);
		int GetLevel();
		String GetName();
		bool Contains(String name);
		void Reset();
		string Format(String baseName, String fileName, String extension, FillFlags flags);
		IBorderStyleSource Derive(String qualifier);
	}

	//
	// Resource file chain of responsibility.
	//
	internal sealed class CompositeResources : IBorderStyleSource {
		/// <summary>
		/// Sources are searched in the order they were added, so an earlier source overrides a
		/// later one.
		/// </summary>
		private ArrayList cascade;

		public CompositeResources() {
			cascade = new ArrayList();
		}

		internal void AddSource(IBorderStyleSource image) {
			cascade.Add(image);
		}

		public Icon GetIcon(String name) {
			Icon icon = null;
			Icon answer = null;

			// The first source that returns a non-null icon wins; an empty chain, or one where no
			// source has the name, yields null.
			foreach (IBorderStyleSource node in cascade) {
				icon = node.GetIcon(name);
				if (icon != null) {
					answer = icon;
					break;
				}
			}
			return answer;
		}

		Icon IBorderStyleSource.GetIcon(String name) {
			return GetIcon(name);
		}

		public Image GetImage(String name) {
			Image image = null;
			Image answer = null;

			foreach (IBorderStyleSource node in cascade) {
				image = node.GetImage(name);
				if (image != null) {
					answer = image;
					break;
				}
			}
			return answer;
		}

		/// <summary>
		/// Returns the first source's GetLevel; like the other single-source members below, it
		/// throws ArgumentOutOfRangeException when no source was added.
		/// </summary>
		public int ReadInt16() {
			return ((IBorderStyleSource)cascade[0]).GetLevel();
		}

		int IBorderStyleSource.GetLevel() {
			return ReadInt16();
		}

		public String GetName() {
			return ((IBorderStyleSource)cascade[0]).GetName();
		}

		public bool Contains(String name) {
			return ((IBorderStyleSource)cascade[0]).Contains(name);
		}

		public void Reset() {
			((IBorderStyleSource)cascade[0]).Reset();
		}

		public string Format(String baseFileName, String fileName, String extension, FillFlags flags) {
			return ((IBorderStyleSource)cascade[0]).Format(baseFileName, fileName, extension, flags);
		}

		public IBorderStyleSource Derive(String qualifier) {
			return ((IBorderStyleSource)cascade[0]).Derive(qualifier);
		}

		/// <summary>
		/// Disposes every source in the chain, so the chain owns the sources added to it.
		/// </summary>
		public void Dispose() {
			foreach (IBorderStyleSource node in cascade) {
				node.Dispose();
			}
		}
	};

	//
	// Resource file based source.
	//
    internal sealed class ResourceStore : IBorderStyleSource {
		internal const String ResourcePrefix = "Res.";

		/// <summary>
		/// Reader over the record most recently opened by Derive(string); it is null until then and
		/// again after Reset.
		/// </summary>
		BinaryReader binStream;
		ResourceManager resManager;
		ResourceSet resSet;
		byte[] streamBuffer = null;
		String resourceDir;

		public ResourceStore(String resourceDir, String resourcePart) {
			this.resourceDir = resourceDir;
			// With no directory, resourcePart is opened as a .resources file and resManager stays
			// null, which later stops Contains(qualifier) from deriving stores.
			if (this.resourceDir == null) {
				resSet = new ResourceSet(resourcePart);
			}
			else {
				resManager = ResourceHelper.CreateResourceManager(this.resourceDir + resourcePart);
				// Uses the invariant culture, creating the set if needed and falling back to
				// parent cultures.
				resSet = resManager.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, true);
			}
		}

		public Icon GetIcon(String name) {
			// The lookup ignores case, and a missing name gives null.
			return (Icon)resSet.GetObject(name, true);
		}

		Icon IBorderStyleSource.GetIcon(String name) {
			return GetIcon(name);
		}

		public Image GetImage(String name) {
			return (Image)resSet.GetObject(name, true);
		}

		Image IBorderStyleSource.GetImage(String name) {
			return GetImage(name);
		}

		/// <summary>
		/// Reads the next two bytes of the open record, so calls must follow the order the record
		/// was written in.
		/// </summary>
		public int ReadInt16() {
			return binStream.ReadInt16();
		}

		int IBorderStyleSource.GetLevel() {
			return ReadInt16();
		}

		public String GetName() {
			return binStream.ReadString();
		}

		/// <summary>
		/// Decodes the named base64 string resource and opens it as the record for later reads; if
		/// the name is missing it returns false and leaves any earlier reader in place.
		/// </summary>
		public bool Derive(String name) {
			String base64 = (String)resSet.GetObject(name, true);
			if (base64 == null)
				return false;
			streamBuffer = System.Convert.FromBase64String(base64);
			MemoryStream ws = new MemoryStream(streamBuffer, false);
			binStream = new BinaryReader(ws);
			return true;
		}

		bool IBorderStyleSource.Contains(String name) {
			return Derive(name);
		}
		public void Reset() {
			if (binStream != null) {
				binStream.Close();
				binStream = null;
			}
		}

		/// <summary>
		/// Example: with baseFileName "skins\a.bin", fileName "Frame01.png", the Read bit set and a
		/// null extension, the result is "skins\Frame{0:d2}.png", a format string whose item pads a
		/// number to two digits.
		/// </summary>
		public String Format(String baseFileName, String fileName, String extension, FillFlags flags) {
			String plainBase = Path.GetFileNameWithoutExtension(fileName);
			StringBuilder sb = new StringBuilder(128);
			String baseDir = Path.GetDirectoryName(baseFileName);
			if (baseDir != null && baseDir.Length != 0) {
				sb.Append(baseDir);
				sb.Append(Path.DirectorySeparatorChar);
			}
			sb.Append(plainBase);

			// The trailing "01" is dropped unless the Write bit is set, so the numbered
			// placeholder can take its place.
			if ((flags & FillFlags.Write) == 0 && plainBase.EndsWith("01"))
				sb.Length -= 2;
			if ((flags & FillFlags.Read) != 0)
				sb.Append("{0:d2}");

			if (extension == null)
				sb.Append(Path.GetExtension(fileName));
			else
				sb.Append(extension);
			return sb.ToString();
		}

		/// <summary>
		/// Example: "..\Borders\x.res" has the directory "..\Borders", which loses its "..\" and
		/// opens a store on resourceDir + "Borders".
		/// </summary>
		public IBorderStyleSource Contains(String qualifier) {
			if (qualifier == ".")
				return this;

			if (resManager == null)
				return null;

			String prefix = Path.GetDirectoryName(qualifier);

			if (prefix.StartsWith("..\\"))
				prefix = prefix.Substring(3);

			return new ResourceStore(this.resourceDir, prefix);
		}

		IBorderStyleSource IBorderStyleSource.Derive(String qualifier) {
			return this.Contains(qualifier);
		}

		/// <summary>
		/// Closes any open record first, then drops the manager and disposes the resource set.
		/// </summary>
		public void Dispose() {
			this.Reset();
			this.resManager = null;
			if (resSet != null) {
				this.resSet.Dispose();
				resSet = null;
			}
		}
	};

	//
	// Resource helpers.
	//
	internal sealed class ResourceHelper {

		internal static String GetQualifiedName(String subDirectory) {
			// The enum value is used only to get its namespace, which prefixes the resource name.
			ImageBorderType test = ImageBorderType.Embed;
			Type t = test.GetType();
			return t.Namespace + "." + subDirectory;
		}

		internal static ResourceManager CreateResourceManager(string subDirectory) {
			return new ResourceManager(GetQualifiedName(subDirectory), typeof(ResourceHelper).Assembly);
		}

		//
		// A ';' delineated string of supported resources.
		//
		internal static IBorderStyleSource ResolveSources(IBorderStyleSource defaultManager, String qualifier) {
			if (qualifier == null)
				return defaultManager;

			if (qualifier.Length == 0)
				return defaultManager;

			// A qualifier without a leading ';' names one source and is derived directly, with no
			// chain.
			if (qualifier[0] != ';')
				return defaultManager.Derive(qualifier);

			CompositeResources combinedManager = new CompositeResources();
			int l = qualifier.Length;

			// Example: ";a;b" derives "a" and then "b"; a trailing ';' ends the loop once the
			// position reaches the end of the string.
			for (int rscPosition = 1; rscPosition < l;) {
				int rscEnd = qualifier.IndexOf(';', rscPosition);
				int len = (rscEnd == -1) ? l - rscPosition : rscEnd - rscPosition;
				String valuePart = qualifier.Substring(rscPosition, len);
				// A null from Derive is skipped.
				IBorderStyleSource derived = defaultManager.Derive(valuePart);
				if (derived != null)
					combinedManager.AddSource(derived);
				if (rscEnd == -1)
					break;
				rscPosition = rscEnd + 1;
			}

			return combinedManager;
		}
	};
}
