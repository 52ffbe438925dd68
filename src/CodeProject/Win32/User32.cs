using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CodeProject.Win32
{
	/// <summary>
	/// The user32 functions that register and remove a system-wide hotkey.
	/// </summary>
	public class User32
	{
		[DllImport("user32.dll")]
		public static extern bool RegisterHotKey(IntPtr hWnd, int id, Modifiers fsModifiers, Keys vk);

		[DllImport("user32.dll")]
		public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
	}
}
