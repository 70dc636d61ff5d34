using System;
using System.Drawing;

namespace Solvelin.Ace.UI.AceTitleBar
{
    /// <summary>
    /// The colors a command button is drawn with: a base color with a lighter and a darker shade
    /// for its gradient background, and track colors (for the button under the mouse) derived from
    /// one color, or fixed light and border colors when DefaultTrackColor is false.
    /// </summary>
    public class ColorDetails : IDisposable
    {
        #region Fields

        private Color m_BaseColor = SystemColors.Control;
        private Color m_BaseColor1 = SystemColors.Control;
        private Color m_BaseColor2 = SystemColors.Control;
        private Color m_TrackBase = SystemColors.Highlight;
        private Color m_FixedLight = Color.Empty;
        private Color m_FixedLightBorder = Color.Empty;

        #endregion

        public ColorDetails()
        {
            DefaultBaseColor = true;
            DefaultTrackColor = true;
        }

        #region Properties

        public VisualStyle Style { get; set; }

        /// <summary>True while the owner has no base color of its own (it paints a gradient).</summary>
        public bool DefaultBaseColor { get; set; }

        /// <summary>True while the track colors come from DefineTrackColors rather than SetFixedLightTrackColor.</summary>
        public bool DefaultTrackColor { get; set; }

        public Color BaseColor
        {
            get { return m_BaseColor; }
            set { m_BaseColor = value; }
        }

        public Color BaseColor1
        {
            get { return m_BaseColor1; }
            set { m_BaseColor1 = value; }
        }

        public Color BaseColor2
        {
            get { return m_BaseColor2; }
            set { m_BaseColor2 = value; }
        }

        public Color TrackBaseColor1
        {
            get { return Blend(m_TrackBase, Color.White, 0.6f); }
        }

        public Color TrackBaseColor2
        {
            get { return Blend(m_TrackBase, Color.White, 0.4f); }
        }

        public Color TrackLightColor1
        {
            get { return UseFixed ? m_FixedLight : Blend(m_TrackBase, Color.White, 0.3f); }
        }

        public Color TrackLightColor2
        {
            get { return UseFixed ? m_FixedLight : Blend(m_TrackBase, Color.White, 0.2f); }
        }

        public Color TrackLightLightColor1
        {
            get { return Blend(TrackLightColor1, Color.White, 0.5f); }
        }

        public Color TrackLightLightColor2
        {
            get { return Blend(TrackLightColor2, Color.White, 0.5f); }
        }

        public Color TrackDarkColor
        {
            get { return UseFixed && !m_FixedLightBorder.IsEmpty ? m_FixedLightBorder : m_TrackBase; }
        }

        private bool UseFixed
        {
            get { return !DefaultTrackColor && !m_FixedLight.IsEmpty && m_FixedLight != Color.Transparent; }
        }

        #endregion

        #region Methods

        /// <summary>c and a lighter and a darker shade of it.</summary>
        public void DefineBaseColors(Color c)
        {
            Color solid = c.A == 0 ? SystemColors.Control : c;
            m_BaseColor = c;
            m_BaseColor1 = Blend(solid, Color.White, 0.5f);
            m_BaseColor2 = Blend(solid, Color.Black, 0.9f);
        }

        public void DefineTrackColors(Color c)
        {
            m_TrackBase = c;
        }

        public void SetFixedLightTrackColor(Color light, Color lightBorder)
        {
            m_FixedLight = light;
            m_FixedLightBorder = lightBorder;
        }

        /// <summary>Nothing to free: the colors hold no system resources.</summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>amount of a and the rest of b.</summary>
        private static Color Blend(Color a, Color b, float amount)
        {
            return Color.FromArgb(
                (int)(a.R * amount + b.R * (1 - amount)),
                (int)(a.G * amount + b.G * (1 - amount)),
                (int)(a.B * amount + b.B * (1 - amount)));
        }

        #endregion
    }
}
