/*
 * Builds the main window and the state that other windows read through its static fields, then
 * keeps a panel of rows in step with the process list. The constructor's order matters: the trial
 * check and pictures come first, then the icon list built from those pictures, the two manager
 * windows, the controls, the dressed menu, the process list and the first row sync. A one-second
 * timer re-reads the list and adds or drops rows. A 100 ms timer copies entry i into row i. The
 * static helpers act on a process id and ignore every failure.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace op
{
	/// <summary>
	/// The main window and the start of the program. It lists the processes, and holds what the
	/// other files read: the two managers, the log, the pictures, the idle figure and the process
	/// actions of the row menu.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Each manager window is created once in the constructor; the menu handlers only show it
		/// again.
		/// </summary>
		public static formBlack fBlack;
		public static formPrio fPrio;
		public static cLog log;
		public static int selectedID = -1;
		public static dragItem di;
		public static bool expired;
		public static ioIconProvider iconProvider;
		public static bool formAniOn = true;
		public static double fadeSpeed = 0.1;
		public static int coreCount = Environment.ProcessorCount;
		public static double idleTimeAdd = 0;
		/// <summary>
		/// syncRows sets this from prcList.memMax and never lets it fall below 1, even for an empty
		/// list.
		/// </summary>
		public static double prcMemMax = 1;

		public static Image imgPrio0;
		public static Image imgPrio1;
		public static Image imgPrio2;
		public static Image imgPrio3;
		public static Image imgPrio4;
		public static Image imgPrio5;
		public static Image imgItemCpuMemBkg;
		public static Brush brushItemCpuMem;
		public static Image imgIListBkg0;
		public static Image imgIListBkg1;
		public static Image imgIListBkg2;
		public static Image imgIconNa;

		/// <summary>
		/// Set once when the class is first used; getIdle measures all elapsed time from here.
		/// </summary>
		private static DateTime idleStart = DateTime.Now;

		public cPrcList prcList;
		private ctxCtrl ctx;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel pnlList;
		private System.Windows.Forms.Button butMenu;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem miBlack;
		private System.Windows.Forms.MenuItem miPrio;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem miSort;
		private System.Windows.Forms.MenuItem miSortCpu;
		private System.Windows.Forms.MenuItem miSortName;
		private System.Windows.Forms.MenuItem miSortId;
		private System.Windows.Forms.MenuItem miSortMem;
		private System.Windows.Forms.MenuItem miSortPrio;
		private System.Windows.Forms.MenuItem miSortFile;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem miExit;
		private System.Windows.Forms.Timer timerUpdate;
		private System.Windows.Forms.Timer timerSmooth;

		public Form1()
		{
			// loadPictures must run before ioIconProvider, which copies imgPrio0 to imgPrio5.
			// InitializeComponent must run before ioMenuItems, because it creates contextMenu1 and
			// the static log.
			expired = trialOver();
			loadPictures();
			iconProvider = new ioIconProvider();
			fBlack = new formBlack();
			fPrio = new formPrio();
			InitializeComponent();
			new ioMenuItems(contextMenu1, iconProvider.ItemIcons);
			prcList = new cPrcList();
			ctx = new ctxCtrl();
			// Mono's menus take no input through a disabled window.
			ctx.Enabled = true;
			syncRows();
		}

		[STAThread]
		static void Main()
		{
			Application.Run(new Form1());
		}

		/// <summary>
		/// The trial runs 30 days from the first start, whose date is written to data/ once.
		/// </summary>
		private static bool trialOver()
		{
			// The data folder must already exist, or the write throws and the window is never
			// built.
			string datFile = Application.StartupPath + "/data/firstStart.opDat";
			if (!File.Exists(datFile))
			{
				File.WriteAllText(datFile, DateTime.Now.Ticks.ToString());
			}
			// A stored start 31 days back gives used greater than 30 days, so this returns true. A
			// system clock set before the stored start gives a negative span, which also returns
			// true. File content that is not a number makes Parse throw.
			TimeSpan used = DateTime.Now - new DateTime(long.Parse(File.ReadAllText(datFile).Trim()));
			return used > TimeSpan.FromDays(30) || used < TimeSpan.Zero;
		}

		private static void loadPictures()
		{
			string ui = Application.StartupPath + "/ui/default/";
			imgPrio0 = Image.FromFile(ui + "cpuPrio_0.BMP");
			imgPrio1 = Image.FromFile(ui + "cpuPrio_1.BMP");
			imgPrio2 = Image.FromFile(ui + "cpuPrio_2.BMP");
			imgPrio3 = Image.FromFile(ui + "cpuPrio_3.BMP");
			imgPrio4 = Image.FromFile(ui + "cpuPrio_4.BMP");
			imgPrio5 = Image.FromFile(ui + "cpuPrio_5.BMP");
			imgItemCpuMemBkg = Image.FromFile(ui + "itemCpuMemBkg.BMP");
			// The brush tiles this picture over whatever area is filled with it.
			brushItemCpuMem = new TextureBrush(Image.FromFile(ui + "itemCpuMem.BMP"));
			imgIListBkg0 = Image.FromFile(ui + "iListBkg0.BMP");
			imgIListBkg1 = Image.FromFile(ui + "iListBkg1.BMP");
			imgIListBkg2 = Image.FromFile(ui + "iListBkg2.BMP");
			imgIconNa = Image.FromFile(ui + "iconNa.BMP");
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.pnlList = new System.Windows.Forms.Panel();
			this.butMenu = new System.Windows.Forms.Button();
			log = new cLog();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.miBlack = new System.Windows.Forms.MenuItem();
			this.miPrio = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miSort = new System.Windows.Forms.MenuItem();
			this.miSortCpu = new System.Windows.Forms.MenuItem();
			this.miSortName = new System.Windows.Forms.MenuItem();
			this.miSortId = new System.Windows.Forms.MenuItem();
			this.miSortMem = new System.Windows.Forms.MenuItem();
			this.miSortPrio = new System.Windows.Forms.MenuItem();
			this.miSortFile = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.miExit = new System.Windows.Forms.MenuItem();
			this.timerUpdate = new System.Windows.Forms.Timer(this.components);
			this.timerSmooth = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			//
			// pnlList
			//
			this.pnlList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.pnlList.AutoScroll = true;
			this.pnlList.BackColor = System.Drawing.Color.FromArgb(250, 250, 250);
			this.pnlList.Location = new System.Drawing.Point(0, 32);
			this.pnlList.Name = "pnlList";
			this.pnlList.Size = new System.Drawing.Size(800, 390);
			//
			// butMenu
			//
			this.butMenu.Location = new System.Drawing.Point(4, 4);
			this.butMenu.Name = "butMenu";
			this.butMenu.Size = new System.Drawing.Size(80, 24);
			this.butMenu.Text = "Menu";
			this.butMenu.Click += new System.EventHandler(this.butMenu_Click);
			//
			// log
			//
			log.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			log.Location = new System.Drawing.Point(0, 426);
			log.Name = "log";
			log.Size = new System.Drawing.Size(800, 94);
			//
			// contextMenu1
			//
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
						this.miBlack,
						this.miPrio,
						this.menuItem1,
						this.miSort,
						this.menuItem2,
						this.miExit});
			this.miBlack.Text = "$12Blacklist Manager";
			this.miBlack.Click += new System.EventHandler(this.miBlack_Click);
			this.miPrio.Text = "$14Priority Manager";
			this.miPrio.Click += new System.EventHandler(this.miPrio_Click);
			this.menuItem1.Text = "-";
			// The sort items stand in the order of prcListSorting, so an item's index is its order.
			this.miSort.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
						this.miSortCpu,
						this.miSortName,
						this.miSortId,
						this.miSortMem,
						this.miSortPrio,
						this.miSortFile});
			this.miSort.Text = "Sort by";
			this.miSortCpu.Checked = true;
			this.miSortCpu.RadioCheck = true;
			this.miSortCpu.Text = "CPU";
			this.miSortCpu.Click += new System.EventHandler(this.miSort_Click);
			this.miSortName.RadioCheck = true;
			this.miSortName.Text = "name";
			this.miSortName.Click += new System.EventHandler(this.miSort_Click);
			this.miSortId.RadioCheck = true;
			this.miSortId.Text = "id";
			this.miSortId.Click += new System.EventHandler(this.miSort_Click);
			this.miSortMem.RadioCheck = true;
			this.miSortMem.Text = "memory";
			this.miSortMem.Click += new System.EventHandler(this.miSort_Click);
			this.miSortPrio.RadioCheck = true;
			this.miSortPrio.Text = "priority";
			this.miSortPrio.Click += new System.EventHandler(this.miSort_Click);
			this.miSortFile.RadioCheck = true;
			this.miSortFile.Text = "file";
			this.miSortFile.Click += new System.EventHandler(this.miSort_Click);
			this.menuItem2.Text = "-";
			this.miExit.Text = "Exit";
			this.miExit.Click += new System.EventHandler(this.miExit_Click);
			//
			// timerUpdate
			//
			this.timerUpdate.Enabled = true;
			this.timerUpdate.Interval = 1000;
			this.timerUpdate.Tick += new System.EventHandler(this.timerUpdate_Tick);
			//
			// timerSmooth
			//
			this.timerSmooth.Enabled = true;
			this.timerSmooth.Interval = 100;
			this.timerSmooth.Tick += new System.EventHandler(this.timerSmooth_Tick);
			//
			// Form1
			//
			this.ClientSize = new System.Drawing.Size(800, 520);
			this.Controls.Add(this.butMenu);
			this.Controls.Add(this.pnlList);
			this.Controls.Add(log);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.Name = "Form1";
			this.Text = "Process Manager";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Adds or removes rows at the end so that there is one row per list entry; the smooth
		/// timer then fills row i from entry i.
		/// </summary>
		private void syncRows()
		{
			// With 3 rows and 5 entries, this adds rows at y = 60 and y = 80, shifted by
			// AutoScrollPosition.Y. That value is zero or negative once the panel has scrolled, so
			// new rows line up with the rows already shown.
			while (pnlList.Controls.Count < prcList.Count)
			{
				lItem row = new lItem();
				row.Location = new Point(0, 20 * pnlList.Controls.Count + pnlList.AutoScrollPosition.Y);
				pnlList.Controls.Add(row);
			}
			while (pnlList.Controls.Count > prcList.Count)
			{
				// Disposing a row also removes it from the panel, so Count drops and the loop
				// ends.
				pnlList.Controls[pnlList.Controls.Count - 1].Dispose();
			}
			prcMemMax = Math.Max(prcList.memMax, 1);
		}

		private void timerUpdate_Tick(object sender, System.EventArgs e)
		{
			try
			{
				// Any exception is swallowed, so the rows keep showing the last values that were
				// read.
				prcList.update();
			}
			catch
			{
				// A process ended while the list read it; the next pass reads the list again.
			}
			// Runs even after a failed update, so the row count still matches whatever the list
			// holds.
			syncRows();
		}

		private void timerSmooth_Tick(object sender, System.EventArgs e)
		{
			// Both counts bound the loop, since the rows and the list can differ between syncs.
			for (int i = 0; i < pnlList.Controls.Count && i < prcList.Count; i++)
			{
				cPrcItem item = (cPrcItem)prcList[i];
				// The smoothed values are recalculated before smtCPU and smtMEM are read below.
				prcList.recalcSmooth(i, item.id);
				lItem row = (lItem)pnlList.Controls[i];
				row.prcID = item.id;
				row.prcHwnd = item.hwnd;
				row.prcName = item.name;
				row.prcFile = item.file;
				row.prcPrio = item.prio;
				// Percent of one core: ms used in the last interval over the interval in ms.
				row.prcCPU = (int)(item.smtCPU / timerUpdate.Interval * 100);
				row.prcMEM = item.smtMEM;
				row.update();
			}
		}

		private void butMenu_Click(object sender, System.EventArgs e)
		{
			// ctxCtrl sits 1x1 at the screen origin, so the cursor's screen position is its client
			// position.
			contextMenu1.Show(ctx, Control.MousePosition);
		}

		private void miBlack_Click(object sender, System.EventArgs e)
		{
			fBlack.Show();
		}

		private void miPrio_Click(object sender, System.EventArgs e)
		{
			fPrio.Show();
		}

		private void miSort_Click(object sender, System.EventArgs e)
		{
			foreach (MenuItem item in miSort.MenuItems)
			{
				// Only the clicked item stays checked, which gives the items their radio-button
				// behaviour.
				item.Checked = item == sender;
			}
			prcList.sortOrder = (prcListSorting)((MenuItem)sender).Index;
			// Sorts at once rather than waiting for the next update tick.
			prcList.sort();
		}

		private void miExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Idle time of all cores so far, in ms: cores times the elapsed time, less the CPU time of
		/// the running processes and of those that closed (idleTimeAdd).
		/// </summary>
		public static double getIdle()
		{
			// With 4 cores and 10 s elapsed, the total is 40000 ms, and 12000 ms used leaves 28000
			// ms idle. A process whose CPU time cannot be read adds nothing to the used time.
			double used = idleTimeAdd;
			foreach (Process p in Process.GetProcesses())
			{
				try
				{
					used += p.TotalProcessorTime.TotalMilliseconds;
				}
				catch
				{
				}
			}
			return coreCount * (DateTime.Now - idleStart).TotalMilliseconds - used;
		}

		public static void killProcess(int id)
		{
			try
			{
				// A missing id or a denied kill is ignored, and nothing is logged.
				Process.GetProcessById(id).Kill();
			}
			catch
			{
			}
		}

		public static void setPrio(int id, ProcessPriorityClass prio)
		{
			try
			{
				Process.GetProcessById(id).PriorityClass = prio;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Restores every window of the process's threads (WM_SYSCOMMAND, SC_RESTORE).
		/// </summary>
		public static void reviveProcces(int id)
		{
			try
			{
				foreach (ProcessThread thread in Process.GetProcessById(id).Threads)
				{
					// EnumThreadWindows calls restoreWindow once for each top-level window of the
					// thread.
					lItem.NativeWIN32.EnumThreadWindows(thread.Id, new lItem.NativeWIN32.EnumThreadProc(restoreWindow), IntPtr.Zero);
				}
			}
			catch
			{
			}
		}

		private static bool restoreWindow(IntPtr hwnd, IntPtr lParam)
		{
			lItem.NativeWIN32.SendMessage(hwnd, 0x0112, 0xF120, 0);
			// Returning true lets EnumThreadWindows go on to the next window.
			return true;
		}
	}

	/// <summary>
	/// The log on the main window, newest first, with the time.
	/// </summary>
	public class cLog : System.Windows.Forms.ListBox
	{
		public void addLog(string text)
		{
			Items.Insert(0, DateTime.Now.ToLongTimeString() + "  " + text);
		}
	}
}
