/*
 * Parses an input string of angle-bracket tags and draws the text between them onto a Graphics,
 * switching font style, face, size, colour and direction as each tag is met. Render walks the
 * input one chunk at a time with GetAttributeString, draws and measures each plain run, then
 * passes the tag to ProcessSpecial for font and button tags and to ProcessAttribute for simple
 * tags. The current font, colour and open button are instance state, and SetDefaults resets them
 * at the start of every render. Button regions and the visible text area are rebuilt by each
 * Render and read later by GetHitText, so hits can only be found after a render. Static helpers
 * strip the tags to give plain text.
 */
#region Imports

using System;
using System.Drawing;
using System.Collections.Generic;

#endregion

namespace Solvelin.Ace.UI
{
    /// <summary>
	/// Simple attributed text renderer which only supports a tiny subset of xhtml and adds a
	/// few custom attributes
	/// </summary>
	public class MLRenderer
	{
        /// <summary>
        /// Clickable region recorded between a btn tag and its /btn: the rectangle in render
        /// coordinates, the text drawn just before the closing tag, and an optional id.
        /// </summary>
        private class HitArea
        {
            private RectangleF m_Rect;
            private string m_Text = string.Empty;
            private string m_Id = string.Empty;

            internal HitArea(string text, RectangleF hitrect)
            {
                m_Text = text;
                m_Rect = hitrect;
            }

            internal RectangleF Rect
            {
                get
                {
                    return m_Rect;
                }
                set
                {
                    m_Rect = value;
                }
            }

            internal string Text
            {
                get
                {
                    return m_Text;
                }
                set
                {
                    m_Text = value;
                }
            }

            internal string Id
            {
                get
                {
                    return m_Id;
                }
                set
                {
                    m_Id = value;
                }
            }
        }
        string m_Input;
        Font m_Font;
        Color m_BgColor;
        Color m_TextColor;
        /// <summary>
        /// Color.Empty means nothing is saved; only the colour in effect before the first color=
        /// change is kept, so RestoreTextColor returns to it.
        /// </summary>
        Color m_PrevTextColor = Color.Empty;
        Font m_DefaultFont;
        string m_DefaultFace = "Microsoft Sans Serif";
        float m_DefaultSize = 20.0f;
        string m_FontFace;
        float m_FontSize;
        FontStyle m_DefaultFontStyle;
        FontStyle m_FontStyle;
        /// <summary>
        /// When empty, Render draws over the whole clip without translating or clipping.
        /// </summary>
        Rectangle m_TextAreaBounds = Rectangle.Empty;
        Rectangle m_VisibleTextArea = Rectangle.Empty;
        Color m_DefaultTextColor = Color.White;
        /// <summary>
        /// Render overwrites this every time, from whether the input starts with &lt;ltr&gt;.
        /// </summary>
        System.Windows.Forms.RightToLeft m_Rtl = System.Windows.Forms.RightToLeft.Yes;
        /// <summary>
        /// Replaced by each Render; it stays null until the first render, which GetHitText treats
        /// as having no hits.
        /// </summary>
        List<HitArea> m_HitList;
        static ColorConverter m_ColorConv;
        /// <summary>
        /// Button opened by a btn tag and not yet closed by /btn.
        /// </summary>
        HitArea m_Hit;

        /// <summary>
        /// Construct and initilize instance with defaults
        /// </summary>
        public MLRenderer()
        {
            SetDefaults();
        }

        /// <summary>
        /// Save text color on font change
        /// </summary>
        void SaveTextColor()
        {
            // Only the first save wins, so several color changes before a /font all restore to the
            // colour from before the first one.
            if (m_PrevTextColor == Color.Empty)
                m_PrevTextColor = m_TextColor;
        }

        /// <summary>
        /// Retore text color on font revert
        /// </summary>
        void RestoreTextColor()
        {
            if (m_PrevTextColor != Color.Empty)
                m_TextColor = m_PrevTextColor;
            // Cleared so that the next color change saves the colour again.
            m_PrevTextColor = Color.Empty;
        }

