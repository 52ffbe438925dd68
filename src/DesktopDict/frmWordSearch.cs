/*
 * A borderless, topmost word box that sits in the bottom-right corner of the primary screen,
 * controlled from a tray icon and two system hotkeys. Text typed and confirmed with Enter, or text
 * taken from the clipboard by the second hotkey, goes through FindMeaning. FindMeaning adds the
 * word to an XML word list beside the executable and then opens a modal frmFind for it. Load
 * builds or reads that list, sets a 30-minute delay and starts a reminder thread. That thread
 * regularly picks a stored word, at random or in sequence, and passes it to FindMeaning as well.
 * The list is shared by both threads under wordDSLock, and tray menu items change the flags and
 * delay that the thread reads.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CodeProject.SystemHotkey;
using System.Threading;
using System.Data;

namespace DesktopDict
{
	public class frmWordSearch : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtWord;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private CodeProject.SystemHotkey.SystemHotkey hotKey;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private CodeProject.SystemHotkey.SystemHotkey hotKey2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem mnuSetDelay;
		private System.Windows.Forms.MenuItem mnu15M;
		private System.Windows.Forms.MenuItem mnu30M;
		private System.Windows.Forms.MenuItem mnu1H;
		private System.Windows.Forms.MenuItem mnu2H;
		private System.Windows.Forms.MenuItem mnu3H;
		private System.Windows.Forms.MenuItem mnu6H;
		private System.Windows.Forms.MenuItem mnu12H;
		private System.Windows.Forms.MenuItem mnu24H;
		private System.Windows.Forms.MenuItem mnuSetResolution;
		private System.Windows.Forms.MenuItem mnuHelp;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem mnuWordOrder;
		private System.Windows.Forms.MenuItem mnuRandom;
		private System.Windows.Forms.MenuItem mnuSequential;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Null until Load calls CreateDataSet, which is why every reader checks it before use;
		/// table 0 holds the words in the single column named by COLUMN_NAME.
		/// </summary>
		private DataSet wordDS = null;
		/// <summary>
		/// Guards wordDS, which the UI thread and the reminder thread both read and write.
		/// </summary>
		private object wordDSLock = new object();
		/// <summary>
		/// Used both for the table schema and in the Select filter, so the two always agree.
		/// </summary>
		private string COLUMN_NAME = "Word";
		/// <summary>
		/// Kept in step with Hide/Show so ShowAndHideForm knows which way to toggle; Escape sets it
		/// false, so the next toggle shows the box.
		/// </summary>
		private bool formVisible = true;
		private System.Threading.Thread reminderThread = null;
		private TimeSpan delaySpan;
		/// <summary>
		/// False until mnuRandom_Click sets it, so GetWordToShowMeaning starts in sequential order.
		/// </summary>
		private bool randomSelected;
		private static int sequentialCounter = 0;

		public static bool isCambridgeDict = false;
		/// <summary>
		/// Read as the loop condition of ShowReminder and switched by menuItem3_Click.
		/// </summary>
		public static bool isReminderStopped = false;

		public frmWordSearch()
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmWordSearch));
			this.txtWord = new System.Windows.Forms.TextBox();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.mnuSetDelay = new System.Windows.Forms.MenuItem();
			this.mnu15M = new System.Windows.Forms.MenuItem();
			this.mnu30M = new System.Windows.Forms.MenuItem();
			this.mnu1H = new System.Windows.Forms.MenuItem();
			this.mnu2H = new System.Windows.Forms.MenuItem();
			this.mnu3H = new System.Windows.Forms.MenuItem();
			this.mnu6H = new System.Windows.Forms.MenuItem();
			this.mnu12H = new System.Windows.Forms.MenuItem();
			this.mnu24H = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.mnuSetResolution = new System.Windows.Forms.MenuItem();
			this.mnuHelp = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.hotKey = new CodeProject.SystemHotkey.SystemHotkey(this.components);
			this.hotKey2 = new CodeProject.SystemHotkey.SystemHotkey(this.components);
			this.mnuWordOrder = new System.Windows.Forms.MenuItem();
			this.mnuRandom = new System.Windows.Forms.MenuItem();
			this.mnuSequential = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// txtWord
			// 
			this.txtWord.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtWord.Location = new System.Drawing.Point(0, 0);
			this.txtWord.Name = "txtWord";
			this.txtWord.Size = new System.Drawing.Size(192, 22);
			this.txtWord.TabIndex = 0;
			this.txtWord.Text = "";
			this.txtWord.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtWord_KeyDown);
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.ContextMenu = this.contextMenu1;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "Desktop Dictionary";
			this.notifyIcon1.Visible = true;
			this.notifyIcon1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDown);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.menuItem1,
																						  this.menuItem2,
																						  this.menuItem5,
																						  this.mnuSetDelay,
																						  this.mnuWordOrder,
																						  this.menuItem3,
																						  this.menuItem6,
																						  this.mnuSetResolution,
																						  this.mnuHelp,
																						  this.menuItem8,
																						  this.menuItem4});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "Camebridge";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Checked = true;
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "Encarta";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 2;
			this.menuItem5.Text = "-";
			// 
			// mnuSetDelay
			// 
			this.mnuSetDelay.Index = 3;
			this.mnuSetDelay.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.mnu15M,
																						 this.mnu30M,
																						 this.mnu1H,
																						 this.mnu2H,
																						 this.mnu3H,
																						 this.mnu6H,
																						 this.mnu12H,
																						 this.mnu24H});
			this.mnuSetDelay.Text = "Set Delay";
			// 
			// mnu15M
			// 
			this.mnu15M.Index = 0;
			this.mnu15M.Text = "15 Ms";
			this.mnu15M.Click += new System.EventHandler(this.mnuTimer_Click);
			// 
			// mnu30M
			// 
			this.mnu30M.Index = 1;
			this.mnu30M.Text = "30 Ms";
			this.mnu30M.Click += new System.EventHandler(this.mnuTimer_Click);
			// 
			// mnu1H
			// 
			this.mnu1H.Index = 2;
			this.mnu1H.Text = "1 Hrs";
			this.mnu1H.Click += new System.EventHandler(this.mnuTimer_Click);
			// 
			// mnu2H
			// 
			this.mnu2H.Index = 3;
			this.mnu2H.Text = "2 Hrs";
			this.mnu2H.Click += new System.EventHandler(this.mnuTimer_Click);
			// 
			// mnu3H
			// 
			this.mnu3H.Index = 4;
			this.mnu3H.Text = "3 Hrs";
			this.mnu3H.Click += new System.EventHandler(this.mnuTimer_Click);
			// 
			// mnu6H
			// 
			this.mnu6H.Index = 5;
			this.mnu6H.Text = "6 Hrs";
			this.mnu6H.Click += new System.EventHandler(this.mnuTimer_Click);
			// 
			// mnu12H
			// 
			this.mnu12H.Index = 6;
			this.mnu12H.Text = "12 Hrs";
			this.mnu12H.Click += new System.EventHandler(this.mnuTimer_Click);
			// 
			// mnu24H
			// 
			this.mnu24H.Index = 7;
			this.mnu24H.Text = "24 Hrs";
			this.mnu24H.Click += new System.EventHandler(this.mnuTimer_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 5;
			this.menuItem3.Text = "Stop Rem";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 6;
			this.menuItem6.Text = "-";
			// 
			// mnuSetResolution
			// 
			this.mnuSetResolution.Index = 7;
			this.mnuSetResolution.Text = "Set Resolution";
			this.mnuSetResolution.Click += new System.EventHandler(this.mnuSetResolution_Click);
			// 
			// mnuHelp
			// 
			this.mnuHelp.Index = 8;
			this.mnuHelp.Text = "Help";
			this.mnuHelp.Click += new System.EventHandler(this.mnuHelp_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 9;
			this.menuItem8.Text = "-";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 10;
			this.menuItem4.Text = "Exit";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// hotKey
			// 
			this.hotKey.Shortcut = System.Windows.Forms.Shortcut.Alt1;
			this.hotKey.Pressed += new System.EventHandler(this.hotKey_Pressed);
			// 
			// hotKey2
			// 
			this.hotKey2.Shortcut = System.Windows.Forms.Shortcut.Alt2;
			this.hotKey2.Pressed += new System.EventHandler(this.hotKey2_Pressed);
			// 
			// mnuWordOrder
			// 
			this.mnuWordOrder.Index = 4;
			this.mnuWordOrder.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.mnuRandom,
																						  this.mnuSequential});
			this.mnuWordOrder.Text = "Word Order";
			// 
			// mnuRandom
			// 
			this.mnuRandom.DefaultItem = true;
			this.mnuRandom.Index = 0;
			this.mnuRandom.Text = "Random";
			this.mnuRandom.Click += new System.EventHandler(this.mnuRandom_Click);
			// 
			// mnuSequential
			// 
			this.mnuSequential.Index = 1;
			this.mnuSequential.Text = "Sequential";
			this.mnuSequential.Click += new System.EventHandler(this.mnuSequential_Click);
			// 
			// frmWordSearch
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
			this.ClientSize = new System.Drawing.Size(192, 22);
			this.Controls.Add(this.txtWord);
			this.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.Location = new System.Drawing.Point(1088, 975);
			this.Name = "frmWordSearch";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "frmWordSearch";
			this.TopMost = true;
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmWordSearch_KeyDown);
			this.Load += new System.EventHandler(this.frmWordSearch_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void txtWord_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Only Enter starts a lookup.
			if (e.KeyCode == Keys.Return)
				FindMeaning(txtWord.Text.Trim());
		}

		/// <summary>
		/// ShowDialog blocks the calling thread until the dialog closes, and it runs both on the UI
		/// thread and on the reminder thread.
		/// </summary>
		private void FindMeaning(string word)
		{
			AddWordToLocalDic(word);
			frmFind frm = new frmFind();
			frm.WordToSearch = word;
			frm.RunTheBrowser();
			frm.ShowDialog();
			frm.Dispose();
		}

		private void AddWordToLocalDic(string word)
		{
			// Null or empty words are ignored. Others are stored as trimmed upper case, so "hello
			// " and "HELLO" share one row.
			if (word != null && word.Length > 0)
				word = word.Trim().ToUpper();
			else
				return;

			// A row is added only when the word is missing, and then the whole file is rewritten.
			lock (wordDSLock)
			if (wordDS != null && wordDS.Tables.Count > 0)
			{
				// Single quotes are doubled for the filter expression, e.g. O'NEIL becomes
				// Word='O''NEIL'.
				DataRow []rows = wordDS.Tables[0].Select(COLUMN_NAME + "='" + word.Replace("'", "''") + "'");
				if (rows == null || rows.Length == 0)
				{
					DataRow newRow = wordDS.Tables[0].NewRow();
					newRow[COLUMN_NAME] = word;
					wordDS.Tables[0].Rows.Add(newRow);

					wordDS.WriteXml(GetFilePath());
				}
			}

		}

		private void notifyIcon1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A right click is left to the icon's context menu.
			if (e.Button == MouseButtons.Right)
				return;
			ShowAndHideForm();
		}

		/// <summary>
		/// When the box is shown, its text is selected, so typing replaces the previous word.
		/// </summary>
		private void ShowAndHideForm()
		{
			if (formVisible)
			{
				formVisible = false;
				this.Hide();
			}
			else
			{
				formVisible = true;
				this.Show();
				this.Activate();
				txtWord.Focus();
				txtWord.SelectAll();
			}
		}

		private void frmWordSearch_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				formVisible = false;
				this.Hide();
			}
		}

		private void hotKey_Pressed(object sender, System.EventArgs e)
		{
			ShowAndHideForm();
		}

		private void hotKey2_Pressed(object sender, System.EventArgs e)
		{
			string text = string.Empty;
			IDataObject iData = Clipboard.GetDataObject();
			// Without text data, text stays empty and the instruction message is shown.
			if (iData.GetDataPresent(DataFormats.Text))
			{
				text = (string) iData.GetData(DataFormats.Text);
			}

			if (text == null || text.Length == 0)
			{
				MessageBox.Show("Copy the word to Clipboard (Ctrl+C) and press Alt+2", "Dictionary");
				return;
			}
			// Clipboard text longer than 50 characters is refused; shorter text is looked up as it
			// is, without trimming.
			if (text.Length > 50)
			{
				MessageBox.Show("Clipboard data is too long to search. Max characters allowed : 50", "Dictionary");
			}
			else
				FindMeaning(text);

		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			isCambridgeDict = true;
			menuItem1.Checked = true;
			menuItem2.Checked = false;
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			isCambridgeDict = false;
			menuItem1.Checked = false;
			menuItem2.Checked = true;
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			// The check mark doubles as the stopped flag; while stopped, the delay and order
			// submenus are disabled.
			menuItem3.Checked = !menuItem3.Checked;
			isReminderStopped = menuItem3.Checked;
			mnuSetDelay.Enabled = !isReminderStopped;
			mnuWordOrder.Enabled = !isReminderStopped;
			if (isReminderStopped)
			{
				// Stopping ends the thread and drops it, and resuming starts a new one, so only
				// one thread is tracked.
				if (reminderThread != null)
					reminderThread.Abort();
				reminderThread = null;
			}
			else
				SpawnThreadToShowReminder();
		}

		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			Application.Exit();
		}

		private void frmWordSearch_Load(object sender, System.EventArgs e)
		{
			this.Height = txtWord.Height;
			this.Width = txtWord.Width;
			// CreateDataSet runs before the thread starts, so the first reminder pass finds the
			// word list loaded.
			ChangeResolution();
			CreateDataSet();
			delaySpan = new TimeSpan(0,30,0);
			mnu30M.DefaultItem = true;
			SpawnThreadToShowReminder();
		}

		private void CreateDataSet()
		{
			// On the first run, a one-column table with a seed row is created and saved; otherwise
			// the schema and rows come from the existing file.
			wordDS = new DataSet();
			string path = GetFilePath();
			if (!System.IO.File.Exists(path))
			{
				wordDS.Tables.Add(new DataTable());
				wordDS.Tables[0].Columns.Add(COLUMN_NAME);
				DataRow row = wordDS.Tables[0].NewRow();
				row[COLUMN_NAME] = "TEST";
				wordDS.Tables[0].Rows.Add(row);
				wordDS.WriteXml(path);
			}
			else
				wordDS.ReadXml(path);

		}

		private string GetFilePath()
		{
			return Application.StartupPath + @"\Words.xml";
		}

		private void SpawnThreadToShowReminder()
		{
			// STA is required because the thread shows forms through FindMeaning.
			reminderThread = new Thread(new ThreadStart(ShowReminder));
			reminderThread.SetApartmentState(ApartmentState.STA);
			reminderThread.Start();

		}

		private void ShowReminder()
		{
			// The stopped flag is checked only after the sleep. A changed delay applies from the
			// next sleep. Setting IsBackground stops the thread from keeping the process alive
			// after the UI exits.
			do
			{
				string word = GetWordToShowMeaning();
				if (word != string.Empty &&  word.Length > 0)
					FindMeaning(word);

				Application.DoEvents();
				reminderThread.IsBackground = true;
				System.Threading.Thread.Sleep(delaySpan);
			}
			while (!isReminderStopped);
		}

		private string GetWordToShowMeaning()
		{
			string word = string.Empty;
			lock (wordDSLock)
			if (wordDS != null && wordDS.Tables.Count > 0 && wordDS.Tables[0].Rows.Count > 0)
			{
				int index = 0;
				if (randomSelected)
				{
					Random randomNumber = new Random();
					// A new Random is made on each call, and the index falls in [0, Count).
					index = randomNumber.Next(0, wordDS.Tables[0].Rows.Count);
				}
				else
				{
                    // On wrap index stays 0, so the first row is shown and the counter moves on to
                    // the second.
                    if (sequentialCounter < wordDS.Tables[0].Rows.Count)
                    {
                        index = sequentialCounter;
                        sequentialCounter++;
                    }
                    else
                    {
                        // With 3 rows the counter yields rows 0,1,2, then 0 (counter reset to 1),
                        // then 1,2, so the cycle repeats.
                        sequentialCounter = 1;
                    }       
				}
                word = wordDS.Tables[0].Rows[index][COLUMN_NAME].ToString();                
			}
			return word;
		}

		public void mnuTimer_Click(object sender, System.EventArgs e)
		{
			// Every delay item shares this handler, and its text sets the delay: "30 Ms" loses its
			// suffix and parses to 30 minutes, while "12 Hrs" parses to 12 hours.
			MenuItem mnu = sender as MenuItem;
			if (mnu == null)
				return;

			string time = string.Empty;
			int amount;
			// Marks the chosen item as the current delay.
			mnu.DefaultItem = true;
			if (mnu.Text.ToUpper().EndsWith("MS"))
			{
				time = mnu.Text.Replace("Ms", string.Empty);
				amount = int.Parse(time.Trim());
				delaySpan = new TimeSpan(0, amount,0);
			}
			else if(mnu.Text.ToUpper().EndsWith("HRS"))
			{
				time = mnu.Text.Replace("Hrs", string.Empty);
				amount = int.Parse(time.Trim());
				delaySpan = new TimeSpan(amount,0,0);
			}
		}

		public void ChangeResolution()
		{
			// 192 and 22 match the size of the box, so it sits flush with the working area's
			// bottom-right corner; the menu reruns this after the screen changes.
			this.Left = Screen.PrimaryScreen.WorkingArea.Right -192;
			this.Top = Screen.PrimaryScreen.WorkingArea.Bottom - 22;
		}

		private void mnuSetResolution_Click(object sender, System.EventArgs e)
		{
			ChangeResolution();
		}

		private void mnuHelp_Click(object sender, System.EventArgs e)
		{
			frmHelp frm = new frmHelp();
			frm.ShowDialog();
		}

		private void mnuRandom_Click(object sender, System.EventArgs e)
		{
			// The flag is read the next time the reminder thread picks a word.
			mnuRandom.DefaultItem = true;
			randomSelected = true;
		}

		private void mnuSequential_Click(object sender, System.EventArgs e)
		{
			mnuSequential.DefaultItem = true;
			randomSelected = false;
		}
	}
}
