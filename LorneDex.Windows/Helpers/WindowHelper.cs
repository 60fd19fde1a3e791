/*
 * Holds user32 imports for focusing a window and for sending key events, and gives the host window
 * handle from Autodesk.Windows.ComponentManager.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace LorneDex.Windows.Helpers
{
	public class WindowHelper
	{
		[DllImport("user32.dll")]
		internal static extern bool SetForegroundWindow(IntPtr hWnd);
		[DllImport("user32.dll")]
		public static extern void keybd_event(byte bVk, byte bScan, int dwFlags, int dwExtraInfo);

		public static IntPtr RevitWindowPtr
		{
			get { return Autodesk.Windows.ComponentManager.ApplicationWindow; }
		}
	}
}
