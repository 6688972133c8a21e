using System.Collections.Generic;
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.Reporting.WinForms;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Security;

namespace ManagedReportingWrapper
{
	/// <summary>
	/// Form to show in ICanReport viewer.
	/// </summary>
	public partial class ReportForm : UserControl
	{
		private System.ComponentModel.IContainer m_components;
		private Microsoft.Reporting.WinForms.ReportViewer m_reportViewer1;
		private Microsoft.Reporting.WinForms.LocalReport m_lr;
		private bool m_bViewer;
		private ManagedReportingWrapper m_netWrapper;
		private string m_strReportPath;
		private Dictionary<String, DataTable> m_mapDataTables;
		private IList<MemoryStream> m_lMemStreams;
		private string m_strPDF;
		private int m_iRenderingFinished;
		private string m_strCaption;
		private string m_strPrinterName;
		private byte[] m_arrDeviceMode;
		private int m_iCurrentPage;
		private int m_iLastPage;

		/// <summary>
		/// Only this constructor starts at -1. The two-argument one leaves m_iRenderingFinished at
		/// 0, so polling before any rendering reports "finished unsuccessful".
		/// </summary>
		public ReportForm() : this("", true) {
			m_iRenderingFinished = -1;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="strNewReportPath">Path to report XML. May be empty here.</param>
		/// <param name="bViewer">Set true for viewer.
		/// Set false for batch rendering.</param>
		public ReportForm(string strNewReportPath, bool bViewer)
		{
			m_strReportPath = strNewReportPath;
			m_bViewer = bViewer;
			m_netWrapper = null;

            this.Load += new System.EventHandler(this.LoadReport);

			// Must run after m_bViewer and m_strReportPath are set. Headless mode loads the
			// definition from that path right away; viewer mode waits for the Load event.
			InitializeComponent();
		}

		/// <summary>
		/// Clear out the data in all tables to fill up with new stuff afterwards.
		/// </summary>
		public void ClearAllTables()
		{
			// Clear removes rows only; the columns and the ReportDataSource registration stay.
			foreach (DataTable dt in m_mapDataTables.Values) {
				if (dt != null) {
					dt.Clear();
				}
			}
		}
		/// <summary>
		/// Called before closing the report. 
		/// </summary>
        public void Shutdown()
        {
            // Each block has its own try, so the viewer is still reset after a failure on the
            // local report. Data is cleared and sources are detached before Dispose.
            if (m_lr != null) {
                try {
                    foreach(ReportDataSource rds in m_lr.DataSources) {
                        if(rds != null) {
                            DataTable dt = (DataTable)rds.Value;
                            if(dt != null) {
                                dt.Clear();
                            }
                        }
                    }
                    m_lr.DataSources.Clear();

                    m_lr.Dispose();
                    m_lr = null;
                }
                catch(Exception exNet) {
				    NotifyWrapper(exNet.ToString(), NetTroubleID.NetSystem);
                }
            }

            if (m_reportViewer1 != null) {
                try {
                    m_reportViewer1.Reset();
				    m_reportViewer1.Parent = null;
                    m_reportViewer1.Dispose();
                    m_reportViewer1 = null;
                }
                catch(Exception exNet) {
				    NotifyWrapper(exNet.ToString(), NetTroubleID.NetSystem);
                }
            }
        }

        /// <summary>
        /// Connecting object needed to inform the BATCH client.
        /// </summary>
        /// <param name="newWrapper">Proxy object implementing .Net event.</param>
		public void SetNotifyer(ManagedReportingWrapper newWrapper) {
			m_netWrapper = newWrapper;
		}

        /// <summary>
        /// Notify the BATCH client of a problem with the .Net objects.
        /// </summary>
        /// <param name="strNotification">String with the problem description.</param>
        /// <param name="iType">Type of exception.</param>
		public void NotifyWrapper(string strNotification, NetTroubleID iType) {
			if (m_netWrapper != null) {
				m_netWrapper.OnReportingTrouble_TS(strNotification, (int)iType);
			}
		}

		/// <summary>
		/// Setter.
		/// </summary>
		/// <param name="strNewReportPath">Same as in constructor.</param>
		public void SetReportPath(string strNewReportPath) {
			// Stores the path only. It is read on the next Load event or ReloadReportPath.
			m_strReportPath = strNewReportPath;
		}

		/// <summary>
		/// Setter and report def loader.
		/// </summary>
		/// <param name="strNewReportPath">Same as in constructor.</param>
		public void ReloadReportPath(string strNewReportPath) {
			m_strReportPath = strNewReportPath;
			LoadReportDefinition();
		}

		/// <summary>
		/// Load report definition and remember this report is the rendering target.
		/// </summary>
		private void LoadReportDefinition() {
			try {
				// FileNotFoundException and DirectoryNotFoundException derive from IOException, so
				// their catches must stay before it.
				m_lr.LoadReportDefinition(new StreamReader(m_strReportPath));
			}
			catch (FileNotFoundException exIoFile) {
				NotifyWrapper(exIoFile.ToString(), NetTroubleID.NetIOFile);
			}
			catch (DirectoryNotFoundException exIoDirectory) {
				NotifyWrapper(exIoDirectory.ToString(), NetTroubleID.NetIODirectory);
			}
			catch (System.IO.IOException exIO) {
				NotifyWrapper(exIO.ToString(), NetTroubleID.NetIO);
			}
			catch (Exception exNet) {
				NotifyWrapper(exNet.ToString(), NetTroubleID.NetSystem);
			}
		}

		/// <summary>
		/// Interaction with model part; called from wrapper when report is finished.
		/// </summary>
		public void RefreshReportView() {
			bool isReadyForRendering = false;
			try {
				isReadyForRendering = m_lr.IsReadyForRendering;
            }
			catch (System.FormatException eFormat) {
				// A FormatException is reported as NetFormat, and the refresh is skipped.
				NotifyWrapper(eFormat.ToString(), NetTroubleID.NetFormat);
				return;
			}
			catch (Exception eNet) {
				NotifyWrapper(eNet.ToString(), NetTroubleID.NetSystem);
				return;
			}

			// Not ready means a data source is still missing. In that case the mismatch between
			// data sets and tables is reported instead of refreshing.
			if (isReadyForRendering) {
				m_reportViewer1.RefreshReport();
            }
            else {
                WarningMissingTable();
            }
		}

		/// <summary>
		/// Create a new data table according to record spec table and store it away.
		/// </summary>
		/// <param name="uTable">Index of table.</param>
		/// <param name="sName">Name of table
        /// (must match after replaceing _ with space with the data set name in the report)</param>
		/// <param name="sColumnDescription">Column specification
		/// sDescription[0][c] Name of column
		/// sDescription[1][c] Type of column, i.e. System.String.</param>
		public void AddTableDef(uint uTable, string sName, string[,] sColumnDescription) {
			// The DataTable is named by the type index, while the report binds it by sName.
			// Reusing an sName replaces the map entry but adds another ReportDataSource.
			DataTable dt = CreateTableFromColumnDescription(uTable.ToString(), sColumnDescription);
			m_mapDataTables[sName] = dt;
			m_lr.DataSources.Add(new ReportDataSource(sName, dt));
		}

		/// <summary>
		/// Add content data to a table.
		/// </summary>
		/// <param name="sName">Name of table as given in AddTableDef.</param>
		/// <param name="oData">Array of type object.
		/// Must fit the column spec for this table.
		/// Nonfitting data throw exception.</param>
		public void AddTableRow(string sName, Object oData) {
			DataTable dt = null;
			try {
				// An unknown table name drops the row without any notification.
				dt = m_mapDataTables[sName];
			}
			catch (KeyNotFoundException) {
				// nope, fail
				return;
			}

			// could generate setters of any explicitly typed
			// parameter list but needs CodeGen

			Object[] dataArray = (Object[])oData;
			DataRow dr = dt.NewRow();

			// HACK to prevent LocalProcessingException "Processing localConnection
			// error: String was not recognized as a valid DateTime."
			// where new DateTime value is invalid - don't know why it does not accept
			// the DB NULL string
			for (int i = 0; i < dataArray.Count(); i++) {
				if (dataArray[i].GetType() == typeof(DateTime)) {
					if (((DateTime)dataArray[i]).Year == 1970) {
						dataArray[i] = DBNull.Value;
					}
				}
			}
			// HACK end

			dr.ItemArray = dataArray;
			dt.Rows.Add(dr);
		}

		/// <summary>
		/// Realize the actual rendering in the thread.
		/// </summary>
		private void ThreadRenderPDF() {
			// The lock serializes this thread with EMF rendering, printing and the Async setters.
			// The status is written last, so a poll never sees success before the file exists.
			lock (this) {
				string sDeviceInfoPDF = "<DeviceInfo/>";

				byte[] PDFBytes = null;
				try {
					PDFBytes = m_lr.Render("PDF", sDeviceInfoPDF);
				}
				catch (LocalProcessingException ex) {
					NotifyWrapper(ex.ToString(), NetTroubleID.NetProcessing);
					NotifyWrapper(ex.InnerException.ToString(), NetTroubleID.NetProcessing);
					m_iRenderingFinished = 0;
					return;
				}
				catch (Exception exNet) {
					NotifyWrapper(exNet.ToString(), NetTroubleID.NetSystem);
					m_iRenderingFinished = 0;
					return;
				}

				try {
					// FileMode.Create overwrites an existing file at the export path.
					FileStream fs = new FileStream(m_strPDF, FileMode.Create);
					fs.Write(PDFBytes, 0, PDFBytes.Length);
					fs.Close();
					m_iRenderingFinished = 1;
					return;
				}
				catch (FileNotFoundException exFileNotFound) {
					NotifyWrapper(exFileNotFound.ToString(), NetTroubleID.NetIOFile);
				}
				catch (DirectoryNotFoundException exDirNotFound) {
					NotifyWrapper(exDirNotFound.ToString(), NetTroubleID.NetIODirectory);
				}
				catch (System.IO.IOException exIO) {
					NotifyWrapper(exIO.ToString(), NetTroubleID.NetIO);
				}
				catch (SecurityException exSecurity) {
					NotifyWrapper(exSecurity.ToString(), NetTroubleID.NetSecurity);
				}
				catch (Exception exNet) {
					NotifyWrapper(exNet.ToString(), NetTroubleID.NetSystem);
				}

				// Reached only when writing failed; each catch above has already reported the
				// cause.
				m_iRenderingFinished = 0;
			}
		}

		/// <summary>
		/// Called by wrapper to inquire the rendering state.
		/// </summary>
		/// <returns>
		/// -1 if still going on
		/// 0 if finished unsuccessful
		/// 1 if finished sucessfully.
		/// 2..n if finished sucessfully, number of pages in EMF format.</returns>
		public int AsyncRenderingFinished() {
			return m_iRenderingFinished;
		}

		/// <summary>
		/// Called by wrapper to start rendering
		/// active thread switched to AsyncRenderingFinished to poll for results.
		/// </summary>
		/// <param name="strExportPdfPath">Report destination.</param>
		public void AsyncExportReport(string strExportPdfPath) {
			// Resetting to -1 before the thread starts makes an immediate poll see "still
			// rendering". If an earlier job still holds the lock, this call waits for it.
			lock (this) {
				m_iRenderingFinished = -1;
				m_strPDF = strExportPdfPath;
			}

			// Threads are foreground by default, so an unfinished render keeps the process alive.
			Thread tRender = new Thread(ThreadRenderPDF);
			tRender.Start();
		}

		/// <summary>
		/// Realize the actual rendering in the thread.
		/// </summary>
		private void ThreadRenderEMF() {
			lock (this) {
				// Frees the pages of a previous render before new streams are collected.
				EndRenderingEMF();

				string sDeviceInfoEMF = "<DeviceInfo><OutputFormat>EMF</OutputFormat> </DeviceInfo>";

				m_lMemStreams = new List<MemoryStream>();
				try {
					Warning[] warnings;
					// The renderer calls CreateMemStream once per page, appending one stream each
					// time.
					m_lr.Render("Image", sDeviceInfoEMF, CreateMemStream, out warnings);
				}
				catch (LocalProcessingException ex) {
					NotifyWrapper(ex.ToString(), NetTroubleID.NetProcessing);
					NotifyWrapper(ex.InnerException.ToString(), NetTroubleID.NetProcessing);
				}
				catch (Exception exNet) {
					NotifyWrapper(exNet.ToString(), NetTroubleID.NetSystem);
				}

				// Rewinds each page so FetchPageEMF and Metafile read from the start.
				foreach (MemoryStream ms in m_lMemStreams) {
					ms.Position = 0;
				}

				// The result is the page count, even after a failure. Zero pages reads as
				// unsuccessful, and a single page reads the same as plain success.
				m_iRenderingFinished = m_lMemStreams.Count;
			}
		}

		/// <summary>
		/// Called by wrapper to start rendering, wrapper polls AsyncRenderingFinished().
		/// </summary>
		/// <param name="uStartPage">1st page to render.</param>
		/// <param name="uNumPages">Number of pages to render.</param>
		public void AsyncBeginRenderingEMF(uint uStartPage, uint uNumPages) {
			lock (this) {
				m_iRenderingFinished = -1;
			}

			Thread tRender = new Thread(ThreadRenderEMF);
			tRender.Start();
		}

		/// <summary>
		/// Realize the actual printing. Called for each page to be printed.
		/// </summary>
		private void PrintOneEMF(object sender, PrintPageEventArgs ev) {
			// Prints from the streams of the last EMF render; m_iCurrentPage is the 0-based page
			// index.
			Metafile mfPage = new Metafile(m_lMemStreams[m_iCurrentPage]);

			// NOTE
			// Follow http://msdn.microsoft.com/en-us/library/ms996492.aspx#desktopchapt05_topic38:
			// "The graphics page units for metafiles will always be in pixels and can't be changed."
			// However, simply printing into the page bounds works nicely on common non-international A4
			// and draws on the exact A4 area known to MS word, too; :-(
			// If you want to cater for the left/top margin, you need to use what is lying
			// around in the args:
			Rectangle rRenderArea =
				new Rectangle(
					ev.PageBounds.Left - (int)ev.PageSettings.HardMarginX,
					ev.PageBounds.Top - (int)ev.PageSettings.HardMarginY,
					ev.PageBounds.Width,
					ev.PageBounds.Height
				);
			// rRenderArea shifts the origin by the hard margin so the page bounds map onto the
			// physical sheet. With PageBounds 0,0,827,1169 (hundredths of an inch) and HardMarginX
			// 25, the area starts at x = -25.
			ev.Graphics.FillRectangle(Brushes.White, rRenderArea);
			ev.Graphics.DrawImage(mfPage, rRenderArea);
			// The HardMargin values are zero on a real
			// printer but we want pixel borders that are smaller than those given and we
			// want to have them at the correct side instead of the given gutter side.

            // increment before the check
			m_iCurrentPage++;
			
			int nEndPage = Math.Min(m_iLastPage + 1, m_lMemStreams.Count);
			// Example: 5 pages, first 1, last 2. After page 1 the index is 2 and nEndPage is
			// min(3, 5) = 3, so another page follows. After page 2 the index is 3 and printing
			// stops. A negative last page prints to the end.
			ev.HasMorePages = (m_iCurrentPage < ((m_iLastPage >= 0) ? nEndPage : m_lMemStreams.Count));

			// currently, no pagination here; useful e.g. for the old CI report to produce
			// several pages when having more table entries than fit on one page
			// - we don't have nesting tables_
		}

		/// <summary>
		/// Realize the actual printing in the thread.
		/// </summary>
		private void ThreadPrintEMF() {
			// m_iCurrentPage doubles as the status: 0 or more while printing, -1 after a failure,
			// int.MinValue after completion.
			lock (this) {
				PrintDocument pdPrint = new PrintDocument();
				pdPrint.DocumentName = m_strCaption;
				try {
					pdPrint.PrinterSettings.PrinterName = m_strPrinterName;
					// GetHdevmode returns a new global block owned by the caller. The caller's
					// bytes are copied into it and SetHdevmode copies it again, so the block is
					// freed right after. The byte array must not be longer than that block.
					IntPtr hDevMode = pdPrint.PrinterSettings.GetHdevmode();
					IntPtr pDevMode = GlobalLock(hDevMode);
					Marshal.Copy(m_arrDeviceMode, 0, pDevMode, m_arrDeviceMode.Length);
					GlobalUnlock(hDevMode);
					pdPrint.PrinterSettings.SetHdevmode(hDevMode);
					GlobalFree(hDevMode);
				}
				catch (Exception exNet) {
					NotifyWrapper(exNet.ToString(), NetTroubleID.NetSystem);
					m_iCurrentPage = -1;
					return;
				}

				// An invalid printer skips printing yet still ends in int.MinValue, which polls as
				// success.
				if (pdPrint.PrinterSettings.IsValid) {
					pdPrint.PrintPage += new PrintPageEventHandler(PrintOneEMF);
					try {
						pdPrint.Print();
					}
					catch (Exception exNet) {
						NotifyWrapper(exNet.ToString(), NetTroubleID.NetSystem);
						m_iCurrentPage = -1;
						return;
					}
				}

				m_iCurrentPage = int.MinValue;
			}
		}

		/// <summary>
		/// Called by wrapper to start printing, wrapper polls AsyncPrintingFinished().
		/// </summary>
		/// <param name="DocCaption">Caption for job list.</param>
		/// <param name="PrintDevice">Name of print device.</param>
		/// <param name="arrDevMode">Opaque array with configuration data, probably marshalled.</param>
		/// <param name="nFirstPage">First page to print (0...n-1).</param>
		/// <param name="nLastPage">Last page (0...n-1).</param>
		public void AsyncBeginPrintEMF(
			string DocCaption, string PrintDevice, object arrDevMode, int nFirstPage, int nLastPage) {
			lock (this) {
				m_strCaption = DocCaption;
				m_strPrinterName = PrintDevice;
				m_arrDeviceMode = (byte[])arrDevMode;
				// A negative first page starts at 0. The last page keeps -1 to mean all remaining
				// pages.
				m_iCurrentPage = Math.Max(nFirstPage, 0);
				m_iLastPage = nLastPage;
			}
			Thread tPrint = new Thread(ThreadPrintEMF);
			tPrint.Start();
		}

		/// <summary>
		/// Polled by wrapper to make sure printing is completed.
		/// </summary>
		/// <returns>
		/// -1 if still in progress
		/// 0 finished unsuccessful
		/// 1 finished sucessfully
		/// >1 index of printed page.
		/// </returns>
		public int AsyncPrintingFinished() {
			// Before any print job m_iCurrentPage is 0, so this reports "still in progress".
			if (m_iCurrentPage >= 0) {
				return -1;
			}
			if (m_iCurrentPage == int.MinValue) {
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Called by wrapper to get hold of the page resulting from AsyncBeginRenderingEMF.
		/// </summary>
		/// <param name="uPageIndex">0..n-1.</param>
		/// <returns>Array of type object containing the page in EMF format.</returns>
		public object FetchPageEMF(uint uPageIndex) {
			byte[] result = null;

			// m_lMemStreams is null if no render has run or EndRenderingEMF has freed the pages,
			// and this then throws; the wrapper then returns null.
			if (uPageIndex < m_lMemStreams.Count) {
				MemoryStream ms = m_lMemStreams[(int)uPageIndex];
				int nBytes = (int)ms.Length;
				result = new byte[nBytes];
				// Read moves Position to the end, and the stream is not rewound here.
				ms.Read(result, 0, nBytes);
				return result;
			}

			return null;
		}

		/// <summary>
		/// Called by wrapper to free all resources involved in holding
		/// the report in EMF format.
		/// </summary>
		public void EndRenderingEMF() {
			// After the first call, repeated calls return here.
			if (m_lMemStreams == null) {
				return;
			}

			foreach (MemoryStream ms in m_lMemStreams) {
				ms.Close();
			}
			m_lMemStreams = null;
		}

		/// <summary>
		/// Management.
		/// </summary>
		private Stream CreateMemStream(string name, string fileNameExtension,
			Encoding encoding, string mimeType, bool willSeek) {
			// The stream stays open until EndRenderingEMF closes it.
			MemoryStream ms = new MemoryStream();
			m_lMemStreams.Add(ms);
			return ms;
		}

		/// <summary>
		/// Called from RefreshReportView to generate warning.
		/// </summary>
		void WarningMissingTable() {
			IList<string> lDataSets = null;
			try {
				lDataSets = m_lr.GetDataSourceNames();
			}
			catch (LocalProcessingException exProcessing) {
				NotifyWrapper(exProcessing.ToString(), NetTroubleID.NetProcessing);
				NotifyWrapper(exProcessing.InnerException.ToString(), NetTroubleID.NetProcessing);
			}
			catch (Exception exNet) {
				NotifyWrapper(exNet.ToString(), NetTroubleID.NetSystem);
			}

            if(lDataSets == null) {
                return;
            }

			// Copied so that matched names can be removed. Remove drops one exact, case-sensitive
			// match per table.
			List<String> lDataSetsWithoutTable = new List<String>(lDataSets);
			ArrayList alTablesWithoutDataSet = new ArrayList();

            foreach (String sTableName in m_mapDataTables.Keys) {
				if (!lDataSetsWithoutTable.Remove(sTableName)) {
                    alTablesWithoutDataSet.Add(sTableName);
				}
            }

			if (lDataSetsWithoutTable.Count() > 0) {
				// The message reads "DataTable missing for DataSet:", then a newline, then "<A>,
				// <B>".
				string sNotify = "DataTable missing for DataSet:";
				sNotify += Environment.NewLine;
				sNotify += "<";
				bool bAfterFirst = false;
				foreach (String sTable in lDataSetsWithoutTable) {
					if (bAfterFirst) {
						sNotify += ", <";
                    }
					sNotify += sTable;
					sNotify += ">";
					bAfterFirst = true;
				}

				NotifyWrapper(sNotify, NetTroubleID.NetDefinition);
            }

			if (alTablesWithoutDataSet.Count > 0) {
				string sNotify = "DataSet not used for DataTable:";
				sNotify += Environment.NewLine;
				sNotify += "<";
				bool bAfterFirst = false;
				foreach (Object oTable in alTablesWithoutDataSet) {
					if (bAfterFirst) {
						sNotify += ", <";
                    }
					sNotify += oTable;
					sNotify += ">";
					bAfterFirst = true;
				}

				NotifyWrapper(sNotify, NetTroubleID.NetDefinition);
			}
		}

		/// <summary>
		/// Realize the AddTableDef part.
		/// </summary>
		/// <param name="TableName">Name for DataTable.</param>
		/// <param name="sColumnDescription">Columns, 0...n-1 with
		/// columns[0, i] column name
		/// columns[1, i] class name of column type.</param>
		/// <returns></returns>
		static DataTable CreateTableFromColumnDescription(string TableName, string[,] sColumnDescription) {
			DataTable table = new DataTable(TableName);

			// Dimension 1 counts columns; for example, a [2, 3] array gives three columns.
			int nColumns = sColumnDescription.GetLength(1);
			for (int c = 0; c < nColumns; c++) {
				string strColumnName = sColumnDescription[0, c];
				// Type.GetType needs a name it can resolve, such as "System.String". An unknown
				// name yields null, DataColumn then throws, and the table is never registered.
				Type columnType = Type.GetType(sColumnDescription[1, c]);
				table.Columns.Add(new System.Data.DataColumn(strColumnName, columnType));
			}

			return table;
		}

		/// <summary>
		/// Clean up disposable components on destroy.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (m_components != null)) {
				m_components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Realize the report viewer design.
		/// </summary>
		private void InitializeComponent() {
			this.m_mapDataTables = new Dictionary<String, DataTable>();

			if (m_bViewer) {
				this.m_reportViewer1 = new Microsoft.Reporting.WinForms.ReportViewer();
				this.SuspendLayout();

				this.m_reportViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
				this.m_reportViewer1.Location = new System.Drawing.Point(0, 0);
				this.m_reportViewer1.Name = "reportViewer1";
				this.m_reportViewer1.Size = new System.Drawing.Size(705, 475);
				this.m_reportViewer1.TabIndex = 0;

				this.m_reportViewer1.ShowPrintButton = false; // do not use internal print button!
				this.m_reportViewer1.ShowExportButton = false;
				this.m_reportViewer1.ShowStopButton = false;
				this.m_reportViewer1.ShowBackButton = false;
				this.m_reportViewer1.ShowRefreshButton = false;

				this.m_lr = this.m_reportViewer1.LocalReport;

				this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
				this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
				this.Controls.Add(this.m_reportViewer1);
				this.Name = "ReportForm";
				this.Size = new System.Drawing.Size(705, 475);
				this.ResumeLayout(false);
			}
			else {
				this.m_lr = new Microsoft.Reporting.WinForms.LocalReport();
				LoadReportDefinition();
			}
			m_lr.EnableExternalImages = true;
		}

		/// <summary>
		/// Called when the viewer is loaded.
		/// </summary>
		private void LoadReport(object sender, EventArgs e) {
			// Viewer mode loads the definition here. An empty path leaves the report without one.
			if (string.IsNullOrEmpty(m_strReportPath)) {
				// unable to load	
				return;
			}

			LoadReportDefinition();
		}


	}
}
