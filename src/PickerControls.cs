/*
 * Typed picker controls built on PickerBase. Each one passes its value type to the base, sets a
 * default value and exposes a typed Value that casts base.Value. The dash and hatch pickers also
 * install a private UITypeEditor that only paints a preview swatch, and they switch off text
 * entry.
 */
using System;

using System.Drawing;
using System.Drawing.Design;

using System.ComponentModel;
using System.ComponentModel.Design;

using System.Drawing.Drawing2D;

namespace Solvelin.Ace.UI
{
	#region "ColorPicker"
	public class ColorPicker : PickerBase
	{
		public ColorPicker() : base(typeof(Color))
		{
		    Value = Color.White;
		}

		public Color Value
		{
			get
			{
				// Color.Empty stands in for a null base value, whereas the other value-type
				// pickers cast directly.
				if (base.Value == null) return Color.Empty;
				return (Color)base.Value;
			}
			set
			{
				base.Value = value;
			}
		}
	}
	#endregion

	#region "DatePicker"
    public class DatePicker : PickerBase
	{
		public DatePicker() : base(typeof(DateTime))
		{
			// The default is the time at construction and is not refreshed afterwards.
			Value = DateTime.Now;
		}

        public DateTime Value
		{
			get
			{
                return (DateTime)base.Value;
			}
			set
			{
				base.Value = value;
			}
		}
	}
	#endregion

	#region "FontPicker"
	public class FontPicker : PickerBase
	{
		public FontPicker() : base(typeof(Font))
		{
		    Value = SystemFonts.DefaultFont;
		}

        public Font Value
        {
            get
            {
                return (Font)base.Value;
            }
            set
            {
                base.Value = value;
            }
        }
	}
	#endregion

	#region "DashStylePicker"
	public class DashStylePicker : PickerBase
	{
		public DashStylePicker() : base(typeof(DashStyle))
		{
			Value = DashStyle.Solid;
			Editor = new DashStyleEditor();
			TextEditable = false;
			PaintValueFrame = false;
			PaintValueWidth = 40;
		}

		public DashStyle Value
		{
			get
			{
                return (DashStyle)base.Value;
			}
			set
			{
				base.Value = value;
			}
		}

		private class DashStyleEditor : UITypeEditor
		{
			public DashStyleEditor()
			{
            }

			/// <summary>
			/// None means the editor opens no drop-down or dialog; it only paints the preview.
			/// </summary>
			public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
			{
				return UITypeEditorEditStyle.None;
			}

			public override bool GetPaintValueSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			public override void PaintValue(PaintValueEventArgs e)
			{
				// A null value paints nothing and leaves the bounds as they were.
				if (e.Value != null)
				{
                    DashStyle value = (DashStyle)e.Value;
					Rectangle r = e.Bounds;
					// Integer division gives the vertical middle; for bounds Y=2 and Height=16,
					// centerY is 2 + 8 = 10, and the line runs from Left to Right on that row.
					int centerY = r.Y + r.Height / 2;
					Point start = new Point(r.Left, centerY);
					Point end = new Point(r.Right, centerY);
					Pen pen = new Pen(SystemColors.WindowText);
					pen.DashStyle = value;
					pen.Width = 2;
					Brush brush = new SolidBrush(SystemColors.Window);
					try
					{
						// The background is filled first so the 2-pixel dashed line shows against
						// the window colour rather than whatever was painted before.
						GraphicsState saveState = e.Graphics.Save();
						e.Graphics.FillRectangle(brush, r);
						e.Graphics.DrawLine(pen, start, end);
						e.Graphics.Restore(saveState);
					}
					finally
					{
						// The finally block releases the GDI pen and brush even if drawing throws.
						pen.Dispose();
						brush.Dispose();
					}
				}
			}
		}
	}
	#endregion

	#region "HatchStylePicker"
	public class HatchStylePicker : PickerBase
	{
		public HatchStylePicker() : base(typeof(HatchStyle))
		{
			Value = HatchStyle.Cross;
			Editor = new HatchStyleEditor();
			TextEditable = false;
		}

		public HatchStyle Value
		{
			get
			{
				return (HatchStyle)base.Value;
			}
			set
			{
				base.Value = value;
			}
		}

		private class HatchStyleEditor : UITypeEditor
		{
			public HatchStyleEditor()
			{
			}

			public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
			{
				return UITypeEditorEditStyle.None;
			}

			public override bool GetPaintValueSupported(ITypeDescriptorContext context)
			{
				return true;
			}

			public override void PaintValue(PaintValueEventArgs e)
			{
				if (e.Value != null)
				{
                    HatchStyle value = (HatchStyle)e.Value;
					Rectangle r = e.Bounds;
					Brush brush = new HatchBrush(value, SystemColors.WindowText, SystemColors.Window);
					try
					{
						GraphicsState saveState = e.Graphics.Save();
						// The hatch pattern is anchored at the swatch's top-left corner, so every
						// preview starts its pattern the same way; the restore below undoes this
						// origin change on the caller's Graphics.
						e.Graphics.RenderingOrigin = new Point(r.X, r.Y);
						e.Graphics.FillRectangle(brush, r);
						e.Graphics.Restore(saveState);
					}
					finally
					{
						brush.Dispose();
					}
				}
			}
		}
	}
	#endregion
}
