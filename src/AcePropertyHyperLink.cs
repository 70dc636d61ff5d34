/*
 * A hyperlink grid property whose label text rectangle and label column rectangle both return the
 * whole item rectangle unchanged, so its label can cover the full row.
 */
using System.Drawing;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;

namespace Solvelin.Ace.UI
{
	public class AcePropertyHyperLink : PropertyHyperLink
	{
		public AcePropertyHyperLink(int propertyId)
			: base(propertyId)
		{
		}

		public override Rectangle GetLabelTextRect(Rectangle itemRect, PropertyEnumerator enumSelf)
		{
			return itemRect;
		}

		public override Rectangle GetLabelColumnRect(Rectangle itemRect, PropertyEnumerator enumerator)
		{
			return itemRect;
		}
	}
}
