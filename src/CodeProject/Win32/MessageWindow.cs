using System.Windows.Forms;

namespace CodeProject.Win32
{
	/// <summary>
	/// A hidden window that hands each message it receives to ProcessMessage; a message that a
	/// handler marks as handled does not reach the default window procedure.
	/// </summary>
	public class MessageWindow : NativeWindow
	{
		public event MessageEventHandler ProcessMessage;

		public MessageWindow()
		{
			CreateParams cp = new CreateParams();
			// Mono refuses a window without a caption.
			cp.Caption = "MessageWindow";
			CreateHandle(cp);
		}

		protected override void WndProc(ref Message m)
		{
			bool handled = false;
			if (ProcessMessage != null)
				ProcessMessage(this, ref m, ref handled);
			if (!handled)
				base.WndProc(ref m);
		}
	}
}
