using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.Reporting.WinForms;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Security;

namespace ManagedReportingWrapper
{
	// define a enumeration type for the table indices
	enum DataTableType
	{
		/// <summary>
		/// Callers pass these values plus one. AddReportTable subtracts 1, so table type 1 becomes
		/// DatTableAml (0) and the DataTable is named "0".
		/// </summary>
		DatTableAml = 0,
		DatTableCel,
		DatTableArchive,
		DatTableOnline,
		DatTableRGMRecipes,
		DatTableRGMValues,
		DatTableBatchMR,
		DatTableBatchCR,
		DatTableBatchPhase,
		DatTableBatchTag,
		DatTableBatchChartImages,
		DatTableBatchTransition,
		DatTableBatchMtxCell,
		DatTableBatchAllocation,
		DatTableBatchPfcElement,
		DatTableBatchOpInstance,
		DatTableFilter,
		DatTableDummy,
	}

	/// <summary>
	/// This interface is used by either the reporting ITrend control or the ICanReportManager to interact with the .Net components.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch), System.Runtime.InteropServices.Guid("5394524E-642F-49f7-AF1D-00CC640C4624")]
	public interface IReportingWrapper
	{
		/// <summary>
		/// Description is not shown on Managed API, all is done by BATCH
		/// 
		/// </summary>
		/// <param name="strRepPath">Path to report XML.</param>
		/// <param name="bViewer">Set true for viewer.
		/// Set false for headless rendering.</param>
		/// <returns>0 = OK.</returns>
		int PrepareReport(string strRepPath, bool bViewer);

		/// <summary>
		/// Description for EventHostReport is not shown on Managed API, all is done by BATCH
		/// 
		/// </summary>
		/// <param name="iHwnd">Client window handle of the report viewer host.</param>
		/// <returns>
		/// true if successful,
		/// false if failed.
		/// </returns>
		bool HostReport(uint iHwnd);

		/// <summary>
		/// Description is not shown on Managed API, all is done by BATCH
		/// 
		/// </summary>
		/// <param name="bClear">zero for fast update
		/// nonzero for full update.</param>
		void BeginRefreshReport(bool bClear);

		/// <summary>
		/// Description is not shown on Managed API, all is done by BATCH
		/// 
		/// </summary>
		/// <param name="strRepPath">Path to report XML.</param>
		void ReloadReport(string strRepPath);

		/// <summary>
		/// Description is not shown on Managed API, all is done by BATCH
		/// 
		/// </summary>
		/// <param name="iTableType">Table type 1..n
		/// see enum DataTableType.</param>
		/// <param name="strTableName">DataTable.TableName
		/// must be unique.</param>
		/// <param name="oColumnDescription">Must be an instance of System.String[2,n]
		/// C: sColumnDescription = new string[n][2]
		/// [i][0] Name of column
		/// [i][1] Type of column, i.e. System.String.</param>
		/// <returns>
		/// true if successful,
		/// false if failed.
		/// </returns>
		bool AddReportTable(uint iTableType, string strTableName, object oColumnDescription);

		/// <summary>
		/// Description is not shown on Managed API, all is done by BATCH
		/// </summary>
		/// <param name="strTableName">Name of table.</param>
		/// <param name="oData">Must be an instance of System.Object[n]
		/// C: sData = object[n]
		/// [i] Data on respective column.</param>
		void AddTableRow(string strTableName, object oData);

		/// <summary>
		/// Description is not shown on Managed API, all is done by BATCH
		/// 
		/// </summary>
		void EndRefreshReport();

		/// <summary>
		/// Description is not shown on Managed API, all is done by BATCH
		/// 
		/// </summary>
		/// <param name="strExportPath">Path where the exported PDF file will be written to.</param>
		void AsyncExportReport(string strExportPath);

		/// <summary>
		/// Description is not shown on Managed API, all is done by BATCH
		/// </summary>
		/// <param name="uStartPage">First page to render (index 0..n-1).</param>
		/// <param name="uNumPages">Number of pages to render (up to n).</param>
		void AsyncRenderReport(uint uStartPage, uint uNumPages);

		/// <summary>
		/// Description is not shown on Managed API, all is done by BATCH
		/// 
		/// </summary>
		/// <returns>
		/// -1 if still rendering,
		/// -2 if rendering not yet started,
		/// 0 rendering done and unsuccessful,
		/// 1 rendering done and finished.</returns>
		int AsyncRenderingFinished();

