/*
 * Shows an enum property of an IIxnelixControl as a drop-down button whose image follows the
 * property's current value; in the Text subclass, its text follows the value too. The constructor
 * builds one menu item per enum value that has an EnumDisplayNameAttribute. Clicking an item
 * parses the item's Name back to the enum value and writes the property. The control's
 * PropertyChanged event calls the virtual SetCurrentValue to refresh the button.
 */
using System.Windows.Forms;
using System;

using System.Reflection;
using Aoc;

using Solvelin.Ace;
using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI
{
	public class AceToolStripEnumDropDownButton : ToolStripDropDownButton
	{

		protected IIxnelixControl m_IxnelixControl;
		protected PropertyInfo m_PropertyInfo;

		public AceToolStripEnumDropDownButton(IIxnelixControl c, PropertyInfo pi)
		{
			m_IxnelixControl = c;
			m_PropertyInfo = pi;

			if (!pi.PropertyType.IsEnum)
			{
				throw new AceException("Given property is not of type enum");
			}
			
			DisplayStyle =  ToolStripItemDisplayStyle.Image;

		
			Type type = pi.PropertyType;
			Array arr = Enum.GetValues(type);
			foreach (object o in arr)
			{
				ToolStripMenuItem item = new ToolStripMenuItem();
				string name = GetEnumValueDisplayName(o);
				// Values without an EnumDisplayNameAttribute get no menu item, so they cannot be
				// picked from this button.
				if (name == string.Empty)
				{
					continue;
				}

				item.Text = name;

				item.Image = Reflection.GetEnumValueImage(o);
				item.ImageScaling = ToolStripItemImageScaling.None;
				// The enum name is stored in Name so menuItem_Click can turn it back into the
				// value with Enum.Parse.
				item.Name = o.ToString();
				item.ToolTipText = Reflection.GetEnumValueDescription(o); 
				
				item.Click += new EventHandler(menuItem_Click);

				DropDownItems.Add(item);
			}

			// This virtual call runs a subclass override before the subclass constructor body, so
			// an override may only rely on fields already set above.
			SetCurrentValue();
			m_IxnelixControl.PropertyChanged += new EventHandler(m_IxnelixControl_PropertyChanged);

		}

		protected string GetEnumValueDisplayName(object val)
		{
			// get the field associated with this value...
			Type type = val.GetType();
			FieldInfo fi = type.GetField(Enum.GetName(type, val));
			// get its custom EnumDisplayNameAttribute (if any)...
			object[] objs =
				fi.GetCustomAttributes(typeof(EnumDisplayNameAttribute), false);

			// Returns the first matching attribute's EnumDisplayName; an unmarked value yields
			// string.Empty, which the constructor treats as the signal to skip.
			if (objs == null || objs.Length == 0)
			{
				return string.Empty;
			}

			EnumDisplayNameAttribute attr = objs[0] as EnumDisplayNameAttribute;

			return attr.EnumDisplayName;
		}


		protected virtual void SetCurrentValue()
		{
			object val = m_PropertyInfo.GetValue(m_IxnelixControl, null);
			Image = Reflection.GetEnumValueImage(val);
		}



		void m_IxnelixControl_PropertyChanged(object sender, EventArgs e)
		{
			SetCurrentValue();

		}

		void menuItem_Click(object sender, EventArgs e)
		{
			ToolStripDropDownItem item = sender as ToolStripDropDownItem;

			object val = Enum.Parse(m_PropertyInfo.PropertyType, item.Name);
			object currVal = m_PropertyInfo.GetValue(m_IxnelixControl, null);
			if (!currVal.Equals(val))
			{
				// The image and, in ImageAndText mode, the text are updated here directly, not
				// left to PropertyChanged.
				this.Image = item.Image;
				m_PropertyInfo.SetValue(m_IxnelixControl, val, null);

				if (DisplayStyle == ToolStripItemDisplayStyle.ImageAndText)
				{
					Text = GetEnumValueDisplayName(val);
				}
			}
		}


	}

	public class AceToolStripEnumDropDownButtonText : AceToolStripEnumDropDownButton
	{
		public AceToolStripEnumDropDownButtonText(IIxnelixControl c, PropertyInfo pi)
			: base(c,pi)
		{
			DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
			
		}

		protected override void SetCurrentValue()
		{
			base.SetCurrentValue();

			object val = m_PropertyInfo.GetValue(m_IxnelixControl, null);
			Text = GetEnumValueDisplayName(val);
		}

	}

}
