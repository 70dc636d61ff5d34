using System;
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
	static class Program
	{
		/// <summary>
		/// Builds the running program and runs its message loop on the hidden AceBar.
		/// </summary>
		[STAThread]
		static void Main()
		{
			System.Windows.Forms.Application.EnableVisualStyles();
			IxnelixApplication app = IxnelixApplication.Start();
			System.Windows.Forms.Application.Run(app.AceBar);
		}
	}
}
