/*
 * Binds a text box to any property of an IIxnelixControl whose type has a TypeDescriptor
 * converter, converting in invariant culture both ways. Pressing Enter or losing focus commits
 * through SetPropertyValue, and PropertyChanged on the control rewrites the text. GetPropertyValue
 * and GetNewValue are virtual, so subclasses can change how values map to text.
 */
using System.Windows.Forms;
using System.Reflection;
using System;
using Aoc;

using System.ComponentModel;
using System.Media;
using Solvelin.Ace;


namespace Solvelin.Ace.UI
{
	public class AceToolStripTextBox : ToolStripTextBox
	{
		private IIxnelixControl m_IXNELIXControl;
		private PropertyInfo m_PropertyInfo;
		protected TypeConverter m_Converter;

		/// <summary>
		/// widens the textbox to show the contents that are set in the code.
		/// </summary>
		System.Drawing.Size m_PreferredSize = System.Drawing.Size.Empty;

		public AceToolStripTextBox(IIxnelixControl c, PropertyInfo pi)
		{
			m_IXNELIXControl = c;
			m_PropertyInfo = pi;

			Type type = pi.PropertyType;
			m_Converter = TypeDescriptor.GetConverter(type);
			if (m_Converter == null)
			{
				throw new AceException("Given property is not of of type that can be converted string");
			}
			string currval = m_Converter.ConvertToInvariantString(pi.GetValue(m_IXNELIXControl, null));

			m_IXNELIXControl.PropertyChanged += new EventHandler(m_AceControl_PropertiesChanged);
			TextBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
			TextBox.LostFocus += new EventHandler(TextBox_LostFocus);
			Text = currval;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				m_IXNELIXControl.PropertyChanged -= new EventHandler(m_AceControl_PropertiesChanged);
				TextBox.KeyPress -= new KeyPressEventHandler(TextBox_KeyPress);
				TextBox.LostFocus -= new EventHandler(TextBox_LostFocus);
			}
			base.Dispose(disposing);
		}


		protected void SetPropertyValue()
		{
			// The value from before the write is kept so the text can be restored if converting or
			// setting throws.
			object val = GetPropertyValue();
			try
			{

				object o = GetNewValue();
				m_PropertyInfo.SetValue(m_IXNELIXControl, o, null);
			
				val = GetPropertyValue();
				// Reading back after the set shows the value the property actually took, such as a
				// normalized form of what was typed.
				if (m_Converter.ConvertToInvariantString(val) != Text)
				{
					Text = m_Converter.ConvertToInvariantString(val);
				}
			}
			catch(System.Exception )
			{

				SystemSounds.Exclamation.Play();



				Text = m_Converter.ConvertToInvariantString(val);
				// Any failure beeps, restores the previous value's text and selects all of it so
				// the user can type over it.
				TextBox.SelectAll();


			}



		}

		protected virtual object GetPropertyValue()
		{
			return m_PropertyInfo.GetValue(m_IXNELIXControl, null);
		}

		protected virtual object GetNewValue()
		{
			return m_Converter.ConvertFromInvariantString(Text);
		}

		void TextBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Measures the text as it stands before the pressed key is applied; the stored width
			// only grows, so the box never shrinks while typing.
			System.Drawing.Size size = TextRenderer.MeasureText(Text, TextBox.Font);
			m_PreferredSize.Width = Math.Max(m_PreferredSize.Width, size.Width);

			if (e.KeyChar == '\r')
			{
				// Setting Handled keeps the Enter character out of the text box.
				e.Handled = true;
				SetPropertyValue();

			}
		}

		void TextBox_LostFocus(object sender, EventArgs e)
		{
			SetPropertyValue();

		}

		void m_AceControl_PropertiesChanged(object sender, EventArgs e)
		{
			object o = GetPropertyValue();
			string val = m_Converter.ConvertToInvariantString(o);
			Text = (val == null ? string.Empty : val.ToString());
		}

		public override System.Drawing.Size GetPreferredSize(System.Drawing.Size constrainingSize)
		{
			if (m_PreferredSize.Equals(System.Drawing.Size.Empty))
			{
				m_PreferredSize = base.GetPreferredSize(constrainingSize);
			}
			// The base size is cached on the first call, and every call returns a width of at
			// least 100 pixels.
			if (m_PreferredSize.Width < 100)
			{
				m_PreferredSize.Width = 100;
			}
			
			return m_PreferredSize;

		}

	}


}
