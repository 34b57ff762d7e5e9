/*
 * Plays a web page in an embedded browser inside a window that can take one of three saved
 * layouts, with per-layout state kept in a 3×7 table that is read from the current user's registry
 * at startup and written back on close or exit. The constructor loads the table and the active
 * layout index, applies that layout through MyReSize, then navigates. Key presses shift the
 * browser by an offset through IE_Scroll, or blank and reload the page. The tray icon's context
 * menu switches layouts, toggles minimized state, opens an about dialog and exits.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;


namespace otv
{
	/// <summary>
	/// Form1 の概要の説明です。
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private const int DISP_MAX = 3;
		private const int ITEM_MAX = 7;
		
		/// <summary>
		/// Row index of the active layout; MyReSize, the key handlers and My_SetReg all index the
		/// table with it, so it must stay within 0..2.
		/// </summary>
		int iMode = 0;
		string sMyRegKey = @"Software\CyteVex\OTTAVA Tuner";

		/// <summary>
		/// Row = layout 0..2, stored under registry names suffixed 1..3; columns are 0 left, 1 top,
		/// 2 height, 3 width, 4 horizontal offset, 5 vertical offset, 6 hidden flag (nonzero means
		/// minimized and hidden).
		/// </summary>
		int[,] iDisplayMode = new int[DISP_MAX, ITEM_MAX];
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem 終了ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 表示ToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;
		private System.Windows.Forms.ToolStripMenuItem oTTAVATunerについてToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem 最小化ToolStripMenuItem;
		private System.Windows.Forms.NotifyIcon notifyIcon1;
		private System.Windows.Forms.WebBrowser webBrowser1;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		public Form1()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// Opened read-only; each value is cast straight to int, so every entry must be stored
			// as a DWORD.
			RegistryKey regkey = Registry.CurrentUser.OpenSubKey(sMyRegKey);

			// Manual start position lets the saved left and top from the registry take effect.
			this.StartPosition = FormStartPosition.Manual;
			for(int i=0; i<DISP_MAX; i++) {
				iDisplayMode[i,0] = (int)regkey.GetValue("X-"+(i+1));
				iDisplayMode[i,1] = (int)regkey.GetValue("Y-"+(i+1));
				iDisplayMode[i,2] = (int)regkey.GetValue("Height-"+(i+1));
				iDisplayMode[i,3] = (int)regkey.GetValue("Width-"+(i+1));
				iDisplayMode[i,4] = (int)regkey.GetValue("Left-"+(i+1));
				iDisplayMode[i,5] = (int)regkey.GetValue("Top-"+(i+1));
				iDisplayMode[i,6] = (int)regkey.GetValue("Iconic-"+(i+1));
			}
			iMode = (int)regkey.GetValue("DisplayMode");
			regkey.Close();
			MyReSize(iMode);
			// IE
			this.webBrowser1.Navigate(new Uri("http://ottava.jp/live/player.php"));
		}

		/// <summary>
		/// A zero hidden flag shows and restores the window at the row's bounds and reapplies its
		/// offsets; otherwise it minimizes, leaves the taskbar and hides, leaving the tray icon as
		/// the way back.
		/// </summary>
		private void MyReSize(int iMode) {
			if(iDisplayMode[iMode,6] == 0) {
				this.Show();
				WindowState = FormWindowState.Normal;
				this.Activate();
				this.Left = iDisplayMode[iMode, 0];
				this.Top = iDisplayMode[iMode, 1];
				this.Height = iDisplayMode[iMode, 2];
				this.Width = iDisplayMode[iMode, 3];
				IE_Scroll(iDisplayMode[iMode,4],iDisplayMode[iMode,5]);
			} else {
				WindowState = FormWindowState.Minimized;
				this.ShowInTaskbar = false;
				this.Hide();
			}
			// Checks exactly one layout menu item; an index outside 0..2 leaves the checks
			// unchanged.
			switch(iMode)
			{
				case 0:
					toolStripMenuItem2.Checked = true;
					toolStripMenuItem3.Checked = false;
					toolStripMenuItem4.Checked = false;
					break;
				case 1:
					toolStripMenuItem2.Checked = false;
					toolStripMenuItem3.Checked = true;
					toolStripMenuItem4.Checked = false;
					break;
				case 2:
					toolStripMenuItem2.Checked = false;
					toolStripMenuItem3.Checked = false;
					toolStripMenuItem4.Checked = true;
					break;
			}
		}

		// キーボードが押されたとき
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{

			// Space and Return do not return true, so they still reach base processing below.
			if(keyData == Keys.Space) {
				// スペースキーで停止
				webBrowser1.Navigate("about:blank");
			}

			if(keyData == Keys.Return) {
				// リターンキーで再スタート
				webBrowser1.Navigate(new Uri("http://ottava.jp/live/player.php"));
			}

            // Ctrl+PageDown/PageUp shift horizontally and the plain keys vertically; decreasing
            // stops at 0, and returning true consumes the key so the browser never handles it.
            if (keyData == (Keys.Control | Keys.PageDown))
            {
                iDisplayMode[iMode, 4]++;
                IE_Scroll(iDisplayMode[iMode, 4], iDisplayMode[iMode, 5]);
                return true;
            }

            if (keyData == (Keys.Control | Keys.PageUp))
            {
                if(iDisplayMode[iMode, 4] > 0) {
					iDisplayMode[iMode, 4]--;
					IE_Scroll(iDisplayMode[iMode, 4], iDisplayMode[iMode, 5]);
				}
                return true;
            }

			if(keyData == Keys.PageDown) {
				iDisplayMode[iMode,5]++;
				IE_Scroll(iDisplayMode[iMode,4],iDisplayMode[iMode,5]);
				return true;
			}
			if(keyData == Keys.PageUp) {
				if(iDisplayMode[iMode,5] > 0 ) {
					iDisplayMode[iMode,5]--;
					IE_Scroll(iDisplayMode[iMode,4],iDisplayMode[iMode,5]);
				}
				return true;
			}
			return base.ProcessCmdKey (ref msg, keyData);
		}

		/// <summary>
		/// Moves the browser up and left by the offset and grows it by the same amount, so its
		/// right and bottom edges stay on the client area while the top-left x by y pixels are
		/// clipped. Example: client 447×421 with x=10, y=30 gives Left -10, Top -30, size 457×451.
		/// </summary>
		private void IE_Scroll(int x,int y) {
			webBrowser1.Left = -x;
			webBrowser1.Top = -y;
			webBrowser1.Width = this.ClientSize.Width + x;
			webBrowser1.Height  =this.ClientSize.Height + y;
		}

		private void Form1_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			My_SetReg();
		}

		/// <summary>
		/// CreateSubKey opens the key for writing, creating it when absent. When minimized only the
		/// hidden flag is recorded and the last stored bounds are kept; otherwise the current
		/// bounds are captured. All three rows are written, including offsets changed only in
		/// memory by the key handlers.
		/// </summary>
		private void My_SetReg() {
			RegistryKey regkey = Registry.CurrentUser.CreateSubKey(sMyRegKey);

			if(WindowState == FormWindowState.Minimized) {
				iDisplayMode[iMode, 6] = 1;
			} else {
				iDisplayMode[iMode, 0]  = this.Left;
				iDisplayMode[iMode, 1]  = this.Top;
				iDisplayMode[iMode, 2]  = this.Height;
				iDisplayMode[iMode, 3]  = this.Width;
				iDisplayMode[iMode, 6]  = 0;
			}

			for(int i=0; i<DISP_MAX; i++) {
				regkey.SetValue("X-"+(i+1),iDisplayMode[i,0]);
				regkey.SetValue("Y-"+(i+1),iDisplayMode[i,1]);
				regkey.SetValue("Height-"+(i+1),iDisplayMode[i,2]);
				regkey.SetValue("Width-"+(i+1),iDisplayMode[i,3]);
				regkey.SetValue("Left-"+(i+1),iDisplayMode[i,4]);
				regkey.SetValue("Top-"+(i+1),iDisplayMode[i,5]);
				regkey.SetValue("Iconic-"+(i+1),iDisplayMode[i,6]);
				regkey.SetValue("DisplayMode",iMode);
			}
			regkey.Close();
		}

		private void 終了ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Hides the tray icon and saves before Application.Exit closes the form.
			notifyIcon1.Visible = false;
			My_SetReg();
			Application.Exit();
		}

		/// <summary>
		/// Keeps the bounds of the layout being left before switching, but only when it was
		/// visible and not minimized.
		/// </summary>
		private void toolStripMenuItem2_Click(object sender, System.EventArgs e)
		{
			if(iDisplayMode[iMode, 6] == 0 && WindowState != FormWindowState.Minimized) {
				iDisplayMode[iMode, 0]  = this.Left;
				iDisplayMode[iMode, 1]  = this.Top;
				iDisplayMode[iMode, 2]  = this.Height;
				iDisplayMode[iMode, 3]  = this.Width;
			}
			iMode = 0;
			MyReSize(iMode);
		}

		/// <summary>
		/// Same as the first layout handler, switching to layout 1.
		/// </summary>
		private void toolStripMenuItem3_Click(object sender, System.EventArgs e)
		{
			if(iDisplayMode[iMode, 6] == 0 && WindowState != FormWindowState.Minimized) {
				iDisplayMode[iMode, 0]  = this.Left;
				iDisplayMode[iMode, 1]  = this.Top;
				iDisplayMode[iMode, 2]  = this.Height;
				iDisplayMode[iMode, 3]  = this.Width;
			}
			iMode = 1;
			MyReSize(iMode);
		}

		/// <summary>
		/// Same as the first layout handler, switching to layout 2.
		/// </summary>
		private void toolStripMenuItem4_Click(object sender, System.EventArgs e)
		{
			if(iDisplayMode[iMode, 6] == 0 && WindowState != FormWindowState.Minimized) {
				iDisplayMode[iMode, 0]  = this.Left;
				iDisplayMode[iMode, 1]  = this.Top;
				iDisplayMode[iMode, 2]  = this.Height;
				iDisplayMode[iMode, 3]  = this.Width;
			}
			iMode = 2;
			MyReSize(iMode);
		}

		private void oTTAVATunerについてToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Modal about dialog; ShowDialog does not dispose the form, so it is disposed here
			// after it closes.
			Form2 f = new Form2();
			f.ShowDialog(this);
			f.Dispose();
		}

		private void 最小化ToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Toggles the hidden flag: a minimized window gets it cleared, a visible one saves its
			// bounds first and then gets it set; MyReSize then applies the new state.
			if(WindowState == FormWindowState.Minimized) {
				iDisplayMode[iMode, 6] = 0;
			} else {
				iDisplayMode[iMode, 0]  = this.Left;
				iDisplayMode[iMode, 1]  = this.Top;
				iDisplayMode[iMode, 2]  = this.Height;
				iDisplayMode[iMode, 3]  = this.Width;
				iDisplayMode[iMode, 6]  = 1;
			}
			MyReSize(iMode);
		}

		private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Refreshes the checkmark each time the menu opens, since minimizing can also happen
			// outside this menu.
			最小化ToolStripMenuItem.Checked = WindowState == FormWindowState.Minimized;
		}
		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.表示ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
			this.oTTAVATunerについてToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.最小化ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.終了ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
			this.webBrowser1 = new System.Windows.Forms.WebBrowser();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.表示ToolStripMenuItem,
            this.oTTAVATunerについてToolStripMenuItem,
            this.最小化ToolStripMenuItem,
            this.終了ToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(214, 92);
			this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
			// 
			// 表示ToolStripMenuItem
			// 
			this.表示ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem2,
            this.toolStripMenuItem3,
            this.toolStripMenuItem4});
			this.表示ToolStripMenuItem.Name = "表示ToolStripMenuItem";
			this.表示ToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
			this.表示ToolStripMenuItem.Text = "表示";
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(88, 22);
			this.toolStripMenuItem2.Text = "１";
			this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(88, 22);
			this.toolStripMenuItem3.Text = "２";
			this.toolStripMenuItem3.Click += new System.EventHandler(this.toolStripMenuItem3_Click);
			// 
			// toolStripMenuItem4
			// 
			this.toolStripMenuItem4.Name = "toolStripMenuItem4";
			this.toolStripMenuItem4.Size = new System.Drawing.Size(88, 22);
			this.toolStripMenuItem4.Text = "３";
			this.toolStripMenuItem4.Click += new System.EventHandler(this.toolStripMenuItem4_Click);
			// 
			// oTTAVATunerについてToolStripMenuItem
			// 
			this.oTTAVATunerについてToolStripMenuItem.Name = "oTTAVATunerについてToolStripMenuItem";
			this.oTTAVATunerについてToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
			this.oTTAVATunerについてToolStripMenuItem.Text = "OTTAVA Tuner について";
			this.oTTAVATunerについてToolStripMenuItem.Click += new System.EventHandler(this.oTTAVATunerについてToolStripMenuItem_Click);
			// 
			// 最小化ToolStripMenuItem
			// 
			this.最小化ToolStripMenuItem.Name = "最小化ToolStripMenuItem";
			this.最小化ToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
			this.最小化ToolStripMenuItem.Text = "最小化";
			this.最小化ToolStripMenuItem.Click += new System.EventHandler(this.最小化ToolStripMenuItem_Click);
			// 
			// 終了ToolStripMenuItem
			// 
			this.終了ToolStripMenuItem.Name = "終了ToolStripMenuItem";
			this.終了ToolStripMenuItem.Size = new System.Drawing.Size(213, 22);
			this.終了ToolStripMenuItem.Text = "終了";
			this.終了ToolStripMenuItem.Click += new System.EventHandler(this.終了ToolStripMenuItem_Click);
			// 
			// notifyIcon1
			// 
			this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
			this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
			this.notifyIcon1.Text = "OTTAVA Tuner";
			this.notifyIcon1.Visible = true;
			// 
			// webBrowser1
			// 
			this.webBrowser1.Location = new System.Drawing.Point(0, 0);
			this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser1.Name = "webBrowser1";
			this.webBrowser1.ScrollBarsEnabled = false;
			this.webBrowser1.Size = new System.Drawing.Size(447, 421);
			this.webBrowser1.TabIndex = 0;
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(447, 421);
			this.Controls.Add(this.webBrowser1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "Form1";
			this.Text = "OTTAVA Tuner";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
