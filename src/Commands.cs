/*
 * Undoable commands that add or remove controls, drawn panels, pages, notebook windows and zones,
 * plus two simple commands that open a properties or a style dialog. Each BasicCommand subclass
 * captures its target in the constructor, makes the change in Execute and reverses it in
 * UnExecute. AceCommandManager calls Execute when a command is added with execute set and again on
 * Redo, and calls UnExecute on Undo or after Execute throws. Objects created or copied during
 * Execute are kept in fields, so a redo after an undo works on the same instance or on the saved
 * copy rather than building a new one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabs;

using Aoc;
using Solvelin.Ace;
using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// Puts a control into a splitter panel. The source may be a control description, an object
	/// template or a ready control, and the control itself is only built when Execute first runs.
	/// </summary>
	public class NewControlCommand : BasicCommand 
	{
		private IxnelixSplitterPanel m_IxnelixSplitterPanel = null;
		private IIxnelixControl m_IxnelixControl = null;
		/// <summary>
		/// Holds the description, template or control given to the constructor. The template
		/// constructor leaves it null when the template's type is missing or is not a control,
		/// which makes Execute log and do nothing.
		/// </summary>
		private Object m_Source = null;

		public Object Source
		{
			get	
			{
				return m_Source;
			}
		}
		
		public NewControlCommand(IxnelixSplitterPanel aceSplitterPanel, IxnelixControlDescription aceControlDescription)
		{
			Caption = aceControlDescription.Name;
			Image = aceControlDescription.Image;
			m_IxnelixSplitterPanel = aceSplitterPanel;
			m_Source = aceControlDescription;
		}

		public NewControlCommand(IxnelixSplitterPanel aceSplitterPanel, IxnelixControlDescription aceControlDescription, String caption)
		{
			Caption = caption; 
			Image = aceControlDescription.Image;
			m_IxnelixSplitterPanel = aceSplitterPanel;
			m_Source = aceControlDescription;
		}
		
		/// <summary>
		/// A null template throws, but a template whose type is missing or is not a control still
		/// builds a command, and that command does nothing when executed.
		/// </summary>
		public NewControlCommand(IxnelixSplitterPanel aceSplitterPanel, IxnelixObjectTemplate template)
		{
            if (template == null)
            {
                throw new AceNullParameterException("template");
            }

            if (template.ObjectType == null)
            {
                return;
            }

			if (!AceControlsManager.IsIxnelixControl(template.ObjectType))
			{
				Logger.WriteInfo("NewControlCommand. {0} is not a control", template.ObjectType.FullName);
				return;
			}
			
			Caption = template.Name;
			m_IxnelixSplitterPanel = aceSplitterPanel;
			m_Source = template;
		}
		
		public NewControlCommand(IxnelixSplitterPanel aceSplitterPanel, IIxnelixControl aceControl)
		{
			m_IxnelixSplitterPanel = aceSplitterPanel;
			m_Source = aceControl;
		}

		public override void Execute()
		{
			Execute(null, null);
		}

		/// <summary>
		/// Both arguments may be null. A null panel keeps the one from the constructor, and
		/// non-null data is replayed as a drop onto the control after it is placed.
		/// </summary>
		public void Execute(IxnelixSplitterPanel aceSplitterPanel, System.Windows.Forms.IDataObject data)
		{
			// The control is created once and cached, so a redo after an undo puts the same
			// instance back.
			if (m_IxnelixControl == null)
			{
				if (m_Source == null)
				{
					Logger.WriteInfo("m_Source is null, no new control will be added");
					return;
				}

				if (m_Source is IIxnelixControl)
				{
					m_IxnelixControl = (IIxnelixControl) m_Source;
            
				}
				if (m_Source is IxnelixControlDescription)
				{
					m_IxnelixControl = ((IxnelixControlDescription)m_Source).CreateControl();
				}
				if (m_Source is IxnelixObjectTemplate)
				{
					// A CreateInstance result that is not an IIxnelixControl becomes null through
					// the as cast and is caught by the check below.
					m_IxnelixControl = ((IxnelixObjectTemplate) m_Source).CreateInstance(null) as IIxnelixControl;
				}

				if (m_IxnelixControl == null) 
				{
					Logger.WriteInfo("m_IxnelixControl is null, no new control will be added");
					return;
				}
			}

			if (aceSplitterPanel != null) 
			{
				// A panel passed here replaces the stored one, so a later UnExecute works on the
				// panel the control was actually dropped into.
				m_IxnelixSplitterPanel = aceSplitterPanel;
			}
			if (m_IxnelixSplitterPanel == null)
			{
				Logger.WriteInfo("Cant execute, m_IxnelixSplitterPanel is null");
				return;
			}
			
			// Holding Shift while dropping onto a panel that already holds a control opens the new
			// control in a floating frame instead of adding it to that panel.
			if (m_IxnelixSplitterPanel.Status == IxnelixSplitterPanel.PanelStatus.ContainsControl 
				&& (Control.ModifierKeys & Keys.Shift) != 0)
			{
				OpenFloatingControl();
			} 
			else
			{
				m_IxnelixSplitterPanel.InternalAddControl(m_IxnelixControl);
				
				m_IxnelixControl.ActiveStatus = true;
				m_IxnelixControl.NotifyEvent(new AceApplicationEventArgs(AceApplicationEventType.ControlCreatedByUser));
			}
			
			if (data != null) 
			{
				// OnDragDrop is non-public, so it is found by reflection, and a control type
				// without it skips the drop. The event args carry the data with zero key state and
				// coordinates, all effects allowed and no effect chosen.
				System.Reflection.MethodInfo method =m_IxnelixControl.GetType().GetMethod
					("OnDragDrop", System.Reflection.BindingFlags.Instance 
					| System.Reflection.BindingFlags.NonPublic);
				if (method == null)
				{
					return;
				}
				DragEventArgs de = new DragEventArgs(data,0,0,0,System.Windows.Forms.DragDropEffects.All,
					System.Windows.Forms.DragDropEffects.None);
				method.Invoke(m_IxnelixControl, new object[]{de});
			}
		}

		/// <summary>
		/// Shows the control in a new frame window on the mesh that contains it. Nothing happens
		/// when no mesh is found or the mesh does not allow frame windows.
		/// </summary>
		private void OpenFloatingControl()
		{
			IxnelixMesh mesh = IxnelixMesh.GetMesh(m_IxnelixControl as Control);
			if (mesh == null)
			{
				return;
			}

			if (!mesh.IsFrameWindowsAllowed)
			{
				return;
			}
			IxnelixFrameWin frame = new IxnelixFrameWin();
			if (m_IxnelixControl is Control)
			{
				// borderSpace and titleSpace are the frame's non-client width and height, added so
				// that the client area matches the control. For example, a 300-wide frame with a
				// 292-wide client, a 200x100 control and 30 pixels of title space give a 208x130
				// frame.
				int borderSpace = frame.Width - frame.ClientRectangle.Width;
				int titleSpace = frame.Height - frame.ClientRectangle.Height;
				Control ctrl = m_IxnelixControl as Control;
				frame.Size = new Size(ctrl.Size.Width + borderSpace,ctrl.Size.Height + titleSpace);
			}
            mesh.Controls.Add(frame);
			frame.IxnelixSplitterPanel.InternalAddControl(m_IxnelixControl);
			frame.BringToFront();
			mesh.AssureZOrder();
		}
		
		/// <summary>
		/// Undo finds the article through the panel's current control. When that control is not an
		/// article, only a log line is written.
		/// </summary>
		public override void UnExecute()
		{
			IxnelixArticle article = m_IxnelixSplitterPanel.Control as IxnelixArticle;
			if (article == null)
			{
				Logger.WriteInfo("NewControlCommand.UnExecute: aceControl is null. Probably control was moved to another location");
				return;
			}
			IxnelixControlView viewToRemove = null;
			// Only the first view holding this exact control instance is removed, and the splitter
			// panel found for the article is then cleared.
			foreach(IxnelixControlView cv in article.ControlViewCollection)
			{
				if (cv.IxnelixControl == m_IxnelixControl)
				{
					viewToRemove = cv;
					break;
				}
			}
			if (viewToRemove != null)
			{
				article.ControlViewCollection.Remove(viewToRemove);
			}
			IxnelixSplitterPanel spanel = IxnelixSplitterPanel.GetIxnelixSplitterPanel(article);
			if (spanel != null)
			{
				spanel.InternalClearAll();
			}
		}
	}
	
	
	/// <summary>
	/// Creates a drawn panel through the tool strip; undo removes that panel from the tool strip's
	/// collection.
	/// </summary>
	public class NewDrawnPanelCommand : BasicCommand
	{
		private DrawnPanelsToolStrip m_DrawnPanelsToolStrip = null;
		private DrawnPanel m_DrawnPanel = null;
		
		public NewDrawnPanelCommand(DrawnPanelsToolStrip drawnPanelsToolStrip) 
			: base("מאמר נשלף חדש", ImageLoader.Load("Solvelin.Ace.UI.Resources.drawnpanel.png;Ixnelix"))
		{
			m_DrawnPanelsToolStrip = drawnPanelsToolStrip;
		}
		
		public override void Execute()
		{
			// The first run passes null and later runs pass the panel returned earlier. The result
			// replaces the stored panel.
			m_DrawnPanel = m_DrawnPanelsToolStrip.InternalNewDrawnPanel(m_DrawnPanel);
		}
		
		public DrawnPanel DrawnPanel
		{
			get	{ return m_DrawnPanel; }
		}
		
		public override void UnExecute()
		{
			if (m_DrawnPanel == null)
			{
				Logger.WriteInfo("Note: m_DrawnPanel is null. Probably Execute was never called");
				return;
			}

			m_DrawnPanelsToolStrip.DrawnPanelCollection.Remove(m_DrawnPanel);
		}
	}
	
	
	/// <summary>
	/// Adds a page to a notebook at the given index, creating an empty page when none was supplied.
	/// </summary>
	public class NewPageCommand : BasicCommand 
	{
		private IxnelixPage m_NewPage = null;
		private IxnelixNotebook m_IxnelixNotebook = null;
		private IxnelixPageView m_NewPageView = null;
		private IApplication m_Application = null;
		private int m_Index = -1;

		public NewPageCommand(IxnelixNotebook aceWindow, IxnelixPage acePage, int index) : base(Locale.GetString("דף חדש"))
		{
			m_Index = index;
			m_IxnelixNotebook = aceWindow;
			m_NewPage = acePage;
			m_Application = IxnelixGui.Application;
		}
		
		public override void Execute()
		{
			if (m_NewPage == null)
			{
				m_NewPage = new IxnelixPage();
			}

			// The returned view is kept because UnExecute removes the page through it.
			m_NewPageView = m_IxnelixNotebook.InternalAddPage(m_NewPage, m_Index);
		}
		
		public override void UnExecute()
		{
			if (m_NewPageView == null)
			{
				throw new AceException("NewPageCommand.UnExecute cannot be called unless NewPageCommand.Execute was called first");
			}
			// The clone is stored in m_NewPage, so the next Execute adds the copy rather than the
			// disposed page.
			m_NewPage = m_NewPageView.IxnelixPage.Clone(); // the notebook disposes a removed page
			m_NewPageView.PerformRemove();
		}
	}
	
	
	/// <summary>
	/// Adds a notebook window to a zone and applies the given tab orientation.
	/// </summary>
	public class NewWindowCommand : BasicCommand 
	{
		private IxnelixZone m_IxnelixZone = null;
		private IxnelixNotebookView m_IxnelixNotebookView = null;
		private TabOrientation m_TabOrientation;

		public NewWindowCommand(IxnelixZone aceZone, TabOrientation tabs) : base(Locale.GetString("הוסף חלון"))
		{
			m_IxnelixZone = aceZone;
			m_TabOrientation = tabs;
		}
		
		public override void Execute()
		{
			// The first run passes a null view, while a redo passes the view taken out by
			// UnExecute. The orientation is set again on every run.
			m_IxnelixNotebookView = m_IxnelixZone.InternalAddWindow(m_IxnelixNotebookView);
			m_IxnelixNotebookView.TabOrientation = m_TabOrientation;
		}
		
		public override void UnExecute()
		{
			// The view is removed from the zone's collection and hidden, not disposed here, so a
			// later Execute can hand it back to the zone.
			m_IxnelixZone.WindowViewCollection.Remove(m_IxnelixNotebookView);
			m_IxnelixNotebookView.Hide();
		}
	}
	
	
	public class NewZoneCommand : BasicCommand {
		private IxnelixZone m_PreviousZone = null;
		private IxnelixZone m_NewZone = null;
		private IApplication m_Application = null;
		
		public NewZoneCommand() : base(Locale.GetString("אזור חדש"))
		{
			m_Application = IxnelixGui.Application;
		}
		
		public override void Execute()
		{
			// The selection is recorded on every run, so UnExecute can return to the zone that was
			// selected just before this one.
			m_PreviousZone = m_Application.ZoneCollection.SelectedZone;

			if (m_NewZone == null)
			{
				// The zone is created once, so a redo adds back the same zone.
				m_NewZone = new IxnelixZone();
			}

			m_Application.ZoneCollection.Add(m_NewZone);
			
			m_Application.Dirty = true;
			
			m_Application.ZoneCollection.InternalSetZone(m_NewZone);
		}
		
		public override void UnExecute()
		{
			m_NewZone.InternalRemove();
			
			m_Application.Dirty = true;
			
			m_Application.ZoneCollection.InternalSetZone(m_PreviousZone);
		}
	}
	
	
	/// <summary>
	/// Removes a drawn panel from the tool strip's collection; undo adds the same panel back with
	/// Add.
	/// </summary>
	public class RemoveDrawnPanelCommand : BasicCommand
	{
		private DrawnPanelsToolStrip m_DrawnPanelsToolStrip = null;
		private DrawnPanel m_DrawnPanel = null;
		
		public RemoveDrawnPanelCommand(DrawnPanelsToolStrip drawnPanelsToolStrip, DrawnPanel drawnPanel) 
			: base("מחק מאמר נשלף", ImageLoader.Load("Solvelin.Ace.UI.Resources.delete.png;Ixnelix"))
		{
			m_DrawnPanelsToolStrip = drawnPanelsToolStrip;
			m_DrawnPanel = drawnPanel;
		}
		
		public override void Execute()
		{
			m_DrawnPanelsToolStrip.DrawnPanelCollection.Remove(m_DrawnPanel);
		}
		
		public override void UnExecute()
		{
			m_DrawnPanelsToolStrip.DrawnPanelCollection.Add(m_DrawnPanel);
		}
	}
	
	
	public class RemovePageCommand : BasicCommand 
	{
		private IxnelixNotebook m_IxnelixNotebook = null;
		private IxnelixPageView m_AcePageView = null;
		private IxnelixPage m_Page = null;
		private int m_Index = -1;

		public RemovePageCommand(IxnelixPageView acePageView) : base(Locale.GetString("סגור דף"))
		{
			m_AcePageView = acePageView;
		}
		
		/// <summary>
		/// The page's position is found by reference so that undo can reinsert it at the same
		/// index. If the view is not in the collection, m_Index keeps its previous value, which is
		/// -1 on the first run.
		/// </summary>
		public override void Execute()
		{
			m_IxnelixNotebook = m_AcePageView.IxnelixNotebook;
			for(int i =0; i < m_IxnelixNotebook.PageViewCollection.Count; ++ i)
			{
				if (m_IxnelixNotebook.PageViewCollection[i] == m_AcePageView)
				{
					m_Index = i;
					break;
				}
			}
			
			m_Page = m_AcePageView.IxnelixPage.Clone(); // the notebook disposes a removed page
			m_AcePageView.PerformRemove();
			IApplication app = IxnelixGui.Application;
			app.Dirty = true;
		}
		
		public override void UnExecute()
		{
			// m_IxnelixNotebook is set only in Execute, so it shows whether Execute has run.
			if (m_IxnelixNotebook == null)
			{
				throw new AceException("RemovePageCommand.UnExecute cannot be called unless RemovePageCommand.Execute was called first");
			}
			// The new view replaces the stored one, because the old view was removed and a redo
			// must remove the view that now holds the page.
			m_AcePageView = m_IxnelixNotebook.InternalAddPage(m_Page, m_Index);
			IApplication app = IxnelixGui.Application;
			app.Dirty = true;
		}
	}
	
	
	public class RemoveWindowViewCommand : BasicCommand
	{
		private IxnelixNotebookView m_IxnelixNotebookView = null;
		public RemoveWindowViewCommand(IxnelixNotebookView aceWindowView)
			: base(Locale.GetString("סגור חלון"))
		{
			m_IxnelixNotebookView = aceWindowView;
		}
		
		public override void Execute()
		{
			m_IxnelixNotebookView.InternalRemoveWindowView();
			IxnelixGui.Dirty = true;
		}
		
		public override void UnExecute()
		{
			// The zone is reached through the view's own collection reference, so undo relies on
			// the view still holding that reference after its removal.
			m_IxnelixNotebookView.IxnelixNotebookViewCollection.IxnelixZone.InternalAddWindow(m_IxnelixNotebookView);
			IxnelixGui.Dirty = true;
		}
	}
	
	
	/// <summary>
	/// Removes a zone; undo puts it back at the given index, selects it and adds copies of its
	/// notebook views.
	/// </summary>
	public class RemoveZoneCommand : BasicCommand 
	{
		IxnelixZone m_Zone = null;
		List<IxnelixNotebookView> m_Views = null;
		IApplication m_Application = null;
		/// <summary>
		/// Position used for reinsertion on undo. An index outside 0 to Count-1 makes undo append
		/// the zone instead.
		/// </summary>
		int m_Index = 0;
		
		public RemoveZoneCommand(IxnelixZone aceZone, int index)
		{
			m_Zone = aceZone;
			m_Index = index;
			Caption = string.Format("מחק את-{0}", aceZone.Caption);
			m_Application = IxnelixGui.Application;
		}
		public override void Execute()
		{
			m_Application.Dirty = true;
			// the zone closes its removed notebooks, so copies come back on undo
			m_Views = new List<IxnelixNotebookView>();
			// A fresh set of copies is taken on every run, replacing any copies from an earlier
			// run.
			foreach (IxnelixNotebookView view in m_Zone.WindowViewCollection)
				m_Views.Add(view.Clone());
			m_Zone.InternalRemove();
			if (m_Application.ZoneCollection.SelectedZone == null && m_Application.ZoneCollection.Count > 0)
				m_Application.ZoneCollection.SelectedZone = m_Application.ZoneCollection[0]; // on redo no caller selects one
		}
		public override void UnExecute()
		{
			// With index 2 and three zones left, the zone goes back to position 2. With index 5
			// and three zones, the check fails and the zone is appended.
			if (m_Index >= 0 && m_Index < m_Application.ZoneCollection.Count)
			{
				m_Application.ZoneCollection.Insert(m_Index, m_Zone);
			} 
			else
			{
				m_Application.ZoneCollection.Add(m_Zone);
			}
			// The zone is selected before its views are added back to it.
			m_Application.ZoneCollection.InternalSetZone(m_Zone);
			foreach (IxnelixNotebookView view in m_Views)
				m_Zone.InternalAddWindow(view);
		}
	}
	
	
	/// <summary>
	/// Each constructor hands AceSimpleCommand the application object, the method name
	/// ShowPropertiesForObject and the object to show. Only the caption and image differ, with the
	/// localized Properties caption and the properties icon as defaults.
	/// </summary>
	public class ShowPropertiesCommand : AceSimpleCommand 
	{
		public ShowPropertiesCommand(Object obj) 
			: base(Locale.GetString("Properties"), 
			ImageLoader.Load("Solvelin.Ace.UI.Resources.properties.png;Ixnelix"), 
			IxnelixGui.Application, "ShowPropertiesForObject", obj)
		{
		}
		public ShowPropertiesCommand(string caption, Object obj) 
			: base(caption, 
			ImageLoader.Load("Solvelin.Ace.UI.Resources.properties.png;Ixnelix"), 
			IxnelixGui.Application, "ShowPropertiesForObject", obj)
		{
		}
		
		public ShowPropertiesCommand(string caption, Object obj, Image image) 
			: base(caption, image, 
			IxnelixGui.Application, "ShowPropertiesForObject", obj)
		{
		}
		
	}
	
	public class ShowStyleEditorCommand : AceSimpleCommand 
	{
		/// <summary>
		/// The caption passes through Locale.GetString before use.
		/// </summary>
		public ShowStyleEditorCommand(Object obj, string caption) 
			: base(Locale.GetString(caption), ImageLoader.Load("Solvelin.Ace.UI.Resources.skin.png;Ixnelix"), 
			IxnelixGui.Application, "ShowStyleDialog", obj)
		{
		}
		/// <summary>
		/// Builds the default caption from a fixed prefix and either the display name of the
		/// object's type or, for a null object, a fixed word.
		/// </summary>
		public ShowStyleEditorCommand(Object obj) :
			this(obj, "סגנון " + ((obj == null) ? "מערכת" : IxnelixGui.GetDisplayName(obj.GetType())))
		{
		}
	}
}
