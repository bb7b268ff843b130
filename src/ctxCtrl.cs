/*
 * Creates and immediately shows a borderless, disabled, fully transparent form that stays off the
 * taskbar. Once loaded, it shrinks to one pixel at the screen's top-left corner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace op
{
	public class ctxCtrl : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;

		public ctxCtrl()
		{
			InitializeComponent ();
			Show ();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose ();
				}
			}
			base.Dispose (disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctxCtrl));
			this.SuspendLayout ();
			//
			// ctxCtrl
			//
			this.AutoScaleBaseSize = new System.Drawing.Size (5, 13);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size (10, 10);
			this.Enabled = false;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject ("$this.Icon")));
			this.Name = "ctxCtrl";
			this.Opacity = 0;
			this.ShowInTaskbar = false;
			this.Text = "ctxCtrl";
			this.TransparencyKey = System.Drawing.Color.White;
			this.Load += new System.EventHandler (this.ctxCtrl_Load);
			this.ResumeLayout (false);
		}

		private void ctxCtrl_Load(object sender, System.EventArgs e)
		{
			Location = new Point (0, 0);
			Size = new Size (1, 1);
		}
	}
}
