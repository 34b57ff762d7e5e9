/*
 * Drives the tray window through its per-user registry settings, its private fields and its menu
 * items. Save rewrites the settings each test reads before anything else runs. Field and Item
 * reach private members by reflection, KeyForm sends keys to the protected key handler, and
 * StartProgram runs the built program as a separate process that reads the same key.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace otv
{
	/// <summary>
	/// The jobs of the tray program, run on the display of the test (xvfb-run) with the settings
	/// key of the program. All tests share that key, so they stay in one class and run in turn.
	/// </summary>
	public class Form1Tests
	{
		/// <summary>
		/// Read by Form1 when it starts and written when it closes; each test calls Save first, so
		/// values left by an earlier test are overwritten.
		/// </summary>
		const string Key = @"Software\CyteVex\OTTAVA Tuner";
		/// <summary>
		/// Each prefix gets the layout number 1 to 3 appended, giving 21 values; with DisplayMode
		/// that makes the 22 the close test counts.
		/// </summary>
		static readonly string[] Names = { "X-", "Y-", "Height-", "Width-", "Left-", "Top-", "Iconic-" };

		/// <summary>
		/// Layout n (1 to 3) is saved at X 100n, Y 50n, 300 + 20n high, 400 + 20n wide, with page
		/// offset n, n; the layout that DisplayMode names gets the given Iconic flag.
		/// </summary>
		static void Save(int displayMode, int iconic = 0)
		{
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key)) {
				for (int n = 1; n <= 3; n++) {
					// For n = 2 this writes 200, 100, 340, 440, 2, 2 in Names order. DisplayMode
					// is zero-based and layouts one-based, so Iconic goes to layout displayMode +
					// 1.
					int[] values = { 100 * n, 50 * n, 300 + 20 * n, 400 + 20 * n, n, n, n == displayMode + 1 ? iconic : 0 };
					for (int i = 0; i < Names.Length; i++)
						key.SetValue(Names[i] + n, values[i]);
				}
				key.SetValue("DisplayMode", displayMode);
			}
		}

		static object Field(Form1 form, string name)
		{
			// GetField returns null for a wrong name, so a misspelt field fails here with
			// NullReferenceException.
			return typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		static ToolStripMenuItem Item(Form1 form, string name)
		{
			return (ToolStripMenuItem)Field(form, name);
		}

		static int[] Bounds(Form form)
		{
			return new[] { form.Left, form.Top, form.Height, form.Width };
		}

		static bool[] Checks(Form1 form)
		{
			// Entry i is true when layout i + 1 is the checked one.
			return new[] { "toolStripMenuItem2", "toolStripMenuItem3", "toolStripMenuItem4" }.Select(name => Item(form, name).Checked).ToArray();
		}

		class KeyForm : Form1
		{
			/// <summary>
			/// An empty message is enough; the return value tells whether Form1 handled the key.
			/// </summary>
			public bool Press(Keys keys)
			{
				Message msg = new Message();
				return ProcessCmdKey(ref msg, keys);
			}
		}

		static Process StartProgram()
		{
			// The path is quoted so a test folder with spaces still reaches mono as one argument.
			return Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "otv.exe") + "\"") { UseShellExecute = false });
		}

		[Fact]
		public void SecondStartExitsWhileOneRuns()
		{
			Save(0);
			using (Form1 form = new Form1()) {
				// Lets the form handle its queued messages before the second process starts.
				Application.DoEvents();
				using (Process second = StartProgram()) {
					// Killed on timeout so a hung second instance does not outlive the test.
					bool exited = second.WaitForExit(30000);
					if (!exited)
						second.Kill();
					Assert.True(exited);
					Assert.Equal(0, second.ExitCode);
				}
			}
		}

		[Fact]
		public void StartClosesTheOtherPlayer()
		{
			Save(0);
			// The program must close a window with this title when it starts.
			using (Form other = new Form { Text = "MuRadiko" }) {
				other.Show();
				Application.DoEvents();
				using (Process program = StartProgram()) {
					Stopwatch watch = Stopwatch.StartNew();
					// The close arrives as a window message, so messages are pumped until the
					// window is disposed or 30 seconds pass.
					while (!other.IsDisposed && watch.ElapsedMilliseconds < 30000)
						Application.DoEvents();
					// The program must still be running after closing the other window.
					bool running = !program.HasExited;
					if (running)
						program.Kill();
					Assert.True(running);
				}
				Assert.True(other.IsDisposed);
			}
		}

		[Fact]
		public void StartsOnTheSavedLayout()
		{
			Save(1);
			using (Form1 form = new Form1()) {
				WebBrowser browser = (WebBrowser)Field(form, "webBrowser1");
				Assert.True(form.Visible);
				// Save(1) opens layout 2: X 200, Y 100, height 340, width 440.
				Assert.Equal(new[] { 200, 100, 340, 440 }, Bounds(form));
				// Page offset 2 moves the browser up and left by 2 and grows it by 2, so it still
				// reaches the client area's right and bottom edges.
				Assert.Equal(new[] { -2, -2, form.ClientSize.Width + 2, form.ClientSize.Height + 2 }, new[] { browser.Left, browser.Top, browser.Width, browser.Height });
				Assert.Equal(new[] { false, true, false }, Checks(form));
			}
			// Layout 3 saved as iconic starts hidden.
			Save(2, 1);
			using (Form1 form = new Form1()) {
				Assert.False(form.Visible);
				Assert.Equal(new[] { false, false, true }, Checks(form));
			}
		}

		[Fact]
		public void MissingSettingThrows()
		{
			Save(0);
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key))
				key.DeleteValue("Iconic-3");
			Assert.Throws<NullReferenceException>(() => new Form1());
		}

		[Fact]
		public void KeysShiftThePageButNotPastZero()
		{
			// Layout 1 has page offset 1, so the browser starts at -1.
			Save(0);
			using (KeyForm form = new KeyForm()) {
				WebBrowser browser = (WebBrowser)Field(form, "webBrowser1");
				Assert.True(form.Press(Keys.PageDown));
				Assert.Equal(-2, browser.Top);
				for (int i = 0; i < 3; i++)
					Assert.True(form.Press(Keys.PageUp));
				// Three presses go -2, -1, 0 and then stay at 0, each still reported as handled.
				Assert.Equal(new[] { 0, form.ClientSize.Height }, new[] { browser.Top, browser.Height });

				Assert.True(form.Press(Keys.Control | Keys.PageDown));
				Assert.Equal(-2, browser.Left);
				for (int i = 0; i < 3; i++)
					Assert.True(form.Press(Keys.Control | Keys.PageUp));
				// Ctrl moves the page sideways by the same steps and stops at 0 in the same way.
				Assert.Equal(new[] { 0, form.ClientSize.Width }, new[] { browser.Left, browser.Width });
			}
		}

		[Fact]
		public void LayoutItemKeepsTheLeftLayoutAndAppliesTheNew()
		{
			Save(0);
			using (Form1 form = new Form1()) {
				form.Left = 30;
				form.Top = 40;
				Item(form, "toolStripMenuItem4").PerformClick();
				// Layout 3's saved bounds.
				Assert.Equal(new[] { 300, 150, 360, 460 }, Bounds(form));
				Assert.Equal(new[] { false, false, true }, Checks(form));
				Item(form, "toolStripMenuItem2").PerformClick();
				// Leaving layout 1 stored its moved position 30, 40, and returning applies it with
				// layout 1's saved size.
				Assert.Equal(new[] { 30, 40, 320, 420 }, Bounds(form));
				Assert.Equal(new[] { true, false, false }, Checks(form));
			}

			// Minimized by the title-bar button, the layout is still a shown one while the window
			// stands off-screen: those bounds are not kept. (Mono reports Minimized only before
			// the form has a window, so the test starts hidden and sets the shown flag.)
			Save(0, 1);
			using (Form1 form = new Form1()) {
				((int[,])Field(form, "iDisplayMode"))[0, 6] = 0;
				form.Left = -32000;
				Item(form, "toolStripMenuItem3").PerformClick();
				Item(form, "toolStripMenuItem2").PerformClick();
				// Layout 1 returns at its saved 100, 50 and not at -32000.
				Assert.Equal(new[] { 100, 50, 320, 420 }, Bounds(form));
			}
		}

		[Fact]
		public void MinimizeRestoresAndHidesToTheTray()
		{
			// Started hidden, the form has no window yet, so it still reports the Minimized state
			// that Form1 set; once shown, Mono reports Normal.
			Save(0, 1);
			using (Form1 form = new Form1()) {
				ToolStripMenuItem minimize = Item(form, "最小化ToolStripMenuItem");
				// The private handler sets the item's Checked state from the window state; it is
				// invoked directly with a null sender.
				typeof(Form1).GetMethod("contextMenuStrip1_Opening", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, new CancelEventArgs() });
				Assert.True(minimize.Checked);
				minimize.PerformClick();
				Assert.True(form.Visible);
				// Restoring applies layout 1's saved bounds.
				Assert.Equal(new[] { 100, 50, 320, 420 }, Bounds(form));

				form.Left = 60;
				minimize.PerformClick();
				Assert.False(form.Visible);
				// A hidden layout keeps its bounds when another is chosen.
				form.Left = 90;
				Item(form, "toolStripMenuItem3").PerformClick();
				Item(form, "toolStripMenuItem2").PerformClick();
				Assert.False(form.Visible);
				// X 60 was stored when the form was hidden; the later 90 was not.
				Assert.Equal(60, ((int[,])Field(form, "iDisplayMode"))[0, 0]);
			}
		}

		[Fact]
		public void AboutOpensModally()
		{
			Save(0);
			using (Form1 form = new Form1()) {
				Form shown = null;
				bool modal = false;
				string label = null;
				EventHandler close = null;
				// Runs once the modal dialog is shown, removes itself so it fires once, records
				// what it sees and closes the dialog with its accept button.
				close = (sender, e) => {
					shown = Application.OpenForms.OfType<Form2>().FirstOrDefault();
					if (shown == null)
						return;
					Application.Idle -= close;
					modal = shown.Modal;
					label = shown.Controls.OfType<Label>().Single().Text;
					((Button)shown.AcceptButton).PerformClick();
				};
				Application.Idle += close;
				// Blocks in the modal loop until the Idle handler closes the dialog, so the checks
				// below see the closed dialog.
				Item(form, "oTTAVATunerについてToolStripMenuItem").PerformClick();
				Assert.True(modal);
				Assert.Equal("OTTAVA Tuner について", shown.Text);
				// The label text comes from Application.ProductVersion, which here equals the
				// assembly's informational version.
				Assert.Equal("OTTAVA Tuner " + typeof(Form1).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion, label);
				Assert.True(shown.IsDisposed);
			}
		}

		[Fact]
		public void CloseAndExitSaveAllSettings()
		{
			Save(1);
			using (Form1 form = new Form1()) {
				form.Left = 70;
				Item(form, "toolStripMenuItem4").PerformClick();
				form.Top = 80;
				// With the key deleted, every value read back below must have been written by
				// Close.
				Registry.CurrentUser.DeleteSubKeyTree(Key);
				form.Close();
			}
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Key)) {
				Assert.Equal(22, key.GetValueNames().Length);
				// Layout 2 kept X 70 and its saved Y 100; layout 3 kept X 300 with the new Y 80.
				Assert.Equal(new object[] { 70, 100, 300, 80, 2 }, new[] { key.GetValue("X-2"), key.GetValue("Y-2"), key.GetValue("X-3"), key.GetValue("Y-3"), key.GetValue("DisplayMode") });
			}

			// Left minimized, only the flag is saved and the bounds stay.
			Save(0, 1);
			using (Form1 form = new Form1()) {
				form.Left = 10;
				Registry.CurrentUser.DeleteSubKeyTree(Key);
				// Exit must save as Close does.
				Item(form, "終了ToolStripMenuItem").PerformClick();
			}
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Key)) {
				Assert.Equal(22, key.GetValueNames().Length);
				// X-1 keeps 100 and not the 10 set while hidden; only the Iconic flag is written.
				Assert.Equal(new object[] { 100, 1 }, new[] { key.GetValue("X-1"), key.GetValue("Iconic-1") });
			}
		}
	}
}
