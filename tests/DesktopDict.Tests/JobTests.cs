using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using CodeProject.SystemHotkey;
using Xunit;

namespace DesktopDict.Tests
{
	/// <summary>
	/// One test a job of the tray dictionary, through frmWordSearch as Program starts it, then the
	/// rules those jobs rest on. Messages are posted to the windows as Windows would post them.
	/// </summary>
	public class JobTests
	{
		private const int WM_KEYDOWN = 0x0100;
		private const int WM_HOTKEY = 0x0312;
		/// <summary>
		/// Every test deletes this file before and after, so each starts from a fresh seed.
		/// </summary>
		private static readonly string WordsPath = Path.Combine(Application.StartupPath, "Words.xml");

		[Fact]
		public void Start_ShowsTheBoxInTheCornerWithTheTrayMenuAndSeedsWordsXml()
		{
			Job(form =>
			{
				Rectangle area = Screen.PrimaryScreen.WorkingArea;
				// The box sits 192 pixels left of and 22 above the working area's bottom-right
				// corner.
				Assert.Equal(new Point(area.Right - 192, area.Bottom - 22), form.Location);
				Assert.Equal(Field<TextBox>(form, "txtWord").Size, form.Size);
				Assert.True(form.TopMost);
				Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
				NotifyIcon icon = Field<NotifyIcon>(form, "notifyIcon1");
				Assert.True(icon.Visible);
				Assert.Equal("Desktop Dictionary", icon.Text);
				Assert.Equal(new[] { "Camebridge", "Encarta", "-", "Set Delay", "Word Order", "Stop Rem", "-", "Set Resolution", "Help", "-", "Exit" },
					icon.ContextMenu.MenuItems.Cast<MenuItem>().Select(item => item.Text));
				// Job deleted Words.xml first, so starting seeds it with the single word TEST.
				Assert.Equal(new[] { "TEST" }, KeptWords());
			});
		}

		[Fact]
		public void Start_ReadsTheWordsXmlThatIsThere()
		{
			Job(form =>
			{
				// The form Job made is disposed so that only the one started below is live.
				form.Dispose();
				DataSet words = new DataSet();
				words.Tables.Add().Columns.Add("Word");
				words.Tables[0].Rows.Add("PEAR");
				words.WriteXml(WordsPath);
				using (frmWordSearch started = new frmWordSearch())
				{
					// Showing the form opens a reminder for a kept word at once, so it goes
					// through Dialogs.
					Assert.Equal(new[] { "PEAR - Encarta Dictionary" }, Dialogs(started.Show).Select(Caption));
					Dialogs(() => Enter(started, "apple"));
				}
				Assert.Equal(new[] { "PEAR", "APPLE" }, KeptWords());
			});
		}

		[Fact]
		public void Enter_KeepsTheTrimmedWordAndOpensFindForIt()
		{
			Job(form =>
			{
				// The lookup uses the trimmed text as typed; the kept copy is upper-cased.
				Assert.Equal(new[] { "apple - Encarta Dictionary" }, Dialogs(() => Enter(form, "  apple ")).Select(Caption));
				Assert.Equal(new[] { "TEST", "APPLE" }, KeptWords());
			});
		}

		[Fact]
		public void Enter_KeepsEachWordOnceQuotedOnesTooAndNoEmptyWord()
		{
			Job(form =>
			{
				// Duplicates are matched without regard to case, a quote in the word is kept as
				// is, and a blank entry keeps nothing.
				foreach (string word in new[] { "Apple", "APPLE", "o'clock", "O'Clock", "   " })
					Dialogs(() => Enter(form, word));
				Assert.Equal(new[] { "TEST", "APPLE", "O'CLOCK" }, KeptWords());
			});
		}

		[Fact]
		public void AltTwo_LooksUpTheClipboardWord()
		{
			Job(form =>
			{
				Clipboard.SetText("apple");
				Assert.Equal(new[] { "apple - Encarta Dictionary" }, Dialogs(() => PressHotkey(form, "hotKey2")).Select(Caption));
				Assert.Equal(new[] { "TEST", "APPLE" }, KeptWords());
			});
		}

