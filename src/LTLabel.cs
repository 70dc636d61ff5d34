/*
 * A windowless text label built on LTControl that draws its Text with a cached solid brush in the
 * current ForeColor. The brush is rebuilt on each fore color change and created on first paint if
 * no change has happened yet. TextAlign selects one of nine StringFormat objects, built once for
 * the whole type, which lay the text out inside TextBounds.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Solvelin.Ace.UI
{
	public class LTLabel : LTControl
	{
		public LTLabel() : base()
		{ }
		
		/// <summary>
		/// Chains to the parameterless constructor so base setup runs before Text is assigned.
		/// </summary>
		public LTLabel(string text) : this()
		{
			Text = text;
		}
		
		SolidBrush m_ForeBrush;

		/// <summary>
		/// The old brush is disposed before replacement, so each color change leaves only one live
		/// brush per label.
		/// </summary>
		protected override void OnForeColorChanged()
		{
			base.OnForeColorChanged();

			if (m_ForeBrush != null)
				m_ForeBrush.Dispose();
			
			m_ForeBrush = new SolidBrush(ForeColor);
		}

		public event EventHandler TextAlignChanged;
		protected void OnTextAlignChanged()
		{
			if (TextAlignChanged != null)
				TextAlignChanged(this, EventArgs.Empty);
		}

		ContentAlignment m_TextAlign = ContentAlignment.MiddleCenter;
		public ContentAlignment TextAlign
		{
			get { return m_TextAlign; }
			set {
				if (m_TextAlign == value)
					return;

				m_TextAlign = value;
				OnTextAlignChanged();
			}
		}

		/// <summary>
		/// Shared by every label and never disposed; changing a property on one of them would shift
		/// alignment for all labels.
		/// </summary>
		static readonly StringFormat TopLeftSF, TopCenterSF, TopRightSF,
		MiddleLeftSF, MiddleCenterSF, MiddleRightSF,
		BottomLeftSF, BottomCenterSF, BottomRightSF;

		static LTLabel()
		{
			TopLeftSF = new StringFormat();
			TopLeftSF.Alignment = StringAlignment.Near;
			TopLeftSF.LineAlignment = StringAlignment.Near;

			TopCenterSF = new StringFormat();
			TopCenterSF.Alignment = StringAlignment.Center;
			TopCenterSF.LineAlignment = StringAlignment.Near;

			TopRightSF = new StringFormat();
			TopRightSF.Alignment = StringAlignment.Far;
			TopRightSF.LineAlignment = StringAlignment.Near;


			MiddleLeftSF = new StringFormat();
			MiddleLeftSF.Alignment = StringAlignment.Near;
			MiddleLeftSF.LineAlignment = StringAlignment.Center;

			MiddleCenterSF = new StringFormat();
			MiddleCenterSF.Alignment = StringAlignment.Center;
			MiddleCenterSF.LineAlignment = StringAlignment.Center;

			MiddleRightSF = new StringFormat();
			MiddleRightSF.Alignment = StringAlignment.Far;
			MiddleRightSF.LineAlignment = StringAlignment.Center;


			BottomLeftSF = new StringFormat();
			BottomLeftSF.Alignment = StringAlignment.Near;
			BottomLeftSF.LineAlignment = StringAlignment.Far;

			BottomCenterSF = new StringFormat();
			BottomCenterSF.Alignment = StringAlignment.Center;
			BottomCenterSF.LineAlignment = StringAlignment.Far;

			BottomRightSF = new StringFormat();
			BottomRightSF.Alignment = StringAlignment.Far;
			BottomRightSF.LineAlignment = StringAlignment.Far;
		}

		/// <summary>
		/// Maps each of the nine ContentAlignment values to the format with matching horizontal
		/// (Alignment) and vertical (LineAlignment) placement; any other value, such as two flags
		/// combined, falls back to MiddleCenter.
		/// </summary>
		static StringFormat StringFormatFromTextAlign(ContentAlignment ca)
		{
			switch(ca)
			{
				case ContentAlignment.TopLeft: return TopLeftSF;
				case ContentAlignment.TopCenter: return TopCenterSF;
				case ContentAlignment.TopRight: return TopRightSF;
				case ContentAlignment.MiddleLeft: return MiddleLeftSF;
				case ContentAlignment.MiddleCenter: return MiddleCenterSF;
				case ContentAlignment.MiddleRight: return MiddleRightSF;
				case ContentAlignment.BottomLeft: return BottomLeftSF;
				case ContentAlignment.BottomCenter: return BottomCenterSF;
				case ContentAlignment.BottomRight: return BottomRightSF;
			}

			return MiddleCenterSF;
		}

		public override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// Null or empty text leaves only what the base paint drew.
			if (String.IsNullOrEmpty(Text))
				return;

			//pick up graphics
			Graphics g = e.Graphics;

			// Covers a label whose ForeColor has not changed since construction, so no brush
			// exists yet.
			if (m_ForeBrush == null)
				m_ForeBrush = new SolidBrush(ForeColor);
				
			var tb = TextBounds;
			e.Graphics.DrawString(Text, Font, m_ForeBrush, tb, StringFormatFromTextAlign(TextAlign));
		}
		
		int cnt;

		/// <summary>
		/// Base cleanup runs first, then the cached brush is released.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			if (m_ForeBrush != null)
				m_ForeBrush.Dispose();
		}
	}
}
