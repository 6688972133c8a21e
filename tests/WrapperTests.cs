/*
 * Runs the wrapper through the same calls the BATCH host makes and checks its return values, its
 * output files and what it raises through OnRenderingTrouble. xUnit builds a new instance for each
 * test, so every test gets its own wrapper and trouble list, and Dispose ends each test with
 * Cleanup. Most tests follow the host's order: PrepareReport, then BeginRefreshReport with
 * AddReportTable and AddTableRow, then EndRefreshReport or an async export or render. The async
 * calls are checked by polling their Finished method while pumping messages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ManagedReportingWrapper;
using Xunit;

namespace ManagedReportingWrapper.Tests
{
	/// <summary>
	/// Calls ManagedReportingWrapper as the BATCH host does, with examples/ReportHost/Sample.rdlc
	/// (one DataSet, "Batches").
	/// </summary>
	public class WrapperTests : IDisposable
	{
		/// <summary>
		/// Resolved against the test assembly's directory, so Sample.rdlc has to be copied next to
		/// the built tests.
		/// </summary>
		private static readonly string s_strReport =
			Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sample.rdlc");
		private readonly ManagedReportingWrapper m_wrapper = new ManagedReportingWrapper();
		/// <summary>
		/// Each trouble keeps its id, its message and the managed id of the thread that raised it,
		/// so a test can check which thread the event arrived on.
		/// </summary>
		private readonly List<Tuple<NetTroubleID, string, int>> m_lTroubles = new List<Tuple<NetTroubleID, string, int>>();

		public WrapperTests() {
			m_wrapper.OnRenderingTrouble += (strMessage, nType) => m_lTroubles.Add(
				Tuple.Create((NetTroubleID)nType, strMessage, Thread.CurrentThread.ManagedThreadId));
		}

		public void Dispose() {
			m_wrapper.Cleanup();
		}

		/// <summary>
		/// The description is two rows of three: column names, then .NET type names. Refresh is
		/// left open so that each caller decides whether to end it or render.
		/// </summary>
		private void FillTable(string strTable) {
			m_wrapper.BeginRefreshReport(true);
			Assert.True(m_wrapper.AddReportTable(1, strTable, new string[,] {
				{ "Batch", "Recipe", "Start" }, { "System.String", "System.String", "System.DateTime" } }));
			m_wrapper.AddTableRow(strTable, new object[] { "B-1001", "Pale Ale", new DateTime(1970, 1, 1) });
			m_wrapper.AddTableRow(strTable, new object[] { "B-1002", "Stout", new DateTime(2026, 12, 10) });
		}

		/// <summary>
		/// Polls as the host does, pumping messages, until the answer is not -1.
		/// </summary>
		private static int Poll(Func<int> poll) {
			// At most 1000 tries 10 ms apart, about ten seconds. The assignment in the condition
			// stops the loop at the first answer that is not -1, and a timeout returns -1.
			int nResult = -1;
			for (int i = 0; i < 1000 && (nResult = poll()) == -1; i++) {
				// Lets anything posted to this thread's message queue run while the test waits.
				Application.DoEvents();
				Thread.Sleep(10);
			}
			return nResult;
		}

		private void AssertTrouble(NetTroubleID id, string strPart) {
			Assert.Contains(m_lTroubles, t => t.Item1 == id && t.Item2.Contains(strPart));
		}

		[Fact]
		public void PrepareReport_SecondCallReloadsOnly_CleanupStartsAfresh() {
			// The first call loads the report and gives 0. A second call on the same wrapper only
			// reloads and gives 1. After Cleanup the next call gives 0 again.
			Assert.Equal(0, m_wrapper.PrepareReport(s_strReport, false));
			Assert.Equal(1, m_wrapper.PrepareReport(s_strReport, false));
			m_wrapper.Cleanup();
			Assert.Equal(0, m_wrapper.PrepareReport(s_strReport, false));
			Assert.Empty(m_lTroubles);
		}

		[Fact]
		public void EndRefreshReport_ReportsDataSetWithoutTableAndTableWithoutDataSet() {
			m_wrapper.PrepareReport(s_strReport, false);
			// Sample.rdlc defines only the DataSet "Batches", so a table named "Phases" gives both
			// mismatch messages when refresh ends.
			FillTable("Phases");
			m_wrapper.EndRefreshReport();
			AssertTrouble(NetTroubleID.NetDefinition, "DataTable missing for DataSet:" + Environment.NewLine + "<Batches>");
			AssertTrouble(NetTroubleID.NetDefinition, "DataSet not used for DataTable:" + Environment.NewLine + "<Phases>");
		}

		[Fact]
		public void AddReportTable_RejectsBadDescription_AddTableRowIgnoresUnknownTable() {
			m_wrapper.PrepareReport(s_strReport, false);
			// A one-dimensional array where the two-row description is expected makes the call
			// return false and raise an InvalidCastException trouble. Since the table never got
			// added, the later row for it raises nothing.
			Assert.False(m_wrapper.AddReportTable(1, "Batches", new string[] { "Batch" }));
			AssertTrouble(NetTroubleID.NetSystem, "InvalidCastException");
			m_lTroubles.Clear();
			m_wrapper.AddTableRow("Batches", new object[] { "B-1001" });
			Assert.Empty(m_lTroubles);
		}

		[Fact]
		public void ReloadReport_MissingFileOrDirectory_IsReported() {
			m_wrapper.PrepareReport(s_strReport, false);
			// A missing file maps to NetIOFile. A path below a directory that does not exist maps
			// to NetIODirectory.
			m_wrapper.ReloadReport(s_strReport + ".missing");
			AssertTrouble(NetTroubleID.NetIOFile, "FileNotFoundException");
			m_wrapper.ReloadReport(Path.Combine(s_strReport + ".missing", "Sample.rdlc"));
			AssertTrouble(NetTroubleID.NetIODirectory, "DirectoryNotFoundException");
		}

		[Fact]
		public void AsyncExportReport_WritesPdfWithTheRows() {
			// A fresh GUID name keeps parallel or repeated runs from sharing a file.
			string strPdf = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
			m_wrapper.PrepareReport(s_strReport, false);
			FillTable("Batches");
			m_wrapper.AsyncExportReport(strPdf);
			Assert.Equal(1, Poll(m_wrapper.AsyncRenderingFinished));
			string strText = File.ReadAllText(strPdf);
			File.Delete(strPdf);
			Assert.StartsWith("%PDF", strText);
			// The stub joins cells with two spaces and converts them with the invariant culture,
			// so the DateTime appears as MM/dd/yyyy HH:mm:ss inside a PDF string.
			Assert.Contains("(B-1002  Stout  12/10/2026 00:00:00)", strText);
			// a year-1970 DateTime stands for no value
			Assert.Contains("(B-1001  Pale Ale  )", strText);
			Assert.Empty(m_lTroubles);
		}

		[Fact]
		public void AsyncExportReport_WithoutData_FailsAndTellsTheHostOnItsThread() {
			m_wrapper.PrepareReport(s_strReport, false);
			// No table is added, so "Batches" has no data source, and rendering fails with a
			// message that quotes the name. Poll then returns 0.
			m_wrapper.BeginRefreshReport(true);
			m_wrapper.AsyncExportReport(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf"));
			Assert.Equal(0, Poll(m_wrapper.AsyncRenderingFinished));
			AssertTrouble(NetTroubleID.NetProcessing, "'Batches'");
			// Every trouble must arrive on the test thread, even though the export runs
			// asynchronously.
			Assert.All(m_lTroubles, t => Assert.Equal(Thread.CurrentThread.ManagedThreadId, t.Item3));
		}

		private void RenderPages() {
			m_wrapper.PrepareReport(s_strReport, false);
			FillTable("Batches");
			m_wrapper.AsyncRenderReport(0, 1);
			Assert.Equal(1, Poll(m_wrapper.AsyncRenderingFinished));
		}

		[Fact]
		public void AsyncRenderReport_FetchPageGivesEmfPages() {
			RenderPages();
			byte[] page = (byte[])m_wrapper.FetchPage(0);
			// An EMF header record carries the " EMF" signature at byte 40. The data name plus two
			// rows is three lines, well under the stub's 50 a page, so there is no second page.
			Assert.Equal(" EMF", System.Text.Encoding.ASCII.GetString(page, 40, 4));
			Assert.Null(m_wrapper.FetchPage(1));
			m_wrapper.EndPages();
			Assert.Empty(m_lTroubles);
		}

		[Fact]
		public void AsyncPrintPages_FailsHereAndTellsTheHost() {
			RenderPages();
			m_wrapper.AsyncPrintPages("Batches", "", new byte[0], -1, -1);
			// Mono has no PrinterSettings.GetHdevmode()
			Assert.Equal(0, Poll(m_wrapper.AsyncPrintingFinished));
			AssertTrouble(NetTroubleID.NetSystem, "NotImplementedException");
		}

		[Fact]
		public void HostReport_PutsTheViewerIntoTheHostsClientArea() {
			using (Form form = new Form { Width = 500, Height = 300 }) {
				form.Show();
				Assert.Equal(0, m_wrapper.PrepareReport(s_strReport, true));
				Assert.True(m_wrapper.HostReport((uint)form.Handle.ToInt64()));
				FillTable("Batches");
				m_wrapper.EndRefreshReport();
				// About 200 ms of message pumping, so the viewer can be shown and sized before it
				// is measured.
				for (int i = 0; i < 20; i++) {
					Application.DoEvents();
					Thread.Sleep(10);
				}
				Assert.Empty(m_lTroubles);

				// Reads the private field cfReportForm by reflection, so renaming that field
				// breaks this test.
				Control viewer = (Control)typeof(ManagedReportingWrapper)
					.GetField("cfReportForm", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m_wrapper);
				Rectangle rHost = new Rectangle(), rViewer = new Rectangle();
				WinApi.GetClientRect(form.Handle, ref rHost);
				WinApi.GetClientRect(viewer.Handle, ref rViewer);
				Assert.Equal(rHost, rViewer);
				Assert.Equal(rHost.Size, viewer.Size);
				// SetParent returns the previous parent. Setting the form again therefore proves
				// the viewer was already the form's child, without moving it.
				Assert.Equal(form.Handle, WinApi.SetParent(viewer.Handle, form.Handle));
			}
		}

		[Fact]
		public void ShowMessageBox_ShowsTheText() {
			string strShown = null;
			// The message box is modal, so ShowMessageBox blocks. The timer fires inside the box's
			// own message loop, reads its text and closes it, which lets the call return.
			using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 }) {
				timer.Tick += (sender, e) => {
					Form box = Application.OpenForms.Cast<Form>().Last();
					// Mono's message box draws its text itself
					strShown = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
					box.Close();
				};
				timer.Start();
				m_wrapper.ShowMessageBox("Batch B-1001 done");
			}
			Assert.Contains("Batch B-1001 done", strShown);
		}

		[Fact]
		public void GetData_ReturnsTheStrings() {
			// With an empty argument, GetData is expected to give exactly these four strings in
			// this order.
			Assert.Equal(new[] { "string1", "string2", "string3", "string4" }, (string[])m_wrapper.GetData(""));
		}
	}
}
