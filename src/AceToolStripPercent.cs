/*
 * Provides an editable combo box that shows and edits an integer property of an IIxnelixControl as
 * a percentage. It also holds the Percent helper, which formats an int as "N%" and parses such
 * text back. The list is filled with preset values, and the user can also type text. Pressing
 * Enter or picking from the list commits through UpdateValue, which parses, writes the property
 * and then shows the value the property holds. PropertyChanged keeps the shown text in step with
 * the property.
 */
using System.Windows.Forms;
using System.Reflection;
using System;
using Aoc;
using Solvelin.Ace;


namespace Solvelin.Ace.UI
{
	public class AceToolStripPercentItem : ToolStripComboBox
	{
		/// <summary>
		/// Default presets, replaced as a whole when the three-argument constructor gets a non-null
		/// array.
		/// </summary>
		private int[] m_ZoomValues = new int[] { 100, 90, 75, 50, 30, 20, 10, 5,0 };

		private IIxnelixControl m_IxnelixControl;
		private PropertyInfo m_PropertyInfo;

		public AceToolStripPercentItem(IIxnelixControl c, PropertyInfo pi) 
			:this(c,pi, null)
		{
		}

		public AceToolStripPercentItem(IIxnelixControl c, PropertyInfo pi, int[] zoomValues)
		{
			if (zoomValues != null)
			{
				m_ZoomValues = zoomValues;
			}

			m_IxnelixControl = c;
			m_PropertyInfo = pi;
			ComboBox.DropDownStyle = ComboBoxStyle.DropDown;
			ComboBox.SelectionChangeCommitted += new EventHandler(ComboBox_SelectionChangeCommitted);
			ComboBox.KeyDown += new KeyEventHandler(ComboBox_KeyDown);

			int val = (int)pi.GetValue(m_IxnelixControl,null);
			ComboBox.Text = new Percent(val).ToString();
			foreach (int i in m_ZoomValues)
			{
				ComboBox.Items.Add(new Percent(i));
			}
		

			m_IxnelixControl.PropertyChanged += new EventHandler(m_IxnelixControl_PropertyChanged);
		}

		void m_IxnelixControl_PropertyChanged(object sender, EventArgs e)
		{
			int val = (int)m_PropertyInfo.GetValue(m_IxnelixControl, null);
			if (ComboBox == null)
			{
				if (!IsDisposed)
					Logger.WriteError("AceToolStripPercentItem on property changed: Comobox is null. control={0} ", m_IxnelixControl.Id);
				return;
			}
			ComboBox.Text = new Percent(val).ToString();
			
		}

		void ComboBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode != Keys.Return)
			{
				return;
			}

			UpdateValue(ComboBox.Text);
		}

		void ComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// List items are Percent objects, so ToString gives text such as "75%", which
			// UpdateValue parses back to 75.
			UpdateValue(SelectedItem.ToString());
		}

		private void UpdateValue(string s)
		{
			Percent p;
			// Unparsable text such as "abc" changes nothing and leaves the typed text in the box.
			bool b = Percent.TryParse(s, out p);
			if (b)
			{
				try
				{
					m_PropertyInfo.SetValue(m_IxnelixControl, p.Value, null);
				}
				catch (Exception ex)
				{
					Logger.WriteInfo("Failed to update zoom value. {0}", ex.Message);
				}
				// Reading back after the write shows what the property really holds, so a rejected
				// or altered value replaces the typed text; if the setter threw, the old value is
				// shown again.
				int val = (int)m_PropertyInfo.GetValue(m_IxnelixControl, null);
				ComboBox.Text = string.Format("{0}%", val);
			}

		}
		#region code to make the pull down list item larger
		public override System.Drawing.Size GetPreferredSize(System.Drawing.Size constrainingSize)
		{
		
			System.Drawing.Size size  = base.GetPreferredSize(constrainingSize);
			// Width follows the current text plus 20 pixels, while the height stays as the base
			// computes it.
			size.Width = TextRenderer.MeasureText(Text, Font).Width + 20;
			return size;
					
			
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				m_IxnelixControl.PropertyChanged -= new EventHandler(m_IxnelixControl_PropertyChanged);
			}
		}

	}


	#region helper class to validate and parse zoom
	public class Percent
	{
		private int m_Value;
		public Percent(int value)
		{
			m_Value = value;
		}

		public int Value
		{
			get
			{
				return m_Value;
			}
		}

		/// <summary>
		/// Sets the new Percent if parse is successful or invalid
		/// </summary>
		/// <param name="s"></param>
		/// <param name="result"></param>
		/// <returns>false if parse is unsuccessful</returns>
		public static bool TryParse(string s, out Percent result)
		{
			// Trims the text, drops one trailing '%', then parses: " 75% " becomes "75" and yields
			// 75, while "%" alone leaves an empty string and fails with a null result.
			s = s.Trim();
			if (s.Length > 0 && s[s.Length - 1] == '%')
			{
				s = s.Substring(0, s.Length - 1);
			}
			int i;
			bool b = int.TryParse(s, out i);
			if (b)
			{
				result = new Percent(i);
			}
			else
			{
				result = null;
			}
			return b;
		}

		public override string ToString()
		{
			return string.Format("{0}%", m_Value);
		}
	}
	#endregion
}
