/*
 * Holds the settings for one extension as a mutable property bag. It stores a version, a name,
 * action text, wizard page text, a string-to-string action map and bit flags, and returns each
 * exactly as set, with no checks.
 */
using System;
using System.Collections.Specialized;

namespace ChartFX.WinForms.Internal {
	public class ExtensionInfo {
		private short version;
		private string name;
		private string action;
		private string wizardPages;
		private StringDictionary actionMap;
		private Flag flags;

		/// <summary>
		/// Flags lets values be combined bitwise, and 0x1 is the only bit defined.
		/// </summary>
		[Flags]
		public enum Flag {
			NoDesignTimeSerializeSeries = 0x1
		}

		public short Version {
			get {
				return this.version;
			}
			set {
				this.version = value;
			}
		}

		public string Name {
			get {
				return this.name;
			}
			set {
				this.name = value;
			}
		}

		public string ActionText {
			get {
				return this.action;
			}
			set {
				this.action = value;
			}
		}

		public string WizardPages {
			get {
				return this.wizardPages;
			}
			set {
				this.wizardPages = value;
			}
		}

		public StringDictionary ActionMap {
			get {
				return this.actionMap;
			}
			set {
				this.actionMap = value;
			}
		}

		public Flag Flags {
			get {
				return this.flags;
			}
			set {
				this.flags = value;
			}
		}
	}
}
