// Stand-in for the maker's ioUiCore library (not served by any registry): the fade-out shown when
// a window closes.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ioUiCore
{
	/// <summary>
	/// Shows a copy of the picture at the location, fades it out and closes and disposes itself.
	/// The caller may dispose its picture right after the constructor.
	/// </summary>
	public class fCloseAni : Form
	{
		private Timer timer = new Timer();

		public fCloseAni(Bitmap picture, Point location)
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			BackgroundImage = new Bitmap(picture);
			Location = location;
			Size = picture.Size;
			timer.Interval = 30;
			timer.Tick += new EventHandler(timer_Tick);
			Show();
			timer.Start();
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			if (Opacity > 0.15)
			{
				Opacity -= 0.15;
				return;
			}
			timer.Dispose();
			Close();
			BackgroundImage.Dispose();
		}
	}
}
