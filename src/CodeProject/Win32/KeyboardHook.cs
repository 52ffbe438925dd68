using System.Windows.Forms;

namespace CodeProject.Win32 
{
	/// <summary>
	/// Handled is passed by reference so a handler can mark the message as consumed.
	/// </summary>
	public delegate void MessageEventHandler(object Sender, ref Message msg, ref bool Handled);

	/// <summary>
	/// These modifier keys can define the MOD_KEY parameter of a hotkey. 
	/// </summary>
	public enum Modifiers
	{
		/// <summary>
		/// Bit flags; combine with bitwise OR, e.g. Alt+Ctrl is 0x0003.
		/// </summary>
		MOD_ALT=0x0001,
		MOD_CONTROL=0x0002,
		MOD_SHIFT=0x0004,
		MOD_WIN=0x0008,
	}
}
