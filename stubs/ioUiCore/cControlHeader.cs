// Stand-in for the maker's ioUiCore library (not served by any registry): the title bar of the
// borderless manager windows.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ioUiCore
{
	/// <summary>
	/// Draws the window title held in Tag. Dragging it moves the form; its right-click menu picks
	/// the form's opacity and raises ioChangeOpacity.
	/// </summary>
	public class cControlHeader : UserControl
	{
		public delegate void ioChEventHandler(ioChEventArgs e);

		public class ioChEventArgs : EventArgs
		{
			public double opacity;

			public ioChEventArgs(double opacity)
			{
				this.opacity = opacity;
			}
		}

		public event ioChEventHandler ioChangeOpacity;

		private Point grip;

		public cControlHeader()
		{
			ContextMenu = new ContextMenu();
			for (int percent = 100; percent >= 50; percent -= 10)
			{
				MenuItem item = new MenuItem("Opacity " + percent + " %", new EventHandler(opacity_Click));
				item.Tag = percent / 100.0;
				ContextMenu.MenuItems.Add(item);
			}
		}

		private void opacity_Click(object sender, EventArgs e)
		{
			if (ioChangeOpacity != null)
			{
				ioChangeOpacity(new ioChEventArgs((double)((MenuItem)sender).Tag));
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.FillRectangle(Brushes.SteelBlue, ClientRectangle);
			using (Font font = new Font("Tahoma", 12f, FontStyle.Bold))
			{
				e.Graphics.DrawString(Tag as string, font, Brushes.White, 12f, 12f);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			grip = e.Location;
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && ParentForm != null)
			{
				ParentForm.Location = new Point(ParentForm.Left + e.X - grip.X, ParentForm.Top + e.Y - grip.Y);
			}
			base.OnMouseMove(e);
		}
	}
}