		[Fact]
		public void AltTwo_PromptsWithoutTextAndRefusesMoreThanFiftyCharacters()
		{
			Job(form =>
			{
				// A custom format carries no text, which gives the prompt instead of a lookup.
				Clipboard.SetDataObject(new DataObject("Custom", "apple"));
				Assert.Equal(new[] { "Copy the word to Clipboard (Ctrl+C) and press Alt+2" }, Dialogs(() => PressHotkey(form, "hotKey2")).Select(Caption));
				// 51 characters are refused and exactly 50 are accepted.
				Clipboard.SetText(new string('a', 51));
				Assert.Equal(new[] { "Clipboard data is too long to search. Max characters allowed : 50" }, Dialogs(() => PressHotkey(form, "hotKey2")).Select(Caption));
				Clipboard.SetText(new string('a', 50));
				Assert.Equal(new[] { new string('a', 50) + " - Encarta Dictionary" }, Dialogs(() => PressHotkey(form, "hotKey2")).Select(Caption));
				Assert.Equal(new[] { "TEST", new string('A', 50) }, KeptWords());
			});
		}

		[Fact]
		public void AltOneTrayClickAndEsc_ShowAndHideTheBox()
		{
			Job(form =>
			{
				TextBox box = Field<TextBox>(form, "txtWord");
				box.Text = "apple";
				PressHotkey(form, "hotKey");
				Assert.False(form.Visible);
				PressHotkey(form, "hotKey");
				Assert.True(form.Visible);
				// Showing the box again selects the whole word, so typing replaces it.
				Assert.Equal(5, box.SelectionLength);
				Post(box.Handle, WM_KEYDOWN, (int) Keys.Escape);
				Assert.False(form.Visible);
				// A right click only opens the menu; it does not toggle the box.
				ClickTray(form, MouseButtons.Right);
				Assert.False(form.Visible);
				ClickTray(form, MouseButtons.Left);
				Assert.True(form.Visible);
			});
		}

		[Fact]
		public void DictionaryMenu_MovesTheCheckAndChoosesThePage()
		{
			Job(form =>
			{
				Click(form, "Camebridge");
				Assert.True(Menu(form, "Camebridge").Checked);
				Assert.False(Menu(form, "Encarta").Checked);
				Assert.Equal(new[] { "apple - Cambridge Dictionary" }, Dialogs(() => Enter(form, "apple")).Select(Caption));
				Click(form, "Encarta");
				Assert.False(Menu(form, "Camebridge").Checked);
				Assert.True(Menu(form, "Encarta").Checked);
				Assert.Equal(new[] { "apple - Encarta Dictionary" }, Dialogs(() => Enter(form, "apple")).Select(Caption));
			});
		}

		[Fact]
		public void StopRem_GreysTheReminderMenusAndRestartingShowsAWordAtOnce()
		{
			Job(form =>
			{
				Click(form, "Stop Rem");
				Assert.True(Menu(form, "Stop Rem").Checked);
				Assert.False(Menu(form, "Set Delay").Enabled);
				Assert.False(Menu(form, "Word Order").Enabled);
				// Turning reminders back on shows a word at once, so each restart yields one
				// reminder.
				Assert.Equal(new[] { "TEST - Encarta Dictionary" }, Dialogs(() => Click(form, "Stop Rem")).Select(Caption));
				Assert.False(Menu(form, "Stop Rem").Checked);
				Assert.True(Menu(form, "Set Delay").Enabled);
				Assert.True(Menu(form, "Word Order").Enabled);
				Click(form, "Stop Rem");
			});
		}

