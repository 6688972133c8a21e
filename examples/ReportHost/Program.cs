// Plays the part of the BATCH host, which is not here: a form that hosts the report viewer
// and fills it with a small sample table. Argument: the report's path (Sample.rdlc).
using System;
using System.Windows.Forms;
using ManagedReportingWrapper;

static class Program
{
	[STAThread]
	static void Main(string[] args) {
		Form form = new Form { Text = "ReportHost", Width = 640, Height = 400 };
		var wrapper = new ManagedReportingWrapper.ManagedReportingWrapper();
		wrapper.OnRenderingTrouble += (strMessage, nType) =>
			Console.WriteLine((NetTroubleID)nType + ": " + strMessage);

		wrapper.PrepareReport(args[0], true);
		// HostReport takes the window handle as a 32-bit unsigned value, so the cast keeps only
		// the handle's low bits.
		wrapper.HostReport((uint)form.Handle.ToInt64());
		wrapper.BeginRefreshReport(true);
		wrapper.AddReportTable(1, "Batches",
			new string[,] { { "Batch", "Recipe", "Amount" }, { "System.String", "System.String", "System.Double" } });
		wrapper.AddTableRow("Batches", new object[] { "B-1001", "Pale Ale", 1200.5 });
		wrapper.AddTableRow("Batches", new object[] { "B-1002", "Stout", 980.0 });
		wrapper.AddTableRow("Batches", new object[] { "B-1003", "Lager", 1500.25 });
		wrapper.EndRefreshReport();

		Application.Run(form);
		// This runs only after the form is closed, because Application.Run blocks until then.
		wrapper.Cleanup();
	}
}
