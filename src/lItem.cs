/*
 * A user control that draws one row per process: icon, priority marker, name or window title, ID,
 * file description and path, plus a picture box holding CPU and memory bars. The owner fills the
 * public prc fields and calls update() repeatedly. update syncs the priority checks and image, and
 * runs updateInit when the ID changes, which reads the window title, version description and shell
 * icon. It rebuilds the bar bitmap only when CPU, memory or Form1.prcMemMax move. Mouse handlers
 * switch selMode and share the selection through Form1.selectedID. The context menu forwards
 * actions to Form1, and a press-and-move starts a drag that carries a copy of the row.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace op
{
	public class lItem : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Window handle whose text updateInit reads as the process title.
		/// </summary>
		public IntPtr prcHwnd;

		/// <summary>
		/// Small shell icon cloned from prcFile; null when the lookup throws.
		/// </summary>
		private System.Drawing.Icon imgIcon;

		private System.Windows.Forms.PictureBox pbBarCPU;

		private System.Windows.Forms.ContextMenu contextMenu1;

		private System.Windows.Forms.MenuItem mi_kill;

		private System.Windows.Forms.MenuItem menuItem2;

		private System.Windows.Forms.MenuItem miSet0;

		private System.Windows.Forms.MenuItem miSet1;

		private System.Windows.Forms.MenuItem miSet2;

		private System.Windows.Forms.MenuItem miSet3;

		private System.Windows.Forms.MenuItem miSet4;

		private System.Windows.Forms.MenuItem menuItem3;

		private System.Windows.Forms.MenuItem miPrcName;

		private System.Windows.Forms.MenuItem mi_killNblack;

		private System.Windows.Forms.MenuItem menuItem1;

		private System.Windows.Forms.MenuItem miRevive;

		private System.Windows.Forms.MenuItem menuItem5;

		private System.Windows.Forms.MenuItem miAddPrio;

		private System.Windows.Forms.MenuItem menuItem4;

		private System.Windows.Forms.MenuItem miDetails;

		private System.Windows.Forms.ImageList ilCtxItem;

		private System.Windows.Forms.MenuItem miSet5;

		/// <summary>
		/// Bar bitmap shown in pbBarCPU; update disposes the previous one before building the next.
		/// </summary>
		private System.Drawing.Bitmap bmp;

		private IntPtr hImgSmall;

		private IntPtr hImgLarge;

		private int nIndex;

		/// <summary>
		/// 0 normal, 1 hovered, 2 selected; draw gives 3 the same background and bold text as 2.
		/// </summary>
		public int selMode;

		public int prcID = -1;

		/// <summary>
		/// Starts at -1 like prcID. update compares the two so that a new ID triggers updateInit.
		/// </summary>
		public int prcIDOld = -1;

		public string prcName = "";

		public string prcTitle = "";

		public string prcFile = "";

		public string prcDesc = "";

		public System.Diagnostics.ProcessPriorityClass prcPrio = System.Diagnostics.ProcessPriorityClass.Normal;

		/// <summary>
		/// Starts at Normal, matching the default prcPrio, imgPrio3 and the designer-checked
		/// miSet3. The first update therefore skips the priority block for Normal processes.
		/// </summary>
		private System.Diagnostics.ProcessPriorityClass prcPrio_old = System.Diagnostics.ProcessPriorityClass.Normal;

		private System.Drawing.Image imgPrio = Form1.imgPrio3;

		/// <summary>
		/// Percent summed over cores; update clamps it to 100 * Form1.coreCount.
		/// </summary>
		public int prcCPU = 50;

		public int prcCPU_old = 50;

		/// <summary>
		/// Drawn as prcMEM / 1,000,000 with an MB suffix.
		/// </summary>
		public double prcMEM = 50.0;

		public double prcMem_old = 50.0;

		/// <summary>
		/// Copy of Form1.prcMemMax at the last redraw, so a change of the shared maximum also
		/// forces new bars.
		/// </summary>
		private double prcMemMax = 1000000.0;

		private System.Drawing.SolidBrush brushTxt = new System.Drawing.SolidBrush(Color.Black);

		private System.Drawing.SolidBrush brushTxtI = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(100, 100, 100));

		private System.Drawing.Font font = new System.Drawing.Font("Verdana", 6f, System.Drawing.FontStyle.Bold);

		/// <summary>
		/// Set on press and cleared on release, on leave, or when a drag starts.
		/// </summary>
		public bool mouseDown = false;

		private string filename = "";

		/// <summary>
		/// Receives SHGetFileInfo output; both strings are marshalled as fixed inline character
		/// buffers of the given sizes.
		/// </summary>
		public struct SHFILEINFO
		{
			public IntPtr hIcon;

			public IntPtr iIcon;

			public uint dwAttributes;

			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szDisplayName;

			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		}

		/// <summary>
		/// SHGFI_ICON | SHGFI_SMALLICON asks the shell for a small icon handle, which the caller
		/// must free with DestroyIcon.
		/// </summary>
		private class Win32
		{
			public const uint SHGFI_ICON = 256u;

			public const uint SHGFI_LARGEICON = 0u;

			public const uint SHGFI_SMALLICON = 1u;

			[System.Runtime.InteropServices.DllImport("shell32.dll")]
			public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref op.lItem.SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);

			[System.Runtime.InteropServices.DllImport("user32.dll")]
			public static extern bool DestroyIcon(IntPtr hIcon);
		}

		private lItem.SHFILEINFO shinfo = default(lItem.SHFILEINFO);

		private System.Drawing.Font font1 = new System.Drawing.Font("Tahoma", 7.5f, System.Drawing.FontStyle.Regular);

		private System.Drawing.Font font1b = new System.Drawing.Font("Tahoma", 7.5f, System.Drawing.FontStyle.Bold);

		private System.Drawing.Font font1s = new System.Drawing.Font("Tahoma", 6.5f, System.Drawing.FontStyle.Regular);

		private System.Drawing.Font font1bs = new System.Drawing.Font("Tahoma", 6.5f, System.Drawing.FontStyle.Bold);

		private System.Drawing.SolidBrush brushTxt1 = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(85, 85, 85));

		private System.Drawing.SolidBrush brushTxt1s = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(120, 120, 120));

		private string label1 = "";

		/// <summary>
		/// Screen position at the last press; MouseMove measures the drag threshold from here.
		/// </summary>
		public System.Drawing.Point mouseLoc = new System.Drawing.Point(0, 0);

		/// <summary>
		/// A drag starts only while this is false.
		/// </summary>
		public bool drag;

		/// <summary>
		/// GetWindowText writes into STRINGBUFFER's 256-character inline buffer, matching the 256
		/// passed by updateInit.
		/// </summary>
		public class NativeWIN32
		{
			[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
			public struct STRINGBUFFER
			{
				[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
				public string szText;
			}

			public delegate bool EnumThreadProc(IntPtr hwnd, IntPtr lParam);

			[DllImport("user32.dll", CharSet = CharSet.Auto)]
			public static extern bool EnumThreadWindows(int threadId, EnumThreadProc pfnEnum, IntPtr lParam);

			[DllImport("user32.dll", CharSet = CharSet.Auto)]
			public static extern int GetWindowText(IntPtr hWnd, out STRINGBUFFER ClassName, int nMaxCount);

			[DllImport("user32.dll", CharSet = CharSet.Auto)]
			public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
		}

		public lItem()
		{
			InitializeComponent();
			new ioMenuItems(contextMenu1, Form1.iconProvider.ItemIcons);
		}

		/// <summary>
		/// The order matters: selection reset, priority sync, CPU clamp, init on a new ID, and then
		/// the bar redraw. updateInit therefore runs before the early return that skips unchanged
		/// bars.
		/// </summary>
		public void update()
		{
			// Another row has taken the global selection, so this one drops back to normal. This
			// keeps only one row highlighted.
			if ((selMode == 2) && (Form1.selectedID != prcID))
			{
				selMode = 0;
				this.Refresh();
			}
			// Each of the six priority values checks exactly its own radio item and sets imgPrio.
			// Any other value leaves imgPrio unchanged.
			if (prcPrio != prcPrio_old)
			{
				if (prcPrio == System.Diagnostics.ProcessPriorityClass.RealTime)
				{
					imgPrio = Form1.imgPrio0;
					miSet0.Checked = true;
				}
				else
				{
					miSet0.Checked = false;
				}
				if (prcPrio == System.Diagnostics.ProcessPriorityClass.High)
				{
					imgPrio = Form1.imgPrio1;
					miSet1.Checked = true;
				}
				else
				{
					miSet1.Checked = false;
				}
				if (prcPrio == System.Diagnostics.ProcessPriorityClass.AboveNormal)
				{
					imgPrio = Form1.imgPrio2;
					miSet2.Checked = true;
				}
				else
				{
					miSet2.Checked = false;
				}
				if (prcPrio == System.Diagnostics.ProcessPriorityClass.Normal)
				{
					imgPrio = Form1.imgPrio3;
					miSet3.Checked = true;
				}
				else
				{
					miSet3.Checked = false;
				}
				if (prcPrio == System.Diagnostics.ProcessPriorityClass.BelowNormal)
				{
					imgPrio = Form1.imgPrio4;
					miSet4.Checked = true;
				}
				else
				{
					miSet4.Checked = false;
				}
				if (prcPrio == System.Diagnostics.ProcessPriorityClass.Idle)
				{
					imgPrio = Form1.imgPrio5;
					miSet5.Checked = true;
				}
				else
				{
					miSet5.Checked = false;
				}
				prcPrio_old = prcPrio;
				this.Refresh();
			}
			// Example: with 4 cores, 430 becomes 400.
			if (prcCPU > 100 * Form1.coreCount)
			{
				prcCPU = 100 * Form1.coreCount;
			}
			if (!prcID.Equals(prcIDOld))
			{
				prcIDOld = prcID;
				updateInit();
			}
			// Nothing that the bars show has changed, so the bitmap is kept.
			if ((prcCPU == prcCPU_old) && (prcMEM == prcMem_old) && (Form1.prcMemMax == prcMemMax))
			{
				return;
			}
			prcCPU_old = prcCPU;
			prcMem_old = prcMEM;
			prcMemMax = Form1.prcMemMax;
			if (bmp != null)
			{
				bmp.Dispose();
			}
			// A fresh copy of the background each time, so old bar lengths do not remain.
			bmp = new System.Drawing.Bitmap(Form1.imgItemCpuMemBkg);
			Graphics image = Graphics.FromImage(bmp);
			image.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			// The CPU bar width is the per-core average in pixels, using integer division.
			// Example: 250 on 4 cores gives 62.
			image.FillRectangle(Form1.brushItemCpuMem, 0, 0, prcCPU / Form1.coreCount, 10);
			// Memory bar at x 110, scaled to 100 px of the shared maximum. Example: 250,000,000 of
			// 1,000,000,000 gives 25.
			image.FillRectangle(Form1.brushItemCpuMem, 110, 0, (int)(prcMEM / Form1.prcMemMax * 100.0), 10);
			// Zero CPU is written in the grey brush.
			if (prcCPU == 0)
			{
				image.DrawString(prcCPU + " % ", font, brushTxtI, 45f, 0f);
			}
			else
			{
				image.DrawString(prcCPU + " % ", font, brushTxt, 45f, 0f);
			}
			// Example: 123,456,789 is drawn as 123.46 MB.
			image.DrawString(Math.Round(prcMEM / 1000000.0, 2) + " MB ", font, brushTxt, 135f, 0f);
			pbBarCPU.Image = bmp;
			image.Dispose();
		}

		/// <summary>
		/// Refreshes title, text colour, description, icon and path for the current prcID and
		/// prcHwnd, then repaints.
		/// </summary>
		public void updateInit()
		{
			try
			{
				NativeWIN32.STRINGBUFFER strTitle;
				// Any failure is swallowed and the previous title stays.
				NativeWIN32.GetWindowText(prcHwnd, out strTitle, 256);
				prcTitle = strTitle.szText;
			}
			catch
			{
			}
			// The row shows the name until the mouse enters.
			label1 = prcName;
			if (prcName == "io_on05")
			{
				prcTitle = "orangeProcesstrace 2005";
			}
			if (prcName == "io_oc05")
			{
				prcTitle = "orangeClip 2005";
			}
			if (prcName == "io_ot05")
			{
				prcTitle = "orangeTask 2005";
			}
			if (prcName == "io_sc05")
			{
				prcTitle = "orangeCalc 2005";
			}
			if (prcName == "io_op05")
			{
				prcTitle = "orangeProcesstrace 2005";
				brushTxt1.Color = System.Drawing.Color.Red;
			}
			// This if/else chain sets the final text colour. Red for io_op06, otherwise dark blue
			// when a title exists, otherwise grey. It replaces a colour set by the earlier checks.
			if (prcName == "io_op06")
			{
				prcTitle = "orangeProcesstrace 2006";
				brushTxt1.Color = System.Drawing.Color.Red;
			}
			else if (prcTitle.Length > 0)
			{
				brushTxt1.Color = System.Drawing.Color.DarkBlue;
			}
			else
			{
				brushTxt1.Color = System.Drawing.Color.FromArgb(85, 85, 85);
			}
			// For this value, the description and icon keep whatever they held before.
			if (prcFile != "Access denied")
			{
				try
				{
					System.Diagnostics.FileVersionInfo fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(prcFile);
					prcDesc = fileVersionInfo.FileDescription ?? "";
					// The small icon's handle arrives in shinfo.hIcon; the row keeps a copy and gives
					// the shell's handle back.
					hImgSmall = lItem.Win32.SHGetFileInfo(prcFile, 0u, ref shinfo, (uint)System.Runtime.InteropServices.Marshal.SizeOf(shinfo), lItem.Win32.SHGFI_SMALLICON | lItem.Win32.SHGFI_ICON);
					imgIcon = null;
					imgIcon = (System.Drawing.Icon)System.Drawing.Icon.FromHandle(shinfo.hIcon).Clone();
					lItem.Win32.DestroyIcon(shinfo.hIcon);
					// Descriptions shorter than two characters become a space-padded N/A.
					if (prcDesc.Length < 2)
					{
						prcDesc = "N/A               ";
					}
				}
				catch
				{
					// Any exception from version lookup, icon lookup or cloning leaves no icon and
					// an N/A description.
					imgIcon = null;
					prcDesc = "N/A";
				}
			}
			// draw shows this path in lower case.
			filename = prcFile;
			this.Refresh();
		}

		private void lItem_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			draw(e.Graphics);
		}

		/// <summary>
		/// Background by selMode, then icon, then priority marker, then the two text columns. Name
		/// and ID go at x 20, description and path at x 360, with the second line at y 10.
		/// </summary>
		private void draw(System.Drawing.Graphics g)
		{
			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
			if (selMode == 0)
			{
				g.DrawImageUnscaled(Form1.imgIListBkg0, 0, 0);
			}
			else if (selMode == 1)
			{
				g.DrawImageUnscaled(Form1.imgIListBkg1, 0, 0);
			}
			else if (selMode == 2)
			{
				g.DrawImageUnscaled(Form1.imgIListBkg2, 0, 0);
			}
			else if (selMode == 3)
			{
				g.DrawImageUnscaled(Form1.imgIListBkg2, 0, 0);
			}
			// IDs below 6 always get the N/A icon.
			if (prcID < 6)
			{
				g.DrawImage(Form1.imgIconNa, new System.Drawing.Rectangle(2, 2, 16, 16));
			}
			else
			{
				try
				{
					// In this branch prcID is at least 6, so the test holds and a null imgIcon
					// reaches DrawIcon. The resulting exception lands in the catch, which draws
					// the N/A image.
					if ((imgIcon != null) || (prcID > 5))
					{
						g.DrawIcon(imgIcon, new System.Drawing.Rectangle(2, 2, 16, 16));
					}
					else
					{
						g.DrawImage(Form1.imgIconNa, new System.Drawing.Rectangle(2, 2, 16, 16));
					}
				}
				catch
				{
					g.DrawImage(Form1.imgIconNa, new System.Drawing.Rectangle(2, 2, 16, 16));
				}
			}
			// 10x10 priority marker over the lower-right of the 16x16 icon.
			g.DrawImage(imgPrio, 10, 10, 10, 10);
			// A highlighted row darkens the main brush by 40 per channel, clamped at 0 and drawn
			// opaque. Example: DarkBlue (0,0,139) becomes (0,0,99).
			if (selMode == 1 || selMode == 2 || selMode == 3)
			{
				System.Drawing.SolidBrush solidBrush = (System.Drawing.SolidBrush)brushTxt1.Clone();
				int r = brushTxt1.Color.R - 40;
				int g2 = brushTxt1.Color.G - 40;
				int b = brushTxt1.Color.B - 40;
				if (r < 0)
				{
					r = 0;
				}
				if (g2 < 0)
				{
					g2 = 0;
				}
				if (b < 0)
				{
					b = 0;
				}
				brushTxt1.Color = System.Drawing.Color.FromArgb(r, g2, b);
				g.DrawString(label1, font1b, brushTxt1, 20f, 0f);
				g.DrawString(prcID.ToString(), font1bs, brushTxt1s, 20f, 10f);
				g.DrawString(prcDesc, font1b, brushTxt1, 360f, 0f);
				g.DrawString(filename.ToLower(), font1bs, brushTxt1s, 360f, 10f);
				// The brush is restored from the clone so that repeated paints do not keep
				// darkening it.
				brushTxt1.Dispose();
				brushTxt1 = (System.Drawing.SolidBrush)solidBrush.Clone();
				solidBrush.Dispose();
			}
			else
			{
				g.DrawString(label1, font1, brushTxt1, 20f, 0f);
				g.DrawString(prcID.ToString(), font1s, brushTxt1s, 20f, 10f);
				g.DrawString(prcDesc, font1, brushTxt1, 360f, 0f);
				g.DrawString(filename.ToLower(), font1s, brushTxt1s, 360f, 10f);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The picture box gets the same mouse handlers as the row, so the bar area clicks, hovers
		/// and drags like the rest of the row.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(lItem));
			this.pbBarCPU = new System.Windows.Forms.PictureBox();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.miPrcName = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.miRevive = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.mi_kill = new System.Windows.Forms.MenuItem();
			this.mi_killNblack = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.miSet0 = new System.Windows.Forms.MenuItem();
			this.miSet1 = new System.Windows.Forms.MenuItem();
			this.miSet2 = new System.Windows.Forms.MenuItem();
			this.miSet3 = new System.Windows.Forms.MenuItem();
			this.miSet4 = new System.Windows.Forms.MenuItem();
			this.miSet5 = new System.Windows.Forms.MenuItem();
			this.miAddPrio = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.miDetails = new System.Windows.Forms.MenuItem();
			this.ilCtxItem = new System.Windows.Forms.ImageList(this.components);
			((System.ComponentModel.ISupportInitialize)this.pbBarCPU).BeginInit();
			this.SuspendLayout();
			this.pbBarCPU.Image = (System.Drawing.Image)resources.GetObject("pbBarCPU.Image");
			this.pbBarCPU.Location = new System.Drawing.Point(140, 5);
			this.pbBarCPU.Name = "pbBarCPU";
			this.pbBarCPU.Size = new System.Drawing.Size(210, 10);
			this.pbBarCPU.TabIndex = 2;
			this.pbBarCPU.TabStop = false;
			this.pbBarCPU.DoubleClick += new System.EventHandler(this.lItem_DoubleClick);
			this.pbBarCPU.MouseLeave += new System.EventHandler(this.lItem_MouseLeave);
			this.pbBarCPU.Click += new System.EventHandler(this.lItem_Click);
			this.pbBarCPU.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lItem_MouseDown);
			this.pbBarCPU.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lItem_MouseMove);
			this.pbBarCPU.MouseEnter += new System.EventHandler(this.lItem_MouseEnter);
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]
			{
				this.miPrcName,
				this.menuItem5,
				this.miRevive,
				this.menuItem3,
				this.mi_kill,
				this.mi_killNblack,
				this.menuItem1,
				this.menuItem2,
				this.miAddPrio,
				this.menuItem4,
				this.miDetails
			});
			this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
			this.miPrcName.DefaultItem = true;
			this.miPrcName.Enabled = false;
			this.miPrcName.Index = 0;
			this.miPrcName.Text = "name";
			this.menuItem5.Index = 1;
			this.menuItem5.Text = "-";
			this.miRevive.Index = 2;
			this.miRevive.Text = "$10try revive";
			this.miRevive.Click += new System.EventHandler(this.miRevive_Click);
			this.menuItem3.Index = 3;
			this.menuItem3.Text = "-";
			this.mi_kill.Index = 4;
			this.mi_kill.Text = "$11kill process";
			this.mi_kill.Click += new System.EventHandler(this.mi_kill_Click);
			this.mi_killNblack.Index = 5;
			this.mi_killNblack.Text = "$12kill and add to blacklist";
			this.mi_killNblack.Click += new System.EventHandler(this.mi_killNblack_Click);
			this.menuItem1.Index = 6;
			this.menuItem1.Text = "-";
			this.menuItem2.Index = 7;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[]
			{
				this.miSet0,
				this.miSet1,
				this.miSet2,
				this.miSet3,
				this.miSet4,
				this.miSet5
			});
			this.menuItem2.Text = "$13set priority";
			this.miSet0.Index = 0;
			this.miSet0.RadioCheck = true;
			this.miSet0.Text = "$00Realtime (not recommed)";
			this.miSet0.Click += new System.EventHandler(this.mi_setPrio0_Click);
			this.miSet1.Index = 1;
			this.miSet1.RadioCheck = true;
			this.miSet1.Text = "$01very High (advanced)";
			this.miSet1.Click += new System.EventHandler(this.mi_setPrio1_Click);
			this.miSet2.Index = 2;
			this.miSet2.RadioCheck = true;
			this.miSet2.Text = "$02High";
			this.miSet2.Click += new System.EventHandler(this.mi_setPrio2_Click);
			this.miSet3.DefaultItem = true;
			this.miSet3.Checked = true;
			this.miSet3.Index = 3;
			this.miSet3.RadioCheck = true;
			this.miSet3.Text = "$03Normal";
			this.miSet3.Click += new System.EventHandler(this.mi_setPrio3_Click);
			this.miSet4.Index = 4;
			this.miSet4.RadioCheck = true;
			this.miSet4.Text = "$04Low";
			this.miSet4.Click += new System.EventHandler(this.mi_setPrio4_Click);
			this.miSet5.Index = 5;
			this.miSet5.RadioCheck = true;
			this.miSet5.Text = "$05very Low (advanced)";
			this.miSet5.Click += new System.EventHandler(this.mi_setPrio5_Click);
			this.miAddPrio.Index = 8;
			this.miAddPrio.Text = "$14add to priority manager";
			this.miAddPrio.Click += new System.EventHandler(this.miAddPrio_Click);
			this.menuItem4.Index = 9;
			this.menuItem4.Text = "-";
			this.miDetails.DefaultItem = true;
			this.miDetails.Index = 10;
			this.miDetails.Text = "$15details";
			this.miDetails.Click += new System.EventHandler(this.miDetails_Click);
			this.ilCtxItem.ImageStream = (System.Windows.Forms.ImageListStreamer)resources.GetObject("ilCtxItem.ImageStream");
			this.ilCtxItem.TransparentColor = System.Drawing.SystemColors.Menu;
			this.ilCtxItem.Images.SetKeyName(0, "");
			this.ilCtxItem.Images.SetKeyName(1, "");
			this.ilCtxItem.Images.SetKeyName(2, "");
			this.ilCtxItem.Images.SetKeyName(3, "");
			this.ilCtxItem.Images.SetKeyName(4, "");
			this.ilCtxItem.Images.SetKeyName(5, "");
			this.BackColor = System.Drawing.Color.FromArgb(250, 250, 250);
			this.ContextMenu = this.contextMenu1;
			this.Controls.Add(this.pbBarCPU);
			this.ForeColor = System.Drawing.Color.DimGray;
			this.Name = "lItem";
			this.Size = new System.Drawing.Size(780, 20);
			this.DoubleClick += new System.EventHandler(this.lItem_DoubleClick);
			this.Load += new System.EventHandler(this.lItem_Load);
			this.Click += new System.EventHandler(this.lItem_Click);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.lItem_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.lItem_MouseMove);
			this.MouseEnter += new System.EventHandler(this.lItem_MouseEnter);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.lItem_Paint);
			this.MouseLeave += new System.EventHandler(this.lItem_MouseLeave);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.lItem_MouseUp);
			((System.ComponentModel.ISupportInitialize)this.pbBarCPU).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// While hovered, the row shows the window title instead of the name if one exists. A
		/// selected row keeps its highlight.
		/// </summary>
		private void lItem_MouseEnter(object sender, System.EventArgs e)
		{
			if (prcTitle.Length > 0)
			{
				label1 = prcTitle;
			}
			if (selMode != 2)
			{
				selMode = 1;
				this.Refresh();
			}
		}

		/// <summary>
		/// Clearing mouseDown stops a drag from starting after the pointer has left.
		/// </summary>
		private void lItem_MouseLeave(object sender, System.EventArgs e)
		{
			label1 = prcName;
			if (selMode != 2)
			{
				selMode = 0;
				this.Refresh();
			}
			mouseDown = false;
		}

		/// <summary>
		/// Toggles selection; -1 means no row is selected. Other rows drop their highlight on their
		/// next update.
		/// </summary>
		private void lItem_Click(object sender, System.EventArgs e)
		{
			if (selMode != 2)
			{
				selMode = 2;
				Form1.selectedID = prcID;
			}
			else
			{
				selMode = 0;
				Form1.selectedID = -1;
			}
			this.Refresh();
		}

		/// <summary>
		/// Form1.expired decides which form opens; miDetails_Click does the same.
		/// </summary>
		private void lItem_DoubleClick(object sender, System.EventArgs e)
		{
			if (!Form1.expired)
			{
				formDetails f = new formDetails(prcID, prcFile);
				f.Show();
			}
			else
			{
				fRegInfo f = new fRegInfo();
				f.Show();
			}
		}

		private void lItem_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// The six priority handlers set the process priority through Form1 and store it here. The
		/// menu checks and image follow on the next update, since prcPrio_old then differs.
		/// </summary>
		private void mi_setPrio0_Click(object sender, System.EventArgs e)
		{
			Form1.setPrio(prcID, System.Diagnostics.ProcessPriorityClass.RealTime);
			prcPrio = System.Diagnostics.ProcessPriorityClass.RealTime;
		}

		private void mi_setPrio1_Click(object sender, System.EventArgs e)
		{
			Form1.setPrio(prcID, System.Diagnostics.ProcessPriorityClass.High);
			prcPrio = System.Diagnostics.ProcessPriorityClass.High;
		}

		private void mi_setPrio2_Click(object sender, System.EventArgs e)
		{
			Form1.setPrio(prcID, System.Diagnostics.ProcessPriorityClass.AboveNormal);
			prcPrio = System.Diagnostics.ProcessPriorityClass.AboveNormal;
		}

		private void mi_setPrio3_Click(object sender, System.EventArgs e)
		{
			Form1.setPrio(prcID, System.Diagnostics.ProcessPriorityClass.Normal);
			prcPrio = System.Diagnostics.ProcessPriorityClass.Normal;
		}

		private void mi_setPrio4_Click(object sender, System.EventArgs e)
		{
			Form1.setPrio(prcID, System.Diagnostics.ProcessPriorityClass.BelowNormal);
			prcPrio = System.Diagnostics.ProcessPriorityClass.BelowNormal;
		}

		private void mi_setPrio5_Click(object sender, System.EventArgs e)
		{
			Form1.setPrio(prcID, System.Diagnostics.ProcessPriorityClass.Idle);
			prcPrio = System.Diagnostics.ProcessPriorityClass.Idle;
		}

		/// <summary>
		/// Menu header shows the process name prefixed with "&lt;".
		/// </summary>
		private void contextMenu1_Popup(object sender, System.EventArgs e)
		{
			miPrcName.Text = "<" + prcName;
		}

		/// <summary>
		/// Starts a drag once the pointer, in screen coordinates, is more than 5 px from the press
		/// point on either axis. Example: a press at (100,100) starts a drag at (106,100) but not
		/// at (105,100).
		/// </summary>
		public void lItem_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (!mouseDown)
			{
			    return;
			}

			Console.WriteLine("mouse down");
			// determine if mouse is off current position
			    if ((System.Windows.Forms.Control.MousePosition.X > mouseLoc.X + 5
			    || (System.Windows.Forms.Control.MousePosition.X < mouseLoc.X - 5
			            || (System.Windows.Forms.Control.MousePosition.Y > mouseLoc.Y + 5
			                    || (System.Windows.Forms.Control.MousePosition.Y < mouseLoc.Y - 5)))))
			    {
			        if (drag == false)
			        {
			            Console.WriteLine("drag begin");

			            // One press is one drag: the release ends inside the drag, so MouseUp never
			            // clears this.
			            mouseDown = false;

			            Console.WriteLine(this.Name);

			            Form1.di = new dragItem();

			            Form1.di.Location = System.Windows.Forms.Control.MousePosition;

			            // The dragged image is a separate row built from the public fields. Its
			            // prcIDOld is -1, so its update also runs updateInit.
			            lItem copy = new lItem();

			            copy.prcName = prcName;

			            copy.prcFile = prcFile;

			            copy.prcHwnd = prcHwnd;

			            copy.prcMEM = prcMEM;

			            copy.prcPrio = prcPrio;

			            copy.prcTitle = prcTitle;

			            copy.prcCPU = prcCPU;

			            copy.prcID = prcID;

			            copy.update();

			            copy.Location = new Point(0, 0);

			            Form1.di.Controls.Add(copy);

			            Form1.di.Show();

			            // Height is set after Show, so the drag window is exactly one row tall.
			            Form1.di.Height = this.Height;

			            // Drag data joins ID, name, path, priority as an int and title with "}" as
			            // the separator.
			            Form1.di.doDrag(prcID + "}" + prcName + "}" + prcFile + "}" + Form1.fPrio.prioToInt(prcPrio) + "}" + prcTitle);
			        }
			    }
		}        

		public void lItem_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Console.WriteLine("mouse down");
			// Uses the screen position rather than e.Location, matching the screen coordinates
			// that MouseMove compares.
			mouseLoc = System.Windows.Forms.Control.MousePosition;
			mouseDown = true;
		} 

		public void lItem_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
				mouseDown = false;
		}

		private void mi_killNblack_Click(object sender, System.EventArgs e)
		{
			// Passes name and path to the blacklist form.
			Form1.fBlack.addItem(prcName, prcFile);
		}

		private void miRevive_Click(object sender, System.EventArgs e)
		{
			// Kill and revive act on the process ID alone.
			Form1.reviveProcces(prcID);
		}

		private void mi_kill_Click(object sender, System.EventArgs e)
		{
			Form1.killProcess(prcID);
		}

		private void miAddPrio_Click(object sender, System.EventArgs e)
		{
			// Passes the row's current priority to the priority manager.
			Form1.fPrio.addItem(prcName, prcFile, prcPrio);
		}

		private void miDetails_Click(object sender, System.EventArgs e)
		{	
			if (!Form1.expired)
			{
				formDetails f = new formDetails(prcID, prcFile);
				f.Show();
			}
			else
			{
				fRegInfo f = new fRegInfo();
				f.Show();
			}
		} 
	}
}