		[Fact]
		public void SequentialReminders_CycleThroughTheKeptWords()
		{
			Job(form =>
			{
				Dialogs(() => Enter(form, "apple"));
				Click(form, "Sequential");
				Click(form, "Stop Rem");
				List<string> shown = new List<string>();
				for (int i = 0; i < 4; i++)
				{
					shown.AddRange(Dialogs(() => Click(form, "Stop Rem")).Select(Caption));
					Click(form, "Stop Rem");
				}
				// The counter is shared by every form, so the cycle may begin at either word.
				Assert.Equal(4, shown.Count);
				Assert.NotEqual(shown[0], shown[1]);
				Assert.Equal(new[] { shown[0], shown[1], shown[0], shown[1] }, shown);
			});
		}

		[Fact]
		public void SetDelay_TakesMinutesOrHoursFromTheCaption()
		{
			Job(form =>
			{
				// 30 minutes is the delay before any menu choice.
				Assert.Equal(TimeSpan.FromMinutes(30), Field<TimeSpan>(form, "delaySpan"));
				Click(form, "15 Ms");
				Assert.Equal(TimeSpan.FromMinutes(15), Field<TimeSpan>(form, "delaySpan"));
				Click(form, "24 Hrs");
				Assert.Equal(TimeSpan.FromHours(24), Field<TimeSpan>(form, "delaySpan"));
			});
		}

		[Fact]
		public void SetResolution_MovesTheBoxBackToTheCorner()
		{
			Job(form =>
			{
				Rectangle area = Screen.PrimaryScreen.WorkingArea;
				form.Location = new Point(10, 10);
				Click(form, "Set Resolution");
				Assert.Equal(new Point(area.Right - 192, area.Bottom - 22), form.Location);
			});
		}

		[Fact]
		public void Help_OpensTheHelpDialog()
		{
			Job(form =>
			{
				Form help = Assert.Single(Dialogs(() => Click(form, "Help")));
				Assert.IsType<frmHelp>(help);
				string text = help.Controls[0].Text;
				foreach (string part in new[] { "Alt+1", "Esc", "Enter", "Alt+2", "50", "Camebridge", "Set Delay", "Word Order", "Stop Rem", "Set Resolution", "Exit" })
					Assert.Contains(part, text);
			});
		}

		[Fact]
		public void Exit_EndsTheProgram()
		{
			// Main is not public, so it is invoked by reflection on its own STA thread.
			Thread program = new Thread(() => typeof(Program).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null));
			program.SetApartmentState(ApartmentState.STA);
			program.Start();
			frmWordSearch started = null;
			// Waits at most 200 × 50 ms = 10 s for the started form to get a handle.
			for (int i = 0; i < 200 && started == null; i++)
			{
				Thread.Sleep(50);
				started = Application.OpenForms.OfType<frmWordSearch>().FirstOrDefault(f => f.IsHandleCreated);
			}
			// The reminder that opens at start is closed first; see the README on Mono's Exit.
			started.Invoke(new MethodInvoker(() => Dialogs(() => { })));
			// The form belongs to the program thread, so its menu is clicked through Invoke.
			started.Invoke(new MethodInvoker(() => Click(started, "Exit")));
			Assert.True(program.Join(10000));
			File.Delete(WordsPath);
		}

		/// <summary>
		/// Runs a test on one STA thread, as Program runs the form: a new Words.xml, the form shown
		/// and the reminder that it opens at once closed, and nothing left behind.
		/// </summary>
		private static void Job(Action<frmWordSearch> test)
		{
			Exception failure = null;
			Thread job = new Thread(() =>
			{
				File.Delete(WordsPath);
				// The dictionary choice is static and would carry over from an earlier test.
				frmWordSearch.isCambridgeDict = false;
				frmWordSearch form = new frmWordSearch();
				try
				{
					Dialogs(form.Show);
					test(form);
				}
				catch (Exception e)
				{
					// The failure is kept and rethrown on the test thread with its original stack.
					failure = e;
				}
				form.Dispose();
				File.Delete(WordsPath);
			});
			// Windows Forms and the Clipboard need a single-threaded apartment.
			job.SetApartmentState(ApartmentState.STA);
			job.Start();
			job.Join();
			if (failure != null)
				ExceptionDispatchInfo.Capture(failure).Throw();
		}

