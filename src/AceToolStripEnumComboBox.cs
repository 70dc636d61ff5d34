/*
 * Binds a drop-down list to one enum property of an IIxnelixControl, showing each enum value by
 * its description and keeping the selection and the property value in step both ways. The
 * constructor fills the list and selects the current value. A user selection writes the property.
 * The control's PropertyChanged event re-selects the matching item through Invoke on the combo
 * box's thread. That sync is skipped while the combo box has no window, and it is redone when its
 * handle is created.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Solvelin.Ace.UI;
using Aoc;
using Solvelin.Ace;
using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI
{
	public class AceToolStripEnumComboBox : ToolStripComboBox
	{
		/// <summary>
		/// Pairs an enum value (Value1) with its description (Value2); the list displays ToString,
		/// so Value2 is what the user sees.
		/// </summary>
		public class EnumPair
		{
			public readonly object Value1;
			public readonly string Value2;

			public EnumPair(object o, string s)
			{
				Value1 = o;
				Value2 = s;
			}
			public override string ToString()
			{
				return Value2.ToString();
			}
		}

		IIxnelixControl m_IxnelixControl; 
		PropertyInfo m_PropertyInfo;

		public AceToolStripEnumComboBox(IIxnelixControl c, PropertyInfo pi)
		{
			m_IxnelixControl = c;
			m_PropertyInfo = pi;
			ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			ComboBox.SelectedIndexChanged += new EventHandler(ComboBox_SelectedIndexChanged);
			ComboBox.HandleCreated += new EventHandler(ComboBox_HandleCreated);
			
			if (!pi.PropertyType.IsEnum)
			{
				throw new AceException("Given property is not of type enum");
			}

			Type type = pi.PropertyType;
			Array arr = Enum.GetValues(type);
			foreach (object o in arr)
			{
				string description = Reflection.GetEnumValueDescription(o);

				EnumPair ep = new EnumPair(o, description);
				ComboBox.Items.Add(ep);
			}

			SetCurrentValueMethod();
			m_IxnelixControl.PropertyChanged += new EventHandler(m_IxnelixControl_PropertiesChanged);

		}

		void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			EnumPair ep = ComboBox.SelectedItem as EnumPair;
			object o = ep.Value1;

			object val = m_PropertyInfo.GetValue(m_IxnelixControl, null);
			// Writing only on a real change stops a loop: the write may raise PropertyChanged,
			// which re-selects the same item, and that second SelectedIndexChanged then finds the
			// values equal.
			if (!val.Equals(o))
			{
				m_PropertyInfo.SetValue(m_IxnelixControl, o, null);
			}
		}

		void m_IxnelixControl_PropertiesChanged(object sender, EventArgs e)
		{
			SetCurrentValue();
		}

		private void ComboBox_HandleCreated(object sender, EventArgs e)
		{
			SetCurrentValueMethod();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_IxnelixControl != null)
			{
				m_IxnelixControl.PropertyChanged -= new EventHandler(m_IxnelixControl_PropertiesChanged);
			}
			base.Dispose(disposing);
		}

		void SetCurrentValue()
		{
			// Invoke needs a created window, so updates that arrive before then are dropped;
			// ComboBox_HandleCreated re-reads the value once the window exists.
			if (ComboBox == null || !ComboBox.Created)
			{
				return;
			}

			SetDelegate d = new SetDelegate(SetCurrentValueMethod);
			ComboBox.Invoke(d);

		}

		void SetCurrentValueMethod()
		{
			if (ComboBox == null)
			{
				return;
			}


			object val = m_PropertyInfo.GetValue(m_IxnelixControl, null);
			foreach (EnumPair ep in ComboBox.Items)
			{
				if (ep.Value1.Equals(val))
				{
					ComboBox.SelectedItem = ep;
					break;
				}
			}
		
		}

		private delegate void SetDelegate();



	}
}
