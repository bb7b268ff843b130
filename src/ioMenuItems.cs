using System;
using System.Drawing;
using System.Windows.Forms;

namespace op
{
	/// <summary>
	/// Owner-draws every item of a context menu and of its submenus. The text gives the look: "$NN"
	/// puts icon NN before the label, "<" makes a title line, "-" is a separator. The text is read
	/// when the item is drawn, so popup handlers may change it.
	/// </summary>
	public class ioMenuItems
	{
		private ImageList icons;
		private Font font = new Font("Tahoma", 8.25f);
		private Font fontTitle = new Font("Tahoma", 8.25f, FontStyle.Bold);

		public ioMenuItems(ContextMenu menu, ImageList icons)
		{
			this.icons = icons;
			dress(menu.MenuItems);
		}

		private void dress(Menu.MenuItemCollection items)
		{
			foreach (MenuItem item in items)
			{
				item.OwnerDraw = true;
				item.MeasureItem += new MeasureItemEventHandler(measureItem);
				item.DrawItem += new DrawItemEventHandler(drawItem);
				dress(item.MenuItems);
			}
		}

		private static string label(string text)
		{
			if (text.StartsWith("$") && text.Length >= 3)
			{
				return text.Substring(3);
			}
			if (text.StartsWith("<"))
			{
				return text.Substring(1);
			}
			return text;
		}

		private void measureItem(object sender, MeasureItemEventArgs e)
		{
			MenuItem item = (MenuItem)sender;
			if (item.Text == "-")
			{
				e.ItemHeight = 5;
				e.ItemWidth = 20;
				return;
			}
			e.ItemHeight = 20;
			e.ItemWidth = (int)e.Graphics.MeasureString(label(item.Text), fontTitle).Width + 44;
		}

		private void drawItem(object sender, DrawItemEventArgs e)
		{
			MenuItem item = (MenuItem)sender;
			Graphics g = e.Graphics;
			Rectangle r = e.Bounds;
			bool hot = (e.State & DrawItemState.Selected) != 0 && item.Enabled;
			g.FillRectangle(hot ? Brushes.LightSteelBlue : Brushes.WhiteSmoke, r);
			if (item.Text == "-")
			{
				g.DrawLine(Pens.Silver, r.Left + 24, r.Top + 2, r.Right - 4, r.Top + 2);
				return;
			}
			if (item.Checked)
			{
				g.FillRectangle(Brushes.LightSteelBlue, r.Left + 1, r.Top + 1, 20, 18);
				g.DrawRectangle(Pens.SteelBlue, r.Left + 1, r.Top + 1, 20, 18);
			}
			int index;
			if (item.Text.StartsWith("$") && int.TryParse(item.Text.Substring(1, 2), out index) && index < icons.Images.Count)
			{
				icons.Draw(g, r.Left + 3, r.Top + 2, index);
			}
			Font f = font;
			Brush b = Brushes.Black;
			if (item.Text.StartsWith("<"))
			{
				f = fontTitle;
				b = Brushes.SteelBlue;
			}
			else if (!item.Enabled)
			{
				b = Brushes.Gray;
			}
			g.DrawString(label(item.Text), f, b, r.Left + 24, r.Top + 3);
			if (item.IsParent)
			{
				g.FillPolygon(Brushes.DimGray, new Point[] { new Point(r.Right - 10, r.Top + 6), new Point(r.Right - 10, r.Top + 14), new Point(r.Right - 6, r.Top + 10) });
			}
		}
	}

	/// <summary>
	/// The icons of the menus: 0 to 5 the six priorities (RealTime to Idle), 10 to 15 revive,
	/// kill, kill and blacklist, set priority, add to priority manager and details.
	/// </summary>
	public class ioIconProvider
	{
		public ImageList ItemIcons = new ImageList();

		public ioIconProvider()
		{
			string ui = Application.StartupPath + "/ui/default/";
			ItemIcons.ImageSize = new Size(16, 16);
			ItemIcons.ColorDepth = ColorDepth.Depth32Bit;
			// Form1 has loaded the priority pictures already.
			ItemIcons.Images.AddRange(new Image[] { Form1.imgPrio0, Form1.imgPrio1, Form1.imgPrio2, Form1.imgPrio3, Form1.imgPrio4, Form1.imgPrio5 });
			for (int i = 6; i < 16; i++)
			{
				if (i < 10)
				{
					ItemIcons.Images.Add(new Bitmap(16, 16));
				}
				else
				{
					ItemIcons.Images.Add(Image.FromFile(ui + "ctxItem_" + (i - 10) + ".BMP"));
				}
			}
		}
	}
}
