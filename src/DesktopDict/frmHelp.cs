using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DesktopDict
{
	/// <summary>
	/// Help dialog: tells how to use the word box, the hotkeys and the tray menu.
	/// </summary>
	public class frmHelp : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtHelp;
		private System.ComponentModel.IContainer components = null;

		public frmHelp()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components stays null unless the designer adds a non-control component, hence the
			// check; the text box is disposed with the form's controls by base.Dispose.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtHelp = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// txtHelp
			// 
			this.txtHelp.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtHelp.Location = new System.Drawing.Point(0, 0);
			this.txtHelp.Multiline = true;
			this.txtHelp.Name = "txtHelp";
			this.txtHelp.ReadOnly = true;
			this.txtHelp.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.txtHelp.Size = new System.Drawing.Size(440, 330);
			this.txtHelp.TabIndex = 0;
			this.txtHelp.Text = "Alt+1 or a left click on the tray icon shows and hides the word box; Esc hides it.\r\n\r\n" +
				"Type a word in the box and press Enter to look it up. Every word you look up is kept in Words.xml.\r\n\r\n" +
				"Copy a word to the Clipboard (Ctrl+C) and press Alt+2 to look it up (50 characters at most).\r\n\r\n" +
				"Tray menu (right click on the icon):\r\n" +
				"Camebridge / Encarta - the online dictionary used for lookups.\r\n" +
				"Set Delay - how long to wait between reminders of kept words (15 minutes to 24 hours).\r\n" +
				"Word Order - kept words are shown at random or in the order they were kept.\r\n" +
				"Stop Rem - stops the reminders; click it again to start them.\r\n" +
				"Set Resolution - moves the box back to the bottom-right corner of the screen.\r\n" +
				"Exit - closes the program.";
			// 
			// frmHelp
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
			this.ClientSize = new System.Drawing.Size(440, 330);
			this.Controls.Add(this.txtHelp);
			this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmHelp";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Desktop Dictionary Help";
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
