/*
 * Turns the base text box into a search field that shows placeholder text while the bound value is
 * empty. Clicking clears the placeholder, and leaving an empty box restores it. The two overrides
 * map the placeholder and the empty value onto each other, so GetNewValue never hands the
 * placeholder to the property.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

namespace Solvelin.Ace.UI
{
	public class AceToolStripSearchItem: AceToolStripTextBox
	{

		private string m_DefaultText = "חיפוש";

		public AceToolStripSearchItem(IIxnelixControl c, PropertyInfo pi)
			:base(c,pi)
		{
			TextBoxTextAlign = HorizontalAlignment.Right;
			TextBox.BorderStyle = BorderStyle.FixedSingle;
			TextBox.Click += new EventHandler(HandleClick);
			TextBox.Leave += new EventHandler(HandleLeave);
			
		}

		void HandleLeave(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(Text))
			{
				Text = m_DefaultText;	
			}
			
		}

		void HandleClick(object sender, EventArgs e)
		{
			if (Text == m_DefaultText)
			{
				Text = string.Empty;
			}
		}

		protected override object GetNewValue()
		{
			if (Text == m_DefaultText)
			{
				return m_Converter.ConvertFromString(string.Empty);
			}
			return base.GetNewValue();
		}

		protected override object GetPropertyValue()
		{
			object o = base.GetPropertyValue();

			if (string.IsNullOrEmpty(m_Converter.ConvertToString(o)))
			{
				return m_DefaultText;
			}

			return o;
			
		}
	}

}
