using System;
using System.Drawing;
using System.Windows.Forms;

namespace op
{
	/// <summary>
	/// Borderless top-most window that shows the row being dragged. doDrag runs the drag, keeps
	/// the window at the cursor while it goes on and closes it when it ends.
	/// </summary>
	public class dragItem : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer timerFollow;

		public dragItem()
		{
			InitializeComponent();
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
			this.timerFollow = new System.Windows.Forms.Timer(this.components);
			this.timerFollow.Interval = 15;
			this.timerFollow.Tick += new System.EventHandler(this.timerFollow_Tick);
			this.ClientSize = new System.Drawing.Size(780, 20);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "dragItem";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.TopMost = true;
		}

		public void doDrag(string data)
		{
			timerFollow.Start();
			DoDragDrop(data, DragDropEffects.Move);
			timerFollow.Stop();
			Close();
		}

		private void timerFollow_Tick(object sender, System.EventArgs e)
		{
			// Just beside the cursor, so that the list under the cursor gets the drop.
			Location = new Point(Control.MousePosition.X + 8, Control.MousePosition.Y + 8);
		}
	}
}
