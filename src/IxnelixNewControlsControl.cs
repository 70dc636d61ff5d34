using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Solvelin.Ace.UI.CommandSupport;
using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// This class implements a control which shows the list of all items you can build.
	/// </summary>
    [NeededTool("Solvelin.Ace.UI.ItemChooser")]
    [PermanentControl]
	[TypeConverter(typeof(IxnelixControlTypeConverter))]
	[IxnelixControlAttribute("חדש", "Control to create new controls", "", IxnelixControlUsage.None)]
	public class NewControlsControl : IxnelixControlBase
	{
		// The panel listing the items
		NewControlsPanel m_ControlPanel;

		/// <summary>
		/// Constructur.
		/// </summary>
		public NewControlsControl()
		{
			this.m_ControlPanel = new NewControlsPanel();
			this.m_ControlPanel.Dock	= DockStyle.Fill;
			this.m_ControlPanel.MouseClick	+= new MouseEventHandler(HandleMouseClick);
			this.Controls.Add(this.m_ControlPanel);
		}

		/// <summary>
		/// When the timer ticks, the timer will be killed and we will display the
		/// ContextMenu for this control
		/// </summary>
		/// <param name="sender">The Timer object</param>
		/// <param name="e">EvenTargs-object</param>
		void Timer_Tick(object sender, EventArgs e) 
		{
			Timer theTimer = sender as Timer;
			if(theTimer != null) 
			{
				theTimer.Stop();
				theTimer.Dispose();
			}
			
			IxnelixSplitterPanel splitterPanel = IxnelixSplitterPanel.GetIxnelixSplitterPanel(this);
			if (splitterPanel != null)
				splitterPanel.ShowMenu(this, this.PointToClient(Cursor.Position));
		}

		/// <summary>
		/// Handle mouse click event for this control (a right click shows the context menu
		/// after a short delay)
		/// </summary>
		/// <param name="sender">unsued</param>
		/// <param name="e">Mouse event arguments</param>
		private void HandleMouseClick(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Right) 
			{
				Timer mouseTimer = new Timer();
				mouseTimer.Tick += new EventHandler(this.Timer_Tick);
				mouseTimer.Interval = 10;
				mouseTimer.Start();
			}
		}

		public override string ToString()
		{
			return "Control to create other controls";
		}

		protected override void OnSkinChanged()
		{
			this.BackColor = IxnelixGui.Application.GetDrawStyle("SplitterPanel").BackColor;
		}

		public override List<ICommand> GetCurrentCommands(object caller)
		{
			return null;
		}
		protected override void Dispose(bool disposing)
		{
		}
		#region Internal Members
		/// <summary>
		/// Reloads all items of the panel.
		/// </summary>
		public void LoadAllItems()
		{
			if (this.m_ControlPanel != null)
				this.m_ControlPanel.LoadItems();
		}
		#endregion
		#region IIxnelixObject Members

		/// <summary>
		/// Creates a clone and returns it as object
		/// </summary>
		/// <returns></returns>
		public override object Clone()
		{
			return IxnelixArticle.NewControlsControl;
		}

		#endregion

		#region Generic IxnelixControlView
		public void MenuClick(string component, string cmd, string parm)
		{
		}
		virtual public void ShowMenu(string component, Point at)
		{
			AocMenuManager.Instance.ShowMenu(	this,
										component,
										at,
										new AocMenuManager.MenuClickDelegate(this.MenuClick));
		}

		virtual public void ShowMenu(Control c, object obj, string component, Point at)
		{
			AocMenuManager.Instance.ShowMenu(	c, obj,
										component,
										at,
										new AocMenuManager.MenuClickDelegate(this.MenuClick));
		}
		#endregion
	}

	/// <summary>
	/// Placeholder for the new controls control
	/// </summary>
	[PermanentControl]
	[TypeConverter(typeof(IxnelixControlTypeConverter))]
	[IxnelixControlAttribute("חדש", "Placeholder control", "", IxnelixControlUsage.None)]
	public class NewControlsPlaceholderControl : IxnelixControlBase
	{
		Panel	m_Panel;

		/// <summary>
		/// Constructur.
		/// </summary>
		public NewControlsPlaceholderControl()
		{
			this.m_Panel = new Panel();
			this.m_Panel.Dock	= DockStyle.Fill;
			this.Controls.Add(this.m_Panel);
		}

		public override string ToString()
		{
			return "Placeholder for New Controls control";
		}

		public override List<ICommand> GetCurrentCommands(object caller)
		{
			return null;
		}

		#region Generic IxnelixControlView
		public void MenuClick(string component, string cmd, string parm)
		{
		}
		virtual public void ShowMenu(string component, Point at)
		{
			AocMenuManager.Instance.ShowMenu(	this,
										component,
										at,
										new AocMenuManager.MenuClickDelegate(this.MenuClick));
		}

		virtual public void ShowMenu(Control c, object obj, string component, Point at)
		{
			AocMenuManager.Instance.ShowMenu(	c, obj,
										component,
										at,
										new AocMenuManager.MenuClickDelegate(this.MenuClick));
		}
		#endregion
	}
}
