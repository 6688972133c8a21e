using System;
using System.Runtime.InteropServices;
using System.Drawing;

namespace ManagedReportingWrapper
{
	public static class WinApi
	{
		/// <summary>
		/// Standard user32 introp to care about the host window stuff.
		/// </summary>
		/// <param name="hWndChild"></param>
		/// <param name="hWndNewParent"></param>
		/// <returns></returns>
		[DllImport("user32.dll")]
		public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

		[DllImport("User32.dll")]
		public static extern bool MoveWindow(IntPtr hWnd, int iXpos, int iYpos, int iWidth, int iHeight, bool bRedraw);

		/// <summary>
		/// Client rectangles start at 0,0. The RECT's right and bottom therefore land in the
		/// Rectangle's Width and Height and give the client size.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool GetClientRect(IntPtr hWnd, ref System.Drawing.Rectangle rect);
	}
}
