using System;
using System.Drawing;
using System.Windows.Forms;
using SysaVo.WinForms.Internal;

namespace ChartFX.WinForms.Internal.UI
{
	/// <summary>
	/// Shown when the notice painted on an unlicensed chart is clicked: the license state of the
	/// chart (its notice) with a button to go to the product's page and one to close.
	/// </summary>
	internal sealed class LicenseDialog : Form
	{
		private bool upgradeSelected;

		internal LicenseDialog(Chart chart)
		{
			Text = Chart.GetResourceString("ProductName") ?? "Chart";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(360, 140);

			string notice = null;
			if (chart != null && chart.License != null)
				notice = chart.License.GetNotice();
			Label message = new Label();
			message.Text = notice ?? string.Empty;
			message.SetBounds(12, 12, 336, 80);
			Controls.Add(message);

			Button upgrade = new Button();
			upgrade.Text = ((IStringAmbient)chart).GetStringFromTable("Upgrade") ?? "Upgrade";
			upgrade.SetBounds(172, 104, 84, 24);
			upgrade.Click += delegate
			{
				upgradeSelected = true;
				DialogResult = DialogResult.OK;
			};
			Controls.Add(upgrade);

			Button close = new Button();
			close.Text = ((IStringAmbient)chart).GetStringFromTable("Close") ?? "Close";
			close.SetBounds(264, 104, 84, 24);
			close.DialogResult = DialogResult.Cancel;
			Controls.Add(close);
			CancelButton = close;
		}

		/// <summary>True when the user chose to go to the product's page.</summary>
		internal bool UpgradeSelected
		{
			get { return upgradeSelected; }
		}
	}
}