		/// <summary>
		/// Set defaults recursively
		/// </summary>
		private void SetDefaults()
		{
            // Every render also builds new fonts from the default face, size and style, so tags
            // from the previous render do not carry over.
            m_PrevTextColor = Color.Empty;
            m_BgColor = Color.Black;
			m_TextColor = m_DefaultTextColor;
			m_FontFace = m_DefaultFace;
			m_FontSize = m_DefaultSize;
			m_FontStyle = DefaultFontStyle;
			if (m_DefaultFont != null)
				m_DefaultFont.Dispose();
			m_DefaultFont = new Font(DefaultFontFace, DefaultFontSize, DefaultFontStyle);
			// Goes through the FontFace and FontSize getters, which fall back to the defaults when
			// the face is null or the size is zero.
			ReplaceFont(new Font(FontFace, FontSize, FontStyle));
		}

		/// <summary>
		/// Replace the current font and release the previous one
		/// </summary>
		private void ReplaceFont(Font font)
		{
			Font old = m_Font;
			m_Font = font;
			if (old != null)
				old.Dispose();
		}

		/// <summary>
		/// Get/set default text color
		/// </summary>
		public Color DefaultTextColor
		{
			get
			{
				return m_DefaultTextColor;
			}
			set
			{
				m_DefaultTextColor = value;
			}
		}

        /// <summary>
        /// Get/set default font size
        /// </summary>
		public float DefaultFontSize
		{
			get
			{
				return m_DefaultSize;
			}
			set
			{
				m_DefaultSize = value;
			}
		}

        /// <summary>
        /// Get/set default font face
        /// </summary>
		public string DefaultFontFace
		{
			get
			{
				return m_DefaultFace;
			}
			set
			{
				m_DefaultFace = value;
			}
		}


        /// <summary>
        /// Get/set default font style
        /// </summary>
		public FontStyle DefaultFontStyle
		{
			get
			{
				return m_DefaultFontStyle;
			}
			set
			{
				m_DefaultFontStyle = value;
			}
		}




        /// <summary>
        /// Get/set current font style
        /// </summary>
		FontStyle FontStyle
			
		{
			get
			{
				return m_FontStyle;
			}
			set
			{
				// Returning early avoids building a new Font when the style is unchanged.
				if (m_FontStyle == value) 
					return;

				m_FontStyle = value;

				// Each change replaces m_Font, the font Render draws the next run with.
				ReplaceFont(new Font(FontFace, FontSize, m_FontStyle));
			}
		}

        /// <summary>
        /// Get/set current font size
        /// </summary>
		float FontSize 
			
		{
			get
			{
				// A zero size counts as unset and becomes the default, so a missing size never
				// reaches the Font constructor from here.
				if (m_FontSize.Equals(0.0f))
					m_FontSize = m_DefaultSize;

				return m_FontSize;
			}
			set
			{
				if (m_FontSize.Equals(value))
					return;

				m_FontSize = value;

				ReplaceFont(new Font(FontFace, m_FontSize, FontStyle));
			}
		} 

        /// <summary>
        /// Get/set input string
        /// </summary>
        public string Input
        {
            get
            {
                return m_Input;
            }
            set
            {
                m_Input = value;
            }
        }

        /// <summary>
        /// Get/set current font face
        /// </summary>
		string FontFace
		{
			get
			{
				if (m_FontFace == null)
					m_FontFace = m_DefaultFace;

				return m_FontFace;
			}
			set
			{
				// Surrounding quotes are stripped, e.g. face="Arial" gives Arial.
				if (value.StartsWith("\"") && value.EndsWith("\""))
					value = value.Substring(1,value.Length-2);

				m_FontFace = value;

				ReplaceFont(new Font(m_FontFace, FontSize, FontStyle));
			}
		}

        /// <summary>
        /// (Possibly) truncated inner text (only works for single-line string, no attribute should expand to more then one line!)
        /// </summary>
        /// <param name="input"></param>
        /// <param name="maxlen"></param>
        /// <returns></returns>
        public static string GetShortInnerText(string input, int maxlen = 30)
        {
            // Null gives an empty string; at most two tags are processed.
            if (input == null) return string.Empty;
            string working = input;
            string text = string.Empty;
            string before = string.Empty;
            string after = string.Empty;
            int cycle_counter = 0;
            while (GetAttributeString(working, out before, out after) != null)
            {
                text += before;
                working = after;
                cycle_counter++;
                // On the second tag, the text after it is dropped. For example "<b>Hello</b>
                // world" gives "" and then "Hello", and " world" is discarded.
                if (cycle_counter >= 2)
                {
                    working = string.Empty;
                    break;
                }
            }
            text += working;
            // Long text is cut so the result is exactly maxlen: 40 characters with maxlen 30
            // become 27 characters plus "...".
            if (text.Length > maxlen)
            {
                text = text.Substring(0, maxlen - 3);
                text += "...";
            }
            return text;
        }

