using System;
using System.Drawing;
using System.Windows.Forms;
using Solvelin.Ace;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// An object that offers a context menu.
	/// </summary>
	public interface IIxnelixGuiObject : IIxnelixObject, ISaveable, ICloneable
	{
		void MenuClick(string component, string cmd, string parm);
		void ShowMenu(string component, Point at);
		void ShowMenu(Control c, object obj, string component, Point at);
	}
}
