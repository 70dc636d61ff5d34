// Stand-in for the Infragistics appearance types (Appearance, Alpha, DefaultableBoolean) that the tab control stand-in applies to WinForms.
using System;
using System.Drawing;

namespace Infragistics.Win
{
	public enum DefaultableBoolean
	{
		Default = 0,
		True = 1,
		False = 2
	}

	public enum Alpha
	{
		Default = 0,
		UseAlphaLevel = 1,
		Opaque = 2
	}

	/// <summary>
	/// Look of a tab or tab control; its owner applies Image and BackColor whenever they change.
	/// </summary>
	public class Appearance
	{
		#region Fields

		private object m_Image;
		private Color m_BackColor = Color.Empty;

		#endregion

		/// <summary>Raised when Image or BackColor changes, so the owner can apply it.</summary>
		internal event EventHandler Changed;

		#region Properties

		public Alpha BorderAlpha { get; set; }

		/// <summary>An image index into the tab control's ImageList, or null.</summary>
		public object Image
		{
			get { return m_Image; }
			set { m_Image = value; Changed?.Invoke(this, EventArgs.Empty); }
		}

		public Color BackColor
		{
			get { return m_BackColor; }
			set { m_BackColor = value; Changed?.Invoke(this, EventArgs.Empty); }
		}

		#endregion
	}
}

namespace Infragistics.Win.Misc
{
	/// <summary>src imports this namespace but uses nothing from it; a type is needed for the namespace to exist in the assembly.</summary>
	internal static class NamespaceMarker
	{
	}
}