		/// <summary>
		/// Runs action while a timer closes each dialog it opens, on whatever thread, and returns them
		/// once each is hidden, and a lookup also disposed, so that its thread is done with it.
		/// </summary>
		private static List<Form> Dialogs(Action action)
		{
			List<Form> opened = new List<Form>();
			System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer();
			// This timer ticks only while this thread pumps messages, as DoEvents does below.
			closer.Interval = 100;
			closer.Tick += delegate
			{
				foreach (Form dialog in Application.OpenForms.Cast<Form>().ToList())
				{
					// The main form is never closed, and each dialog is closed once.
					if (!(dialog is frmWordSearch) && dialog.Visible && !opened.Contains(dialog))
					{
						opened.Add(dialog);
						// Close runs on the thread that owns the dialog.
						dialog.BeginInvoke(new MethodInvoker(dialog.Close));
					}
				}
			};
			closer.Start();
			action();
			// Waits up to 100 × 50 ms = 5 s; a call that opens no dialog always waits the full 5
			// s.
			for (int i = 0; i < 100 && (opened.Count == 0 || opened.Any(dialog => dialog.Visible || dialog is frmFind && !dialog.IsDisposed)); i++)
			{
				Application.DoEvents();
				Thread.Sleep(50);
			}
			closer.Dispose();
			return opened;
		}

		/// <summary>
		/// A message box's text, else the dialog's caption.
		/// </summary>
		private static string Caption(Form dialog)
		{
			// Mono's message box keeps its text in this private field.
			FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			return message != null ? (string) message.GetValue(dialog) : dialog.Text;
		}

		private static void Enter(frmWordSearch target, string word)
		{
			TextBox box = Field<TextBox>(target, "txtWord");
			box.Text = word;
			Post(box.Handle, WM_KEYDOWN, (int) Keys.Return);
		}

		private static void PressHotkey(frmWordSearch form, string name)
		{
			SystemHotkey hotkey = Field<SystemHotkey>(form, name);
			// The hotkey message goes to the hidden window that SystemHotkey listens on, with its
			// private id.
			int id = (int) typeof(SystemHotkey).GetField("HOTKEY_ID", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			Post(Field<NativeWindow>(hotkey, "window").Handle, WM_HOTKEY, id);
		}

		private static void ClickTray(frmWordSearch form, MouseButtons button)
		{
			// No real click can be made, so the icon's protected handler is called directly.
			typeof(NotifyIcon).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(Field<NotifyIcon>(form, "notifyIcon1"), new object[] { new MouseEventArgs(button, 1, 0, 0, 0) });
		}

		private static void Click(frmWordSearch target, string caption)
		{
			Menu(target, caption).PerformClick();
		}

		private static MenuItem Menu(frmWordSearch target, string caption)
		{
			Menu tray = Field<NotifyIcon>(target, "notifyIcon1").ContextMenu;
			// Searches submenus and top items; Single throws if the caption is missing or
			// repeated.
			return tray.MenuItems.Cast<MenuItem>().SelectMany(item => item.MenuItems.Cast<MenuItem>().Concat(new[] { item }))
				.Single(item => item.Text == caption);
		}

		/// <summary>
		/// Posts a message to a window's queue through Mono's window system, then lets it through.
		/// </summary>
		private static void Post(IntPtr window, int message, int wParam)
		{
			// Msg and XplatUI are internal to Mono's Windows Forms, hence reflection.
			Type msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
			typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI")
				.GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null)
				.Invoke(null, new object[] { window, Enum.ToObject(msg, message), (IntPtr) wParam, IntPtr.Zero });
			// The posted message is handled before Post returns.
			Application.DoEvents();
		}

		private static T Field<T>(object target, string name)
		{
			return (T) target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		private static string[] KeptWords()
		{
			DataSet words = new DataSet();
			words.ReadXml(WordsPath);
			return words.Tables[0].Rows.Cast<DataRow>().Select(row => (string) row["Word"]).ToArray();
		}
	}
}