        /// <summary>
        /// Get the inner text stripped of all attributes
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string GetInnerText(string input)
        {
            // Removes every complete tag and keeps the text between them; a '<' with no later '>'
            // stays in the text.
            if (input == null) return string.Empty;
            string working = input;
            string text = string.Empty;
            while (GetAttributeString(working, out string before, out string after) != null)
            {
                text += before;
                working = after;
            }
            text += working;
            return text;
        }

        /// <summary>
        /// Get the string between '<' + '>' and before/after it
        /// </summary>
        /// <param name="input"></param>
        /// <param name="before"></param>
        /// <param name="after"></param>
        /// <returns></returns>
        static string GetAttributeString(string input, out string before, out string after)
        {
            // Returns the body of the first tag, with the text before and after it. "ab<b>cd"
            // gives "b", before "ab" and after "cd". With no tag, it returns null, before is the
            // whole input and after is empty, which is what ends the Render loop.
            string attrstr = null;

            before = input;
            after = "";
            int c = input.IndexOf('<');
            if (c < 0)
                return null;

            // A '<' as the last character is not a tag, so it stays as plain text.
            if (c >= input.Length - 1)
                return null;

            before = input.Substring(0, c);
            after = input.Substring(c + 1);

            c = after.IndexOf('>');
            if (c < 0)
            {
                before = input;
                after = "";
                return null;
            }

            attrstr = after.Substring(0, c);
            after = after.Substring(c + 1);

            return attrstr;
        }


        /// <summary>
        /// Simple color converter
        /// </summary>
        private static ColorConverter ColorConv 
        {
            get
            {
                // Created on first use and shared by all instances.
                if (m_ColorConv == null) m_ColorConv = new ColorConverter();
                return m_ColorConv;
            }
        }

        /// <summary>
        /// Process special tags like "font" and "btn"
        /// </summary>
        /// <param name="attr"></param>
        /// <param name="text"></param>
        /// <param name="hit_rect"></param>
        void ProcessSpecial(string attr, string text, RectangleF hit_rect)
        {
            // In right-to-left mode the run extends leftwards from pt.X, so the rectangle is moved
            // left by its width to cover the drawn text.
            if (RightToLeft == System.Windows.Forms.RightToLeft.Yes)
                hit_rect.X -= hit_rect.Width;

            // The rectangle passed in here belongs to the text before the opening tag; the button
            // gets its real rectangle and label at /btn.
            if (attr.StartsWith("btn"))
            {
                m_Hit = new HitArea(text, hit_rect);
            }
            else if (attr == "/btn" && m_Hit != null)
            {
                // The text drawn just before /btn is the button label, and its measured rectangle
                // becomes the clickable area.
                m_Hit.Text = text;
                m_Hit.Rect = hit_rect;
                m_HitList.Add(m_Hit);
                m_Hit = null;
            }

            // The tag is split on spaces into key=value pairs; the tag name has no '=' and is
            // skipped, as is any value containing a second '='.
            string[] subattrs = attr.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < subattrs.Length; i++)
            {
                string subattr = subattrs[i];
                string[] parts = subattr.Split(new char[]{'='});
                if (parts.Length == 2)
                {
                    string key = parts[0];
                    if (key == "color")
                    {
                        SaveTextColor();
                        string color = parts[1];
                        // A comma colour split by spaces is joined back together. "font color=255,
                        // 128, 0" gives the pieces "color=255,", "128," and "0", which rejoin as
                        // "255,128,0", and the loop skips the two pieces it used.
                        while (color.EndsWith(",") && i + 1 < subattrs.Length)
                        {
                            color = color + subattrs[i + 1];
                            i += 1;
                        }
                        try
                        {
                            m_TextColor = (Color)ColorConv.ConvertFromString(color);
                        }
                        catch (Exception) { }
                    }
                    else if (key == "face")
                        FontFace = parts[1];
                    else if (key == "size")
                    {
                        float fsize = 0.0f;
                        // A size that does not parse is ignored and the current size is kept.
                        if (float.TryParse(parts[1], out fsize))
                            FontSize = fsize;
                    }
                    else if (key == "style")
                    {
                        try
                        {
                            // The style is parsed by FontStyle name, e.g. style=Bold; names that
                            // fail to parse are swallowed and leave the style unchanged.
                            FontStyle newStyle = (FontStyle)Enum.Parse(typeof(FontStyle), parts[1]);
                            FontStyle = newStyle;
                        }
                        catch (Exception) { }
                    }
                    else if (key.Equals("id", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The id applies only while a button is open; a "btn id=x" tag works
                        // because m_Hit was set above in the same call.
                        if (m_Hit != null)
                            m_Hit.Id = parts[1];
                    }
                }
            }
        }


