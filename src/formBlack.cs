/*
 * Keeps a list of process names whose running processes get killed. The list is shown in a
 * ListView and mirrored in a text file with one '}'-separated name and path per line. The
 * constructor loads the file into the list. A drop onto the list goes through addItem, which
 * records new names and then calls update, the pass that looks up each listed name and kills a
 * running match. update also reruns when the system-task checkbox changes, because names in a
 * fixed protected set are only killed while that box is checked. The rest of the class draws a
 * borderless rounded window that fades toward the target opacity O on a timer.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace op {
	/// <summary>
	/// Zusammenfassung für formBlack.
	/// </summary>
public class formBlack : System.Windows.Forms.Form
	{
		// Drop Shadow
		private const int CS_DROPSHADOW = 0x00020000;
		/// <summary>
		/// Target opacity that timer1_Tick steps toward. The header control's opacity event
		/// replaces it.
		/// </summary>
		public double O = 0.9999;


		private System.Windows.Forms.Button butClose;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button butRemove;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colFile;
		private System.Windows.Forms.ListView lvBlack;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Label label3;
		/// <summary>
		/// Store behind the list: loadData reads it, writeData appends to it, delData rewrites it
		/// and butRemoveAll_Click empties it.
		/// </summary>
		private string datFile=Application.StartupPath+@"/data/blacklist.opBlst";
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox cbSystem;
		private System.Windows.Forms.Label label6;

		private ioUiCore.cControlHeader cControlHeader1;
		private ioUiCore.cPageHeaderBot cPageHeaderBot1;
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Button butRemoveAll;
		private System.ComponentModel.IContainer components;

		public formBlack()
		{
			//
			// Erforderlich für die Windows Form-Designer-Unterstützung
			//
			InitializeComponent();

			// Image order fixes the icon indices that update assigns: 0 when no process is found,
			// 1 when an entry is blocked or its kill fails, 2 after a kill.
			ImageList iList = new ImageList();
			iList.ImageSize = new Size(14,14);
			iList.Images.Add(Image.FromFile(Application.StartupPath + @"/ui/default/blackPrc.BMP"));
			iList.Images.Add(Image.FromFile(Application.StartupPath + @"/ui/default/blackNok.BMP"));
			iList.Images.Add(Image.FromFile(Application.StartupPath + @"/ui/default/blackOk.BMP"));

			lvBlack.SmallImageList = iList;
			// Loaded entries start with icon 0, and no kill pass runs until update is called.
			loadData();
		}

		protected override void SetVisibleCore(bool value)
		{
			// Every show starts fully transparent, so timer1_Tick fades the window in from 0
			// toward O.
			Opacity =0;
			base.SetVisibleCore(value);
		}

		protected override void  OnClosed(EventArgs e)
		{
			// The close animation is handed a 32-bit snapshot of the window and its screen
			// location.
			if(Form1.formAniOn) {
				Bitmap bmp = new Bitmap(this.Width,this.Height,System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				this.DrawToBitmap(bmp,new Rectangle(0,0,this.Width,this.Height));
				new ioUiCore.fCloseAni(bmp,this.Location);
				
				bmp.Dispose();
			}
			base.OnClosed (e);
		}

		// custom bordering
		protected override void OnPaint(PaintEventArgs e)
		{
			Brush brushFocus = new SolidBrush(Color.SteelBlue);
			Brush brushReverse = new SolidBrush(Color.White);
			Pen penFocus = new Pen(brushFocus,1);
			Pen penReverce = new Pen(brushReverse,1);

			base.OnPaint(e);
			// Only the left (steel blue) and right (white) edges are drawn over the base painting.
			e.Graphics.DrawLine(penFocus,0,0,0,this.Height-1);

			e.Graphics.DrawLine(penReverce,this.Width-1,0,this.Width-1,this.Height-1);

			penFocus.Dispose();
			penReverce.Dispose();
			brushReverse.Dispose();
			brushFocus.Dispose();
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			//fade
			double dif = Form1.fadeSpeed;
			// Opacity moves by fadeSpeed per tick and is clamped at O so it cannot overshoot. For
			// example, with O 0.9999, Opacity 0.95 and a step of 0.1, 1.05 would pass O, so
			// Opacity is set to 0.9999.
			if (O > this.Opacity)
			{
				if (O < (Opacity+dif)) Opacity = O; else Opacity += dif;
			}
			if (O < this.Opacity)
			{
				if (O > (Opacity-dif)) Opacity = O; else Opacity -= dif;
			}
		}

		private void cControlHeader1_ioChangeOpacity(ioUiCore.cControlHeader.ioChEventArgs e)
		{
			O = e.opacity;
		}

		protected override void OnResize(EventArgs e)
		{
			// These locals shadow the form's Width and Height properties for the arc arithmetic
			// below.
			int Width = this.Width;
			int Height = this.Height;
			int BoxSize=22;

			try	{
				System.Drawing.Drawing2D.GraphicsPath graph = new 
					System.Drawing.Drawing2D.GraphicsPath();

				// The four 22-pixel corner arcs, joined by the path, make a rounded-rectangle
				// region. If building it throws, the previous region stays.
				graph.AddArc(0,0,BoxSize,BoxSize,180,90);
				graph.AddArc(Width-BoxSize-1,0,BoxSize,BoxSize,270,90);
				graph.AddArc(Width-BoxSize-1,Height-BoxSize-1,BoxSize,BoxSize,0,90);
				graph.AddArc(0,Height-BoxSize-1,BoxSize,BoxSize,90,90);

				this.Region = new Region(graph);
			} catch  {
			}
			base.OnResize (e);
		}

		protected override System.Windows.Forms.CreateParams CreateParams
		{
			[System.Security.Permissions.SecurityPermission(
				System.Security.Permissions.SecurityAction.LinkDemand, 
				UnmanagedCode=true)]
			get
			{
				CreateParams cp = base.CreateParams;

				// WINDOWS XP DROPSHADOW
				if (DropShadowSupported) 
				{
					// The drop-shadow class style is only added on NT-family Windows at version
					// 5.1 or later.
					cp.ClassStyle |= CS_DROPSHADOW;
				}
				return cp;
			}
		}
		// Conditions under which DropShadow will be supported
		public static bool DropShadowSupported
		{
			get 
			{
				return IsWindowsXPOrAbove;
			}
		}
		public static bool IsWindowsXPOrAbove
		{
			get 
			{
				OperatingSystem OS = Environment.OSVersion;
				bool result = (OS.Platform == PlatformID.Win32NT);
				return result && ((OS.Version.CompareTo(new Version(5,1,0,0))) >= 0);
			}
		}
		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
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

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formBlack));
			this.butClose = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.butRemove = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colFile = new System.Windows.Forms.ColumnHeader();
			this.lvBlack = new System.Windows.Forms.ListView();
			this.cbSystem = new System.Windows.Forms.CheckBox();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.label6 = new System.Windows.Forms.Label();
			this.butRemoveAll = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.cControlHeader1 = new ioUiCore.cControlHeader();
			this.cPageHeaderBot1 = new ioUiCore.cPageHeaderBot();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// butClose
			// 
			this.butClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.butClose.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.butClose.Image = ((System.Drawing.Image)(resources.GetObject("butClose.Image")));
			this.butClose.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.butClose.Location = new System.Drawing.Point(324, 285);
			this.butClose.Name = "butClose";
			this.butClose.Size = new System.Drawing.Size(72, 26);
			this.butClose.TabIndex = 0;
			this.butClose.Text = "Close";
			this.butClose.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.butClose.UseVisualStyleBackColor = true;
			this.butClose.Click += new System.EventHandler(this.butClose_Click_1);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(2, 46);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(400, 16);
			this.label1.TabIndex = 2;
			this.label1.Text = "All processes in this list will be killed immediately on startup or during runtim" +
				"e. ";
			// 
			// butRemove
			// 
			this.butRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.butRemove.Image = ((System.Drawing.Image)(resources.GetObject("butRemove.Image")));
			this.butRemove.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.butRemove.Location = new System.Drawing.Point(12, 285);
			this.butRemove.Name = "butRemove";
			this.butRemove.Size = new System.Drawing.Size(125, 26);
			this.butRemove.TabIndex = 3;
			this.butRemove.Text = "Remove Selection";
			this.butRemove.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.butRemove.UseVisualStyleBackColor = true;
			this.butRemove.Click += new System.EventHandler(this.butRemove_Click);
			// 
			// label2
			// 
			this.label2.ForeColor = System.Drawing.Color.SteelBlue;
			this.label2.Location = new System.Drawing.Point(3, 62);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(360, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "Drag and drop any process to the list.";
			// 
			// colName
			// 
			this.colName.Text = "Process Name";
			this.colName.Width = 95;
			// 
			// colFile
			// 
			this.colFile.Text = "File Path";
			this.colFile.Width = 298;
			// 
			// lvBlack
			// 
			this.lvBlack.AllowDrop = true;
			this.lvBlack.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(250)), ((System.Byte)(250)), ((System.Byte)(250)));
			this.lvBlack.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.colName,
																					  this.colFile});
			this.lvBlack.FullRowSelect = true;
			this.lvBlack.HideSelection = false;
			this.lvBlack.HoverSelection = true;
			this.lvBlack.Location = new System.Drawing.Point(3, 78);
			this.lvBlack.MultiSelect = false;
			this.lvBlack.Name = "lvBlack";
			this.lvBlack.Size = new System.Drawing.Size(401, 176);
			this.lvBlack.TabIndex = 5;
			this.lvBlack.UseCompatibleStateImageBehavior = false;
			this.lvBlack.View = System.Windows.Forms.View.Details;
			this.lvBlack.DragEnter += new System.Windows.Forms.DragEventHandler(this.lvBlack_DragEnter);
			this.lvBlack.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvBlack_DragDrop);
			this.lvBlack.DragLeave += new System.EventHandler(this.lvBlack_DragLeave);
			// 
			// cbSystem
			// 
			this.cbSystem.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbSystem.ForeColor = System.Drawing.Color.Crimson;
			this.cbSystem.Location = new System.Drawing.Point(5, 255);
			this.cbSystem.Name = "cbSystem";
			this.cbSystem.Size = new System.Drawing.Size(27, 24);
			this.cbSystem.TabIndex = 6;
			this.toolTip1.SetToolTip(this.cbSystem, "WARNING: by checking this option may the system crash if you kill a systemcritica" +
				"l process (for advanced use only) . this option will not be set at next startup");
			this.cbSystem.CheckedChanged += new System.EventHandler(this.cbSystem_CheckedChanged);
			// 
			// toolTip1
			// 
			this.toolTip1.ShowAlways = true;
			// 
			// label6
			// 
			this.label6.ForeColor = System.Drawing.Color.Crimson;
			this.label6.Location = new System.Drawing.Point(24, 254);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(88, 28);
			this.label6.TabIndex = 11;
			this.label6.Text = "Allow killing system tasks";
			this.toolTip1.SetToolTip(this.label6, "WARNING: by checking this option may the system crash if you kill a systemcritica" +
				"l process (for advanced use only) . this option will not be set at next startup");
			// 
			// butRemoveAll
			// 
			this.butRemoveAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.butRemoveAll.Image = ((System.Drawing.Image)(resources.GetObject("butRemoveAll.Image")));
			this.butRemoveAll.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.butRemoveAll.Location = new System.Drawing.Point(141, 285);
			this.butRemoveAll.Name = "butRemoveAll";
			this.butRemoveAll.Size = new System.Drawing.Size(97, 26);
			this.butRemoveAll.TabIndex = 7;
			this.butRemoveAll.Text = "Remove All";
			this.butRemoveAll.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.butRemoveAll.UseVisualStyleBackColor = true;
			this.butRemoveAll.Click += new System.EventHandler(this.butRemoveAll_Click);
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(177)));
			this.label3.ForeColor = System.Drawing.Color.Black;
			this.label3.Location = new System.Drawing.Point(160, 254);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(304, 16);
			this.label3.TabIndex = 8;
			this.label3.Text = "You can clear this list external when you start. ";
			// 
			// label4
			// 
			this.label4.ForeColor = System.Drawing.Color.SteelBlue;
			this.label4.Location = new System.Drawing.Point(160, 266);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(272, 16);
			this.label4.TabIndex = 9;
			this.label4.Text = "Tools -> \"orangeProcesstrace 2006 Clear Blacklist\"";
			// 
			// label5
			// 
			this.label5.ForeColor = System.Drawing.Color.Crimson;
			this.label5.Location = new System.Drawing.Point(128, 254);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(32, 16);
			this.label5.TabIndex = 10;
			this.label5.Text = "note:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cControlHeader1
			// 
			this.cControlHeader1.Dock = System.Windows.Forms.DockStyle.Top;
			this.cControlHeader1.Location = new System.Drawing.Point(0, 0);
			this.cControlHeader1.Name = "cControlHeader1";
			this.cControlHeader1.Size = new System.Drawing.Size(408, 45);
			this.cControlHeader1.TabIndex = 12;
			this.cControlHeader1.Tag = "Blacklist Manager";
			this.cControlHeader1.ioChangeOpacity += new ioUiCore.cControlHeader.ioChEventHandler(this.cControlHeader1_ioChangeOpacity);
			// 
			// cPageHeaderBot1
			// 
			this.cPageHeaderBot1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.cPageHeaderBot1.Location = new System.Drawing.Point(0, 295);
			this.cPageHeaderBot1.Name = "cPageHeaderBot1";
			this.cPageHeaderBot1.Size = new System.Drawing.Size(408, 20);
			this.cPageHeaderBot1.TabIndex = 13;
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 30;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// formBlack
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(250)), ((System.Byte)(250)), ((System.Byte)(250)));
			this.ClientSize = new System.Drawing.Size(408, 315);
			this.ControlBox = false;
			this.Controls.Add(this.butClose);
			this.Controls.Add(this.butRemoveAll);
			this.Controls.Add(this.butRemove);
			this.Controls.Add(this.cPageHeaderBot1);
			this.Controls.Add(this.cControlHeader1);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.cbSystem);
			this.Controls.Add(this.lvBlack);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.label3);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ForeColor = System.Drawing.SystemColors.ControlText;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "formBlack";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Blacklist Manager";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Name matching here is exact and case-sensitive. An existing entry is only selected and
		/// is not written again. A new entry is added to the list with icon 0 and appended to the
		/// file. Either way the form is shown and a kill pass runs.
		/// </summary>
		public void addItem(string name,string file)
		{
			bool exists = false;

			// find duplicates
			for (int i=0;i<lvBlack.Items.Count;i++)
			{
				if (lvBlack.Items[i].Text == name) 
				{
					exists = true;
					lvBlack.Items[i].Selected = true;
				}
			}

			if (!exists) {
				lvBlack.Items.Add(name,0);
				lvBlack.Items[lvBlack.Items.Count-1].SubItems.Add(file);
				lvBlack.Items[lvBlack.Items.Count-1].Selected = true;
				writeData(name,file);
			}
			
			this.Show();
			update();
		}
		/// <summary>
		/// Walks every entry and sets its colour and icon. Protected names are only killed when
		/// cbSystem is checked; all other names are always looked up and killed.
		/// </summary>
		public void update()
		{
			Console.WriteLine("check kill: "+lvBlack.Items.Count);
			for (int i=0;i<lvBlack.Items.Count;i++)
			{
				// Names are compared lower-cased. "io_op06" is never killed, whatever the checkbox
				// says.
				if (lvBlack.Items[i].Text.ToLower() == "io_op06") {
					Console.WriteLine("block self");
					lvBlack.Items[i].ImageIndex = 1;
					lvBlack.Items[i].ForeColor = Color.Crimson;
				}
				else
				if (lvBlack.Items[i].Text.ToLower() == "svchost"
					|| lvBlack.Items[i].Text.ToLower() == "alg"
					|| lvBlack.Items[i].Text.ToLower() == "idle"
					|| lvBlack.Items[i].Text.ToLower() == "system"
					|| lvBlack.Items[i].Text.ToLower() == "nvsvc32"
					|| lvBlack.Items[i].Text.ToLower() == "tcpsvcs"
					|| lvBlack.Items[i].Text.ToLower() == "smss"
					|| lvBlack.Items[i].Text.ToLower() == "csrss"
					|| lvBlack.Items[i].Text.ToLower() == "winlogon"
					|| lvBlack.Items[i].Text.ToLower() == "services"
					|| lvBlack.Items[i].Text.ToLower() == "lsass"
					|| lvBlack.Items[i].Text.ToLower() == "spoolsv"
					|| lvBlack.Items[i].Text.ToLower() == "snmp"
					|| lvBlack.Items[i].Text.ToLower() == "aspnet_admin"
					|| lvBlack.Items[i].Text.ToLower() == "dxdebugservice"
					|| lvBlack.Items[i].Text.ToLower() == "wscntfy"
					|| lvBlack.Items[i].Text.ToLower() == "io_op05"
					|| lvBlack.Items[i].Text.ToLower() == "zenlebex"
					)
				{
					// With the box unchecked, protected entries are just marked crimson with icon
					// 1 and no process lookup is done.
					if (!cbSystem.Checked)
					{
						lvBlack.Items[i].ImageIndex = 1;
						lvBlack.Items[i].ForeColor = Color.Crimson;
						Console.WriteLine("block system");
					} else {
						lvBlack.Items[i].ForeColor = Color.Black;
						try {
							Console.WriteLine("black kill: "+i+lvBlack.Items[i].Text);
							// GetProcessesByName is given the stored name as is. Only the first
							// match is killed, so other instances live until a later pass.
							Process[] p = Process.GetProcessesByName(lvBlack.Items[i].Text);
							if (p.Length == 0) lvBlack.Items[i].ImageIndex = 0;
							else {
								((Process) (p.GetValue(0))).Kill ();
								lvBlack.Items[i].ImageIndex = 2;
							}
						} catch {
							Console.WriteLine("black kill: "+i+lvBlack.Items[i].Text);
							// After a failed lookup or kill, icon 2 from an earlier success is
							// kept; otherwise the entry shows 1.
							if (lvBlack.Items[i].ImageIndex == 2) lvBlack.Items[i].ImageIndex = 2; else lvBlack.Items[i].ImageIndex = 1;
						}
					}
				} else {
					lvBlack.Items[i].ForeColor = Color.Black;
					try {
						Console.WriteLine("black kill: "+i+lvBlack.Items[i].Text);
						Process[] p = Process.GetProcessesByName(lvBlack.Items[i].Text);
						if (p.Length == 0) lvBlack.Items[i].ImageIndex = 0;
						else {
							((Process) (p.GetValue(0))).Kill ();
							lvBlack.Items[i].ImageIndex = 2;
						}
					} catch {
						Console.WriteLine("black kill: "+i+lvBlack.Items[i].Text);
						// Same rule as for protected entries: a previously killed entry keeps icon
						// 2.
						if (lvBlack.Items[i].ImageIndex == 2) lvBlack.Items[i].ImageIndex = 2; else lvBlack.Items[i].ImageIndex = 1;
					}
				}
			}
			


		}
		/// <summary>
		/// A missing or unopenable file is replaced by a new empty one before reading. Field 0 is
		/// the name and field 1 the path. A line without '}' throws when field 1 is read and is
		/// skipped. Duplicate lines are not filtered.
		/// </summary>
		public void loadData()
		{
			string datLine;
			StreamReader objReader = null;
			try {
			 objReader = File.OpenText(datFile);
			} catch {
			 StreamWriter sw = File.CreateText(datFile);
			 sw.Flush();
			 sw.Close();
			 objReader = File.OpenText(datFile);
			}
			while((datLine = objReader.ReadLine()) != null) {
				try{
					string[] split = datLine.Split('}');
					string path = split.GetValue(1).ToString();
					lvBlack.Items.Add(split.GetValue(0).ToString(),0);
					lvBlack.Items[lvBlack.Items.Count-1].SubItems.Add(path);
				} catch {};
			}
			objReader.Close();
		}
		/// <summary>
		/// Appends one name}file line. Callers must avoid duplicates, as addItem does.
		/// </summary>
		public void writeData(string name,string file)
		{
			StreamWriter sw = File.AppendText(datFile);
			sw.WriteLine(name+"}"+file);
			sw.Flush();
			sw.Close();
		}
		/// <summary>
		/// Rewrites the file, keeping every line whose name field differs exactly from name. All
		/// lines with that name are dropped.
		/// </summary>
		public void delData(string name)
		{
			string datLine;
			ArrayList aryF=new ArrayList();
			StreamReader objReader = File.OpenText(datFile);

			Console.WriteLine("del: "+name);
			while((datLine = objReader.ReadLine()) != null) {
				try {
				string[] split = datLine.Split('}');
				if (split.GetValue(0).ToString() !=  name)
				{
					aryF.Add(datLine);
				}

				} catch {}
			}

			objReader.Close();

			StreamWriter sw = File.CreateText(datFile);
			for (int i=0; i<aryF.Count;i++ )
			{
				sw.WriteLine(aryF[i]);
			}
			sw.Close();
		}	
		/// <summary>
		/// The form is hidden, not closed, so its list survives and addItem can Show it again.
		/// </summary>
		private void butClose_Click_1(object sender, System.EventArgs e)
		{
			if(Form1.formAniOn) {
				Bitmap bmp = new Bitmap(this.Width,this.Height,System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				this.DrawToBitmap(bmp,new Rectangle(0,0,this.Width,this.Height));
				ioUiCore.fCloseAni f_exit = new ioUiCore.fCloseAni(bmp,this.Location);
				f_exit.TopMost = true;
				bmp.Dispose();
			}
			this.Hide();
		}

		private void butRemove_Click(object sender, System.EventArgs e)
		{
			try {
			// The file entry is removed before the list item. With nothing selected,
			// SelectedItems[0] throws and the handler does nothing.
			delData(lvBlack.Items[lvBlack.SelectedItems[0].Index].Text);
			lvBlack.Items.RemoveAt(lvBlack.SelectedItems[0].Index);
			} catch {}
		}

		private void butRemoveAll_Click(object sender, System.EventArgs e)
		{
			// Recreates an empty file so later appends and loads find it present.
			File.Delete(datFile);
			File.Create(datFile).Close();
			lvBlack.Items.Clear();
		}

		private void lvBlack_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Only string payloads are accepted. The drag window's first control is switched to
			// selection mode 2 while the pointer is over the list.
			if (e.Data.GetDataPresent(typeof(System.String)))
			{
				e.Effect = DragDropEffects.Move;
				lvBlack.BackColor = Color.LightSteelBlue;
				// Text dragged from another program has no row in a drag window.
				if (Form1.di != null && !Form1.di.IsDisposed)
				{
					((lItem) Form1.di.Controls[0]).selMode = 2;
					((lItem) Form1.di.Controls[0]).Refresh();
				}
			}
		}

		private void lvBlack_DragLeave(object sender, System.EventArgs e)
		{
			// Restores the list colour and puts the drag window's row back to selection mode 0.
			lvBlack.BackColor = Color.FromArgb(250,250,250);
			if (Form1.di != null && !Form1.di.IsDisposed)
			{
				((lItem) Form1.di.Controls[0]).selMode = 0;
				((lItem) Form1.di.Controls[0]).Refresh();
			}
		}

		private void lvBlack_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			string str = (string)e.Data.GetData(System.Windows.Forms.DataFormats.StringFormat);
			// The dropped string is '}'-separated. Field 1 is the process name and field 2 is its
			// path; field 0 is not used here. Other text, with fewer fields, is ignored.
			string[] strarr = str.Split('}');
			try {
				addItem(strarr.GetValue(1).ToString(),strarr.GetValue(2).ToString());
			} catch (IndexOutOfRangeException) {}
			lvBlack.BackColor = Color.WhiteSmoke;
		}

		private void cbSystem_CheckedChanged(object sender, System.EventArgs e)
		{
			// Rerunning the pass applies the checkbox at once: protected entries are killed or
			// marked blocked again.
			update();
		}
	}
}
