/*
 * A borderless notice window with a header whose opacity menu sets the form's Opacity; its Close
 * button shuts the window.
 */
using System;
using System.Windows.Forms;

namespace op
{
	/// <summary>
	/// Shown instead of the details once the trial period is over.
	/// </summary>
	public class fRegInfo : System.Windows.Forms.Form
	{
		private ioUiCore.cControlHeader cControlHeader1;
		private ioUiCore.cPageHeaderBot cPageHeaderBot1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button butClose;

		public fRegInfo()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.cControlHeader1 = new ioUiCore.cControlHeader();
			this.cPageHeaderBot1 = new ioUiCore.cPageHeaderBot();
			this.label1 = new System.Windows.Forms.Label();
			this.butClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.cControlHeader1.Dock = System.Windows.Forms.DockStyle.Top;
			this.cControlHeader1.Size = new System.Drawing.Size(360, 45);
			this.cControlHeader1.Tag = "Registration";
			this.cControlHeader1.ioChangeOpacity += new ioUiCore.cControlHeader.ioChEventHandler(this.cControlHeader1_ioChangeOpacity);
			this.cPageHeaderBot1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.cPageHeaderBot1.Size = new System.Drawing.Size(360, 20);
			this.label1.Location = new System.Drawing.Point(8, 56);
			this.label1.Size = new System.Drawing.Size(344, 48);
			this.label1.Text = "The trial period has ended. The details of a process need a registered copy.";
			this.butClose.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.butClose.Location = new System.Drawing.Point(276, 110);
			this.butClose.Size = new System.Drawing.Size(72, 26);
			this.butClose.Text = "Close";
			this.butClose.Click += new System.EventHandler(this.butClose_Click);
			this.BackColor = System.Drawing.Color.FromArgb(250, 250, 250);
			this.ClientSize = new System.Drawing.Size(360, 162);
			this.Controls.Add(this.butClose);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cPageHeaderBot1);
			this.Controls.Add(this.cControlHeader1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "fRegInfo";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Registration";
			this.ResumeLayout(false);
		}

		private void cControlHeader1_ioChangeOpacity(ioUiCore.cControlHeader.ioChEventArgs e)
		{
			// The header sends values from 1.0 down to 0.5, in steps of 0.1.
			Opacity = e.opacity;
		}

		private void butClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}
}
