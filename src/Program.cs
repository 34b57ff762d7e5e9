/*
 * Starts the form only if no window with its own title already exists; a window found with the
 * second listed title is first asked to close. Titles are checked in list order, and the first
 * match on this app's title ends Main at once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace otv
{
	/// <summary>
	/// メイン クラスです。
	/// </summary>
	static class Program
	{
		[DllImport("User32.dll", EntryPoint = "FindWindow", CharSet = CharSet.Unicode)]
		private static extern IntPtr FindWindow(
			String lpszClass,
			String lpszWindow
		);

		[DllImport("user32.dll", EntryPoint = "PostMessage", SetLastError = true)]
		static extern int PostMessage(
			IntPtr hWnd,
			UInt32 msg,
			IntPtr wParam,
			IntPtr lParam
		);

		/// <summary>
		/// アプリケーションのメイン エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main()
		{
			IntPtr hWnd;
			String titleName;

			List<string> FindTitleList = new List<string>();
			FindTitleList.Add("OTTAVA Tuner");
			FindTitleList.Add("MuRadiko");

			for (int i = 0; i < FindTitleList.Count; i++)
			{

				titleName = FindTitleList[i];
				// A null class name makes FindWindow match top-level windows by exact title only.
				hWnd = FindWindow(null, titleName);

				//同じWindowTitleがない時
				if (hWnd == IntPtr.Zero)
				{
					continue;
				}

				if (titleName == "OTTAVA Tuner")
				{
					return;
				}
				if (titleName == "MuRadiko")
				{
					// 0x0010 is WM_CLOSE; PostMessage returns without waiting for that window to
					// close.
					PostMessage(hWnd, 0x0010, IntPtr.Zero, IntPtr.Zero);
				}
			}

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new Form1());
		}
	}
}
