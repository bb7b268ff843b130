/*
 * Keeps a persisted list of process names, each with a chosen priority, and applies those
 * priorities to running processes. Rows come from a text file when the form is built, or from text
 * dropped onto the list, and each row stores its priority as the list view's ImageIndex from 0 to
 * 5. Every change made through the buttons or the context menu goes back to the file through
 * writeData, and the priority items also call update to push the class onto live processes. The
 * form is borderless with rounded corners, and a 30 ms timer fades it toward the opacity held in
 * O.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;
using System.IO;


namespace op
{
	/// <summary>
	/// Priority manager window; closing the form with its Close button only hides it, so the list
	/// and the timer stay alive.
	/// </summary>
	public class formPrio : System.Windows.Forms.Form
	{
		/// <summary>
		/// Window class style bit that CreateParams ORs in when DropShadowSupported is true.
		/// </summary>
		private const int CS_DROPSHADOW = 0x20000;
		private System.Windows.Forms.Button butClose;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button butRemove;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colFile;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem miPrcName;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem miSet0;
		private System.Windows.Forms.MenuItem miSet1;
		private System.Windows.Forms.MenuItem miSet2;
		private System.Windows.Forms.MenuItem miSet3;
		private System.Windows.Forms.MenuItem miSet4;
		private System.Windows.Forms.MenuItem miSet5;
		private System.Windows.Forms.ListView lvPrio;
		private System.Windows.Forms.Button butRemoveAll;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.Timer timer1;
		private ioUiCore.cControlHeader cControlHeader1;
		private ioUiCore.cPageHeaderBot cPageHeaderBot1;
		private System.ComponentModel.IContainer components;
		
		
		/// <summary>
		/// Target opacity that timer1_Tick moves Opacity toward; the header control's opacity event
		/// replaces it.
		/// </summary>
		public double O = 0.9999;
		public formPrio()
		{
			this.InitializeComponent();
			
			new ioMenuItems(contextMenu1, Form1.iconProvider.ItemIcons);
			
			ImageList ilPrio = new ImageList();
			ilPrio.ImageSize = new Size(14,14);
			ilPrio.ColorDepth = ColorDepth.Depth32Bit;
			// The order of these six images gives icons 0 to 5, the same numbering that prioToInt,
			// intToPrio and the miSet items use.
			ilPrio.Images.Add( System.Drawing.Image.FromFile( Application.StartupPath+"/ui/default/cpuPrio_0.BMP" ) ); 
			ilPrio.Images.Add( System.Drawing.Image.FromFile( Application.StartupPath+"/ui/default/cpuPrio_1.BMP" ) ); 
			ilPrio.Images.Add( System.Drawing.Image.FromFile( Application.StartupPath+"/ui/default/cpuPrio_2.BMP" ) ); 
			ilPrio.Images.Add( System.Drawing.Image.FromFile( Application.StartupPath+"/ui/default/cpuPrio_3.BMP" ) ); 
			ilPrio.Images.Add( System.Drawing.Image.FromFile( Application.StartupPath+"/ui/default/cpuPrio_4.BMP" ) ); 
			ilPrio.Images.Add( System.Drawing.Image.FromFile( Application.StartupPath+"/ui/default/cpuPrio_5.BMP" ) ); 
			lvPrio.SmallImageList = ilPrio;
			
			ImageList ilPrc = new ImageList();
			ilPrc.ImageSize = new Size(14,14);
			// State images show the outcome of update: 0 when no process has that name, 1 when
			// setting the class failed, 2 when it was applied.
			ilPrc.Images.Add( System.Drawing.Image.FromFile( Application.StartupPath+"/ui/default/blackPrc.BMP" ) );//0
			ilPrc.Images.Add( System.Drawing.Image.FromFile( Application.StartupPath+"/ui/default/blackNok.BMP" ) );//1
			ilPrc.Images.Add( System.Drawing.Image.FromFile( Application.StartupPath+"/ui/default/blackOk.BMP" ) );//2
			lvPrio.StateImageList = ilPrc;
			
			this.loadData();
		}

		protected override void SetVisibleCore(bool value){
			// Every show starts fully transparent, so timer1_Tick fades the form in from 0 toward
			// O.
			Opacity = 0.0;
			base.SetVisibleCore(value);
		}
		
		protected override void OnClosed(System.EventArgs e) {
			if ( Form1.formAniOn ) {
				Bitmap img = new Bitmap( Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb );
				this.DrawToBitmap(img, new Rectangle(0,0,Width, Height) );
				
				// The snapshot is passed to the close animation before the bitmap is disposed
				// here.
				new ioUiCore.fCloseAni ( img, this.Location );
				img.Dispose();
			}
			base.OnClosed(e);
		}
		
		protected override void OnPaint( PaintEventArgs e ){
			Brush bDark=new SolidBrush( Color.SteelBlue );
			Brush bBright=new SolidBrush( Color.White );
			

			Pen pDark = new Pen( bDark, 1f );
			Pen pBright = new Pen( bBright, 1f );
			
			base.OnPaint(e);
			
			// Draws a one-pixel steel blue line down the left edge and a white one down the right
			// edge over the base painting.
			e.Graphics.DrawLine( pDark, 0, 0, 0, this.Height-1 );
			e.Graphics.DrawLine( pBright, this.Width-1, 0,  this.Width-1, this.Height-1 );
			
			pDark.Dispose();
			pBright.Dispose();
			bBright.Dispose();
			bDark.Dispose();
		}

		private void timer1_Tick(object sender, System.EventArgs e)
		{
			double speed = Form1.fadeSpeed;
			
			// Each tick moves Opacity one fadeSpeed step toward O and lands exactly on O when less
			// than a step is left; with speed 0.1 the values from 0 run 0.1, ..., 0.9, and then
			// 0.9999 because 0.9999 < 0.9 + 0.1.
			if ( O < this.Opacity ){
				if ( O > this.Opacity - speed )
					this.Opacity = O;
				else
					this.Opacity -= speed;
			}
			
			if ( O > this.Opacity ){
				if ( O < this.Opacity + speed ){
					this.Opacity = O;
					return;
				}
				this.Opacity += speed;
			}
		}

		private void cControlHeader1_ioChangeOpacity(ioUiCore.cControlHeader.ioChEventArgs e)
		{
			O = e.opacity;
		}

		protected override void OnResize(System.EventArgs e)
		{
			int g_w=this.Width;
			int g_h=this.Height;
			// Corner arc diameter; for a width of 408 the right arcs start at x = 408 - 22 - 1 =
			// 385.
			int c=22;
			try{
				System.Drawing.Drawing2D.GraphicsPath gp = new System.Drawing.Drawing2D.GraphicsPath();
				
				gp.AddArc( 0, 0, c, c, 180, 90 );
				gp.AddArc( g_w-c-1, 0, c,c, 270, 90 );
				gp.AddArc( g_w-c-1, g_h-c-1,  c,c, 0, 90 );
				gp.AddArc( 0, g_h-c-1, c,c, 90, 90 );
	
				
				// Clips the window to the rounded rectangle that the four corner arcs trace; any
				// exception while building it leaves the previous region in place.
				this.Region = new Region(gp);
			}catch{}
			base.OnResize (e);
		}
		
		protected override CreateParams CreateParams
		{
			[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode=true)]
			get
			{
				CreateParams cp = base.CreateParams;
				// The shadow style is only added on NT platforms at version 5.1 or above.
				if (DropShadowSupported)
					cp.ClassStyle |= CS_DROPSHADOW;
				return cp;
			}
		}
		
		public static bool DropShadowSupported
		{
			get{ return IsWindowsXPOrAbove; }
		}
		
		public static bool IsWindowsXPOrAbove
		{
			get
			{
				OperatingSystem os = Environment.OSVersion;
				// WinXP = 5.1, WinServer2003 = 5.2
				bool isNT = os.Platform == PlatformID.Win32NT;
				bool isXPorGreater = os.Version.CompareTo(new Version(5, 1, 0, 0)) >= 0;
				return isNT && isXPorGreater;
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formPrio));
			this.butClose = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.butRemove = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colFile = new System.Windows.Forms.ColumnHeader();
			this.lvPrio = new System.Windows.Forms.ListView();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.miPrcName = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.miSet0 = new System.Windows.Forms.MenuItem();
			this.miSet1 = new System.Windows.Forms.MenuItem();
			this.miSet2 = new System.Windows.Forms.MenuItem();
			this.miSet3 = new System.Windows.Forms.MenuItem();
			this.miSet4 = new System.Windows.Forms.MenuItem();
			this.miSet5 = new System.Windows.Forms.MenuItem();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.butRemoveAll = new System.Windows.Forms.Button();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.cControlHeader1 = new ioUiCore.cControlHeader();
			this.cPageHeaderBot1 = new ioUiCore.cPageHeaderBot();
			this.SuspendLayout();
			// 
			// butClose
			// 
			this.butClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.butClose.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.butClose.Image = ((System.Drawing.Image)(resources.GetObject("butClose.Image")));
			this.butClose.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.butClose.Location = new System.Drawing.Point(329, 286);
			this.butClose.Name = "butClose";
			this.butClose.Size = new System.Drawing.Size(67, 26);
			this.butClose.TabIndex = 0;
			this.butClose.Text = "Close";
			this.butClose.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.butClose.UseVisualStyleBackColor = true;
			this.butClose.Click += new System.EventHandler(this.butClose_Click_1);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(4, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(400, 32);
			this.label1.TabIndex = 2;
			this.label1.Text = "All processes in this list will be changed immediately on startup or during runti" +
				"me to chosen priority. ";
			// 
			// butRemove
			// 
			this.butRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.butRemove.Image = ((System.Drawing.Image)(resources.GetObject("butRemove.Image")));
			this.butRemove.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.butRemove.Location = new System.Drawing.Point(12, 286);
			this.butRemove.Name = "butRemove";
			this.butRemove.Size = new System.Drawing.Size(124, 26);
			this.butRemove.TabIndex = 3;
			this.butRemove.Text = "Remove Selection";
			this.butRemove.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.butRemove.UseVisualStyleBackColor = true;
			this.butRemove.Click += new System.EventHandler(this.butRemove_Click);
			// 
			// label2
			// 
			this.label2.ForeColor = System.Drawing.Color.SteelBlue;
			this.label2.Location = new System.Drawing.Point(5, 75);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(399, 16);
			this.label2.TabIndex = 4;
			this.label2.Text = "Drag and drop any process to the list and set priority with right mouse button.";
			// 
			// colName
			// 
			this.colName.Text = "Process Name";
			this.colName.Width = 99;
			// 
			// colFile
			// 
			this.colFile.Text = "File Path";
			this.colFile.Width = 303;
			// 
			// lvPrio
			// 
			this.lvPrio.AllowDrop = true;
			this.lvPrio.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(250)), ((System.Byte)(250)), ((System.Byte)(250)));
			this.lvPrio.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
						this.colName,
						this.colFile});
			this.lvPrio.ContextMenu = this.contextMenu1;
			this.lvPrio.FullRowSelect = true;
			this.lvPrio.HideSelection = false;
			this.lvPrio.HoverSelection = true;
			this.lvPrio.Location = new System.Drawing.Point(1, 96);
			this.lvPrio.MultiSelect = false;
			this.lvPrio.Name = "lvPrio";
			this.lvPrio.Size = new System.Drawing.Size(406, 184);
			this.lvPrio.TabIndex = 5;
			this.lvPrio.UseCompatibleStateImageBehavior = false;
			this.lvPrio.View = System.Windows.Forms.View.Details;
			this.lvPrio.DragEnter += new System.Windows.Forms.DragEventHandler(this.lvPrio_DragEnter);
			this.lvPrio.DragDrop += new System.Windows.Forms.DragEventHandler(this.lvPrio_DragDrop);
			this.lvPrio.SelectedIndexChanged += new System.EventHandler(this.lvPrio_SelectedIndexChanged);
			this.lvPrio.DragLeave += new System.EventHandler(this.lvPrio_DragLeave);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
						this.miPrcName,
						this.menuItem1,
						this.menuItem2});
			this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
			// 
			// miPrcName
			// 
			this.miPrcName.DefaultItem = true;
			this.miPrcName.Enabled = false;
			this.miPrcName.Index = 0;
			this.miPrcName.Text = ">name";
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 1;
			this.menuItem1.Text = "-";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 2;
			this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
						this.menuItem3,
						this.miSet0,
						this.miSet1,
						this.miSet2,
						this.miSet3,
						this.miSet4,
						this.miSet5});
			this.menuItem2.Text = "$13Set Priority";
			// 
			// menuItem3
			// 
			this.menuItem3.Enabled = false;
			this.menuItem3.Index = 0;
			this.menuItem3.Text = "<Set Permanent Priority";
			// 
			// miSet0
			// 
			this.miSet0.Index = 1;
			this.miSet0.RadioCheck = true;
			this.miSet0.Text = "$00Realtime (not recommed)";
			this.miSet0.Click += new System.EventHandler(this.miSet0_Click);
			// 
			// miSet1
			// 
			this.miSet1.Index = 2;
			this.miSet1.RadioCheck = true;
			this.miSet1.Text = "$01very High (advanced)";
			this.miSet1.Click += new System.EventHandler(this.miSet1_Click);
			// 
			// miSet2
			// 
			this.miSet2.Index = 3;
			this.miSet2.RadioCheck = true;
			this.miSet2.Text = "$02High";
			this.miSet2.Click += new System.EventHandler(this.miSet2_Click);
			// 
			// miSet3
			// 
			this.miSet3.DefaultItem = true;
			this.miSet3.Index = 4;
			this.miSet3.RadioCheck = true;
			this.miSet3.Text = "$03Normal";
			this.miSet3.Click += new System.EventHandler(this.miSet3_Click);
			// 
			// miSet4
			// 
			this.miSet4.Index = 5;
			this.miSet4.RadioCheck = true;
			this.miSet4.Text = "$04Low";
			this.miSet4.Click += new System.EventHandler(this.miSet4_Click);
			// 
			// miSet5
			// 
			this.miSet5.Index = 6;
			this.miSet5.RadioCheck = true;
			this.miSet5.Text = "$05very Low (advanced)";
			this.miSet5.Click += new System.EventHandler(this.miSet5_Click);
			// 
			// toolTip1
			// 
			this.toolTip1.ShowAlways = true;
			// 
			// butRemoveAll
			// 
			this.butRemoveAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.butRemoveAll.Image = ((System.Drawing.Image)(resources.GetObject("butRemoveAll.Image")));
			this.butRemoveAll.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.butRemoveAll.Location = new System.Drawing.Point(142, 286);
			this.butRemoveAll.Name = "butRemoveAll";
			this.butRemoveAll.Size = new System.Drawing.Size(100, 26);
			this.butRemoveAll.TabIndex = 7;
			this.butRemoveAll.Text = "Remove All";
			this.butRemoveAll.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.butRemoveAll.UseVisualStyleBackColor = true;
			this.butRemoveAll.Click += new System.EventHandler(this.butRemoveAll_Click);
			// 
			// timer1
			// 
			this.timer1.Enabled = true;
			this.timer1.Interval = 30;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// cControlHeader1
			// 
			this.cControlHeader1.Dock = System.Windows.Forms.DockStyle.Top;
			this.cControlHeader1.Location = new System.Drawing.Point(0, 0);
			this.cControlHeader1.Name = "cControlHeader1";
			this.cControlHeader1.Size = new System.Drawing.Size(408, 45);
			this.cControlHeader1.TabIndex = 8;
			this.cControlHeader1.Tag = "Priority Manager";
			this.cControlHeader1.ioChangeOpacity += new ioUiCore.cControlHeader.ioChEventHandler(this.cControlHeader1_ioChangeOpacity);
			// 
			// cPageHeaderBot1
			// 
			this.cPageHeaderBot1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.cPageHeaderBot1.Location = new System.Drawing.Point(0, 298);
			this.cPageHeaderBot1.Name = "cPageHeaderBot1";
			this.cPageHeaderBot1.Size = new System.Drawing.Size(408, 20);
			this.cPageHeaderBot1.TabIndex = 9;
			// 
			// formPrio
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(250)), ((System.Byte)(250)), ((System.Byte)(250)));
			this.ClientSize = new System.Drawing.Size(408, 318);
			this.ControlBox = false;
			this.Controls.Add(this.butRemove);
			this.Controls.Add(this.butRemoveAll);
			this.Controls.Add(this.butClose);
			this.Controls.Add(this.cPageHeaderBot1);
			this.Controls.Add(this.cControlHeader1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lvPrio);
			this.Controls.Add(this.label1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ForeColor = System.Drawing.SystemColors.ControlText;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "formPrio";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.Text = "Priority Manager";
			this.TopMost = true;
			this.ResumeLayout(false);

		}
		#endregion
		

		
		
		
		
		
		//--------processes
		
		
		public int prioToInt(System.Diagnostics.ProcessPriorityClass p){
			// Maps a priority class to the 0 to 5 row index, highest priority first; any class not
			// listed gives -1.
			if ( p == System.Diagnostics.ProcessPriorityClass.RealTime )
				return 0;
			if ( p == System.Diagnostics.ProcessPriorityClass.High )
				return 1;
			if ( p == System.Diagnostics.ProcessPriorityClass.AboveNormal )
				return 2;
			if ( p == System.Diagnostics.ProcessPriorityClass.Normal )
				return 3;
			if ( p == System.Diagnostics.ProcessPriorityClass.BelowNormal )
				return 4;
			if ( p == System.Diagnostics.ProcessPriorityClass.Idle )
				return 5;
				
			return -1;
		}
		
		public System.Diagnostics.ProcessPriorityClass intToPrio(int i){
			Console.WriteLine("conv1");
			// Inverse of prioToInt; any index outside 0 to 5, including -1, gives Normal.
			if ( i == 0 )
				return System.Diagnostics.ProcessPriorityClass.RealTime;
			if ( i == 1 )
				return System.Diagnostics.ProcessPriorityClass.High;
			if ( i == 2 )
				return System.Diagnostics.ProcessPriorityClass.AboveNormal;
			if ( i == 3 )
				return System.Diagnostics.ProcessPriorityClass.Normal;
			if ( i == 4 )
				return System.Diagnostics.ProcessPriorityClass.BelowNormal;
			if ( i == 5 )
				return System.Diagnostics.ProcessPriorityClass.Idle;
				
			return System.Diagnostics.ProcessPriorityClass.Normal;
		}
		
		public void addItem(string name, string file, System.Diagnostics.ProcessPriorityClass prio){
			Console.WriteLine("prio add");
						//add text to ListView
						bool sameProc = false;
						// Names are compared exactly, and a name that is already listed selects
						// the existing row and leaves its priority unchanged.
						for ( int i=0; i<lvPrio.Items.Count; i++ ){
							if ( lvPrio.Items[i].Text == name ){
								sameProc=true;
								lvPrio.Items[i].Selected=true;
							}
						}
						if ( sameProc == false ){
							this.lvPrio.Items.Add( name, 0 );
							this.lvPrio.Items[this.lvPrio.Items.Count-1].SubItems.Add( file );
							this.lvPrio.Items[this.lvPrio.Items.Count-1].Selected=true;
							// A new row's priority is stored as its ImageIndex, so the icon and
							// the saved value are always the same number.
							this.lvPrio.Items[this.lvPrio.Items.Count-1].ImageIndex = this.prioToInt(prio);
						}
						
						//save listview to file
						writeData();
						// The whole file is rewritten on each add, and the form is shown even if
						// it was hidden.
						this.Show();
		}
		
		public void update(){
			Console.WriteLine("check prio: "+lvPrio.Items.Count);
			for ( int i=0; i<lvPrio.Items.Count; i++ ){
				// A row with this exact name is never touched: it gets the failed state, icon 2
				// and crimson text.
				if ( lvPrio.Items[i].Text == "io_op06" ){
					Console.WriteLine("block self prio");
					lvPrio.Items[i].StateImageIndex = 1;
					lvPrio.Items[i].ImageIndex = 2;
					lvPrio.Items[i].ForeColor = Color.Crimson;
					continue;
				}
				
				lvPrio.Items[i].ForeColor = Color.Black;
				try{
					Console.WriteLine("auto set prio: "+i+lvPrio.Items[i].Text);
					// Only the first process returned for the name receives the class, and state 2
					// then marks the row as applied.
					System.Diagnostics.Process[] procArray = System.Diagnostics.Process.GetProcessesByName( lvPrio.Items[i].Text );
					
					if ( procArray.Length == 0 ) {
						lvPrio.Items[i].StateImageIndex = 0;
						continue;
					}
					
					procArray[0].PriorityClass = intToPrio( this.lvPrio.Items[i].ImageIndex );
					lvPrio.Items[i].StateImageIndex = 2;
					continue;
				}catch{
					Console.WriteLine("auto set prio: "+i+lvPrio.Items[i].Text);
					// After an exception a row that was already marked applied stays at 2, and any
					// other row gets the failed state 1.
					if ( lvPrio.Items[i].StateImageIndex == 2 ) {lvPrio.Items[i].StateImageIndex = 2;}else{lvPrio.Items[i].StateImageIndex = 1;}
					continue;
				}
			}
		}
		
		
		/* prozess prio file interface */
		private string datFile = Application.StartupPath + "/data/prioList.opPlst";
		public void loadData(){
			string input;
			System.IO.StreamReader file=null;
			try{
				file = System.IO.File.OpenText( datFile );
			}catch{
				// If the file cannot be opened, an empty file is created and opened instead, so
				// the read loop runs zero times.
				System.IO.StreamWriter temp = System.IO.File.CreateText( datFile );
				temp.Flush ();
				temp.Close ();
				file = System.IO.File.OpenText( datFile );
			}
			// Each line is name}path}index. A line that fails to parse is skipped whole: its index
			// is read before its row is added.
			while ((input=file.ReadLine())!=null) {
				try{
					string[] fields=input.Split('}');
					int prioIndex = System.Convert.ToInt32( fields.GetValue(2) );
					lvPrio.Items.Add( fields.GetValue(0).ToString(), 0 );
					lvPrio.Items[lvPrio.Items.Count-1].SubItems.Add( fields.GetValue(1).ToString() );
					lvPrio.Items[lvPrio.Items.Count-1].ImageIndex = prioIndex;
				}catch{}
			}
			file.Close();
		}
		public void writeData(){
			System.IO.StreamWriter writeFile = System.IO.File.CreateText( datFile );
			string writeSign="}";
			for ( int i=0; i<lvPrio.Items.Count; i++ ){
				// A row without a path subitem writes its name in the path field, so every line
				// keeps the three fields that loadData expects.
				string filePath = lvPrio.Items[i].SubItems.Count > 1 ? lvPrio.Items[i].SubItems[1].Text : lvPrio.Items[i].SubItems[0].Text;
				writeFile.WriteLine( lvPrio.Items[i].Text+ writeSign +filePath+ writeSign +lvPrio.Items[i].ImageIndex.ToString() );
			}
			writeFile.Flush();
			writeFile.Close();
		}
		public void delData(string name){
			string input;
			ArrayList existing = new ArrayList();
			// Rewrites the file without the lines whose first field equals name; the list view
			// itself is not changed here.
			System.IO.StreamReader file = System.IO.File.OpenText( datFile );
			Console.WriteLine ("del: "+name );
			while ((input=file.ReadLine())!=null) {
				try{
					string[] fields=input.Split('}');
					// All lines with a matching name are dropped, not only the first one.
					if ( fields.GetValue(0).ToString() != name ){
						
						existing.Add (input);
					}
				}catch{}
			}
			file.Close ();
			System.IO.StreamWriter writeFile = System.IO.File.CreateText( datFile );
			for ( int i=0; i<existing.Count; i++ ){
				writeFile.WriteLine ( existing[i] );
			}
			writeFile.Close ();
		}
		
		
		
		
		
		
		
		
		
		//---Event Handler------------------Event Handler------------------
		//close
		private void butClose_Click_1(object sender, System.EventArgs e)
		{
			// Snapshot and animation run before Hide, because once the form is hidden there is
			// nothing left on screen to capture.
			if ( Form1.formAniOn ) {
				Bitmap img = new Bitmap( Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb );
				this.DrawToBitmap(img, new Rectangle(0,0,Width, Height) );
				ioUiCore.fCloseAni animf = new ioUiCore.fCloseAni ( img, this.Location );
				animf.TopMost = true;
				img.Dispose();
			}
			this.Hide();
		}
				
		private void butRemove_Click(object sender, System.EventArgs e)
		{
			try{
			// With no selection SelectedItems[0] throws, the catch swallows it, and the file is
			// left as it was.
			lvPrio.Items.RemoveAt( lvPrio.SelectedItems[0].Index );
			writeData();
			}catch{}
		}
		
		
		//--Drag and Drop
		private void lvPrio_DragEnter(object sender, System.Windows.Forms.DragEventArgs e) {
			// Only string data is accepted; the Move effect and the blue background give feedback
			// while the drag is over the list.
			if (e.Data.GetDataPresent(typeof(string))) {
				e.Effect = System.Windows.Forms.DragDropEffects.Move;
				lvPrio.BackColor = Color.LightSteelBlue;
				// Text dragged from another program has no row in a drag window.
				if ( Form1.di != null && !Form1.di.IsDisposed ){
					((lItem)(Form1.di.Controls[0])).selMode = 2;
					((lItem)(Form1.di.Controls[0])).Refresh();
				}
			}
		}
		private void lvPrio_DragLeave(object sender, System.EventArgs e) {
			// Restores the list's normal background and clears the drag window row's highlight
			// back to mode 0.
			lvPrio.BackColor = Color.FromArgb(250,250,250);
			if ( Form1.di != null && !Form1.di.IsDisposed ){
				((lItem)(Form1.di.Controls[0])).selMode = 0;
				((lItem)(Form1.di.Controls[0])).Refresh();
			}
		}
		 private void lvPrio_DragDrop(object sender, System.Windows.Forms.DragEventArgs e) {
			  //handle the drag and drop operation
			string Data = (string)e.Data.GetData(DataFormats.StringFormat);
			
			//add text to ListView
			string[] fields = Data.Split('}');
			// Dropped text is split on '}': field 0 is ignored, 1 is the name, 2 is the path, and
			// 3 is the priority index. Other text, with fewer fields or no number, is ignored.
			try{
				this.addItem( fields.GetValue(1).ToString(), fields.GetValue(2).ToString(), this.intToPrio ( System.Convert.ToInt32( fields.GetValue(3) ) ) );
			}catch ( IndexOutOfRangeException ){
			}catch ( FormatException ){
			}
			
			// The background after a drop is WhiteSmoke, not the 250,250,250 that DragLeave
			// restores.
			lvPrio.BackColor = Color.WhiteSmoke;
			Console.WriteLine("prio drag drop");
		}
		
		//contextMenu
		private void miSet0_Click(object sender, System.EventArgs e)
		{
			// Each priority item needs a selected row; contextMenu1_Popup hides the Set Priority
			// submenu when there is none. The state resets to 0 before update sets it again.
			lvPrio.Items[ lvPrio.SelectedItems[0].Index ].ImageIndex = 0;
			lvPrio.Items[ lvPrio.SelectedItems[0].Index ].StateImageIndex = 0;
			// update runs before writeData, so the live processes change first and the new index
			// is then saved.
			update();
			writeData();
		}
		private void miSet1_Click(object sender, System.EventArgs e)
		{
			lvPrio.Items[ lvPrio.SelectedItems[0].Index ].ImageIndex = 1;
			lvPrio.Items[ lvPrio.SelectedItems[0].Index ].StateImageIndex = 0;
			update();
			writeData();
		}
		private void miSet2_Click(object sender, System.EventArgs e)
		{
			lvPrio.Items[ lvPrio.SelectedItems[0].Index ].ImageIndex = 2;
			lvPrio.Items[ lvPrio.SelectedItems[0].Index ].StateImageIndex = 0;
			update();
			writeData();
		}
		private void miSet3_Click(object sender, System.EventArgs e)
		{
			lvPrio.Items[ lvPrio.SelectedItems[0].Index ].ImageIndex = 3;
			lvPrio.Items[ lvPrio.SelectedItems[0].Index ].StateImageIndex = 0;
			update();
			writeData();
		}
		private void miSet4_Click(object sender, System.EventArgs e)
		{
			lvPrio.Items[ lvPrio.SelectedItems[0].Index ].ImageIndex = 4;
			lvPrio.Items[ lvPrio.SelectedItems[0].Index ].StateImageIndex = 0;
			update();
			writeData();
		}
		private void miSet5_Click(object sender, System.EventArgs e)
		{
			lvPrio.Items[ lvPrio.SelectedItems[0].Index ].ImageIndex = 5;
			lvPrio.Items[ lvPrio.SelectedItems[0].Index ].StateImageIndex = 0;
			update();
			writeData();
		}

		private void contextMenu1_Popup(object sender, System.EventArgs e)
		{
			try{
				menuItem2.Visible = true;
				// With no selection the index throws, and the catch hides the priority submenu and
				// shows a placeholder title.
				miPrcName.Text = "<"+lvPrio.Items[ lvPrio.SelectedItems[0].Index ].Text;
			}catch{
				menuItem2.Visible = false;
				miPrcName.Text = "<Nothing Selected";
			}
		}
		
		private void lvPrio_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}

		private void butRemoveAll_Click(object sender, System.EventArgs e)
		{
			// Clearing the list and writing it out leaves an empty file, so nothing is loaded on
			// the next start.
			lvPrio.Items.Clear();
			writeData();
		}

		
	
		
	}
}
