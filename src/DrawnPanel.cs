/*
 * Implements a side panel that docks to one edge of a host control and holds a single article in a
 * content panel next to a grip. Attach sizes the panel and adds it to its host. The Edge setter
 * lays out the docking of the panel, the grip and the content. Show moves the panel outside its
 * edge and steps it in on a timer, then OnOpened re-docks it and sets Status to Open. Each Status
 * change raises StatusChanged, which a DrawnPanelCollection uses to track its selection. AutoHide
 * switches between sliding and pinned modes, and the panel's sizes and properties are saved and
 * loaded through SaveableHelper.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.ComponentModel;
using System.Diagnostics;

using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// A panel which opens over the screen, and its size changes with animation.
	/// </summary>
	[ToolboxItem(false)]
	[AceObjectImage("Solvelin.Ace.UI.Resources.drawnpanel.png;Ixnelix")]
	public class DrawnPanel : Panel, IIxnelixObject, ISaveable, ICloneable
	{
		/// <summary>
		/// Initializes a new instance of the DrawnPanel class.
		/// </summary>
		public DrawnPanel()
		{
			// The panel starts hidden, which Show relies on, since Show returns at once for a
			// panel that is already visible.
			this.Visible = false;
			this.AllowDrop = true;

			// content panel
			this.m_ContentPanel = new IxnelixSplitterPanel();
			m_ContentPanel.Mode = IxnelixSplitterPanel.PanelMode.DrawnPanel;
			m_ContentPanel.BackColor = SystemColors.ControlLightLight;
			// These handlers tie the panel's Text to the article in the content panel and hide the
			// panel when that article is removed.
			m_ContentPanel.ControlAdded += HandleControlAdded;
			m_ContentPanel.ControlRemoved += HandleControlRemoved;
			this.Controls.Add(m_ContentPanel);

			this.DragLeave += HandleDragLeave;

			// grip panel
			this.m_GripPanel = new GripPanel(this);
			this.Controls.Add(m_GripPanel);
			
            // This must run after both child panels exist, because the Edge setter docks and sizes
            // them and calls the grip's Init. It also applies the initial left-edge layout.
            this.Edge = Edge.Left;
		}

        /// <summary>
        /// Handles the event when the drag operation leaves my control.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not used.</param>
        private void HandleDragLeave(object sender, EventArgs e)
        {
            if (!this.AutoHide)
            {
                return;
            }
        }
        
        /// <summary>
		/// Gets the content panel of the DrawnPanel.
		/// </summary>
		internal IxnelixSplitterPanel ContentPanel
		{
			get
			{
				return this.m_ContentPanel;
			}
		}
        // the panel
        private GripPanel m_GripPanel;
		private IxnelixSplitterPanel m_ContentPanel;
		/// <summary>
		/// Show moves this through Closed, Opening and Open, with OnOpened setting Open, and Hide
		/// returns it to Closed. The setter is private, so only those methods change it.
		/// </summary>
		private DrawnPanelStatus m_Status = DrawnPanelStatus.Closed;
        
        // the animation
        private int m_NumberOfSteps = 5;
		
		/// <summary>
		/// Gets the status of the DrawnPanel.
		/// </summary>
		public DrawnPanelStatus Status
		{
			get
			{
				return this.m_Status;
			}
			private set
			{
				// Raising the event only on a real change keeps DrawnPanelCollection from reacting
				// to repeated assignments of the same status.
				if (m_Status == value)
				{
					return;
				}
				m_Status = value;
				OnStatusChanged();
			}
		}
		
		/// <summary>
		/// Occurs when the status of the FrawnPanel changes.
		/// </summary>
		public event EventHandler StatusChanged;
		
		/// <summary>
		/// Called when the status of the panel changes.
		/// </summary>
		protected void OnStatusChanged()
		{
			if (StatusChanged != null)
			{
				StatusChanged(this, EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Handles the collection changes in the content panel.
		/// </summary>
		/// <param name="sender">Not used.</param>
		/// <param name="e">Not used.</param>
		private void HandleControlRemoved(object sender, ControlEventArgs e)
		{
			// This handler runs after the control has left, so the content panel is expected to be
			// empty here.
			Trace.Assert(this.m_ContentPanel.Controls.Count == 0);
			
			//very important
			IxnelixPage firstPage = IxnelixPage.GetPage(this.m_ContentPanel);
			// When the content panel sits inside a IxnelixPage, the panel takes itself out of that
			// page's DrawnPanelCollection and skips the title reset, the hide and the dirty flag
			// below.
			if (firstPage != null)
			{
				firstPage.DrawnPanelCollection.Remove(this);
				return;
			}
			IxnelixArticle removedArticle = e.Control as IxnelixArticle;
			// With no article left, the title falls back to a fixed localized string.
			Text = Locale.GetString("מאמר ריק");
			if (removedArticle != null)
			{
				// Unsubscribing stops a removed article from still renaming this panel.
				removedArticle.TextChanged -= HandleArticleTextChanged;
			}
			// This calls this class's Hide, which resets AutoHide to true and closes the panel
			// only when its Status is Open.
			this.Hide();

			OnTextChanged(EventArgs.Empty);
			IxnelixGui.Dirty = true;
		}

		/// <summary>
		/// Handles the collection changes in the content panel.
		/// </summary>
		/// <param name="sender">Not used.</param>
		/// <param name="e">Not used.</param>
		private void HandleControlAdded(object sender, ControlEventArgs e)
		{
			IxnelixArticle article = e.Control as IxnelixArticle;
			if (article != null)
			{
				// The panel's title mirrors the article's, and the subscription below keeps them
				// in step when the article is renamed.
				this.Text = article.Text;

				// Inside a drawn panel the article offers a pin button but no maximize or dock
				// buttons.
				article.ShowPin = true;
				article.ShowMaximizeButton = false;
				article.ShowDockButton = false;

				OnTextChanged(EventArgs.Empty);
				article.TextChanged += HandleArticleTextChanged;
				return;
			}
			// Only additions that are not articles mark the document dirty here.
			IxnelixGui.Dirty = true;
		}
		
		/// <summary>
		/// Handles the event in which the article of the drawn panel changed its text.
		/// </summary>
		/// <param name="sender">Not used.</param>
		/// <param name="e">Not used.</param>
		private void HandleArticleTextChanged(object sender, EventArgs e)
		{
			IxnelixArticle article = null;
			if (m_ContentPanel.Controls.Count > 0)
			{
				// The title is read from the first control of the content panel rather than from
				// sender, so it always follows the article currently shown.
				article = m_ContentPanel.Controls[0] as IxnelixArticle;
			}
			
			if (article != null)
			{
				Text = article.Text;
			}
			else
			{ 
				Text = Locale.GetString("מאמר ריק");
			}
			OnTextChanged(EventArgs.Empty);
		}
		
		/// <summary>
		/// Attaches the drawn panel to the given parent.
		/// </summary>
		/// <param name="parent">The control to which the drawn panel will be attached.</param>
		public void Attach(Control parent)
		{
			if (parent == null)
			{
				throw new AceNullParameterException("parent");
			}
			m_Parent = parent;
			int width, height;
			// Before the panel is in a top-level form, the default size comes from the primary
			// screen; otherwise it comes from the parent. A 1000 by 600 parent gives 200 by 120.
			// The default is used and remembered only when no size is stored, and only the
			// dimension across the edge is set.
			if (TopLevelControl == null)
			{
				width = Screen.PrimaryScreen.Bounds.Width / 5;
				height = Screen.PrimaryScreen.Bounds.Height / 5;
            }
            else
            {
                width = parent.Width / 5;
                height = parent.Height / 5;
            }
            switch (this.Edge)
            {
                case Edge.Top:
                    if (PanelHeight == 0)
                    {
                        this.Height = height;
                        m_PanelHeight = this.Height;
                    }
                    else
                    {
                        this.Height = this.PanelHeight;
                    }
                    break;
                case Edge.Bottom:
                    if (PanelHeight == 0)
                    {
                        this.Height = height;
                        m_PanelHeight = this.Height;
                    }
                    else
                    {
                        this.Height = this.PanelHeight;
                    }
                    break;
                case Edge.Left:
                    if (PanelWidth == 0)
                    {
                        this.Width = width;
                        m_PanelWidth = this.Width;
                    }
                    else
                    {
                        this.Width = this.PanelWidth;
                    }
                    break;
                case Edge.Right:
                    if (PanelWidth == 0)
                    {
                        this.Width = width;
                        m_PanelWidth = this.Width;
                    }
                    else
                    {
                        this.Width = this.PanelWidth;
                    }
                    break;
            }
			// Adding the panel to the parent's controls and bringing it to the front puts it above
			// its siblings in z-order, so it overlays them when shown.
			this.m_Parent.Controls.Add(this);
			this.BringToFront();
		}
		
		// The original width of the panel
        private int m_PanelWidth = 0;

        /// <summary>
        /// Gets or sets the original width of the panel.
        /// </summary>
        [GlobalizedCategory("Properties")]
        [DefaultValue(0)]
        [Saveable]
        [GlobalizedDisplayName("רוחב")]
		public int PanelWidth
		{
            get
            {
                return this.m_PanelWidth;
            }
            set
            {
                // Setting the same value does nothing and does not mark the document dirty.
                if (m_PanelWidth == value)
                {
                    return;
                }

                // The stored width is always updated, but it sizes the control only when the panel
                // is docked left or right, where width is the dimension across the edge.
                if (Edge == Edge.Left || Edge == Edge.Right)
                {
                    Width = value;
                }
                m_PanelWidth = value;
                IxnelixGui.Dirty = true;
            }
		}

        // The original height of the panel
        private int m_PanelHeight = 0;

        /// <summary>
        /// Gets or sets the height of the panel.
        /// </summary>
        [GlobalizedCategory("Properties")]
        [DefaultValue(0)]
        [GlobalizedDisplayName("גובה")]
        [Saveable]
        public int PanelHeight
        {
            get
            {
                return this.m_PanelHeight;
            }
            set
            {
                if (m_PanelHeight == value)
                {
                    return;
                }

                // The stored height is always kept, but it sizes the control only for the top and
                // bottom edges, where height is the dimension across the edge.
                if (Edge == Edge.Top || Edge == Edge.Bottom)
                {
                    Height = value;
                }
                m_PanelHeight = value;
                IxnelixGui.Dirty = true;
            }
        }
		
		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			// This returns the same fixed localized text for every panel, whatever its article.
			return Locale.GetString("מאמר נשלף");
		}
		
		/// <summary>
		/// Releases the unmanaged resources used by the DrawnPanel and optionally releases
		/// the managed resources.
		/// </summary>
		/// <param name="disposing">
		/// True to release both managed and unmanaged resources; false to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.m_ContentPanel != null)
				{
					// Detaching the handlers first means that children removed while the content
					// panel is disposed do not run HandleControlRemoved.
					this.m_ContentPanel.ControlAdded -= HandleControlAdded;
					this.m_ContentPanel.ControlRemoved -= HandleControlRemoved;
					this.m_ContentPanel.Dispose();
				}
				this.m_ContentPanel = null;
				// m_Parent is set only by Attach, so a panel that was never attached skips this
				// removal.
				if (this.m_Parent != null)
				{
					this.m_Parent.Controls.Remove(this);
				}
				this.m_Parent = null;
			}

			base.Dispose(disposing);
		}
        /// <summary>
		/// Gets or set the AceArticle.
		/// </summary>
        [Saveable]
		[SaveAsElement]
		public IxnelixArticle AceArticle
		{
			get
			{
				// The getter returns null after disposal, once the content panel is gone.
				if (this.m_ContentPanel == null)
				{
					return null;
				}
				return this.m_ContentPanel.Control as IxnelixArticle;
			}
			set
			{
				if (AceArticle == value)
				{
					return;
				}
				// The content panel receives the value before the null check, so even a null
				// assignment reaches InternalAddArticle.
				this.m_ContentPanel.InternalAddArticle(value);
				if (value == null)
				{
					return;
				}
				value.Dock = DockStyle.Fill;
                this.Text = value.Text;
                value.ShowPin = true;
				// Adding the article to the content panel fires HandleControlAdded, which sets the
				// title and buttons and subscribes to the article's text changes.
				this.m_ContentPanel.Controls.Add(value);
			}
		}
		/// <summary>
		/// called to adjust the size of the panel once it is resized
		/// </summary>
		/// <param name="e">The EventArgs that contains the event data.</param>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize (e);
			// The content panel takes the client size less the grip's thickness across the edge. A
			// 250 pixel wide left panel with a 6 pixel grip leaves 244 for content. The new size
			// is then stored in PanelWidth or PanelHeight, and for the top edge only while the
			// panel is visible.
			switch(this.m_Edge)
			{
				case Edge.Top:
				    m_ContentPanel.Height = this.ClientRectangle.Height - this.m_GripPanel.Height;
				    if (this.Visible)
				    {
				        this.PanelHeight = this.Height;
				    }
                    break;
                case Edge.Bottom:
					m_ContentPanel.Height = this.ClientRectangle.Height - this.m_GripPanel.Height;
					this.PanelHeight = this.Height;
                    break;
                case Edge.Left:
					m_ContentPanel.Width = this.ClientRectangle.Width - this.m_GripPanel.Width;
					this.PanelWidth = this.Width;
					break;
                case Edge.Right:
					m_ContentPanel.Width = this.ClientRectangle.Width - this.m_GripPanel.Width;
					this.PanelWidth = this.Width;
					break;
			}
		}

		// The edge from which the DrawnPanel slides.
		private Edge m_Edge = Edge.Left;
		/// <summary>
		/// Gets or sets the edge from which the DrawnPanel slides.
		/// </summary>
		public Edge Edge
		{
			get
			{
				return this.m_Edge;
			}
			set
			{
				this.m_Edge = value;

				// A stored size of 0 means none has been set. The default is then a third of the
				// parent, for example 300 for a 900 pixel wide parent, or 0 when there is no
				// parent.
				int width = this.m_PanelWidth;
				if (width == 0 && this.Parent != null)
				{
					width = this.Parent.Width / 3;
				}
				int height = this.m_PanelHeight;
				if (height == 0 && this.Parent != null)
				{
					height = this.Parent.Height / 3;
				}
				switch (m_Edge)
				{
                    case Edge.Top:
						this.Dock = DockStyle.Top;
						// The grip docks on the inner side, facing away from the edge, and the
						// content docks toward the edge.
						this.m_GripPanel.Dock = DockStyle.Bottom;
						this.m_ContentPanel.Dock = DockStyle.Top;
				        // The content is sized from the old client size. Setting Height next
				        // triggers OnResize, which sizes the content again for the new height.
				        this.m_ContentPanel.Height = this.ClientRectangle.Height - this.m_GripPanel.Height;
						this.Height = height;
						m_PanelHeight = height;
                        break;
                    case Edge.Bottom:
						this.Dock = DockStyle.Bottom;
						this.m_GripPanel.Dock = DockStyle.Top;
						this.m_ContentPanel.Dock = DockStyle.Bottom;
				        this.m_ContentPanel.Height = this.ClientRectangle.Height - this.m_GripPanel.Height;
						this.Height = height;
						m_PanelHeight = height;
                        break;
                    case Edge.Left:
						this.Dock = DockStyle.Left;
						this.m_GripPanel.Dock = DockStyle.Right;
						this.m_ContentPanel.Dock = DockStyle.Left;
						this.m_ContentPanel.Width = this.ClientRectangle.Width - this.m_GripPanel.Width;
						this.Width = width;
						m_PanelWidth = width;
						break;
                    case Edge.Right:
						this.Dock = DockStyle.Right;
						this.m_GripPanel.Dock = DockStyle.Left;
						this.m_ContentPanel.Dock = DockStyle.Right;
						this.m_ContentPanel.Width = this.ClientRectangle.Width - this.m_GripPanel.Width;
						this.Width = width;
						m_PanelWidth = width;
						break;
				}
                // The grip is re-initialised after every layout change, once its Dock has been set
                // for the new edge.
                this.m_GripPanel.Init();
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether the drawn panel opens horizontally.
		/// </summary>
		private bool Horizontal
		{
			get
			{
				// Top and bottom panels slide vertically, so Show animates their height rather
				// than their width.
				if (this.Edge == Edge.Bottom || this.Edge == Edge.Top)
				{
					return true;
				}
				return false;
			}
		}
		
		/// <summary>
		/// Occurs when the drawn panel is fully opened.
		/// </summary>
		public event EventHandler AfterShow;
		
		/// <summary>
		/// Opens the drawn panel with or without an animation.
		/// </summary>
		/// <param name="direct">True to show directly without an animation, otherwise false.</param>
		public void Show(bool direct)
		{
			// Only a hidden, Closed panel with a parent opens. Calls made while the panel is
			// opening or open are ignored.
			if (this.Visible || this.Parent == null)
			{
				return;
			}
			if (this.Status != DrawnPanelStatus.Closed)
			{
				return;
			}
			this.Status = DrawnPanelStatus.Opening;
			// The shown article is marked active here, and Hide marks it inactive again.
			IxnelixArticle article = this.AceArticle;
            if (article != null)
            {
                article.SetActiveStatus(true);
            }
			// Each case places the panel just outside its edge, at full length along that edge. A
			// left panel 300 pixels wide starts at Left = -300 with the parent's height.
			switch (this.m_Edge)
			{
                case Edge.Top:
                    Width = Parent.Width;
                    this.Top = -Height;
                    this.Left = 0;
                    break;
                case Edge.Bottom:
                    Width = Parent.Width;
                    this.Top = Parent.Height;
                    this.Left = 0;
                    break;
                case Edge.Left:
                    Height = Parent.Height;
                    this.Top = 0;
                    this.Left = -Width;
                    break;
                case Edge.Right:
                    Height = Parent.Height;
                    this.Top = 0;
                    this.Left = Parent.Width;
                    break;
            }
			
			// Undocking lets the Top and Left changes below move the panel, and OnOpened docks it
			// again.
			this.Dock = DockStyle.None;
			try
			{
				// An ObjectDisposedException while showing is ignored, and opening continues.
				this.Visible = true;
			}
			catch (ObjectDisposedException)
			{
			}
			
			// Only the application option decides whether the panel animates; direct is simply
			// passed on to OnOpened.
			if (!IxnelixGui.Application.Options.AnimateDrawnPanelOpening)
			{
				this.OnOpened(direct);
				return;
			}
				    
			// Calculating the incremental width
			int incremental;
			if (Horizontal)
			{
				// Each step is one slice of the size across the edge, using integer division, so
				// 300 / 5 = 60.
				incremental = this.Height / m_NumberOfSteps;
			}
			else
			{
				incremental = this.Width / m_NumberOfSteps;
			}
			
			// A Windows Forms timer ticks on the UI thread, so the tick handler can move the
			// control directly.
			Timer t = new Timer();
			t.Interval = 10;
			// With five steps, count starts at 4, so four ticks move the panel and the fifth
			// disposes the timer and calls OnOpened. A 300 pixel wide left panel moves from -300
			// to -60, and the re-docking in OnOpened then puts it against its edge.
			int count = m_NumberOfSteps - 1;
			t.Tick += delegate(object sender, EventArgs e)
			{
				count--;
				if (count < 0)
				{
					t.Dispose();
                    this.OnOpened(direct);
					return;
				}
				switch (this.m_Edge)
				{
					case Edge.Top:
						this.Top += incremental;
						break;
					case Edge.Bottom:
						this.Top -= incremental;
						break;
					case Edge.Left:
						this.Left += incremental;
						break;
					case Edge.Right:
						this.Left -= incremental;
						break;
				}
			};
			t.Start();
		}
		
		/// <summary>
		/// Called when the drawn panel is fully opened.
		/// </summary>
		/// <param name="direct">The method OnOpened was called from OnShow method with this paramter.</param>
		protected void OnOpened(bool direct)
		{
            // Reassigning Edge reruns its setter, which restores the Dock that Show cleared and
            // applies the stored size.
            this.Edge = this.Edge;
            // Setting Open raises StatusChanged, so an owning collection selects this panel before
            // AfterShow and the application event run.
            this.Status = DrawnPanelStatus.Open;
            if (this.AfterShow != null)
            {
                this.AfterShow(this, EventArgs.Empty);
            }
            this.BringToFront();
            // The application-wide event carries the direct flag that Show received.
            IxnelixGui.OnAceApplicationEvent(AceApplicationEventType.DrawnPanelOpened, this, direct);
		}
		
		// Indicates whether the mouse was at least once on me, after the drawn panel has been shown.
		private bool m_WasDownOnMe = false;

		/// <summary>
		/// Gets or sets a value indicating whether the mouse was at least once on me after 
		/// the drawn panel has been shown.
		/// </summary>
		private bool WasDownOnMe
		{
			get
			{
				return m_WasDownOnMe;
			}
			set
			{
				if (m_WasDownOnMe == value)
				{
					return;
				}
				m_WasDownOnMe = value;
            }
		}
  
		// Indicates whether the DrawnPanel is automatically hidden.
		private bool m_AutoHide = true;
		
		/// <summary>
		/// Gets or sets a value indciating whether the drawn panel is automatically hidden.
		/// </summary>
		[GlobalizedCategory("Properties")]
		[GlobalizedDisplayName("סגור אוטומטית")]
		[DefaultValue(true)]
		public bool AutoHide
		{
			get
			{
				return m_AutoHide;
			}
			set
			{
				if (m_AutoHide == value)
				{
					return;
				}
				// A panel that is not auto-hidden is pinned, and pinning disables the grip.
				m_AutoHide = value;
				this.m_GripPanel.Enabled = value;
				if (this.AceArticle != null)
				{
					this.AceArticle.SetAutoHide(value);
				}

				// When pinned, the mesh's root panel is redocked on the side opposite the edge,
				// with a splitter distance of the mesh's size less the panel's. A 300 pixel wide
				// left panel in a 1200 pixel wide mesh gives Right and 900. Turning auto-hide back
				// on returns the root panel to Fill with 0.
				IxnelixMesh mesh = IxnelixMesh.GetMesh(this.AceArticle);
				if (mesh != null)
				{
					if (value)
					{
						mesh.RedockRootPanel(DockStyle.Fill, 0);
					}
					else
					{
                        int splitterDistance;
                        switch (this.Edge)
						{
                            case Edge.Left:
                                splitterDistance = mesh.ClientSize.Width - Width;
                                mesh.RedockRootPanel(DockStyle.Right, splitterDistance);
								break;
							case Edge.Right:
								splitterDistance = mesh.ClientSize.Width - Width;
                                mesh.RedockRootPanel(DockStyle.Left, splitterDistance);
								break;
                            case Edge.Top:
                                splitterDistance = mesh.ClientSize.Height - Height;
                                mesh.RedockRootPanel(DockStyle.Bottom, splitterDistance);
                                break;
							case Edge.Bottom:
								splitterDistance = mesh.ClientSize.Height - Height;
                                mesh.RedockRootPanel(DockStyle.Top, splitterDistance);
                                break;
						}
                    }
                }

				IxnelixGui.Dirty = true;
				OnPropertyChanged();
			}
		}
		
		/// <summary>
		/// Called when a property of the drawn panel changes.
		/// </summary>
		protected void OnPropertyChanged()
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, EventArgs.Empty);
			}
		}
		
        #region Caption

        /// <summary>
        /// Gets or sets a user-friendly name for editing in the Properties window
        /// </summary>
        public string Caption
        {
            get
            {
                return "פאנל נשלף";
            }
            set
            {
            }
        }

        #endregion Caption

		/// <summary>
		/// Occurs just after The drawn panel is closed.
		/// </summary>
		public event EventHandler AfterHide;
		
		/// <summary>
		/// Hides the drawn pane without an animation.
		/// </summary>
        public void Hide()
        {
            // This method hides the non-virtual Control.Hide by name, so calls made through a
            // Control reference run the base method instead. AutoHide is reset to true before the
            // status check, so a panel that is still opening is unpinned but stays visible.
            if (!this.Visible || this.Parent == null)
            {
                return;
            }
            this.AutoHide = true;
            if (this.Status != DrawnPanelStatus.Open)
            {
                return;
            }
            this.Visible = false;
            if (this.m_ContentPanel.Controls.Count > 0)
            {
                IxnelixArticle article = this.m_ContentPanel.Controls[0] as IxnelixArticle;
                if (article != null)
                {
                    article.SetActiveStatus(false);
                }
            }
            // Returning to Closed lets Show open the panel again.
            this.Status = DrawnPanelStatus.Closed;
            if (AfterHide != null)
            {
                AfterHide(this, EventArgs.Empty);
            }
        }

		/// <summary>
		/// Gets the drawn panel of the given control.
		/// </summary>
		/// <param name="c">The control to get the drawn panel of.</param>
		/// <returns>The DrawnPanel of the given control.</returns>
		public static DrawnPanel GetDrawnPanel(Control c)
		{
            // The lookup is delegated to Window.GetParent with DrawnPanel as the type.
            return Window.GetParent<DrawnPanel>(c);
		}

        #region IIxnelixObject Members

        // the parent of the DrawnPanel
        private Control m_Parent;
        private string m_Id;

        /// <summary>
        /// Gets a runtime-only identifier of the object.
        /// </summary>
        public string Id
        {
            get
            {
                if (string.IsNullOrEmpty(m_Id))
                {
                    // The Id is built on first use from the type name and the instance's hash
                    // code, so it identifies the panel only during one run.
                    m_Id = string.Format("{0}.{1}", this.GetType().FullName, this.GetHashCode());
                }
                return m_Id;
            }
            protected internal set
            {
                m_Id = value;
            }
        }

        /// <summary>
        /// Occurs when a property of the object is changed.
        /// </summary>
        public event EventHandler PropertyChanged;

        /// <summary>
        /// Gets the commands this object supports.
        /// </summary>
        /// <param name="caller">Not used.</param>
        /// <returns>A list of commands this object supports.</returns>
        public List<ICommand> GetCurrentCommands(object caller)
        {
            // We can do nothing with this object.
            return null;
        }

        #endregion

        #region ISaveable Members

        /// <summary>
        /// gets a value indicating whether we should/should not be saved
        /// </summary>
        public bool DoSave
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// creates the xml of this object
        /// </summary>
        /// <param name="doc">The XmlDocument used to create XmlElements.</param>
        /// <param name="saveableOption">Indicates whether the element will be saved with a reference or the same element will remain. See SaveableOption enumeration.
        ///			The default option is SaveableOption.SameElementID</param>
        /// <returns>The created XmlElement.</returns>
        public XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption)
        {
            SaveableHelper helper = new SaveableHelper(this);
            // Id is added to the helper's WhiteList. Serializing fires before the element is
            // built, so handlers can update state before it is written.
            helper.WhiteList.Add("Id");
            if (Serializing != null)
            {
                Serializing(this, EventArgs.Empty);
            }
            return helper.GetXmlElement(doc);
        }
        /// <summary>
        /// creates the xml of this object
        /// </summary>
        /// <param name="doc">The XmlDocument used to create XmlElements.</param>
        /// <returns>The created XmlElement.</returns>
        public XmlElement GetXmlElement(XmlDocument doc)
        {
            // This overload uses SaveableOption.Default.
            return GetXmlElement(doc, SaveableOption.Default);
        }

        /// <summary>
        /// Occurs when the object is serializing
        /// </summary>
        public event EventHandler Serializing;

        /// <summary>
        /// loads this object from the given xml element
        /// </summary>
        /// <param name="xmlElement">The element to load from.</param>
        public void LoadFromElement(XmlElement xmlElement)
        {
            SaveableHelper helper = new SaveableHelper(this);
            // The properties are read back from the element by the same helper type used for
            // saving.
            helper.LoadProperties(xmlElement);
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Performs a deep copy on this object and returns an exact clone.
        /// </summary>
        /// <returns>An exact clone of this object.</returns>
        public object Clone()
        {
            // The copy is produced by IxnelixObject.DeepCopy.
            return IxnelixObject.DeepCopy(this);
        }

        #endregion ICloneable Members
    }
}
