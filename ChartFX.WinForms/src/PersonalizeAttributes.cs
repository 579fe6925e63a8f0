using System;
using System.IO;
using System.ComponentModel;
using ChartFX.WinForms.Internal;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms
{
	/// <summary>
	/// Lets the end user keep the changes made to a chart: Save stores the chart's settings for
	/// the current user, Load applies them again (automatically on the first paint with AutoLoad),
	/// and RestoreDefault goes back to the settings the chart had before the user changed it.
	/// </summary>
	public sealed class PersonalizeAttributes : PersistableSettings, IDisposable
	{
		private const int EnabledIndex = 0;
		private const int AutoLoadIndex = 1;
		private const int AutoSaveIndex = 2;
		private const int EnableRestoreIndex = 3;
		private const int NameIndex = 4;

		private Chart chart;
		private byte[] defaultState;
		private bool loading;

		internal PersonalizeAttributes(Chart chart)
			: base(new string[] { "Enabled", "AutoLoad", "AutoSave", "EnableRestore", "Name" },
				new Type[] { typeof(bool), typeof(bool), typeof(bool), typeof(bool), typeof(string) },
				new object[] { true, false, false, true, null })
		{
			this.chart = chart;
		}

		/// <summary>Gets or sets whether the user may save and load personalized settings.</summary>
		[DefaultValue(true)]
		public bool Enabled
		{
			get { return GetValue<bool>(EnabledIndex); }
			set { SetValue(EnabledIndex, value, RepaintFlags.CommandsOther); }
		}

		/// <summary>Gets or sets whether saved settings are applied when the chart first shows.</summary>
		[DefaultValue(false)]
		public bool AutoLoad
		{
			get { return GetValue<bool>(AutoLoadIndex); }
			set { SetValue(AutoLoadIndex, value, RepaintFlags.None); }
		}

		/// <summary>Gets or sets whether the settings are saved when the chart is disposed.</summary>
		[DefaultValue(false)]
		public bool AutoSave
		{
			get { return GetValue<bool>(AutoSaveIndex); }
			set { SetValue(AutoSaveIndex, value, RepaintFlags.None); }
		}

		/// <summary>Gets or sets whether the settings before the first user change are kept so
		/// they can be restored.</summary>
		[DefaultValue(true)]
		public bool EnableRestore
		{
			get { return GetValue<bool>(EnableRestoreIndex); }
			set { SetValue(EnableRestoreIndex, value, RepaintFlags.CommandsOther); }
		}

		/// <summary>Gets or sets the name the settings are stored under (default: the chart's id).</summary>
		[DefaultValue(null)]
		public string Name
		{
			get { return GetValue<string>(NameIndex); }
			set { SetValue(NameIndex, value, RepaintFlags.None); }
		}

		/// <summary>True when default settings were kept and can be restored.</summary>
		[Browsable(false)]
		public bool CanRestore
		{
			get { return defaultState != null; }
		}

		internal bool IsLoading
		{
			get { return loading; }
		}

		internal void AttachChart(Chart chart)
		{
			this.chart = chart;
		}

		internal void SetLoading(bool loading)
		{
			this.loading = loading;
		}

		/// <summary>Keeps the chart's current settings as the ones RestoreDefault goes back to.</summary>
		internal void SetAsDefault()
		{
			if (chart == null)
				return;
			using (MemoryStream stream = new MemoryStream())
			{
				chart.Export(FileFormat.BinaryTemplate, stream);
				defaultState = stream.ToArray();
			}
		}

		/// <summary>Applies the settings kept by SetAsDefault again.</summary>
		public void RestoreDefault()
		{
			if (chart == null || defaultState == null)
				return;
			using (MemoryStream stream = new MemoryStream(defaultState, false))
				chart.Import(FileFormat.BinaryTemplate, stream);
		}

		/// <summary>The file the settings of this chart are stored in for the current user.</summary>
		private string GetStoragePath()
		{
			string name = Name;
			if (string.IsNullOrEmpty(name))
				name = chart == null ? "Chart" : chart.ClientID;
			foreach (char c in Path.GetInvalidFileNameChars())
				name = name.Replace(c, '_');
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ChartFX.WinForms");
			return Path.Combine(folder, name + ".cfx");
		}

		/// <summary>Stores the chart's settings for the current user.</summary>
		public void Save()
		{
			if (chart == null || !Enabled)
				return;
			string path = GetStoragePath();
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (FileStream stream = File.Create(path))
				chart.Export(FileFormat.BinaryTemplate, stream);
		}

		/// <summary>Applies the settings stored for the current user, if any.</summary>
		public void Load()
		{
			try
			{
				if (chart == null || !Enabled)
					return;
				string path = GetStoragePath();
				if (!File.Exists(path))
					return;
				using (FileStream stream = File.OpenRead(path))
					chart.Import(FileFormat.BinaryTemplate, stream);
			}
			finally
			{
				loading = false;
			}
		}

		/// <summary>Removes the settings stored for the current user.</summary>
		public void Delete()
		{
			string path = GetStoragePath();
			if (File.Exists(path))
				File.Delete(path);
		}

		public void Dispose()
		{
			if (AutoSave && chart != null && !chart.IsDisposed)
			{
				try
				{
					Save();
				}
				catch (IOException)
				{
				}
			}
			chart = null;
		}
	}
}
