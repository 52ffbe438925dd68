using System;
using System.ComponentModel;
using System.Windows.Forms;
using CodeProject.Win32;

namespace CodeProject.SystemHotkey
{
	/// <summary>
	/// A component that registers one system-wide hotkey on its own hidden window and raises
	/// Pressed when Windows reports it.
	/// </summary>
	public class SystemHotkey : System.ComponentModel.Component
	{
		private const int WM_HOTKEY = 0x0312;
		private const int HOTKEY_ID = 1;
		private MessageWindow window = new MessageWindow();
		private Shortcut shortcut = Shortcut.None;

		public event System.EventHandler Pressed;

		public SystemHotkey(System.ComponentModel.IContainer container)
		{
			container.Add(this);
			window.ProcessMessage += new MessageEventHandler(window_ProcessMessage);
		}

		public Shortcut Shortcut
		{
			get { return shortcut; }
			set
			{
				User32.UnregisterHotKey(window.Handle, HOTKEY_ID);
				shortcut = value;
				Keys keys = (Keys) value;
				Modifiers modifiers = 0;
				if ((keys & Keys.Alt) == Keys.Alt)
					modifiers |= Modifiers.MOD_ALT;
				if ((keys & Keys.Control) == Keys.Control)
					modifiers |= Modifiers.MOD_CONTROL;
				if ((keys & Keys.Shift) == Keys.Shift)
					modifiers |= Modifiers.MOD_SHIFT;
				User32.RegisterHotKey(window.Handle, HOTKEY_ID, modifiers, keys & Keys.KeyCode);
			}
		}

		private void window_ProcessMessage(object sender, ref Message msg, ref bool handled)
		{
			if (msg.Msg == WM_HOTKEY && (int) msg.WParam == HOTKEY_ID)
			{
				handled = true;
				if (Pressed != null)
					Pressed(this, EventArgs.Empty);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				User32.UnregisterHotKey(window.Handle, HOTKEY_ID);
				try
				{
					window.DestroyHandle();
				}
				catch (InvalidCastException)
				{
					// Mono's X11 driver destroys only windows of controls; this one goes with the
					// process there.
				}
			}
			base.Dispose(disposing);
		}
	}
}