        /// <summary>
        /// Process attribute
        /// </summary>
        /// <param name="attr"></param>
        void ProcessAttribute(string attr, StringFormat sf)
		{
            // Tags with attributes such as "font face=x" match no case below; ProcessSpecial has
            // already handled them.
            if (attr == string.Empty)
                return;

            switch(attr)
            {
                // Adding a flag that is already set leaves the style unchanged, so the setter does
                // not rebuild the font.
                case "b":      FontStyle = m_Font.Bold      ? m_Font.Style : m_Font.Style | FontStyle.Bold;           break;
                case "/b":     FontStyle = m_Font.Style & ~(FontStyle.Bold);                                          break;
                case "i":      FontStyle = m_Font.Italic    ? m_Font.Style : m_Font.Style | FontStyle.Italic;         break;
                case "/i":     FontStyle = m_Font.Style & ~(FontStyle.Italic);                                        break;
                case "u":      FontStyle = m_Font.Underline ? m_Font.Style : m_Font.Style | FontStyle.Underline;      break;
                case "/u":     FontStyle = m_Font.Style & ~(FontStyle.Underline);                                     break;
                case "/btn":
                // Closing a font or button resets face, size and style to the defaults and
                // restores the saved colour; each setter builds a new font along the way.
                case "/font":  FontFace = m_DefaultFace; 
                    RestoreTextColor(); 
                    FontSize = m_DefaultSize; 
                    FontStyle = DefaultFontStyle;
                    break;
                case "ltr":
                    // An inline ltr switches later runs to left-to-right with far alignment, and
                    // /ltr switches back.
                    sf.FormatFlags &= ~(StringFormatFlags.DirectionRightToLeft);
                    sf.Alignment = StringAlignment.Far;
                    break;
                case "/ltr":
                    sf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                    sf.Alignment = StringAlignment.Near;
                    break;
            }
		}

        /// <summary>
        /// Get/set renderer text area
        /// </summary>
        public Rectangle TextAreaBounds
        {
            get
            {
                return m_TextAreaBounds;
            }
            set
            {
                m_TextAreaBounds = value;
            }
        }

        /// <summary>
        /// Actually used text area
        /// </summary>
        public Rectangle VisibleTextArea
        {
            get
            {
                return m_VisibleTextArea;
            }
        }

		/// <summary>
        /// Render graphics with default eraose fill option
		/// </summary>
		/// <param name="g"></param>
		public void Render(Graphics g)
		{
            Render(g, true);
		}

        /// <summary>
        /// Get/set rtl mode
        /// </summary>
        public System.Windows.Forms.RightToLeft RightToLeft
        {
            get
            {
                return m_Rtl;
            }
            set
            {
                m_Rtl = value;
            }
        }

        /// <summary>
        /// Get text for spesified position
        /// </summary>
        /// <param name="p"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetHitText(Point p, out string id)
        {
            id = string.Empty;

            if (m_HitList == null)
                return string.Empty;

            // The point is taken as relative to the visible area and moved into text-area
            // coordinates, which the hit rectangles use. For example, with a text area X of 10, a
            // visible X of 60 and p.X of 5, the test uses x = 55.
            int x = p.X + (VisibleTextArea.X - TextAreaBounds.X);
            int y = p.Y + (VisibleTextArea.Y - TextAreaBounds.Y);

            foreach (HitArea hit in m_HitList)
            {
                // The first matching region wins.
                if (hit.Rect.Contains(x, y))
                {
                    id = hit.Id;
                    return hit.Text;
                }
            }
            return string.Empty;
        }