		/// <summary>
		/// Description is not shown on Managed API, all is done by BATCH
		/// 
		/// </summary>
		/// <param name="strCaption">String containing the caption of the print job.</param>
		/// <param name="strDevice">String containing the print device name.</param>
		/// <param name="oDevMode">Opaque byte array containing the print device mode from a previous call
		/// to IPrinterProvider->GetDevMode().</param>
		/// <param name="nFirst">First page to print (-1 for all pages).</param>
		/// <param name="nLast">Last page (-1 for all pages).</param>
		void AsyncPrintPages(string strCaption, string strDevice, object oDevMode, int nFirst, int nLast);

		/// <summary>
		/// Description is not shown on Managed API, all is done by BATCH
		/// 
		/// </summary>
		/// <returns>
		/// -1 if still printing
		/// 0 printing done and unsuccessful
		/// 1 printing done and finished
		/// >1 index of printed page.
		/// </returns>
		int AsyncPrintingFinished();

		/// <summary>
		/// Description is not shown on Managed API, all is done by BATCH
		/// 
		/// </summary>
		/// <param name="uPageIndex">Index of rendered page (0..n-1!)</param>
		/// <returns>Opaque array containing the rendered page in EMF format.</returns>
		object FetchPage(uint uPageIndex);

		/// <summary>
		/// Description is not shown on Managed API, all is done by BATCH
		/// 
		/// </summary>
		void EndPages();

		/// <summary>
		/// Description is not shown on Managed API, all is done by BATCH
		/// 
		/// </summary>
		void Cleanup();

		////////////////////////////////////////////////////////////////////////////////////
		// added after implementation of all these...

		void ShowMessageBox(string strMessage);

		object GetData(string strFilter);
	}

	/// <summary>
	/// Types for notifications.
	/// </summary>
	public enum NetTroubleID
	{
		// no error at all
		NetSuccess = 00,

		// general .Net exception
		NetException = 10,
		// generic fail in class instantiation
		NetSystem,

		// specific exceptions
		NetIOFile,				// report file not found
		NetIODirectory,			// stuff dir not found				
		NetIO,					// some other IO problem
		NetSecurity,			// Rights to read the files missing
		NetFormat,				// bad infrastructure
		/// <summary>
		/// The values after NetException are implicit (NetSystem is 11, on up to NetProcessing at
		/// 17) and reach the client as plain ints. Inserting a member here renumbers every later
		/// code.
		/// </summary>
		NetProcessing,			// (Local)ProcessingExceptions thrown by .Net

		// messages from wrapper
		NetMessage = 100,

		// probably (not checked)
		NetDefinition,			// bad infrastructure

		NetDebug = 1000,
	}

