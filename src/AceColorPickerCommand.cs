/*
 * Holds a chosen colour and an automatic colour on top of the simple command behaviour of its
 * base. Setting Color stores the new value as the one-element Parameters array and raises
 * ColorChanged, so listeners and the command's parameters stay in step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Aoc;
using Solvelin.Ace.Fields;
using Solvelin.Ace.Memo;
using Solvelin.Ace.Util;


namespace Solvelin.Ace.UI
{
	public class AceColorPickerCommand : AceSimpleCommand
	{
		public AceColorPickerCommand(string caption, Image image, Color autoColor, Color color, object obj, string methodName) : base(caption, image, obj, methodName)
		{
			Color = color;
			AutoColor = autoColor;
		}

		public AceColorPickerCommand(string caption, string imageString, Color autoColor, Color color, object obj, string methodName)
			: base(caption, imageString, obj, methodName, null)
		{
			Color = color;
			AutoColor = autoColor;
		}

		Color m_AutoColor = Color.Empty;
		public Color AutoColor
		{
			get
			{
				return m_AutoColor;
			}
			set
			{
				if (m_AutoColor != value)
				{
					m_AutoColor = value;
				}
			}
		}

		Color m_Color = Color.Empty;
		public Color Color
		{
			get
			{
				return m_Color;
			}
			set
			{
				// Equal colours return early, so Parameters is not replaced and no event fires.
				// Because m_Color starts as Color.Empty, a constructor given Color.Empty leaves
				// Parameters as the base set it.
				if (m_Color == value)
					return;

				m_Color = value;

				this.Parameters = new object[] { m_Color };

				if (ColorChanged != null)
					ColorChanged(this, EventArgs.Empty);
			}
		}

		public event EventHandler ColorChanged;

	}
}
