/*
 * Undoable splitter-panel commands. One splits a panel at a point in a given orientation, and the
 * other splits off a new panel on one side of a panel at a given distance. Both store the panel
 * that the split added and use TopLevelSplitCommand.Merge for undo, which removes that panel and
 * gives its bounds back to the original one.
 */
using System.Drawing;
using System.Windows.Forms;

using Solvelin.Ace;
using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// SplitAtPointCommand is the Class that implements the ICommand interface for
	/// the command to split a splitter panel, given a split point.
	/// </summary>
	public class SplitAtPointCommand : BasicCommand 
	{
		private IxnelixSplitterPanel m_IxnelixSplitterPanel = null;
		private Point m_Pt;
		private Orientation m_Orientation;
		private IIxnelixObject m_InnerControl = null;
		private IxnelixSplitterPanel m_NewPanel = null;

		public SplitAtPointCommand(IxnelixSplitterPanel aceSplitterPanel, Point pt, Orientation orientation)
		{
			m_IxnelixSplitterPanel = aceSplitterPanel;
			m_Pt= pt;
			m_Orientation = orientation;
			Caption = (m_Orientation == Orientation.Horizontal) ? 
				Locale.GetString("חתוך אופקית") : Locale.GetString("חתוך אנכית"); 
		}
		
		public override void Execute()
		{
			if (m_InnerControl == null)
			{
				// The added panel is kept so that UnExecute can merge it back.
				m_NewPanel = m_IxnelixSplitterPanel.InternalSplitAtPoint(m_Pt, m_Orientation);
			} 
			else
			{
				m_IxnelixSplitterPanel.Control = m_InnerControl;
			}
			IApplication app = IxnelixGui.Application;
			app.Dirty = true;
		}
		
		public override void UnExecute()
		{
			TopLevelSplitCommand.Merge(m_IxnelixSplitterPanel, m_NewPanel);
			IApplication app = IxnelixGui.Application;
			app.Dirty = true;
		}
	}
	
	
	public class TopLevelSplitCommand : BasicCommand 
	{
		private IxnelixSplitterPanel m_IxnelixSplitterPanel = null;
		private IxnelixSplitterPanel.TopLevelSplitDirection m_Direction  = IxnelixSplitterPanel.TopLevelSplitDirection.Bottom;
		private int m_Distance = -1;
		private IIxnelixObject m_Control = null;
		private IxnelixSplitterPanel m_NewPanel = null;

		public TopLevelSplitCommand(IxnelixSplitterPanel aceSplitterPanel, IxnelixSplitterPanel.TopLevelSplitDirection direction, int distance)
		{
			m_IxnelixSplitterPanel = aceSplitterPanel;
			m_Direction = direction;
			m_Distance = distance;
			
			Caption = "צמצם ";
			// The caption is a fixed prefix plus a word for the direction. Any other direction
			// leaves only the prefix.
			switch (m_Direction)
			{
				case IxnelixSplitterPanel.TopLevelSplitDirection.Bottom:
					Caption += "מלמטה";
					break;
				case IxnelixSplitterPanel.TopLevelSplitDirection.Top:
					Caption += "מלמעלה";
					break;
				case IxnelixSplitterPanel.TopLevelSplitDirection.Left:
					Caption += "משמאל";
					break;
				case IxnelixSplitterPanel.TopLevelSplitDirection.Right:
					Caption += "מימין";
					break;
			}
		}
		
		public override void Execute()
		{
			m_Control = m_IxnelixSplitterPanel.Control;
			m_NewPanel = m_IxnelixSplitterPanel.InternalTopLevelSplit(m_Direction, m_Distance);
		}
		
		/// <summary>
		/// Null until Execute has run.
		/// </summary>
		public IxnelixSplitterPanel NewPanel
		{
			get	{ return m_NewPanel; }
		}
		
		public override void UnExecute()
		{
			Merge(m_IxnelixSplitterPanel, m_NewPanel);
		}

		/// <summary>
		/// Takes away the panel that a split of panel added and gives its room back to panel, as
		/// the splitter's remove mode does; nothing when the split added none.
		/// </summary>
		internal static void Merge(IxnelixSplitterPanel panel, IxnelixSplitterPanel added)
		{
			if (added == null || added == panel)
				return;
			// For example, a panel at 0,0 sized 100x200 and an added panel at 100,0 sized 50x200
			// give a union at 0,0 sized 150x200. The panel takes that union after the added panel
			// leaves the parent splitter.
			Rectangle whole = Rectangle.Union(panel.Bounds, added.Bounds);
			panel.ParentSplitter.Controls.Remove(added);
			panel.Bounds = whole;
		}
	} 
}
