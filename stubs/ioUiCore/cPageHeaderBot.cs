// Stand-in for the maker's ioUiCore library (not served by any registry): the strip at the bottom
// of the manager windows.
using System.Windows.Forms;
using System.Drawing;

namespace ioUiCore
{
	public class cPageHeaderBot : UserControl
	{
		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.FillRectangle(Brushes.LightSteelBlue, ClientRectangle);
		}
	}
}
