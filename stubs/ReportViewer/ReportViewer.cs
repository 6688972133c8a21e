// Stands in for Microsoft's ReportViewer, which is not served here (see README.md):
// a control that shows the lines that its LocalReport renders.
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
	public class ReportViewer : UserControl
	{
		private readonly TextBox m_text = new TextBox {
			Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill
		};

		public ReportViewer() {
			LocalReport = new LocalReport();
			Controls.Add(m_text);
		}

		public LocalReport LocalReport { get; private set; }
		/// <summary>
		/// These flags change nothing in this stub; in ReportViewer they show or hide the toolbar
		/// buttons.
		/// </summary>
		public bool ShowPrintButton { get; set; }
		public bool ShowExportButton { get; set; }
		public bool ShowStopButton { get; set; }
		public bool ShowBackButton { get; set; }
		public bool ShowRefreshButton { get; set; }

		public void RefreshReport() {
			m_text.Lines = LocalReport.RenderLines().ToArray();
		}

		public void Reset() {
			LocalReport = new LocalReport();
			m_text.Clear();
		}
	}
}