		/// <summary>
		/// Render graphics with attributes
		/// </summary>
		/// <param name="g"></param>
		public void Render(Graphics g, bool erase)
		{
            // Hits from an earlier render are discarded.
            m_HitList = new List<HitArea>();
            m_VisibleTextArea = Rectangle.Empty;
            // Erase input area
            if (erase)
			    g.Clear(m_BgColor);

			// no string to draw
            string working = m_Input;
			// Empty input leaves no hits and an empty visible area.
			if ((working == null) || (working == string.Empty)) return;

            // Find out rtl mode
            if (working.StartsWith("<ltr>"))
            {
                // A leading <ltr> is removed so it is not handled as a tag; any other input
                // renders right-to-left.
                working = working.Remove(0, 5);
                RightToLeft = System.Windows.Forms.RightToLeft.No;
            }
            else
            {
                RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            }

            Region clipReg = null;
            if (m_TextAreaBounds != Rectangle.Empty)
            {
                // Set up clipping
                clipReg = g.Clip;
                // Clips to the text area and translates its top-left to 0,0; both are undone after
                // the loop.
                g.Clip = new Region(m_TextAreaBounds);
                g.TranslateTransform(m_TextAreaBounds.Left, m_TextAreaBounds.Top);
            }

            // Set up drawing environment
            g.PageUnit = GraphicsUnit.Display;
			StringFormat sf = StringFormat.GenericTypographic;
			sf.LineAlignment = StringAlignment.Center;
			sf.Alignment = StringAlignment.Near;
            float ofsX = 0f;

            // Set up text direction
            if (RightToLeft == System.Windows.Forms.RightToLeft.Yes)
            {
                sf.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
                RectangleF clipRect = g.ClipBounds;
                // Right-to-left drawing starts at the right edge of the clip and moves left.
                ofsX = clipRect.Width;
            }
            else
            {
                sf.FormatFlags &= ~(StringFormatFlags.DirectionRightToLeft);
            }


            // Set up text environment
			SetDefaults();

			// Get drawing offsets
			float y = g.ClipBounds.Height / 2;
            // storage for computed full text area
            float full_text_area_width = 0.0f;

			// Loop through text
			while (working != "")
			{
                // Get attribute string 
				string before = "";
                string after = "";
				string attr = GetAttributeString(working, out before, out after);

                // Compute text display point
                PointF pt = new PointF(ofsX, y);

                // Draw 'before' if exists
				SizeF size = Size.Empty;
				if (before != "")
				{
                    using (SolidBrush brush = new SolidBrush(m_TextColor))
                        g.DrawString(before, m_Font, brush, pt, sf);
                    // Trailing spaces count in the width, so a run ending in a space still moves
                    // the pen past it.
                    sf.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
                    size = g.MeasureString(before, m_Font, pt, sf);
                    if (RightToLeft == System.Windows.Forms.RightToLeft.Yes)
                        ofsX -= size.Width;
                    else
                        ofsX += size.Width;
                    full_text_area_width += size.Width;
				}

                // Process attribute if it exists
				if (attr != null) 
                {
                    if (attr.StartsWith("font") || attr.StartsWith("btn") || attr.StartsWith("/btn"))
                    {
                        // Built from the pen position before this run and the run's size; the size
                        // is empty when there was no text before the tag.
                        RectangleF hit_rect = new RectangleF(new PointF(pt.X, y - size.Height / 2), size);
                        ProcessSpecial(attr, before, hit_rect);
                    }
					ProcessAttribute(attr, sf);
                }

                // The text after the tag becomes the next input; it is empty once no tags remain,
                // which ends the loop.
                working = after;
			}
            if (m_TextAreaBounds != Rectangle.Empty)
            {
                // Starts as the whole text area, or as the clip bounds when no area is set.
                m_VisibleTextArea = new Rectangle(m_TextAreaBounds.Location, m_TextAreaBounds.Size);
                // Reset clipping
                g.Clip = clipReg;
                g.ResetTransform();
            }
            else
            {
                m_VisibleTextArea = Rectangle.Ceiling(g.ClipBounds);
            }

            // Adjust visible text area to fit
            int tmp = Convert.ToInt32(full_text_area_width);
            // The visible area shrinks to the measured text. In right-to-left mode the text hugs
            // the right edge, so a width of 200 with 120 of text moves X right by 80 and sets the
            // width to 120.
            if (tmp < m_VisibleTextArea.Width)
            {
                if (RightToLeft == System.Windows.Forms.RightToLeft.Yes)
                    m_VisibleTextArea.X += (m_VisibleTextArea.Width - tmp);
                m_VisibleTextArea.Width = tmp;
            }

        }


    }
}