	/// <summary>
	/// Event to be notified of problems when preparing the report to be shown.
	/// </summary>
	/// <param name="strMessage">Description of the problem.</param>
	/// <param name="nType">Type of the problem.</param>
	[GuidAttribute("875B7711-4758-4434-980C-EA3C79C035C1")]
	[ComVisible(true)]
	[InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
	public interface IReportingWrapperEvents
	{
        /// <summary>
        /// The COM event is bound by name, so this method must keep the name and parameter list of
        /// the OnRenderingTrouble event and of its delegate.
        /// </summary>
        void OnRenderingTrouble(string strMessage, Int32 nType);
	}

	/// <summary>
	/// The signature must match IReportingWrapperEvents.OnRenderingTrouble.
	/// </summary>
	public delegate void ReportingMessageDelegate(string strMessage, int nType);

	/// <summary>
	/// Managed, COM-enabled component.
	/// Gateway to Reporting services.
	/// </summary>
	[ComVisible(true)]
	[GuidAttribute("8CED2915-0566-4f62-81FF-B38821E2D066")]
	[ComSourceInterfaces(typeof(IReportingWrapperEvents), typeof(IReportingWrapper))]
	public class ManagedReportingWrapper : MarshalByRefObject, IReportingWrapper
	{
		public event ReportingMessageDelegate OnRenderingTrouble;
		private ReportForm cfReportForm = null;
		/// <summary>
		/// It is created in the constructor, so events are marshalled to the thread that built the
		/// wrapper. That thread must pump messages, or Invoke keeps waiting.
		/// </summary>
		private ThreadSwitch m_ThreadSwitch;

        public ManagedReportingWrapper()
        {
            m_ThreadSwitch = new ThreadSwitch();
        }
        /// <summary>
        /// Because the field is null again, a later PrepareReport builds a fresh ReportForm.
        /// </summary>
        public void Cleanup()
        {
            if(cfReportForm != null) {
                cfReportForm.Shutdown();
            }
			cfReportForm = null;
        }

        /// <summary>
        /// Invoke is synchronous. The calling thread, including a render or print thread, waits
        /// until the handlers on the creating thread return. With no subscribers nothing is raised.
        /// </summary>
        public void OnReportingTrouble_TS(string strMessage, Int32 nType) {
            m_ThreadSwitch.InvokeEventOnUIThread(
              OnRenderingTrouble, new object[] { strMessage, nType }
			);
        }

        /// <summary>
        /// Returns 1 when a form already exists, 0 for a new form and -1 when construction failed.
        /// On an existing form only the path is stored: nothing is reloaded and bViewer is ignored.
        /// SetNotifyer runs only after construction, so trouble the form reports from inside its
        /// constructor raises no event.
        /// </summary>
        public int PrepareReport(string strRepPath, bool bViewer) {
			if(cfReportForm != null) {
				// there had been a report before; just reload
				cfReportForm.SetReportPath(strRepPath);
				return 1;
			}

			try {
				cfReportForm = new ReportForm(strRepPath, bViewer);
			} 	catch (FileNotFoundException exNotFound) {
				OnReportingTrouble_TS(exNotFound.ToString(), (int)NetTroubleID.NetIOFile);
			}
			catch (Exception exNet) {
				OnReportingTrouble_TS(exNet.ToString(), (int)NetTroubleID.NetSystem);
			}

			if(cfReportForm == null) {
				return -1;
            }

            cfReportForm.SetNotifyer(this);
			return 0;
        }

        /// <summary>
        /// Requires a successful PrepareReport; with cfReportForm null the exception goes straight
        /// to the caller. Always returns true, whatever the Win32 calls report.
        /// </summary>
        public bool HostReport(uint iHwnd) {
			// The handle arrives as a 32-bit uint and is widened into an IntPtr.
			IntPtr pHost = new IntPtr(iHwnd);
			Rectangle rClient = new Rectangle();
			WinApi.GetClientRect(pHost, ref rClient);
			WinApi.SetParent(cfReportForm.Handle, pHost);
			// Fills the host's client area from its top-left corner. The size is taken once, so
			// later host resizes are not followed here.
			WinApi.MoveWindow(cfReportForm.Handle, 0, 0, rClient.Width, rClient.Height, true);
			return true;
        }

        public void BeginRefreshReport(bool bClear) {
			// With bClear false the existing rows stay, and later AddTableRow calls append to
			// them.
			if(bClear) {
				cfReportForm.ClearAllTables();
            }
        }

        public void ReloadReport(string strRepPath) {
			try {
				cfReportForm.ReloadReportPath(strRepPath);
			}
			catch (Exception exNet) {
				OnReportingTrouble_TS(exNet.ToString(), (int)NetTroubleID.NetSystem);
			}
        }

        public bool AddReportTable(
			uint iTableType, string strTableName, Object oColumnDescription) {
			try {
				// The COM array must arrive as a two-dimensional string array. Any other shape
				// fails the cast, is reported, and makes this return false.
				String[,] sColumnDescription = (String[,])oColumnDescription;
				// Converts the 1-based type to 0-based. The result only names the DataTable; for
				// example, 3 becomes "2".
				cfReportForm.AddTableDef(iTableType - 1, strTableName, sColumnDescription);
            }
			catch (Exception exNet) {
				OnReportingTrouble_TS(exNet.ToString(), (int)NetTroubleID.NetSystem);
				return false;
			}
			return true;
        }

        public void AddTableRow(String strTableName, Object oData) {
			try {
				cfReportForm.AddTableRow(strTableName, oData);
			}
			catch(Exception exNet) {
				OnReportingTrouble_TS(exNet.ToString(), (int)NetTroubleID.NetSystem);
			}
        }

        public void EndRefreshReport() {
			try {
				cfReportForm.RefreshReportView();
			}
			catch (Exception exNet) {
				OnReportingTrouble_TS(exNet.ToString(), (int)NetTroubleID.NetSystem);
			}
        }

        public void AsyncExportReport(string strExportPath) {
			try {
				cfReportForm.AsyncExportReport(strExportPath);
			}
			catch (Exception exNet) {
				OnReportingTrouble_TS(exNet.ToString(), (int)NetTroubleID.NetSystem);
			}
        }

        public void AsyncRenderReport(uint uStartPage, uint uNumPages) {
			try {
				cfReportForm.AsyncBeginRenderingEMF(uStartPage, uNumPages);
			}
			catch (Exception exNet) {
				OnReportingTrouble_TS(exNet.ToString(), (int)NetTroubleID.NetSystem);
			}
        }

        public int AsyncRenderingFinished() {
			try {
				return cfReportForm.AsyncRenderingFinished();
			}
			catch (Exception exNet) {
				OnReportingTrouble_TS(exNet.ToString(), (int)NetTroubleID.NetSystem);
			}
			// Also returned after an exception, so a failed poll looks like "rendering not yet
			// started".
			return -2;
        }

        public void AsyncPrintPages(string strCaption, string strDevice, object oDevMode,
			int nFirst, int nLast) {
			try {
				cfReportForm.AsyncBeginPrintEMF(strCaption, strDevice, oDevMode, nFirst, nLast);
			}
			catch (Exception exNet) {
				OnReportingTrouble_TS(exNet.ToString(), (int)NetTroubleID.NetSystem);
			}
        }

        public int AsyncPrintingFinished() {
			try {
				return cfReportForm.AsyncPrintingFinished();
			}
			catch (Exception exNet) {
				OnReportingTrouble_TS(exNet.ToString(), (int)NetTroubleID.NetSystem);
			}
			// After an exception this returns -1, which the caller reads as "still printing".
			return -1;
        }

        public Object FetchPage(uint uPageIndex) {
			// Stays null for an out-of-range index or after an exception.
			Object oResult = null;
			try {
				oResult = cfReportForm.FetchPageEMF(uPageIndex);
			}
			catch (Exception exNet) {
				OnReportingTrouble_TS(exNet.ToString(), (int)NetTroubleID.NetSystem);
			}

			return oResult;
        }

        /// <summary>
        /// There is no try here, so exceptions go to the COM caller.
        /// </summary>
        public void EndPages() {
			cfReportForm.EndRenderingEMF();
        }

		public void ShowMessageBox(string strMessage) {
			MessageBox.Show(strMessage);
		}

		public Object GetData(string strFilter) {
			string [] astrData =
				new string [] { "string1", "string2", "string3", "string4", };
			return astrData;
		}
    }

    /// <summary>
    /// A hidden, zero-sized form whose window handle gives Invoke a target on the thread that
    /// created it.
    /// </summary>
    public class ThreadSwitch : Form
    {
        public ThreadSwitch()
        {
            Init();
        }

        private void Init()
        {
            this.AccessibleDescription = "";
            this.Top = 0;
            this.Left = 0;
            this.Width = 0;
            this.Height = 0;

            this.FormBorderStyle = FormBorderStyle.None;
            this.MinimizeBox = false;

            this.Name = "ThreadSwitch";
            this.ShowInTaskbar = true;

            this.Visible = false;
            // Show then Hide forces the window handle to be created. Invoke throws
            // InvalidOperationException on a control that has no handle.
            Show();
            Hide();
        }

        /// <summary>
        /// Returns null when the event has no subscribers, otherwise the handler's return value.
        /// Blocks until the handler has run.
        /// </summary>
        public object InvokeEventOnUIThread(Delegate pEventHandlerInstance, object[] args)
        {
            if (pEventHandlerInstance != null)
                return Invoke(pEventHandlerInstance, args);
            return null;
        }

        /// <summary>
        /// The non-blocking variant; it also returns null when there are no subscribers.
        /// </summary>
        public IAsyncResult BeginInvokeEventOnUIThread(Delegate pEventHandlerInstance, object[] args)
        {
            if (pEventHandlerInstance != null)
                return BeginInvoke(pEventHandlerInstance, args);
            return null;
        }
    }
}
