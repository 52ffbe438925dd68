/*
 * Starts the application by running frmWordSearch as its main form.
 */
using System;
using System.Windows.Forms;

namespace DesktopDict
{
	public class Program
	{
		/// <summary>
		/// Windows Forms and the Clipboard calls in frmWordSearch need the UI thread to run in a
		/// single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new frmWordSearch());
		}
	}
}
