/*
 * Hosts one content control inside a tool strip container and manages the toolbars docked on its
 * four edges. The constructor wraps the view's control in a content panel through Build, which
 * also creates a fresh toolbar collection and toolbar manager. LayoutToolbars later asks that
 * manager for the toolbar order and places each toolbar on the panel for its edge. Every layout,
 * visibility change and toolbar toggle ends in OnSkinChanged, which pushes the skin's back colour,
 * fore colour and font down through the edge panels and everything inside them. Toolbars start
 * hidden and are shown through ToolsVisible, either by a one-shot timer or later by callers.
 */
namespace Solvelin.Ace.UI
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Reflection;
	using System.Windows.Forms;
	using Aoc;
	using Solvelin.Ace.Util;

	public class IxnelixControlPanel : ToolStripContainer
	{
		private ToolBarsManager m_ToolbarsManager;
		private MouseEventsDispatcher m_Dispatcher;
		private MTContentPanel m_RealContentPanel;
		private bool m_ToolBarsLayoutDone;
		private AceToolBarCollection m_ToolBarCollection;
		private IxnelixControlView m_IxnelixControlView; //the IxnelixControlView associated within this one
		private bool m_ToolsVisible;
		/// <summary>
		/// When false, the next Dispose call releases subscriptions and panels but leaves the base
		/// container undisposed; Dispose sets the flag back to true afterwards, so only one call is
		/// affected.
		/// </summary>
		private bool m_CanDispose = true;


		/// <summary>
		/// internal constructor... only this assembly can build instances
		/// of this class. The caller is not aware of this. end user creates 
		/// aceControlPanels by instantiating IxnelixControlView()!!! 
		/// </summary>
		internal IxnelixControlPanel(IxnelixControlView aceControlView)
		{
			if (aceControlView == null)
			{
				throw new AceNullParameterException("aceControlView");
			}

			// The panel takes the hosted control's size, which it keeps until docking to fill lets
			// the parent lay it out.
			if (aceControlView.IxnelixControl != null)
				Size = ((Control) aceControlView.IxnelixControl).Size;

			Dock = DockStyle.Fill;

			// All four edge panels share one mouse handler, which builds the menu for showing and
			// hiding toolbars.
			TopToolStripPanel.MouseDown += HandlePanelMouseDown;
			LeftToolStripPanel.MouseDown += HandlePanelMouseDown;
			RightToolStripPanel.MouseDown += HandlePanelMouseDown;
			BottomToolStripPanel.MouseDown += HandlePanelMouseDown;

			m_IxnelixControlView = aceControlView;

			Build();

			// The option is read here, but the toolbars are not shown yet: the panels are hidden
			// first, and a timer shows them later when the option is set.
			bool openTools = IxnelixGui.Application.Options.ToolsOpenUponCreation;

			SetPanelsVisibility(false);

			//if ace started with the associated skin (e.g. was shutdowned with this skin),
			//all applied skin settings won't appear! to deal with this issue, 
			//we call this method here.
			OnSkinChanged();

			//events listening
			IxnelixGui.Application.CurrentSkinChanged += HandleCurrentSkinChanged;

			//do not move this piece of code into Build() method, since
			//there's a special OnSkinChanged-Call in it.
			if (openTools)
			{
				// This is a one-shot 10 ms timer. Its tick stops and disposes it and then sets
				// ToolsVisible, so the toolbars appear only after construction has finished and
				// the message loop runs.
				Timer t = new Timer();
				t.Interval = 10;
				t.Tick += t_Tick;
				t.Start();
			}

			HandleCreated += HandleHandleCreated;
			if (m_RealContentPanel != null)
				m_RealContentPanel.MouseHover += HandleMouseHover;
		}

		private void HandleHandleCreated(object sender, EventArgs e)
		{
			// LayoutToolbars does nothing until the handle exists. So while the page is still
			// loading, the toolbars are laid out and re-skinned as soon as the handle is created.
			IxnelixPage page = IxnelixPage.GetPage(this);
			if (page != null && page.IsLoading)
			{
				LayoutToolbars();
				OnSkinChanged();
			}
		}


		private void t_Tick(object sender, EventArgs e)
		{
			// The timer is stopped and disposed before the tools are shown, so the tick runs only
			// once.
			Timer timer = sender as Timer;
			timer.Stop();
			timer.Dispose();
			ToolsVisible = true;
		}

		#region SkinChanged Handling

		void HandleCurrentSkinChanged(object sender, EventArgs e)
		{
			OnSkinChanged();
		}

		internal void OnSkinChanged()
		{
			// The same "ArticleToolBar/" style supplies all three properties to all four edge
			// panels, and through them to every nested control and item.
			DrawStyle style = IxnelixGui.Application.GetDrawStyle("ArticleToolBar/");

			SetPropertyRecursive(BottomToolStripPanel, "BackColor", style.BackColor);
			SetPropertyRecursive(TopToolStripPanel, "BackColor", style.BackColor);
			SetPropertyRecursive(LeftToolStripPanel, "BackColor", style.BackColor);
			SetPropertyRecursive(RightToolStripPanel, "BackColor", style.BackColor);

			SetPropertyRecursive(BottomToolStripPanel, "ForeColor", style.ForeColor);
			SetPropertyRecursive(TopToolStripPanel, "ForeColor", style.ForeColor);
			SetPropertyRecursive(LeftToolStripPanel, "ForeColor", style.ForeColor);
			SetPropertyRecursive(RightToolStripPanel, "ForeColor", style.ForeColor);

			SetPropertyRecursive(BottomToolStripPanel, "Font", style.Font);
			SetPropertyRecursive(TopToolStripPanel, "Font", style.Font);
			SetPropertyRecursive(LeftToolStripPanel, "Font", style.Font);
			SetPropertyRecursive(RightToolStripPanel, "Font", style.Font);
		}

		void SetPropertyRecursive(object o, string propName, object value)
		{
			Control c = o as Control;
			ToolStripDropDownItem tsi = o as ToolStripDropDownItem;

			// The property is looked up by name on each object's runtime type and set only where
			// it exists. Objects without it are skipped, but their children are still visited.
			// Example: a drop-down button on a toolbar in the top panel is reached through the
			// panel's Controls, then the toolbar's Items, then the button's DropDownItems.
			PropertyInfo pi = o.GetType().GetProperty(propName);
			if (pi != null)
				pi.SetValue(o, value, null);

			ToolStrip ts = c as ToolStrip;
			if (ts != null)
			{
				foreach (ToolStripItem item in ts.Items)
				{
					SetPropertyRecursive(item, propName, value);
				}
			}

			if (c != null)
			{
				foreach (Control control in c.Controls)
				{
					SetPropertyRecursive(control, propName, value);
				}
			}

			if (tsi != null)
			{
				foreach (ToolStripItem item in tsi.DropDownItems)
				{
					SetPropertyRecursive(item, propName, value);
				}
			}
		}

		#endregion SkinChanged Handling

		internal bool CanDispose
		{
			get
			{
				return m_CanDispose;
			}
			set
			{
				m_CanDispose = value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribing from the application-wide skin event first stops the application
				// from calling back into this panel after it is disposed.
				IxnelixGui.Application.CurrentSkinChanged -= HandleCurrentSkinChanged;
				if (m_Dispatcher != null)
				{
					m_Dispatcher.StopDispatch();
					m_Dispatcher = null;
				}

				if (m_RealContentPanel != null)
				{
					m_RealContentPanel.MouseHover -= HandleMouseHover;
					m_RealContentPanel.Dispose();
				}
				m_RealContentPanel = null;

				//"disconnect" the toolbars:
				if (m_ToolbarsManager != null)
				{
					// Clearing the manager's toolbar list drops this panel's link to the toolbars
					// before the manager reference itself is released.
					m_ToolbarsManager.ToolBars.Clear();
				}
				m_ToolbarsManager = null;
			}


			if (CanDispose)
				base.Dispose(disposing);
			CanDispose = true;
		}


		public MouseEventsDispatcher Dispatcher
		{
			set
			{
				m_Dispatcher = value;
			}
			get
			{
				return m_Dispatcher;
			}
		}

		private void HandleMouseHover(object sender, EventArgs e)
		{
			ShowNewControlsControl();
		}

		/// <summary>
		/// Displays the IxnelixControl within this control's MTContentPanel
		/// if the control is a NewControlsControl.
		/// </summary>
		public void ShowNewControlsControl()
		{
			// Only a NewControlsControl is moved; any other hosted control type makes this method
			// a no-op.
			NewControlsControl control = m_IxnelixControlView.IxnelixControl as NewControlsControl;
			if (control == null)
				return;

			if (control.Parent == m_RealContentPanel)
				return;

			// The control is detached from any other parent and the content panel is emptied, so
			// the control ends up as the panel's only child.
			if (control.Parent != null)
				control.Parent.Controls.Remove(control);

			m_RealContentPanel.Controls.Clear();
			m_RealContentPanel.Controls.Add(control);
			return;
		}

		// IxnelixControlPanel: default toolstrip panels: for now, we don't need to override anything
		// but still implement our own! that could be overridden in future!
		private void HandlePanelMouseDown(object sender, MouseEventArgs e)
		{
			ToolStripPanel tsp = sender as ToolStripPanel;
			if (tsp == null)
				return;

			// The menu is created once per panel and then reused; its items are rebuilt below on
			// every mouse down.
			if (tsp.ContextMenuStrip == null)
			{
				tsp.ContextMenuStrip = new ContextMenuStrip();
			}
			ContextMenuStrip c = tsp.ContextMenuStrip;

			// While tools are hidden the handler stops here. The menu then keeps whatever items it
			// had, and the mouse event is not passed on to the mesh.
			if (ToolsVisible == false)
				return;

			//why not just use the toolbar-coll:
			c.Items.Clear();
			foreach (AceToolBar tb in ToolBarCollection)
			{
				ToolStripMenuItem menu = new ToolStripMenuItem();
				menu.Checked = tb.ToolBarVisible;
				// A toolbar with empty Text is listed under its Name.
				menu.Text = tb.Text != "" ? tb.Text : tb.Name;
				menu.Tag = tb;
				// Click is an EventHandler, so this binds to the EventArgs overload below, which
				// toggles the toolbar stored in Tag.
				menu.Click += HandlePanelMouseDown;
				c.Items.Add(menu);
			}

			{
				// The mouse down is then passed on to the mesh that holds the hosted control, if
				// there is one.
				IxnelixMesh mesh = IxnelixMesh.GetMesh(m_IxnelixControlView.IxnelixControl as Control);
				if (mesh != null)
				{
					mesh.FireMouseDown(e);
				}
			}
		}

		// IxnelixControlPanel: default toolstrip panels: for now, we don't need to override anything
		// but still implement our own! that could be overridden in future!
		private void HandlePanelMouseDown(object sender, EventArgs e)
		{
			ToolStripMenuItem m = sender as ToolStripMenuItem;
			if (m == null)
				return;

			AceToolBar tb = m.Tag as AceToolBar;
			if (tb == null)
				return;

			// Before a toolbar is hidden, the visible toolbars are counted so that the last one
			// can't be hidden. Example: with two visible, n is 2 and the click goes ahead; with
			// one visible, n is 1 and the click is ignored, so its check mark stays on.
			if (m.Checked == true)
			{
				//count number of list-view teool bars
				int n = 0;
				foreach (AceToolBar x in ToolBarCollection)
				{
					if (x.ToolBarVisible == true) n++;
				}
				//if only one was left, don't remove it
				if (n == 1)
					return;
			}

			//invert
			m.Checked = !m.Checked;
			tb.ToolBarVisible = m.Checked;
			//refresh both (in collection and the "local" toolbars):
			AceToolBarCollection tbs = m_IxnelixControlView.ToolBarsFromLayout;
			if (tbs != null)
			{
				if (tbs.ContainsKey(tb.Name))
				{
					AceToolBar tbb = tbs[tb.Name];
					tbb.ToolBarVisible = tb.ToolBarVisible;
				}
			}

			// The view re-arranges its toolbars, and the skin is reapplied so the re-arranged
			// toolbars take the current colours and font.
			m_IxnelixControlView.AdjustToolbars();
			OnSkinChanged();
		}

		/// <summary>
		/// Returns the IxnelixControl stored within this control.
		/// </summary>
		public IIxnelixControl IxnelixControl
		{
			get
			{
				return m_RealContentPanel.IxnelixControl;
			}
			set
			{
				// The setter swaps the content panel's child control: the old control is removed,
				// and the new one is added only if value is a Control.
				Control old = m_RealContentPanel.IxnelixControl as Control;
				if (old != null)
				{
					m_RealContentPanel.Controls.Remove(old);
				}

				Control n = value as Control;
				if(n != null)
				{
					m_RealContentPanel.Controls.Add(n);
				}
			}
		}

		#region "toolbar" handling dependand on ToolBarsManager Stuff
		public void LayoutToolbars()
		{
			// Before the handle exists nothing is laid out; HandleHandleCreated and HandleResize
			// call this method again later.
			if (Created == false)
				return;

			//empty current toolstrips
			TopToolStripPanel.Controls.Clear();
			LeftToolStripPanel.Controls.Clear();
			BottomToolStripPanel.Controls.Clear();
			RightToolStripPanel.Controls.Clear();

			if (m_ToolbarsManager != null)
			{
				m_ToolbarsManager.Refresh();
				// The manager supplies the order. Each toolbar goes to the panel that matches its
				// Edge, after the last toolbar already placed there.
				List<AceToolBar> toolBars =
					m_ToolbarsManager.ArrangeToolbars(ToolBarCollection);

				//now distribute each toolbar onto the
				//preferredToolStrip (change this, if you want to have toolbars: 
				//toolbar.Location be considered!)
				foreach (AceToolBar tb in toolBars)
				{
					if (tb.IsDisposed)
					{
						Logger.WriteError("IxnelixControlPanel.LayoutToolbars() - toolbar is disposed!!");
						continue;
					}

					Size s = tb.PreferredSize;
					ToolStripPanel tsp = AceToolBar.InternalPanelFromEdge(this, tb.Edge);

					// Horizontal panels fill from left to right with a 3-pixel gap. A toolbar that
					// would pass the client width starts a new row at x 0, 1 pixel below the last
					// toolbar. Example: client width 500, last toolbar ending at x 300, new width
					// 250 gives 3 + 300 + 250 = 553 > 500, so it wraps; at width 150 the sum is
					// 453, and it goes at x 303 on the same row.
					if (IsHorizontal(tsp) == true)
					{
						int c = tsp.Controls.Count;
						if (c == 0)
						{
							tb.SetBounds(0, 0, s.Width, s.Height);
						}
						else
						{
							Control lc = tsp.Controls[c - 1];

							Rectangle cr = this.ClientRectangle;
							int w = cr.Width;
							if (3 + lc.Right + s.Width > w)
							{
								tb.SetBounds(0, lc.Bottom + 1, s.Width, s.Height);
							}
							else
							{
								tb.SetBounds(lc.Right + 3, lc.Top, s.Width, s.Height);
							}
						}
					}
					else
					{
						int c = tsp.Controls.Count;
						if (c == 0)
						{
							tb.SetBounds(0, 0, s.Width, s.Height);
						}
						else
						{
							Control lc = tsp.Controls[c - 1];

							int h = this.ClientRectangle.Height;
							if (3 + lc.Bottom + s.Height > h)
							{
								tb.SetBounds(lc.Right + 1, 0, s.Width, s.Height);
							}
							else
							{
								tb.SetBounds(lc.Left, lc.Bottom + 3, s.Width, s.Height);
							}
						}
						if (c == 0)
							tb.SetBounds(Margin.Left, 3, s.Width, s.Height);
					}

					// The toolbar is added after its bounds are set, so the next toolbar placed on
					// this panel measures from it as the last control.
					tsp.Controls.Add(tb);

					//set the internal edge:
					tb.SetLayoutLocation();
				}

				// The flag is set only when at least one toolbar was placed, so with an empty
				// collection HandleResize keeps retrying the layout.
				if (toolBars.Count > 0)
				{
					m_ToolBarsLayoutDone = true;
				}
			}
			OnSkinChanged();
		}


		private bool IsHorizontal(ToolStripPanel tsp)
		{
			if (tsp == TopToolStripPanel || tsp == BottomToolStripPanel)
				return true;
			return false;
		}

		/// <summary>
		/// Returns/sets wether the ToolBars are done already!
		/// This member is ver important because
		/// LayoutToolBars-Method should be called only once.
		/// </summary>
		public bool ToolBarsLayoutDone
		{
			set
			{
				m_ToolBarsLayoutDone = value;
			}
			get
			{
				return m_ToolBarsLayoutDone;
			}
		}

		/// <summary>
		/// This handler is bound to both Resize and VisibleChanged. It lays out the toolbars only
		/// while the panel is visible, and only until a layout has placed toolbars.
		/// </summary>
		private void HandleResize(object sender, EventArgs e)
		{
			//ignore if we're not visible
			if (Visible == false)
				return;

			//ignore if done
			if (m_ToolBarsLayoutDone == true)
				return;

			LayoutToolbars();
		}


		private void InitToolBars()
		{
			//re-initialize the toolstrips
			TopToolStripPanel.Controls.Clear();
			LeftToolStripPanel.Controls.Clear();
			RightToolStripPanel.Controls.Clear();
			BottomToolStripPanel.Controls.Clear();

			if (m_ToolbarsManager != null)
			{
				m_ToolbarsManager.Refresh(false);
			}
			this.Resize += HandleResize;
			this.VisibleChanged += HandleResize;
		}

		#endregion "toolbar" handling dependand on ToolBarsManager stuff

		/// <summary>
		/// Returns whether this control is visible.
		/// </summary>
		public new bool Visible
		{
			set
			{
				base.Visible = value;
			}
			get
			{
				return base.Visible;
			}
		}

		/// <summary>
		/// Returns the parent IxnelixControlPanel of the
		/// control argument, or null, if the control has no parent.
		/// </summary>
		public static IxnelixControlPanel GetIxnelixControlPanel(Control c)
		{
			if (c == null)
				return null;
			return Solvelin.Ace.Util.Window.GetParent<IxnelixControlPanel>(c);
		}

		public AceToolBarCollection ToolBarCollection
		{
			// Replacing the collection also replaces the toolbar manager with one built on the new
			// collection, and re-initialises the edge panels.
			internal set
			{
				m_ToolBarCollection = value;
				m_ToolbarsManager =
					new ToolBarsManager(m_IxnelixControlView, m_ToolBarCollection);
				InitToolBars();
			}
			get
			{
				return m_ToolBarCollection;
			}
		}

		/// <summary>
		/// Returns the IxnelixControlView of this instance.
		/// </summary>
		public IxnelixControlView IxnelixControlView
		{
			get
			{
				return m_IxnelixControlView;
			}
		}

		// --- private stuff ---

		/// <summary>
		/// This method is responsible for ALL intern layoutings.
		/// It creates & embedds a IxnelixControl within a MTControlPanel etc.
		/// </summary>
		internal void Build()
		{
			IIxnelixControl c = m_IxnelixControlView.IxnelixControl;

			// If the view has no control, or its control is not a Control, Build returns before
			// doing anything. The content panel, dispatcher and manager are then left unset.
			if (c == null)
				return;

			Control l = c as Control;
			if (l == null)
				return;

			// Important!!! update the contentpanel! Keep it!
			m_RealContentPanel = new MTContentPanel(c);
			m_RealContentPanel.Dock = DockStyle.Fill;

			ContentPanel.Controls.Add(m_RealContentPanel);

			// The dispatcher is given the hosted control and this panel, and only the Down event
			// kind.
			m_Dispatcher = new MouseEventsDispatcher(l, this,
				MouseEventsDispatcher.Events.Down);

			//define new toolstripcoll
			m_ToolBarCollection = new AceToolBarCollection();

		  //init toolbarsmanager
			m_ToolBarsLayoutDone = false;
			m_ToolbarsManager =
				new ToolBarsManager(m_IxnelixControlView, m_ToolBarCollection);
			InitToolBars();
		}


		/// <summary>
		/// Returns the ToolStripsManager instance. Each IxnelixControlPanel has one single instance
		/// ToolBarsManager. This manager is used to setup, position and manage
		/// the toolbars of the IxnelixControlView actually associated with 
		/// the IxnelixControlPanel!. So each instance of IxnelixControlPanel has
		/// references to its own unique instance of ToolBarsManager.
		/// </summary>
		public ToolBarsManager ToolBarsManager
		{
			get
			{
				return m_ToolbarsManager;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the toolbars are visible.
		/// </summary>
		public bool ToolsVisible
		{
			get
			{
				return m_ToolsVisible;
			}
			set
			{
				// The skin is applied before the panels are shown. When hiding, UpdateLocation is
				// called on each toolbar before the panels are hidden.
				if (value)
					OnSkinChanged();

				if (value == false)
				{
					foreach (AceToolBar tb in ToolBarCollection)
					{
						tb.UpdateLocation();
					}
				}

				IxnelixArticle article = IxnelixArticle.GetArticle(this);

				if (article != null)
					article.SetToolsButton(value);

				// don't show everything!
				SetPanelsVisibility(value);

				//now updated slightly after the call of ace.skinChanged
				m_ToolsVisible = value;

			}
		}

		/// <summary>
		/// All four edge panels are shown or hidden together.
		/// </summary>
		private void SetPanelsVisibility(bool value)
		{
			TopToolStripPanelVisible = value;
			LeftToolStripPanelVisible = value;
			RightToolStripPanelVisible = value;
			BottomToolStripPanelVisible = value;
		}

	}
}
