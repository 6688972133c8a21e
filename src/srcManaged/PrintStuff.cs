/*
 * Declares kernel32 global-memory calls that ThreadPrintEMF uses to copy the caller's device-mode
 * bytes into the handle from PrinterSettings.GetHdevmode.
 */
using System;
using System.Runtime.InteropServices;

namespace ManagedReportingWrapper
{
	public partial class ReportForm : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Yields a writable pointer into the handle's memory; ThreadPrintEMF pairs it with
		/// GlobalUnlock.
		/// </summary>
		[DllImport("kernel32.dll", ExactSpelling = true)]
		public static extern IntPtr GlobalLock(IntPtr handle);

		[DllImport("kernel32.dll", ExactSpelling = true)]
		public static extern bool GlobalUnlock(IntPtr handle);

		/// <summary>
		/// Releases the GetHdevmode handle once SetHdevmode has taken its copy.
		/// </summary>
		[DllImport("kernel32.dll", ExactSpelling = true)]
		public static extern IntPtr GlobalFree(IntPtr handle);
	}
}
