/*
 * Enums whose names and values mirror Win32 GDI and user constants, typed to match how the native
 * calls take them.
 */
namespace Solvelin.Ace.UI.AceTitleBar.Win32
{
	/// <summary>
	/// Backed by byte to fit the one-byte alpha format field of the GDI blend structure.
	/// </summary>
	public enum AlphaFlags : byte
	{
		AC_SRC_OVER = 0x00,
		AC_SRC_ALPHA = 0x01
	}

	public enum CombineFlags
	{
		RGN_AND = 1,
		RGN_OR = 2,
		RGN_XOR = 3,
		RGN_DIFF = 4,
		RGN_COPY = 5
	}

	/// <summary>
	/// Standard system cursor resource identifiers, held as uint.
	/// </summary>
	public enum Cursors : uint
	{
		IDC_ARROW = 32512U,
		IDC_IBEAM = 32513U,
		IDC_WAIT = 32514U,
		IDC_CROSS = 32515U,
		IDC_UPARROW = 32516U,
		IDC_SIZE = 32640U,
		IDC_ICON = 32641U,
		IDC_SIZENWSE = 32642U,
		IDC_SIZENESW = 32643U,
		IDC_SIZEWE = 32644U,
		IDC_SIZENS = 32645U,
		IDC_SIZEALL = 32646U,
		IDC_NO = 32648U,
		IDC_HAND = 32649U,
		IDC_APPSTARTING = 32650U,
		IDC_HELP = 32651U
	}

	public enum HatchStyles
	{
		HS_HORIZONTAL = 0,
		HS_VERTICAL = 1,
		HS_FDIAGONAL = 2,
		HS_BDIAGONAL = 3,
		HS_CROSS = 4,
		HS_DIAGCROSS = 5
	}
}
