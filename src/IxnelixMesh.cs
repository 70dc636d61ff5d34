/*
 * Hosts a workspace panel that holds a tree of splitter panels under one root splitter plus any
 * number of floating frame windows, and keeps track of which panel and article are active. Mouse
 * clicks reach it two ways: through WndProc's parent-notify message, which activates the article
 * under the pointer, and through HandleMouseDown, which also performs a split while a splitting
 * mode is on. Adding or removing child controls, in the mesh or in the root splitter, hides or
 * shows a centered info link and refreshes each article's maximize button. The mode, the active
 * panel and the list of frame windows are shared state used by the splitting, tiling, cloning and
 * save/load paths. Close must run before the mesh is dropped, because the constructor subscribes
 * to application-wide events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Xml;
using Aoc;

using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// Not shown in the toolbox; saved as its own element through the ISaveable members further
	/// down.
	/// </summary>
	[AceObjectImage("Solvelin.Ace.UI.Resources.mesh.png;Ixnelix")]
	[ToolboxItem(false)]
	[SaveAsElement]
	public class IxnelixMesh : Panel, IIxnelixObject, ISaveable, ICloneable
	{
		#region Private & Protected Consts & Fields

		/// <summary>
		/// A child window sends this message to its parent when it is clicked; WndProc uses it to
		/// learn about clicks on child controls.
		/// </summary>
		private const int WM_PARENTNOTIFY = 0x210;
		private const int WM_LBUTTONDOWN = 0x201;
		/// <summary>
		/// Position of the first floating frame window in a cascade; OpenNewFrameWindow also
		/// returns to it after wrapping.
		/// </summary>
		private const int InitialWindowLeft = 350;
		private const int InitialWindowTop = 30;
		/// <summary>
		/// Offset added to both coordinates for each next frame window, e.g. 350,30 then 398,78
		/// then 446,126.
		/// </summary>
		private const int CascadeDelta = 48;

		/// <summary>
		/// Static, so every mesh shares these cursors; ApplySkin reloads them each time the skin
		/// changes.
		/// </summary>
		private static Cursor m_SplitVertically;
		private static Cursor m_SplitHorizontally;

		private ICommand startHorizontalSplittingCommand;
		private ICommand startVerticalSplittingCommand;
		private ICommand openFrameWindowCommand;
		private ICommand tileFrameWindowsCommand;
		private ICommand cascadeFrameWindowsCommand;
		private ICommand transformSplittersCommand;
		private AceSimpleCommand m_NewIxnelixControlCommand;

		private LinkLabel m_InfoLink;
		/// <summary>
		/// Position for the next new frame window; OpenNewFrameWindow moves it on and wraps it.
		/// </summary>
		private int m_LastLeft = InitialWindowLeft;
		private int m_LastTop = InitialWindowTop;
		/// <summary>
		/// Normal, or which split is made on the next left click; the Mode property drives the
		/// cursor and the overlay panels.
		/// </summary>
		private MeshMode m_Mode;
		/// <summary>
		/// Null after TransformSplitters, so members that use it check for null first.
		/// </summary>
		private MultiSplitter m_RootPanel;
		private String m_Id;
		private IxnelixSplitterPanel m_ActivePanel;
		/// <summary>
		/// The last active article that is not inside a drawn panel; SetHotArticle decides when it
		/// changes.
		/// </summary>
		private IxnelixArticle m_HotArticle;

		/// <summary>
		/// Overwritten with a new list each time the AceFrameWinCollection getter runs, so it only
		/// holds what the last read saw.
		/// </summary>
		private IxnelixFrameWinCollection m_AceFrameWinCollection = new IxnelixFrameWinCollection();
		#endregion

		#region C'Tors and finalizers

		public IxnelixMesh()
			: this(null)
		{
		}

		/// <summary>
		/// Accepts an already built splitter (from Clone) or creates an empty one when sp is null.
		/// </summary>
		internal IxnelixMesh(MultiSplitter sp)
		{
			SetStyle(ControlStyles.ContainerControl
				| ControlStyles.UserPaint
				| ControlStyles.ResizeRedraw
				| ControlStyles.AllPaintingInWmPaint
				| ControlStyles.OptimizedDoubleBuffer, true);
			BorderStyle = BorderStyle.None;
			// Starts at the size of the primary screen's working area until docking or layout
			// resizes it.
			Size = Screen.PrimaryScreen.WorkingArea.Size;
			m_RootPanel = sp ?? new MultiSplitter();
			// Three pixels of padding on every side of the root splitter, which fills the mesh.
			m_RootPanel.DockPadding.All = 3;
			m_RootPanel.Location = new Point(0, 0);
			m_RootPanel.Dock = DockStyle.Fill;
			m_RootPanel.DisplayBackText = false;
			Controls.Add(m_RootPanel);
			// These static and application-wide subscriptions keep the mesh referenced until Close
			// removes them.
			InterceptKeys.EscapeKeyDown += InterceptKeys_EscapeKeyDown;
			IxnelixGui.Application.AceApplicationEvent += new AceApplicationEventHandler(Application_AceApplicationEvent);
			IxnelixGui.Application.CurrentSkinChanged += new SkinEventHandler(HandleCurrentSkinChanged);
			ApplySkin();
			MouseDown += new MouseEventHandler(HandleMouseDown);
			Refresh();
			ContextMenuStrip = new ContextMenuStripExt();
			// Shows the info link at once; OnControlAdded hides it when the first panel content or
			// frame window appears.
			AddLinkLabel(IxnelixGui.SplitterPanelInfoText);
			// Listens to both its own child list (frame windows) and the root splitter's child
			// list, since content can arrive in either.
			ControlRemoved += IxnelixMesh_ControlRemoved;
			ControlAdded += IxnelixMesh_ControlAdded;
			m_RootPanel.ControlAdded += m_RootPanel_ControlAdded;
			m_RootPanel.ControlRemoved += m_RootPanel_ControlRemoved;
		}

		/// <summary>
		/// Escape cancels any splitting mode in progress.
		/// </summary>
		void InterceptKeys_EscapeKeyDown(object sender, EventArgs e)
		{
			Mode = MeshMode.Normal;
		}

		/// <summary>
		/// Returns the link only while it is displayed; a link that exists but has been taken out
		/// of Controls gives null.
		/// </summary>
		internal LinkLabel GetInfoLinkLabel()
		{
			if (m_InfoLink != null && Controls.Contains(m_InfoLink))
			{
				return m_InfoLink;
			}
			return null;
		}

		/// <summary>
		/// Takes a point in this mesh's client coordinates. A frame window under the point is
		/// raised and its article is used; otherwise the root splitter finds the panel at the
		/// point. The article found is activated and its panel becomes ActivePanel; a click on an
		/// empty area does nothing.
		/// </summary>
		private void ProcessParentNotifyMessage(Point p)
		{
			Control c = GetChildAtPoint(p);

			if (c == null) return;

			IxnelixArticle IxnelixArticle = null;

			IxnelixFrameWin AceFrameWin = c as IxnelixFrameWin;
			if (AceFrameWin != null)
			{
				IxnelixArticle = AceFrameWin.IxnelixSplitterPanel.Control as IxnelixArticle;
				AceFrameWin.BringToFrontGently();
			}
			else
			{
				MultiSplitter Splitter = c as MultiSplitter;
				if (Splitter != null)
				{
					IxnelixSplitterPanel AcePanel = Splitter.IxnelixSplitterPanelAtPoint(p);
					if (AcePanel != null)
					{
						IxnelixArticle = AcePanel.Control as IxnelixArticle;
					}
				}
			}
			if (IxnelixArticle != null)
			{
				IxnelixSplitterPanel pn = IxnelixSplitterPanel.GetIxnelixSplitterPanel(IxnelixArticle);
				IxnelixArticle.Activate();
				ActivePanel = pn;
			}
		}


		/// <summary>
		/// Reacts to a left button press on any child window before normal processing, so the
		/// article under the pointer is activated even when the child handles the click itself.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_PARENTNOTIFY && m.WParam == (IntPtr)WM_LBUTTONDOWN)
			{
				Int32 x, y;

				IntPtr l = m.LParam;
				// The low 16 bits of LParam hold x and the high 16 bits hold y; e.g. LParam
				// 0x00C80064 gives x = 100, y = 200.
				x = l.ToInt32() & 0xFFFF;
				y = (int)(((long)(m.LParam.ToInt32()) & 0xFFFF0000) >> 16);

				ProcessParentNotifyMessage(new Point(x, y));
			}
			// Always passes the message on, so normal handling is not replaced.
			base.WndProc(ref m);
		}


		/// <summary>
		/// True when there is at least one floating frame window or when the splitter panels hold
		/// content.
		/// </summary>
		internal bool AnyAceControl
		{
			get
			{
				foreach (Control ctrl in Controls)
				{
					if (ctrl is IxnelixFrameWin)
					{
						return true;
					}
				}
				return AnyControlInSplitterPanel;
			}
		}

		internal bool AnyControlInSplitterPanel
		{
			get
			{
				if (m_RootPanel == null || m_RootPanel.IxnelixPanelCollection == null) return false;
				// Several panels mean the root has been split; a single panel counts only when it
				// is not empty.
				return m_RootPanel.IxnelixPanelCollection.Count > 1 || ((m_RootPanel.IxnelixPanelCollection.Count == 1) && (!(m_RootPanel.IxnelixPanelCollection[0].Status == IxnelixSplitterPanel.PanelStatus.Empty)));
			}
		}

		/// <summary>
		/// Hides the info link once there is content and recomputes each article's maximize button,
		/// since a new window or panel changes what may be maximized.
		/// </summary>
		private void OnControlAdded()
		{
			if (AnyAceControl && m_InfoLink != null)
			{
				Controls.Remove(m_InfoLink);
			}
			SetArticlesMaximizeDockEnabled();
		}

		private void OnControlRemoved()
		{
			// Brings the info link back when the last content or frame window has gone.
			if (!AnyAceControl)
			{
				AddLinkLabel(IxnelixGui.SplitterPanelInfoText);
			}

			SetArticlesMaximizeDockEnabled();
		}

		void m_RootPanel_ControlAdded(object sender, ControlEventArgs e)
		{
			OnControlAdded();
		}

		void m_RootPanel_ControlRemoved(object sender, ControlEventArgs e)
		{
			OnControlRemoved();
		}

		void IxnelixMesh_ControlAdded(object sender, ControlEventArgs e)
		{
			OnControlAdded();
		}

		/// <summary>
		/// Only frame windows matter here: the removed window leaves the cached list before the
		/// shared refresh runs.
		/// </summary>
		void IxnelixMesh_ControlRemoved(object sender, ControlEventArgs e)
		{
			IxnelixFrameWin AceFrameWin = e.Control as IxnelixFrameWin;
			if (AceFrameWin == null) return;

			if (m_AceFrameWinCollection != null &&
				m_AceFrameWinCollection.Contains(AceFrameWin))
			{
				m_AceFrameWinCollection.Remove(AceFrameWin);
			}

			OnControlRemoved();
		}
		/// <summary>
		/// Application-wide event; it is ignored unless the article it names sits inside this mesh.
		/// </summary>
		private void Application_AceApplicationEvent(object sender, AceApplicationEventArgs e)
		{
			IxnelixArticle sp = e.EventData1 as IxnelixArticle;

			if (sp == null || IxnelixMesh.GetMesh(sp) != this) return;

			switch (e.EventType)
			{
				case AceApplicationEventType.ControlAddedToArticle:
					OnControlAdded();
					break;

				case AceApplicationEventType.ControlRemovedFromArticle:
					OnControlRemoved();
					break;
			}
		}

		#endregion

		#region Public Functions


		/// <summary>
		/// Raises the first open drawn panel in z-order so it stays above frame windows that were
		/// just brought to front; only one is raised.
		/// </summary>
		public void AssureZOrder()
		{
			DrawnPanel pn;
			foreach (Control ctrl in Controls)
			{
				pn = ctrl as DrawnPanel;
				if (pn != null && pn.Status == DrawnPanelStatus.Open)
				{
					pn.BringToFront();
					break;
				}
			}
		}

		/// <summary>
		/// Creates the link once and reuses it after that; colors, font and text are reapplied on
		/// each call so a skin change takes effect.
		/// </summary>
		internal void AddLinkLabel(string text)
		{
			if (m_InfoLink == null)
			{
				m_InfoLink = new LinkLabel { LinkBehavior = LinkBehavior.AlwaysUnderline, AutoSize = true, RightToLeft = RightToLeft.No, Size = new Size(100, 13) };
				m_InfoLink.LinkClicked += m_InfoLink_LinkClicked;
			}

			m_InfoLink.Font = SystemFonts.StatusFont;
			m_InfoLink.BackColor = IxnelixGui.Application.GetDrawStyle("SplitterPanel").BackColor;
			m_InfoLink.LinkColor = IxnelixGui.Application.GetDrawStyle("SplitterPanel").ForeColor;
			m_InfoLink.Text = text;
			// Centers the link, e.g. a 1200 x 800 mesh and a 100 x 13 link gives location 550,
			// 393.
			int left = (Width - m_InfoLink.Width) / 2;
			int top = (Height - m_InfoLink.Height) / 2;
			m_InfoLink.Location = new Point(left, top);

			if (!Controls.Contains(m_InfoLink))
			{
				Controls.Add(m_InfoLink);
				// Index 0 is the front of the z-order, so the link is drawn above the root
				// splitter.
				Controls.SetChildIndex(m_InfoLink, 0);
			}
		}

		void m_InfoLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			OpenNewFrameWindow();
		}

		/// <summary>
		/// Keeps the link centered while the mesh is resized.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			if (m_InfoLink != null && Controls.Contains(m_InfoLink))
			{
				m_InfoLink.Location = new Point((Width - m_InfoLink.Width) / 2, (Height - m_InfoLink.Height) / 2);
			}
		}

		/// <summary>
		/// Static, so the caption set for single-notebook applications in CreateCommands holds for
		/// every mesh afterwards.
		/// </summary>
		internal static string NewFrameWindowCaption = "הוסף חלון צף";
		/// <summary>
		/// Checking this property has a side effect: when the limit is reached it shows a message
		/// box (if the mesh sits in a notebook) before returning false. A limit of 0 blocks every
		/// frame window and gets its own message.
		/// </summary>
		public bool IsFrameWindowsAllowed
		{
			get
			{
				int n = AceFrameWinCollection.Count;
				int maxFrameWindows = IxnelixGui.Application.Options.MaxFrameWindows;
				if (n >= maxFrameWindows)
				{
					string msg = " לא ניתן לפתוח יותר מ";
					msg += " " + maxFrameWindows.ToString() + "  חלונות צפים";
					if (maxFrameWindows == 0)
					{
						msg = "לא ניתן לפתוח חלונות צפים";
					}

					IxnelixNotebook Notebook_ = IxnelixNotebook.GetWindow(this);
					if (Notebook_ != null)
					{
						AceMessageBox.Show((IWin32Window)Notebook_, "הודעת מערכת", msg);
					}
					return false;
				}
				return true;
			}
		}


		public static Cursor GetCursor(bool horiz)
		{
			return horiz ? m_SplitHorizontally : m_SplitVertically;
		}


		#endregion

		#region Private Functions

		private void HandleCurrentSkinChanged(object sender, EventArgs e)
		{
			ApplySkin();
		}


		/// <summary>
		/// Called from the constructor and on every skin change; the images and commands are
		/// rebuilt, so old command objects are replaced.
		/// </summary>
		private void ApplySkin()
		{
			m_SplitVertically = Util.ImageLoader.LoadCursor("__CutVertically.cur");
			m_SplitHorizontally = Util.ImageLoader.LoadCursor("__CutHorizontally.cur");
			CreateCommands();
		}

		private void CreateCommands()
		{
			m_NewIxnelixControlCommand = new AceSimpleCommand("חדש", Util.ImageLoader.Load("Solvelin.Ace.UI.Resources.new.png;Ixnelix"));
			startHorizontalSplittingCommand = new AceSimpleCommand("חתוך אפקית", Util.ImageLoader.Load("Solvelin.Ace.UI.Resources.cuthorizontally.png;Ixnelix"), this, "StartHorizontalSplitting");
			startVerticalSplittingCommand = new AceSimpleCommand("חתוך אנכית", Util.ImageLoader.Load("Solvelin.Ace.UI.Resources.cutvertically.png;Ixnelix"), this, "StartVerticalSplitting");
			// With a single notebook the tile command is created too and captions change;
			// otherwise tileFrameWindowsCommand stays null and GetCurrentCommands leaves it out.
			bool SingleArticle = IxnelixGui.Application.MaxAllowedNotebooks == 1;
			if (SingleArticle)
			{
				NewFrameWindowCaption = "הוסף חלון";
			}

			openFrameWindowCommand = new AceSimpleCommand(NewFrameWindowCaption, Util.ImageLoader.Load("Solvelin.Ace.UI.Resources.openframe.png;Ixnelix"), this, "OpenNewFrameWindow");
			transformSplittersCommand = new AceSimpleCommand("הפוך לחלונות צפים", Util.ImageLoader.Load("Solvelin.Ace.UI.Resources.windows.png;Ixnelix"), this, "TransformSplitters");
			if (SingleArticle)
			{
				tileFrameWindowsCommand = new AceSimpleCommand("סדר חלונות", Util.ImageLoader.Load("Solvelin.Ace.UI.Resources.TileWindowsHorizontal.png;Ixnelix"), this, "TileFrameWindows", new object[] { TileDirection.Horizontal });
				cascadeFrameWindowsCommand = new AceSimpleCommand("מדרג חלונות", Util.ImageLoader.Load("Solvelin.Ace.UI.Resources.controls.png;Ixnelix"), this, "ArrangeFrameWindows");
			}
			else
			{
				cascadeFrameWindowsCommand = new AceSimpleCommand("מדרג חלונות צפים", Util.ImageLoader.Load("Solvelin.Ace.UI.Resources.controls.png;Ixnelix"), this, "ArrangeFrameWindows");
			}
		}

		/// <summary>
		/// width is a height for Top or Bottom docking and a width for Left or Right; any other
		/// dock style leaves the root as it is.
		/// </summary>
		internal void RedockRootPanel(DockStyle dockStyle, int width)
		{
			if (m_RootPanel == null) return;

			if (dockStyle == DockStyle.Fill)
			{
				m_RootPanel.Dock = DockStyle.Fill;
				return;
			}
			else if (dockStyle == DockStyle.Top || dockStyle == DockStyle.Bottom)
			{
				m_RootPanel.Height = width;
				m_RootPanel.Dock = dockStyle;
				return;
			}
			else if (dockStyle == DockStyle.Left || dockStyle == DockStyle.Right)
			{
				m_RootPanel.Width = width;
				m_RootPanel.Dock = dockStyle;
			}
		}

		/// <summary>
		/// Left button only. The panel under the pointer becomes active in any mode; while
		/// splitting, the same click cuts that panel at the pointer. Holding Shift keeps the
		/// splitting mode on for further cuts.
		/// </summary>
		private void HandleMouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left) return;

			Point pt = PointToClient(Control.MousePosition);
			IxnelixSplitterPanel pn = IxnelixSplitterPanelAtPoint(pt);
			if (pn != null)
			{
				ActivePanel = pn;
			}

			if (Mode == MeshMode.Normal) return;

			if (pn == null) return;
			
			// SplitAtPoint expects the point in the panel's own coordinates.
			pt = MouseLocation.Translate(this, pn, pt);
			Rectangle rc = pn.Bounds;
			pn.SplitAtPoint(pt, Mode == MeshMode.SplittingVertically ? Orientation.Vertical : Orientation.Horizontal);
			if ((Control.ModifierKeys & Keys.Shift) != 0) return;
			Mode = MeshMode.Normal;
		}

		/// <summary>
		/// Walks Controls in z-order, front first, so the topmost open drawn panel or frame window
		/// under the point wins; only when none matches is the root splitter asked. Points are
		/// compared in screen coordinates because the candidates have different parents.
		/// </summary>
		public IxnelixSplitterPanel IxnelixSplitterPanelAtPoint(Point pt)
		{
			Point ptScreen = PointToScreen(pt);
			foreach (Control ctrl in Controls)
			{
				DrawnPanel pn = ctrl as DrawnPanel;
				if (pn != null && pn.Status == DrawnPanelStatus.Open)
				{
					Rectangle r = new Rectangle(pn.Location, pn.Size);
					Rectangle rectScreen = RectangleToScreen(r);
					if (!rectScreen.Contains(ptScreen)) continue;
					return pn.ContentPanel;
				}
				if (ctrl is IxnelixFrameWin)
				{
					IxnelixFrameWin AceFw = (IxnelixFrameWin)ctrl;
					IxnelixSplitterPanel AcePn = AceFw.IxnelixSplitterPanel;
					if (AcePn != null)
					{
						if (AcePn.RectangleToScreen(AcePn.ClientRectangle).Contains(ptScreen))
						{
							return AcePn;
						}
					}
				}
			}


			if (m_RootPanel != null)
			{
				return m_RootPanel.IxnelixSplitterPanelAtPoint(MouseLocation.Translate(this, m_RootPanel, pt));
			}
			return null;
		}


		/// <summary>
		/// A see-through overlay: WS_EX_TRANSPARENT plus an empty background paint lets the control
		/// beneath show while the overlay takes the mouse input.
		/// </summary>
		private class TransparentPanel : Panel
		{
			protected override CreateParams CreateParams
			{
				get
				{
					CreateParams cp = base.CreateParams;
					cp.ExStyle |= 0x20; //WS_EX_TRANSPARENT
					return cp;
				}
			}

			protected override void OnPaintBackground(PaintEventArgs e)
			{
			}
		}

		/// <summary>
		/// Removes only the first overlay found inside ctrl.
		/// </summary>
		private void RemoveTransparentPanel(Control ctrl)
		{
			if (ctrl == null) return;
			TransparentPanel pn = null;
			foreach (Control c in ctrl.Controls)
			{
				if (c is TransparentPanel)
				{
					pn = c as TransparentPanel;
					break;
				}
			}
			if (pn == null) return;

			ctrl.Controls.Remove(pn);
		}

		private void SetTransparentPanel(Control ctrl)
		{
			if (ctrl == null) return;
			TransparentPanel pn = new TransparentPanel { Dock = DockStyle.Fill };
			// Sends the overlay's mouse events on to this mesh, so a click on an overlaid control
			// can still cut its panel.
			new MouseEventsDispatcher(pn, this, MouseEventsDispatcher.Events.All);
			ctrl.Controls.Add(pn);
			pn.BringToFront();
		}


		/// <summary>
		/// For each article whose current control carries GlassPanelAttribute, any old overlay is
		/// removed first so repeated mode changes never stack overlays, and a new one is added only
		/// while a splitting mode is on.
		/// </summary>
		private void DoTransparentPanels()
		{
			if(RootPanel == null) return;

			foreach (IxnelixSplitterPanel pn in RootPanel)
			{
				if (pn.Status == IxnelixSplitterPanel.PanelStatus.ContainsControl)
				{
					IxnelixArticle AcePanel = pn.Control as IxnelixArticle;
					if (AcePanel != null)
					{
						IxnelixControlView cv = AcePanel.CurrentControlView;
						if (cv != null)
						{
							IIxnelixControl mzictrl = cv.IxnelixControl;
							if (mzictrl != null)
							{
								Attribute a = Util.Reflection.GetAttribute(typeof(GlassPanelAttribute), mzictrl.GetType());
								if (a != null)
								{
									RemoveTransparentPanel(mzictrl as Control);
									if (m_Mode != MeshMode.Normal)
									{
										SetTransparentPanel(mzictrl as Control);
									}
								}
							}
						}

					}
				}
			}
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// Same cursor choice as the Mode setter, for callers that need the cursor reapplied
		/// without changing the mode.
		/// </summary>
		public void RefreshCursor()
		{
			switch (m_Mode)
			{
				case MeshMode.SplittingVertically:
					Cursor = m_SplitVertically;
					break;
				case MeshMode.SplittingHorizontally:
					Cursor = m_SplitHorizontally;
					break;
				default:
					Cursor = Cursors.Default;
					break;
			}
		}


		public MeshMode Mode
		{
			get
			{
				return m_Mode;
			}
			// Does nothing when the value is unchanged. Returning to Normal also ends split mode
			// on the root splitter, and every change updates the overlays on glass-panel controls.
			set
			{
				if (m_Mode != value)
				{
					m_Mode = value;
					switch (m_Mode)
					{
						case MeshMode.SplittingVertically:
							Cursor = m_SplitVertically;
							break;
						case MeshMode.SplittingHorizontally:
							Cursor = m_SplitHorizontally;
							break;
						default:
							Cursor = Cursors.Default;
							if (RootPanel != null)
								RootPanel.EndSplitMode();
							break;
					}
					DoTransparentPanels();
				}
			}
		}

		/// <summary>
		/// Mode is set before the root is told, and true here selects the horizontal split on the
		/// root.
		/// </summary>
		public void StartHorizontalSplitting()
		{
			Mode = MeshMode.SplittingHorizontally;
			if (RootPanel != null)
			{
				RootPanel.SetSplitMode(true);
			}
		}

		public void StartVerticalSplitting()
		{
			Mode = MeshMode.SplittingVertically;
			if (RootPanel != null)
			{
				RootPanel.SetSplitMode(false);
			}
		}

		/// <summary>
		/// Each new window starts one step below and to the right of the previous one, e.g. 350,30
		/// then 398,78. The next position goes back to the start on an axis where the window would
		/// pass the mesh's edge, and fully resets when no frame windows are open.
		/// </summary>
		public void OpenNewFrameWindow()
		{
			if (!IsFrameWindowsAllowed) return;

			IxnelixFrameWin AceFw = new IxnelixFrameWin();
			if (AceFrameWinCollection.Count == 0)
			{
				m_LastLeft = InitialWindowLeft;
				m_LastTop = InitialWindowTop;
			}
			AceFw.Left = m_LastLeft;
			AceFw.Top = m_LastTop;
			m_LastLeft += CascadeDelta;
			m_LastTop += CascadeDelta;
			if (m_LastLeft + AceFw.Width > Width)
				m_LastLeft = InitialWindowLeft;
			if (m_LastTop + AceFw.Height > Height)
				m_LastTop = InitialWindowTop;

			Controls.Add(AceFw);
			IIxnelixControl AceControl = IxnelixArticle.NewControlsControl;
			// A fresh frame starts with a new control supplied by IxnelixArticle.
			AceFw.IxnelixSplitterPanel.InternalAddControl(AceControl);
			AceFw.BringToFront();
			// Keeps an open drawn panel above the new window.
			AssureZOrder();
		}

		/// <summary>
		/// Cascades the windows down and to the left. Right edges start at five sixths of the width
		/// and move 50 px left per window, tops move 50 px down; e.g. width 1200 puts the first
		/// right edge at 950 with top 50, the next at 900 with top 100.
		/// </summary>
		public void ArrangeFrameWindows()
		{
			if (HasMaximizedWindow())
			{
				IxnelixGui.RestoreMaximizedIxnelixControl();
			}
			int cp = 0;
			int ip = Width * 5 / 6;
			m_AceFrameWinCollection = AceFrameWinCollection;
			// Walks from the back of the z-order to the front, so the window that was frontmost is
			// raised last and stays on top.
			for (int n = m_AceFrameWinCollection.Count - 1; n >= 0; n--)
			{
				IxnelixFrameWin AceFw = m_AceFrameWinCollection[n];
				cp += 50;
				ip -= 50;
				// Restarts the right edge near the right border once it would fall within 300 px
				// of the left border, and the top at 0 once it nears the bottom.
				if (ip - 300 < 0)
					ip = Width - 50;
				if (cp + 50 > Height)
					cp = 0;
				AceFw.Location = new Point(ip - AceFw.Width, cp);
				AceFw.BringToFront();
			}
			AssureZOrder();
		}

		/// <summary>
		/// Asks for confirmation first, since windows are moved and resized. Bottom windows are
		/// laid full width along the lower edge, middle windows are tiled in the space above them,
		/// and on-top windows are tiled 80 px inside that space with their own sizes kept.
		/// </summary>
		public void TileFrameWindows(TileDirection direction)
		{
			if (AceMessageBox.Show(AceMessageBoxButtons.YesNo, AceMessageBoxResult.No,
				Locale.GetString("סידור חלונות"),
				Locale.GetString("שים לב! סידור החלונות ישנה את מקומם וגודלם.\nהאם אתה בטוח שברצונך לבצע סידור מחדש?")) != AceMessageBoxResult.Yes)
			{
				return;
			}

			if (HasMaximizedWindow())
			{
				IxnelixGui.RestoreMaximizedIxnelixControl();
			}

			IxnelixFrameWinCollection WinsOnBottom = new IxnelixFrameWinCollection();
			IxnelixFrameWinCollection WinsOnTop = new IxnelixFrameWinCollection();
			IxnelixFrameWinCollection WinsOnMiddle = new IxnelixFrameWinCollection();

			m_AceFrameWinCollection = AceFrameWinCollection;
			for (int i = 0; i < m_AceFrameWinCollection.Count; i++)
			{
				IxnelixFrameWin Win = m_AceFrameWinCollection[i];
				if (Win != null)
				{
					switch (Win.TilePosition)
					{
						case (FrameWinTilePos.Bottom):
							WinsOnBottom.Add(Win);
							break;

						case (FrameWinTilePos.OnTop):
							WinsOnTop.Add(Win);
							break;

						default:
							WinsOnMiddle.Add(Win);
							break;
					}
				}
			}

			// Height allowed for bottom windows: a quarter of the client height, kept between 40
			// and 250; e.g. 800 px high gives 200.
			int nTileHeight = ClientSize.Height / 4;
			if (nTileHeight < 40) nTileHeight = 40;
			if (nTileHeight > 250) nTileHeight = 250;

			int nBottom = ClientRectangle.Bottom;
			for (int i = 0; i < WinsOnBottom.Count; i++)
			{
				int top = nBottom - WinsOnBottom[i].Height;
				// A bottom window taller than the allowed height is moved down to start that
				// height above the bottom; e.g. client 800, height 300: top 500 becomes 600. Its
				// height itself is not changed.
				if (ClientRectangle.Height - top > nTileHeight)
					top = ClientRectangle.Height - nTileHeight;
				int left = 0;
				int width = ClientRectangle.Width;
				WinsOnBottom[i].Left = left;
				WinsOnBottom[i].Top = top;
				WinsOnBottom[i].Width = width;
				nBottom = top;
			}

			Rectangle rectNormal = new Rectangle(0, 0, ClientSize.Width, nBottom);
			InternalTileFrameWindows(WinsOnMiddle, rectNormal, direction);
			rectNormal.Inflate(-80, -80);
			InternalTileFrameWindows(WinsOnTop, rectNormal, direction, true);

		}

		/// <summary>
		/// Recursive tiling: the rectangle is cut into two or three bands, windows are shared out
		/// in order, and each band is tiled again until one window fills one rectangle. With
		/// keepSize only positions change.
		/// </summary>
		private void InternalTileFrameWindows(IxnelixFrameWinCollection wins, Rectangle r, TileDirection direction, bool keepSize = false)
		{
			if (wins.Count == 0) return;
			if (wins.Count == 1)
			{
				wins[0].Left = r.Left;
				wins[0].Top = r.Top;
				if (!keepSize)
				{
					wins[0].Width = r.Width;
					wins[0].Height = r.Height;
				}
				wins[0].BringToFront();
				return;
			}
			int nSplit = 2;
			// Three bands when the count divides by three or exceeds ten; otherwise two. E.g. 6
			// windows give 3 bands of 2, while 5 give 2 and 3.
			if ((wins.Count % 3 == 0) || wins.Count > 10)
			{
				nSplit = 3;
			}
			// The direction follows the shape: a rectangle wider than 1.8 times its height is cut
			// into columns, one taller than wide into rows. E.g. 1200 x 600 with Horizontal
			// becomes Vertical, so three windows get 400 px columns.
			if (r.Width > 1.8 * r.Height && direction == TileDirection.Horizontal)
			{
				direction = TileDirection.Vertical;
			}
			if (r.Height > r.Width && direction == TileDirection.Vertical)
			{
				direction = TileDirection.Horizontal;
			}

			if (nSplit == 3)
			{
				Rectangle r1, r2, r3;
				if (direction == TileDirection.Horizontal)
				{
					r1 = new Rectangle(r.Left, r.Top, r.Width, r.Height / 3);
					r2 = new Rectangle(r.Left, r.Top + r.Height / 3, r.Width, r.Height / 3);
					// The last band is anchored to the bottom (or right) edge, so a remainder from
					// integer division ends up as a gap between the second and third band.
					r3 = new Rectangle(r.Left, r.Bottom - r.Height / 3, r.Width, r.Height / 3);
				}
				else
				{
					r1 = new Rectangle(r.Left, r.Top, r.Width / 3, r.Height);
					r2 = new Rectangle(r.Left + (r.Width / 3), r.Top, r.Width / 3, r.Height);
					r3 = new Rectangle(r.Right - (r.Width / 3), r.Top, r.Width / 3, r.Height);
				}
				IxnelixFrameWinCollection wins1 = new IxnelixFrameWinCollection();
				IxnelixFrameWinCollection wins2 = new IxnelixFrameWinCollection();
				IxnelixFrameWinCollection wins3 = new IxnelixFrameWinCollection();
				for (int i = 0; i < wins.Count; i++)
				{
					if (i < wins.Count / 3)
					{
						wins1.Add(wins[i]);
					}
					else if (i < 2 * wins.Count / 3)
					{
						wins2.Add(wins[i]);
					}
					else
					{
						wins3.Add(wins[i]);
					}
				}
				InternalTileFrameWindows(wins1, r1, direction, keepSize);
				InternalTileFrameWindows(wins2, r2, direction, keepSize);
				InternalTileFrameWindows(wins3, r3, direction, keepSize);
			}
			else if (nSplit == 2)
			{
				Rectangle r1, r2;
				if (direction == TileDirection.Horizontal)
				{
					r1 = new Rectangle(r.Left, r.Top, r.Width, r.Height / 2);
					r2 = new Rectangle(r.Left, r.Top + r.Height / 2, r.Width, r.Height / 2);
				}
				else
				{
					r1 = new Rectangle(r.Left, r.Top, r.Width / 2, r.Height);
					r2 = new Rectangle(r.Left + r.Width / 2, r.Top, r.Width / 2, r.Height);
				}
				IxnelixFrameWinCollection wins1 = new IxnelixFrameWinCollection();
				IxnelixFrameWinCollection wins2 = new IxnelixFrameWinCollection();
				for (int i = 0; i < wins.Count; i++)
				{
					// The first band gets the smaller half when the count is odd, e.g. 2 of 5.
					if (i < wins.Count / 2)
					{
						wins1.Add(wins[i]);
					}
					else
					{
						wins2.Add(wins[i]);
					}
				}
				InternalTileFrameWindows(wins1, r1, direction, keepSize);
				InternalTileFrameWindows(wins2, r2, direction, keepSize);
			}
			else
			{
				throw new AceException("Tile Frame Windows: unexepcted number of windows to tile ({0} from {1})", nSplit, wins.Count);
			}
		}

		/// <summary>
		/// True only when a control is maximized inside its parent and it lives in a frame window
		/// that belongs to this mesh; tiling and cascading restore it first.
		/// </summary>
		private bool HasMaximizedWindow()
		{
			if (IxnelixGui.MaximizedControl == null)
			{
				return false;
			}
			if (IxnelixGui.MaximizeMode != MaximizeType.InsideParent)
			{
				return false;
			}
			IxnelixFrameWin frame = IxnelixFrameWin.GetAceFrameWin(IxnelixGui.MaximizedControl as Control);
			if (frame == null)
			{
				return false;
			}
			return IxnelixMesh.GetMesh(frame) == this;
		}

		/// <summary>
		/// Maximizing is allowed when the root splitter holds more than one panel, or one panel
		/// that is itself split. Otherwise it is allowed only to restore an article that is already
		/// maximized, or for an article in a frame window while more than one frame window is open.
		/// </summary>
		public bool AllowMaximizeArticle(IxnelixArticle article)
		{
			MultiSplitter m = m_RootPanel;
			bool Retval = ((m != null) && (m.Status == IxnelixSplitterPanel.PanelStatus.Splitted));
			// Only one panel?
			if (Retval)
			{
				IxnelixPanelCollection boxs = m.IxnelixPanelCollection;
				Retval = ((boxs != null) && ((boxs.Count == 1 && boxs[0] != null &&
					boxs[0].Status == IxnelixSplitterPanel.PanelStatus.Splitted) || boxs.Count > 1));
			}
			if (Retval)
			{
				return true;
			}
			// alws allow to restore the article
			if (article == null)
			{
				return false;
			}
			if (article.IsMaximized)
			{
				return true;
			}
			if (article == IxnelixArticle.GetArticle(IxnelixGui.MaximizedControl as Control))
			{
				return true;
			}
			// In case this article is on top of the screen
			IxnelixFrameWin fw = IxnelixFrameWin.GetAceFrameWin(article);
			if (fw == null)
			{
				return false;
			}
			// only one frame window is open and therefore disallow maximizing its only article
			if (AceFrameWinCollection.Count == 1)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// A docked article or one not in a frame window may always be docked; a floating article
		/// needs a landing panel for its frame.
		/// </summary>
		public bool AllowDockArticle(IxnelixArticle article)
		{
			if (article == null)
			{
				return false;
			}
			if (article.IsDocked)
			{
				return true;
			}
			// In case this article is on top of the screen
			IxnelixFrameWin fw = IxnelixFrameWin.GetAceFrameWin(article);
			if (fw == null)
			{
				return true;
			}
			return (article.GetLandingPanel(fw) != null);
		}

		/// <summary>
		/// Recomputes the maximize button of every article in splitter panels and frame windows;
		/// the dock state is not touched here.
		/// </summary>
		private void SetArticlesMaximizeDockEnabled()
		{
			IEnumerator objectEnumerator = this.GetEnumerator();
			while (objectEnumerator.MoveNext())
			{
				IxnelixSplitterPanel pn = objectEnumerator.Current as IxnelixSplitterPanel;
				if (pn != null)
				{
					if (pn.Status == IxnelixSplitterPanel.PanelStatus.ContainsControl)
					{
						IxnelixArticle article = pn.Control as IxnelixArticle;
						if (article != null)
						{
							article.EnableMaximizeButton(AllowMaximizeArticle(article));
						}
					}
				}
			}
		}

		/// <summary>
		/// Loads the file into a new article and floats it; on failure the article is closed, a
		/// warning logged and null returned.
		/// </summary>
		public IxnelixFrameWin OpenDetailsArticle(string fileName)
		{
			IxnelixArticle article = new IxnelixArticle();
			if (!article.LoadArticleFromFile(fileName, "Templates/Details", true))
			{
				article.Close();
				Logger.WriteWarning("OpenDetailsArticle() - cant load file {0}", fileName);
				return null;
			}

			return IxnelixNotebook.OpenFloatingArticle(this, article, false);
		}

		#endregion

		#region IEnumerable Implementation

		/// <summary>
		/// Yields the root when it is not split, then the root's children, then the panel of each
		/// frame window in z-order. It is lazy, so each step reads the current state of the mesh.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			if (m_RootPanel != null)
			{
				IxnelixSplitterPanel pn = m_RootPanel;
				if (pn.Status != IxnelixSplitterPanel.PanelStatus.Splitted)
				{
					yield return pn;
				}
				MultiSplitter ms = m_RootPanel;
				foreach (IxnelixSplitterPanel p in ms.Children)
				{
					yield return p;
				}
			}

			foreach (Control c in Controls)
			{
				if (c is IxnelixFrameWin)
				{
					IxnelixSplitterPanel pn = (c as IxnelixFrameWin).IxnelixSplitterPanel;
					yield return pn;
				}
			}
		}

		/// <summary>
		/// Takes one control per article, the one in its selected view; empty panels and articles
		/// with no selected view are skipped.
		/// </summary>
		public List<IIxnelixControl> GetIxnelixControls()
		{
			List<IIxnelixControl> ctrls = new List<IIxnelixControl>();
			IEnumerator objectEnumerator = this.GetEnumerator();
			while (objectEnumerator.MoveNext())
			{
				IxnelixSplitterPanel pn = objectEnumerator.Current as IxnelixSplitterPanel;
				if (pn != null)
				{
					if (pn.Status == IxnelixSplitterPanel.PanelStatus.ContainsControl)
					{
						IxnelixArticle AcePanel = pn.Control as IxnelixArticle;
						if (AcePanel != null)
						{
							if (AcePanel.ControlViewCollection != null &&
								AcePanel.ControlViewCollection.SelectedView != null &&
								AcePanel.ControlViewCollection.SelectedView.IxnelixControl != null)
							{
								ctrls.Add(AcePanel.ControlViewCollection.SelectedView.IxnelixControl);
							}
						}
					}
				}
			}
			return ctrls;
		}

		#endregion

		/// <summary>
		/// Turns each panel with content into a frame window at the same place, widened by one bar
		/// width so the bar space is covered; e.g. BarWidth 6 moves it 3 px up and left and makes
		/// it 6 px larger. The root splitter is then emptied, taken out and released, so RootPanel
		/// is null afterwards.
		/// </summary>
		public void TransformSplitters()
		{
			MultiSplitter multiSplitter = m_RootPanel;
			if (multiSplitter == null) return;
			foreach (Control ctrl in multiSplitter.Controls)
			{
				IxnelixSplitterPanel AcePanel = ctrl as IxnelixSplitterPanel;
				if (AcePanel != null)
				{
					if (AcePanel.Status == IxnelixSplitterPanel.PanelStatus.ContainsControl)
					{
						IxnelixFrameWin AceFrameWin = new IxnelixFrameWin();
						Point pt = AcePanel.Location;
						pt.X -= multiSplitter.BarWidth / 2;
						pt.Y -= multiSplitter.BarWidth / 2;
						AceFrameWin.Location = pt;
						Size sz = AcePanel.Size;
						sz.Width += multiSplitter.BarWidth;
						sz.Height += multiSplitter.BarWidth;
						AceFrameWin.Size = sz;
						AceFrameWin.IxnelixSplitterPanel.InternalMoveArticle(AcePanel);
						Controls.Add(AceFrameWin);
						AceFrameWin.BringToFront();
					}
				}
			}
			AssureZOrder();
			multiSplitter.Controls.Clear();
			Controls.Remove(multiSplitter);
			// The old active panel belonged to the splitter that is being removed.
			ActivePanel = null;
			if (m_RootPanel != null)
			{
				m_RootPanel.ControlAdded -= m_RootPanel_ControlAdded;
				m_RootPanel.ControlRemoved -= m_RootPanel_ControlRemoved;
			}
			m_RootPanel = null;
			// Keeps the look of the removed splitter's background.
			BackColor = multiSplitter.BackColor;
		}

		public void ClearAll()
		{
			if(RootPanel != null)
			{
				RootPanel.ClearAll();
			}
			// Frames are gathered first because removing them from Controls inside the loop over
			// Controls would break that loop.
			List<IxnelixFrameWin> frames = new List<IxnelixFrameWin>();
			foreach (Control c in Controls)
			{
				if (c is IxnelixFrameWin)
				{
					frames.Add(c as IxnelixFrameWin);
				}
			}
			foreach (IxnelixFrameWin frame in frames)
			{
				Controls.Remove(frame);
				frame.Close();
			}
		}

		/// <summary>
		/// Undoes the subscriptions made in the constructor and drops the commands, then closes
		/// every article, both those in panels and frame windows and those in the page's drawn
		/// panels. Articles are gathered first and closed afterwards so closing does not change the
		/// collections being walked.
		/// </summary>
		internal void Close()
		{
			IxnelixGui.Application.CurrentSkinChanged -= HandleCurrentSkinChanged;
			IxnelixGui.Application.AceApplicationEvent -= Application_AceApplicationEvent;
			InterceptKeys.EscapeKeyDown -= InterceptKeys_EscapeKeyDown;
			if (m_InfoLink != null)
			{
				m_InfoLink.LinkClicked -= m_InfoLink_LinkClicked;
			}
			m_InfoLink = null;
			startHorizontalSplittingCommand = null;
			startVerticalSplittingCommand = null;
			openFrameWindowCommand = null;
			tileFrameWindowsCommand = null;
			cascadeFrameWindowsCommand = null;
			transformSplittersCommand = null;
			m_NewIxnelixControlCommand = null;
			ContextMenuStrip = null;
			if (RootPanel != null)
			{
				m_RootPanel.ControlAdded -= m_RootPanel_ControlAdded;
				m_RootPanel.ControlRemoved -= m_RootPanel_ControlRemoved;
			}
			List<IxnelixArticle> articles = new List<IxnelixArticle>();
			IEnumerator e = GetEnumerator();

			while (e.MoveNext())
			{
				IxnelixSplitterPanel pn = e.Current as IxnelixSplitterPanel;
				if (pn != null && pn.Status == IxnelixSplitterPanel.PanelStatus.ContainsControl)
				{
					IxnelixArticle article = pn.Control as IxnelixArticle;
					if (article != null)
					{
						articles.Add(article);
					}
				}
			}
			IxnelixPage page = IxnelixPage.GetPage(this);
			if (page != null)
			{
				DrawnPanelCollection ovs = page.DrawnPanelCollection;
				foreach (DrawnPanel pn in ovs)
				{
					IxnelixArticle article = pn.AceArticle;
					if (article != null)
					{
						articles.Add(article);
					}
				}
			}
			foreach (IxnelixArticle article in articles)
			{
				article.Close();
			}
		}

		#region Properties


		[AceObject]
		[Saveable]
		public MultiSplitter RootPanel
		{
			get
			{
				return m_RootPanel;
			}
		}

		/// <summary>
		/// Built fresh from Controls on each read, in z-order, and stored in
		/// m_AceFrameWinCollection as well.
		/// </summary>
		[Saveable]
		public IxnelixFrameWinCollection AceFrameWinCollection
		{
			get
			{
				IxnelixFrameWinCollection Retval = new IxnelixFrameWinCollection();
				foreach (Control ctrl in Controls)
				{
					if (ctrl is IxnelixFrameWin)
					{
						Retval.Add(ctrl as IxnelixFrameWin);
					}
				}
				m_AceFrameWinCollection = Retval;
				return m_AceFrameWinCollection;
			}
		}

		public IxnelixSplitterPanel SplitterPanel
		{
			get
			{
				// The first panel of the root: the guide line that a bar drag shows stands before the panels,
				// and a page turned into frames alone has no root.
				if (m_RootPanel == null)
					return null;
				foreach (Control ctrl in m_RootPanel.Controls)
				{
					IxnelixSplitterPanel panel = ctrl as IxnelixSplitterPanel;
					if (panel != null)
						return panel;
				}
				return null;
			}
		}



		public override string ToString()
		{
			return Locale.GetString("אזור המאמרים");
		}

		internal void FireMouseDown(MouseEventArgs e)
		{
			OnMouseDown(e);
		}

		public static IxnelixMesh GetMesh(Control c)
		{
			return Util.Window.GetParent<IxnelixMesh>(c);
		}

		/// <summary>
		/// When no id was set, one is made from the type name and hash code on first read and kept
		/// from then on; the setter lets loading restore a saved id.
		/// </summary>
		public string Id
		{
			get
			{
				if (string.IsNullOrEmpty(m_Id))
				{
					m_Id = string.Format("{0}.{1}", GetType().FullName, GetHashCode());
				}
				return m_Id;
			}
			protected internal set
			{
				m_Id = value;
			}
		}
		#endregion


		#region IAceObject Members


		public event EventHandler PropertyChanged;


		#endregion

		#region IAceObject Members

		/// <summary>
		/// Object-browser callers get no commands. Split commands appear only when splitters are
		/// allowed, and a separator precedes the tile and cascade entries when either exists.
		/// </summary>
		public List<ICommand> GetCurrentCommands(Object caller)
		{
			List<ICommand> commands = new List<ICommand>();
			if (caller.GetType() != typeof(ObjectBrowser))
			{
				if (IxnelixGui.AllowSplitters)
				{
					commands.Add(startHorizontalSplittingCommand);
					commands.Add(startVerticalSplittingCommand);
				}
				commands.Add(openFrameWindowCommand);
				commands.Add(transformSplittersCommand);
				if (tileFrameWindowsCommand != null || cascadeFrameWindowsCommand != null)
				{
					commands.Add(AceSeparatorCommand.Instance);

					if (tileFrameWindowsCommand != null)
					{
						commands.Add(tileFrameWindowsCommand);
					}
					if (cascadeFrameWindowsCommand != null)
					{
						commands.Add(cascadeFrameWindowsCommand);
					}
				}
				commands.Add(AceSeparatorCommand.Instance);
			}
			return commands;
		}

		public string Caption
		{
			get
			{
				return "רשת ה" + ((IIxnelixObject)IxnelixGui.Application).Caption;
			}
			// The caption is computed, so values written here are ignored.
			set
			{
				;
			}
		}

		/// <summary>
		/// The two split commands are handled here; any other command is passed to the first panel
		/// of the root, and dropped when there is none.
		/// </summary>
		public void MenuClick(string component, string cmd, string parm)
		{
			switch (cmd)
			{
			case "SplitHorizontal":
				StartHorizontalSplitting();
				return;
			case "SplitVertical":
				StartVerticalSplitting();
				return;
			}
			IxnelixSplitterPanel panel = SplitterPanel;
			if (panel == null) return;

			panel.MenuClick(component, cmd, parm);
		}

		private void PasteControl()
		{
			IxnelixControlHelper.PasteControl(ActivePanel);
		}

		#endregion

		#region Properties

		public IxnelixSplitterPanel ActivePanel
		{
			get
			{
				return m_ActivePanel;
			}
			// Panels from another mesh are ignored. Setting the current panel again only refreshes
			// the hot article. Otherwise the old panel is deactivated, the new one activated, and
			// ActivePanelChanged raised.
			set
			{
				IxnelixMesh ms = IxnelixMesh.GetMesh(value);
				if (ms != this) return;
				
				if (m_ActivePanel == value)
				{
					SetHotArticle(m_ActivePanel);
					return;
				}
				if (m_ActivePanel != null)
				{
					m_ActivePanel.Active = false;
				}

				if (value == null) return;

				m_ActivePanel = value;
				m_ActivePanel.Active = true;
				SetHotArticle(m_ActivePanel);
				if(ActivePanelChanged != null)
				{
					ActivePanelChanged(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The page's tools are refreshed on every call; the hot article only changes to an article
		/// that is not inside a drawn panel.
		/// </summary>
		private void SetHotArticle(IxnelixSplitterPanel activePanel)
		{
			if (activePanel == null) return;
			IxnelixArticle activeArticle = activePanel.Control as IxnelixArticle;
			IxnelixPage page = IxnelixPage.GetPage(this);

			if (page != null)
			{
				page.ShowNeededTools();
			}

			if (m_HotArticle == activeArticle) return;
			if (activeArticle != null && DrawnPanel.GetDrawnPanel(activeArticle) == null)
			{
				m_HotArticle = activeArticle;
			}
		}

		public event EventHandler ActivePanelChanged;

		private static void DeactivatePanels(IxnelixSplitterPanel panel)
		{
			MultiSplitter ms = panel.ParentSplitter;
			foreach (IxnelixSplitterPanel p in ms.Children)
			{
				p.Active= false;
			}
		}

		public IxnelixArticle HotArticle
		{
			get
			{
				return m_HotArticle;
			}
			set
			{
				IxnelixSplitterPanel pn = IxnelixSplitterPanel.GetIxnelixSplitterPanel(value);
				ActivePanel = pn;
				SetHotArticle(pn);
			}
		}

		/// <summary>
		/// Looks only among the children of panel's parent splitter.
		/// </summary>
		private static IxnelixSplitterPanel FindPanelById(IxnelixSplitterPanel panel, string id)
		{
			MultiSplitter ms = panel.ParentSplitter;
			foreach (IxnelixSplitterPanel p in ms.Children)
			{
				if (p.Id == id)
				{
					return p;
				}
			}
			return null;
		}

		/// <summary>
		/// A new panel beside the control: its panel is cut in two, or, for a floating control, a
		/// new floating frame opens.
		/// </summary>
		public IxnelixSplitterPanel CreateExtraPanel(IIxnelixControl control)
		{
			IxnelixSplitterPanel panel = IxnelixSplitterPanel.GetIxnelixSplitterPanel(control as Control);
			if (panel != null && panel.ParentSplitter != null)
				return panel.SplitAtPoint(new Point(panel.Width / 2, 1), Orientation.Vertical, IxnelixSplitterPanel.TopLevelSplitDirection.Right);
			return IxnelixNotebook.OpenFloatingArticle(this, new IxnelixArticle()).IxnelixSplitterPanel;
		}

		[Saveable]
		public string ActivePanelId
		{
			get
			{
				if (m_ActivePanel == null) return string.Empty;
				return m_ActivePanel.Id;
			}
			// Used when loading: an empty id is ignored, and an id with no match leaves the active
			// panel as it is.
			internal set
			{
				if (string.IsNullOrEmpty(value)) return;
				IxnelixSplitterPanel ActivePanel = FindPanelById(m_RootPanel, value);
				if (ActivePanel != null)
				{
					this.ActivePanel = ActivePanel;
				}
			}
		}
		#endregion

		#region ISaveable Members

		public bool DoSave
		{
			get { return true; }
		}

		public System.Xml.XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption)
		{
			SaveableHelper h = new SaveableHelper(this);
			h.WhiteList.Add("Id");
			// Raised before the element is built so handlers can update state that will be saved.
			if (Serializing != null)
			{
				Serializing(this, EventArgs.Empty);
			}
			return h.GetXmlElement(doc);
		}

		public XmlElement GetXmlElement(XmlDocument doc)
		{
			return GetXmlElement(doc, SaveableOption.None);
		}

		public event EventHandler Serializing;

		public void LoadFromElement(XmlElement xmlElement)
		{
			SaveableHelper h = new SaveableHelper(this);
			h.LoadProperties(xmlElement);


			// Works on a copy: adding a frame window triggers the control-added path, which may
			// read AceFrameWinCollection and so replace m_AceFrameWinCollection while this loop
			// runs. Adding from last to first keeps index 0 frontmost.
			IxnelixFrameWinCollection wins = m_AceFrameWinCollection.Clone() as IxnelixFrameWinCollection;
			for (int n = wins.Count - 1; n >= 0; n--)
			{
				IxnelixFrameWin AceFw = wins[n];
				Controls.Add(AceFw);
				AceFw.BringToFront();
			}
			AssureZOrder();

		}

		#region ICloneable Members

		/// <summary>
		/// The root splitter is cloned, or null is passed so the new mesh creates an empty one;
		/// frame windows are cloned and added from back to front so the copy keeps the same
		/// z-order.
		/// </summary>
		public IxnelixMesh Clone()
		{
			MultiSplitter ms = RootPanel == null ? null : RootPanel.Clone();
			IxnelixMesh mesh = new IxnelixMesh(ms);
			
			m_AceFrameWinCollection = AceFrameWinCollection;
			for (int n = m_AceFrameWinCollection.Count - 1; n >= 0; n--)
			{
				IxnelixFrameWin AceFw = m_AceFrameWinCollection[n];
				IxnelixFrameWin AceFw2 = AceFw.Clone() as IxnelixFrameWin;
				mesh.Controls.Add(AceFw2);
				AceFw2.BringToFront();
			}
			mesh.AssureZOrder();
			return mesh;
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		#endregion

		#endregion

		#region Public Enums
		public enum MeshMode
		{
			Normal,
			SplittingVertically,
			SplittingHorizontally
		}
		#endregion
	}
}
