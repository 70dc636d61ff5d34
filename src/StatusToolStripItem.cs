/*
 * Provides a status item with no margin whose back color comes from a DrawStyle and whose image
 * and tooltip are set together by SetStatus.
 */
using Aoc;
using Solvelin.Ace.Util;
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
	// Summary:
	//     Represents an item that can be displayed on a System.Windows.Forms.ToolStrip.
	public class StatusToolStripItem: ToolStripMenuItem
	{
		public StatusToolStripItem()
		{
			Margin = Padding.Empty;
			ImageScaling = ToolStripItemImageScaling.None;
			AutoSize = true;
		}

		public StatusToolStripItem(DrawStyle ds)
			: this()
		{
			SetDrawStyle(ds);

		}



		public void SetDrawStyle(DrawStyle ds)
		{
			BackColor = ds.BackColor;
		}

		public void SetStatus(string image, string text)
		{
			if (image != null)
			{
				// AutoSize is turned off while the image is loaded and then set back to its
				// earlier value; a null image clears the icon.
				bool b = AutoSize;
				AutoSize = false;
				image -= (rx)(rx_i)"^_" / "";
				image += (rx)(rx_i)"\\.ico$" / ".png";
				Image = ImageLoader.Load(image); 
				AutoSize = b;
			}else
			{
				Image = null;
			}

			ToolTipText = text;
		}
	}

}
