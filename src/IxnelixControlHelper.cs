/*
 * Provides static helpers that place Ixnelix controls in the window layout and run common
 * operations on them. Most lookups climb from a control to its page, mesh, splitter panel or
 * control view, and return null or do nothing as soon as any link is missing. To find a notebook
 * when a control has no host yet, the helpers look under a screen point first, then on a screen,
 * searching the windows of the selected zone. The floating-window methods reduce to
 * OpenFloatingControl and then ShowFloatingArticle, which sizes, places and shows an
 * IxnelixFrameWin. The clipboard helpers and the template helper rebuild a control from
 * IxnelixObjectTemplate XML.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Xml;
using Infragistics.Win.Misc;
using Solvelin.Ace;
using Solvelin.Ace.Util;
using Aoc;
using Aoc.Windows;
using Aoc.Gui.Dialogs;
using Solvelin.Ace.UI.Settings;
using Solvelin.Controls;

namespace Solvelin.Ace.UI
{
	public static class IxnelixControlHelper
	{
        /// <summary>
        /// Returns the drawn-panel collection of the page that hosts the control. Returns null when
        /// the object is not a WinForms Control or is not yet inside an IxnelixPage.
        /// </summary>
        public static DrawnPanelCollection GetDrawnPanels(IIxnelixControl aceControl)
        {
            Control c = aceControl as Control;
            if (c == null)
            {
                return null;
            }
            IxnelixPage page = IxnelixPage.GetPage(c);
            if (page == null)
            {
                return null;
            }
            return page.DrawnPanelCollection;
        }

        /// <summary>
        /// Finds the toolbar item bound to a property through the control view's
        /// ToolBarsManager.PropertyMapping. Returns null for null arguments, when there is no view
        /// or manager, or when the property has no item.
        /// </summary>
        public static ToolStripItem GetToolStripItem(IIxnelixControl aceControl, PropertyInfo pi)
        {
            if (aceControl == null)
            {
                return null;
            }
            if (pi == null)
            {
                return null;
            }

            IxnelixControlView controlView = IxnelixControlView.GetIxnelixControlView(aceControl);
            if (controlView == null)
            {
                return null;
            }
            ToolBarsManager toolsManager = controlView.ToolBarsManager;
            if (toolsManager == null || toolsManager.PropertyMapping == null)
            {
                return null;
            }
            ToolStripItem item;
            bool res = toolsManager.PropertyMapping.TryGetValue(pi, out item);
            if (!res)
            {
                return null;
            }
            return item;
        }

        /// <summary>
        /// Finds the toolbar item bound to a command through ToolBarsManager.CommandMapping, with
        /// the same null results as the property overload.
        /// </summary>
        public static ToolStripItem GetToolStripItem(IIxnelixControl aceControl, ICommand command)
        {
            if (aceControl == null)
            {
                return null;
            }
            if (command == null)
            {
                return null;
            }

            IxnelixControlView controlView = IxnelixControlView.GetIxnelixControlView(aceControl);
            if (controlView == null)
            {
                return null;
            }
            ToolBarsManager toolsManager = controlView.ToolBarsManager;
            if (toolsManager == null)
            {
                return null;
            }
            ToolStripItem item = null;
            bool res = toolsManager.CommandMapping.TryGetValue(command, out item);
            if (!res)
            {
                return null;
            }
            return item;
        }

        #region color/style/formatting related

        /// <summary>
        /// Builds a link-friendly colour string by stripping every space from the text that
        /// Conv.color2str produces, so the result has no blanks inside it.
        /// </summary>
        public static string Color2LinkString(Color c)
        {
            string s = Conv.color2str(c);
            return s.Replace(" ", "");
        }

        #endregion color/style related

        /// <summary>
        /// Looks up a command by its caption among the keys of the toolbar manager's command map.
        /// The comparison ignores case and the first match in the map's enumeration order is
        /// returned. Under string.Compare a null caption equals a command whose Caption is also
        /// null.
        /// </summary>
        public static ICommand GetCommandByCaption(IIxnelixControl aceControl, string caption)
        {
            if (aceControl == null)
            {
                return null;
            }

            IxnelixControlView controlView = IxnelixControlView.GetIxnelixControlView(aceControl);
            if (controlView == null)
            {
                return null;
            }
            ToolBarsManager toolsManager = controlView.ToolBarsManager;
            if (toolsManager == null)
            {
                return null;
            }
            foreach (ICommand command in toolsManager.CommandMapping.Keys)
            {
                if (string.Compare(command.Caption, caption, true) == 0)
                {
                    return command;
                }
            }
            return null;
        }

        /// <summary>
        /// Produces a separate control instance through IxnelixObject.DeepCopy. The result is null
        /// if the copy is not an IIxnelixControl.
        /// </summary>
        public static IIxnelixControl CopyControl(IIxnelixControl control)
        {
            IIxnelixControl newControl = IxnelixObject.DeepCopy(control) as IIxnelixControl;
            return newControl;
        }

        /// <summary>
        /// Uses the image from the registered control description when there is one. Otherwise it
        /// asks ImageLoader for an image based on the object itself.
        /// </summary>
        public static System.Drawing.Image GetIxnelixControlImage(IIxnelixControl control)
        {
            IxnelixControlDescription desc = IxnelixGui.Application.AceControlsManager.GetIxnelixControlDescription(control);
            if (desc == null)
            {
                return ImageLoader.GetImageForObject(control);
            }
            return desc.Image;
        }

        /// <summary>
        /// A type gets the image from its IxnelixControlAttribute only when AceControlsManager
        /// accepts it as a control, the attribute is present and the attribute's IsIxnelixControl
        /// is true. Every other case falls back to ImageLoader.GetImageForType.
        /// </summary>
        public static System.Drawing.Image GetIxnelixControlImage(Type t)
        {
            if (AceControlsManager.IsIxnelixControl(t))
            {
                IxnelixControlAttribute mza = Reflection.GetAttribute(typeof(IxnelixControlAttribute), t) as IxnelixControlAttribute;
                if (mza == null)
                {
                    return ImageLoader.GetImageForType(t);
                }
                if (!mza.IsIxnelixControl)
                {
                    return ImageLoader.GetImageForType(t);
                }
                return mza.Image;
            }
            return ImageLoader.GetImageForType(t);
        }

        /// <summary>
        /// Makes the splitter panel that contains the control the active panel of its mesh. Nothing
        /// changes unless both the mesh and the panel are found.
        /// </summary>
        public static void ActivatePanel(IIxnelixControl control)
        {
            Control c = control as Control;
            if (c == null)
            {
                return;
            }
            IxnelixMesh mesh = IxnelixMesh.GetMesh(c);
            if (mesh == null)
            {
                return;
            }
            IxnelixSplitterPanel panel = IxnelixSplitterPanel.GetIxnelixSplitterPanel(c);
            if (panel == null)
            {
                return;
            }
            mesh.ActivePanel = panel;
        }

        /// <summary>
        /// Opens a tool described by aceControlDescription on the page of an existing control. If
        /// the control is not inside a page, the notebook under the control's top-left screen
        /// corner supplies its selected page.
        /// </summary>
        public static IIxnelixControl OpenTool(IIxnelixControl control, IxnelixControlDescription aceControlDescription)
        {
            Control c = control as Control;
            if (c == null)
            {
                return null;
            }
            IxnelixPage page = IxnelixPage.GetPage(c);
            if (page == null)
            {
                // PointToScreen(Point.Empty) turns the control's client origin into screen
                // coordinates, and GetNotebook uses that point to find a window.
                IxnelixNotebook n = GetNotebook(c.PointToScreen(Point.Empty));
                if (n != null)
                {
                    if (n.PageViewCollection != null)
                    {
                        if (n.PageViewCollection.SelectedPageView != null)
                        {
                            page = n.PageViewCollection.SelectedPageView.IxnelixPage;
                        }
                    }
                }
            }
            if (page == null)
            {
                return null;
            }
            return page.OpenTool(aceControlDescription);
        }


        /// <summary>
        /// Opens a tool of the given type on the selected page of a notebook on the screen that
        /// holds the AceBar. Minimized notebooks are skipped, and the chosen window is brought to
        /// the front first.
        /// </summary>
        public static IIxnelixControl OpenTool(Type aceControlType)
        {
            int screenId = Solvelin.Ace.Util.Window.GetScreenId(IxnelixGui.Application.AceBar.Location);
            // A negative screen id from GetScreenId falls back to screen 0.
            if (screenId < 0)
            {
                screenId = 0;
            }
            // Passing false for includeMinimized makes GetWindowFromScreen ignore minimized
            // notebooks in both of its passes.
            IxnelixNotebook activeIxnelixNotebook = GetWindowFromScreen(screenId, false);
            if (activeIxnelixNotebook == null)
            {
                return null;
            }
            Form frm = activeIxnelixNotebook;
            if (frm != null)
            {
                frm.BringToFront();
            }
            IxnelixPage page = activeIxnelixNotebook.PageViewCollection.SelectedPageView.IxnelixPage;
            if (page == null)
            {
                return null;
            }
            return page.OpenTool(IxnelixGui.Application.AceControlsManager.GetIxnelixControlDescription(aceControlType));
        }

        /// <summary>
        /// Uses the same page lookup as OpenTool, including the notebook-under-point fallback, but
        /// calls page.GetTool with the description instead of opening a new tool.
        /// </summary>
        public static IIxnelixControl GetTool(IIxnelixControl control, IxnelixControlDescription aceControlDescription)
        {
            Control c = control as Control;
            if (c == null)
            {
                return null;
            }
            IxnelixPage page = IxnelixPage.GetPage(c);
            if (page == null)
            {
                IxnelixNotebook n = GetNotebook(c.PointToScreen(Point.Empty));
                if (n != null)
                {
                    if (n.PageViewCollection != null)
                    {
                        if (n.PageViewCollection.SelectedPageView != null)
                        {
                            page = n.PageViewCollection.SelectedPageView.IxnelixPage;
                        }
                    }
                }
            }
            if (page == null)
            {
                return null;
            }
            return page.GetTool(aceControlDescription);
        }

        /// <summary>
        /// Maps a screen point to a notebook of the selected zone. It takes the native window under
        /// the point, moves up to an ancestor window, and compares that handle with each notebook's
        /// Handle. Returns null when no native window, zone, window view or matching handle is
        /// found.
        /// </summary>
        public static IxnelixNotebook GetNotebook(Point pt)
        {
            IntPtr hndCurrent = Win32.WindowFromPoint(new Win32.POINT() { x = pt.X, y = pt.Y });
            if (hndCurrent == IntPtr.Zero)
            {
                return null;
            }
            // The window under the point is usually a child control. Only the ancestor handle can
            // match the notebook form's own handle, so the comparison below depends on this step.
            hndCurrent = Win32.GetAncestor(hndCurrent, 3u);
            if (hndCurrent == IntPtr.Zero)
            {
                return null;
            }

            IxnelixZone zone = IxnelixGui.Application.ZoneCollection.SelectedZone;
            if (zone == null)
            {
                return null;
            }
            if (zone.WindowViewCollection == null || zone.WindowViewCollection.Count == 0)
            {
                return null;
            }
            foreach (IxnelixNotebookView v in zone.WindowViewCollection)
            {
                IxnelixNotebook notebook = v.IxnelixNotebook;
                if (notebook.Handle == hndCurrent)
                {
                    return notebook;
                }
            }
            return null;
        }

        /// <summary>
        /// Chooses a notebook in the selected zone in two passes. The first pass accepts the first
        /// notebook on the requested screen that has at least one page view. The second pass
        /// accepts a notebook with pages on any screen. When includeMinimized is false, minimized
        /// notebooks are skipped in both passes. Returns null if no notebook has pages.
        /// </summary>
        private static IxnelixNotebook GetWindowFromScreen(int screenId, bool includeMinimized = true)
        {
            IxnelixZone zone = IxnelixGui.Application.ZoneCollection.SelectedZone;
            if (zone == null)
            {
                return null;
            }
            if (zone.WindowViewCollection == null || zone.WindowViewCollection.Count == 0)
            {
                return null;
            }
            foreach (IxnelixNotebookView view in zone.WindowViewCollection)
            {
                if (screenId != Solvelin.Ace.Util.Window.GetScreenId(view.IxnelixNotebook))
                {
                    continue;
                }
                if (view.IxnelixNotebook.WindowState == FormWindowState.Minimized && !includeMinimized)
                {
                    continue;
                }
                if (view.IxnelixNotebook.PageViewCollection.Count > 0)
                {
                    return view.IxnelixNotebook;
                }
            }
            // The fallback pass ignores the screen, so a request for a screen with no populated
            // notebook still returns a window elsewhere.
            foreach (IxnelixNotebookView view in zone.WindowViewCollection)
            {
                if (view.IxnelixNotebook.PageViewCollection.Count > 0)
                {
                    if (!includeMinimized && view.IxnelixNotebook.WindowState == FormWindowState.Minimized)
                    {
                        continue;
                    }

                    return view.IxnelixNotebook;
                }
            }
            return null;
        }

        /// <summary>
        /// Activates the control's splitter panel in its mesh. The checks differ from
        /// ActivatePanel, but the outcome is the same: the mesh and the panel must both be found.
        /// </summary>
        public static void SetActive(IIxnelixControl control)
        {
            Control c = control as Control;
            if (c == null)
            {
                return;
            }
            IxnelixMesh mesh = IxnelixMesh.GetMesh(c);
            IxnelixSplitterPanel spPanel = IxnelixSplitterPanel.GetIxnelixSplitterPanel(c);
            if (mesh != null && spPanel != null)
            {
                mesh.ActivePanel = spPanel;
            }
        }

        /// <summary>
        /// Reports whether the control is really visible to the user, not only that its Visible
        /// flag is set. It must be created and visible, and so must its top-level window. Its
        /// control view must be the selected view of its article. The top-level window must be an
        /// IxnelixNotebook whose selected page is the article's page. Any missing link gives false.
        /// </summary>
        public static bool IsShown(IIxnelixControl control)
        {
            Control c = control as Control;
            if (c == null)
            {
                return false;
            }
            if (!c.Created || !c.Visible)
            {
                return false;
            }
            Control topControl = c.TopLevelControl;
            if (topControl == null || !topControl.Visible)
            {
                return false;
            }

            IxnelixControlView controlView = IxnelixControlView.GetIxnelixControlView(control);
            if (controlView == null)
            {
                return false;
            }
            IxnelixArticle article = IxnelixArticle.GetArticle(c);
            if (article == null)
            {
                return false;
            }
            // A control on a tab that is not selected counts as not shown, even when WinForms
            // reports it as visible.
            if (article.ControlViewCollection.SelectedView != controlView)
            {
                return false;
            }
            IxnelixPage page = IxnelixPage.GetPage(article);
            if (page == null)
            {
                return false;
            }

            IxnelixNotebook n = topControl as IxnelixNotebook;
            if (n == null)
            {
                return false;
            }
            if (n.PageViewCollection.SelectedPageView.IxnelixPage != page)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the first frame whose top-left corner is closer than the cascade offsets on both
        /// axes, strictly less than XCascade and YCascade. fNeer is null when no frame is that
        /// close.
        /// </summary>
        private static bool IsFloatingNear(IxnelixFrameWinCollection frames, Point p, out IxnelixFrameWin fNeer)
        {
            foreach (IxnelixFrameWin f in frames)
            {
                int xDist = Math.Abs(f.Left - p.X);
                int yDist = Math.Abs(f.Top - p.Y);
                if (xDist < IxnelixGui.Application.Options.XCascade && yDist < IxnelixGui.Application.Options.YCascade)
                {
                    fNeer = f;
                    return true;
                }
            }
            fNeer = null;
            return false;
        }

        /// <summary>
        /// Finds a spot for a new floating frame. It starts centred in the mesh and steps by the
        /// cascade offsets past each frame that sits too close. Example: a mesh of 1000x800 and a
        /// window of 400x300 start at (300,250). With both offsets at 20, a frame at (310,260) is
        /// near, so the next try is (330,280).
        /// </summary>
        internal static Point GetFloatingDefaultLocation(IxnelixMesh mesh, int width, int height)
        {
            IxnelixFrameWinCollection frames = mesh.AceFrameWinCollection;
            int xDist = (mesh.Width - width) / 2;
            int yDist = (mesh.Height - height) / 2;
            // A window larger than the mesh would give a negative centre, so the start is clamped
            // to the mesh origin.
            if (xDist < 0)
            {
                xDist = 0;
            }
            if (yDist < 0)
            {
                yDist = 0;
            }
            Point pt = new Point(xDist, yDist);
            Point ptStart = pt;
            int count = 0;
            IxnelixFrameWin fNeer;
            while (true)
            {
                if (!IsFloatingNear(frames, pt, out fNeer))
                {
                    return pt;
                }
                ++count;
                // If more than 20 relocations still collide, the method gives up and returns the
                // centred start point, so the loop always ends.
                if (count > 20)
                {
                    return ptStart;
                }
                xDist = fNeer.Left + IxnelixGui.Application.Options.XCascade;
                yDist = fNeer.Top + IxnelixGui.Application.Options.YCascade;
                // When the cascaded position would push the window past the mesh's right or bottom
                // edge, that coordinate wraps to 0.
                if (xDist > mesh.Width - width)
                {
                    xDist = 0;
                }
                if (yDist > mesh.Height - height)
                {
                    yDist = 0;
                }
                pt.X = xDist;
                pt.Y = yDist;
            }
        }

        public static void ShowFloatingArticle(IxnelixMesh mesh, IIxnelixControl control, bool showTabs, bool hidden = false)
        {
            ShowFloatingArticle(mesh, control, showTabs, Point.Empty, hidden);
        }

        /// <summary>
        /// Wraps the control in a new IxnelixFrameWin inside the mesh. The frame is sized so that
        /// its client area matches the control, placed at the given location or at a default one,
        /// and then shown or kept hidden. A hidden frame may be created even when the mesh does not
        /// allow frame windows, but a visible one may not.
        /// </summary>
        public static void ShowFloatingArticle(IxnelixMesh mesh, IIxnelixControl control, bool showTabs, Point location, bool hidden)
        {
            if (mesh == null)
            {
                return;
            }
            if (!hidden && !mesh.IsFrameWindowsAllowed)
            {
                return;
            }
            IxnelixFrameWin flWin = new IxnelixFrameWin();
            // This cast throws if the control is not a WinForms Control. OpenFloatingControl
            // checks this before it calls here.
            Control c = (Control)control;

            System.Drawing.Size originalSize = c.Size;
            // The border size is the gap between the outer size and the client size of a fresh
            // frame. Adding it to the control size makes the client area fit the control.
            int borderWidth = flWin.Width - flWin.ClientRectangle.Width;
            int borderHeight = flWin.Height - flWin.ClientRectangle.Height;

            flWin.Size = new Size(c.Size.Width + borderWidth, c.Size.Height + borderHeight);

            string ct = control.GetType().Name;
            // These two control types, matched by their short type names, get fixed frame sizes of
            // 800x400 and 1000x400 instead of a size taken from the control.
            if (ct == "AceRTDataTable")
            {
                flWin.Size = new Size(800, 400);
            }
            else
            {
                if (ct == "RTGridMaofOptionsControl")
                {
                    flWin.Size = new Size(1000, 400);
                }
            }
            // Point.Empty is the signal that no location was given, so an explicit request for
            // (0,0) also gets the default cascaded position.
            if (location != Point.Empty)
            {
                flWin.Location = location;
            }
            else
            {
                flWin.Location = GetFloatingDefaultLocation(mesh, flWin.Width, flWin.Height);
            }
            // The frame joins the mesh before it receives the control, so lookups that climb the
            // parent chain, such as GetArticle, can find it.
            mesh.Controls.Add(flWin);
            flWin.IxnelixSplitterPanel.InternalAddControl(control);

            IxnelixArticle article = IxnelixArticle.GetArticle((Control)control);
            if (article != null)
            {
                if (!showTabs)
                {
                    article.ShowTabs = false;
                }
            }

            // Layout inside the frame may resize the control when it is added. The frame grows by
            // the difference to restore the control's original size. Example: an original size of
            // 400x300 that shrank to 390x280 makes the frame 10 wider and 20 taller.
            if (!c.Size.Equals(originalSize))
            {
                flWin.Size = new Size(flWin.Width + (originalSize.Width - c.Width), flWin.Height + (originalSize.Height - c.Height));
            }

            flWin.Visible = !hidden;
            if (flWin.Visible)
            {
                flWin.BringToFront();
            }
            // Runs after the frame is shown and brought forward, so the mesh can reset the
            // stacking of its frames to include the new one.
            mesh.AssureZOrder();
        }

        /// <summary>
        /// Loads an XML file and returns null when it is missing or fails to parse, logging each
        /// case. Setting XmlResolver to null stops the load from fetching external resources that
        /// the document refers to.
        /// </summary>
        public static XmlDocument ReadFromFile(string fullItemsFileName)
        {
            XmlDocument doc = null;
            if (File.Exists(fullItemsFileName))
            {
                Logger.WriteInfo("Trying to load file {0}",fullItemsFileName);
                try
                {
                    doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(fullItemsFileName);
                }
                catch(Exception e)
                {
                    Logger.WriteInfo("Failed to load file {0}. {1}",fullItemsFileName,e.Message);
                    doc = null;
                }
            }
            else
            {
                Logger.WriteInfo("File {0} does not exist.",fullItemsFileName);
            }
            return doc;
        }

        /// <summary>
        /// Turns the control's toolbar on at the next timer tick, after the message loop has run,
        /// instead of at once. The timer stops and disposes itself on its first tick, so the
        /// handler runs once. The control view is used if there is one, otherwise the control
        /// panel.
        /// </summary>
        public static void SetToolStripVisible(IIxnelixControl c)
        {
            Timer t = new Timer();
            t.Interval = 1;
            t.Tick += delegate(Object sender, EventArgs e)
            {
                t.Stop();
                t.Dispose();
                IxnelixControlView view = IxnelixControlView.GetIxnelixControlView(c);
                IxnelixControlPanel panel = IxnelixControlPanel.GetIxnelixControlPanel(c as Control);
                if (view != null)
                {
                    view.ToolsVisible = true;
                }
                else
                {
                    if (panel != null)
                    {
                        panel.ToolsVisible = true;
                    }
                }
            };
            t.Start();
        }

        /// <summary>
        /// With no size given, the floating control is half as wide and half as tall as the
        /// reference area computed by CalcNewControlSize.
        /// </summary>
        public static IIxnelixControl OpenFloating(Type aceControlType)
        {
            return OpenFloating(aceControlType, 0.5, 0.5);
        }

        public static IIxnelixControl OpenFloating(string fullTypeName)
        {
            return OpenFloating(fullTypeName, 0.5, 0.5);
        }

        public static IIxnelixControl OpenFloating(Type aceControlType, double xMult, double yMult)
        {
            Size size = CalcNewControlSize(xMult, yMult);
            return OpenFloating(aceControlType, size);
        }

        public static IIxnelixControl OpenFloating(string fullTypeName, double xMult, double yMult)
        {
            Size size = CalcNewControlSize(xMult, yMult);
            return OpenFloating(fullTypeName, size);
        }

        /// <summary>
        /// Scales the active notebook's size, or the current screen's working area when no notebook
        /// is the active form. Each factor is made positive, and a factor of 0 or at least 1
        /// becomes 0.5. Example: factors of -0.3 and 1.5 become 0.3 and 0.5, and on a 1600x900 area
        /// they give 480x450.
        /// </summary>
        private static Size CalcNewControlSize(double xMult, double yMult)
        {
            xMult = Math.Abs(xMult);
            yMult = Math.Abs(yMult);

            if (xMult >= 1.0 || xMult == 0.0)
            {
                xMult = 0.5;
            }
            if (yMult >= 1.0 || yMult == 0.0)
            {
                yMult = 0.5;
            }
            Size screenSize;
            IxnelixNotebook activeNotebook = Form.ActiveForm as IxnelixNotebook;
            if (activeNotebook != null)
            {
                screenSize = activeNotebook.Size;
            }
            else
            {
                screenSize = IxnelixGui.GetCurrentScreenWorkingArea();
            }

            // Casting to int truncates the fractional pixels of the scaled size.
            int xSize = (int)(screenSize.Width * xMult);
            int ySize = (int)(screenSize.Height * yMult);
            Size size = new Size(xSize, ySize);
            return size;
        }

        /// <summary>
        /// Creates the control from the registered description for the full type name, then floats
        /// it at the default location.
        /// </summary>
        public static IIxnelixControl OpenFloating(string fullTypeName, Size aceControlSize)
        {
            IIxnelixControl aceControl = IxnelixGui.Application.AceControlsManager.GetIxnelixControlDescription(fullTypeName).CreateControl();
            return OpenFloatingControl(aceControl, aceControlSize);
        }

        public static IIxnelixControl OpenFloating(Type aceControlType, Size aceControlSize, bool hidden = false)
        {
            IIxnelixControl aceControl = IxnelixGui.Application.AceControlsManager.GetIxnelixControlDescription(aceControlType).CreateControl();
            return OpenFloatingControl(aceControl, aceControlSize, hidden);
        }

        /// <summary>
        /// The bounds start at Point.Empty, so ShowFloatingArticle picks the cascaded default
        /// location for the frame.
        /// </summary>
        public static IIxnelixControl OpenFloatingControl(IIxnelixControl aceControl, Size aceControlSize, bool hidden = false)
        {
            Rectangle bounds = new Rectangle(Point.Empty, aceControlSize);
            return OpenFloatingControl(aceControl, bounds, true, hidden);
        }

        public static IIxnelixControl OpenFloatingControl(IIxnelixControl aceControl, Rectangle bounds)
        {
            return OpenFloatingControl(aceControl, bounds, true,false);
        }

        /// <summary>
        /// Collects controls from the selected page of each visible, non-minimized notebook in the
        /// selected zone. Notebooks on the screen under the cursor come first, then those on the
        /// other screens in index order. A null or empty typename matches every control. Otherwise
        /// the short type name must match exactly, with case.
        /// </summary>
        public static List<IIxnelixControl> GetVisibleControls(string typename)
        {
            List<IIxnelixControl> lst = new List<IIxnelixControl>();
            if (IxnelixGui.Application.ZoneCollection == null || IxnelixGui.Application.ZoneCollection.Count == 0)
            {
                return lst;
            }
            IxnelixZone zone = IxnelixGui.Application.ZoneCollection.SelectedZone;
            if (zone == null)
            {
                return lst;
            }

            int currentScreenId = Solvelin.Ace.Util.Window.GetScreenId(Cursor.Position);
            IxnelixNotebookCollection col = IxnelixNotebookCollection.GetWindows(currentScreenId, zone);
            List<IxnelixNotebook> lstbooks = new List<IxnelixNotebook>();
            foreach (IxnelixNotebook book in col)
            {
                if (book.Visible && book.WindowState != FormWindowState.Minimized)
                {
                    lstbooks.Add(book);
                }
            }
            int screenId = 0;
            // The loop only counts screens, so the indexes 0 to AllScreens.Length-1 serve as
            // screen ids, and the cursor's screen is skipped because it was handled above.
            foreach (Screen s in Screen.AllScreens)
            {
                if(screenId != currentScreenId)
                {
                    col = IxnelixNotebookCollection.GetWindows(screenId, zone);
                    foreach (IxnelixNotebook book in col)
                    {
                        if (book.Visible && book.WindowState != FormWindowState.Minimized)
                        {
                            lstbooks.Add(book);
                        }
                    }
                }
                ++screenId;
            }
            foreach (IxnelixNotebook book in lstbooks)
            {
                if(book.PageViewCollection == null || book.PageViewCollection.Count == 0)
                {
                    continue;
                }
                IxnelixPageView pag = book.PageViewCollection.SelectedPageView;
                if(pag == null)
                {
                    continue;
                }
                IxnelixMesh msh = pag.IxnelixMesh;
                if (msh == null)
                {
                    continue;
                }
                List<IIxnelixControl> controls = msh.GetIxnelixControls();
                foreach (IIxnelixControl c in controls)
                {
                    if (c.GetType().Name == typename || string.IsNullOrEmpty(typename))
                    {
                        lst.Add(c);
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// Displays a control aceControl in the floating window. The bounds argument specifies the initial size and location of the floating window.
        /// </summary>
        public static IIxnelixControl OpenFloatingControl(IIxnelixControl aceControl, Rectangle bounds, bool showTabs, bool hidden = false)
        {
            Control c = aceControl as Control;
            if (aceControl == null || c == null)
            {
                return null;
            }
            // The mesh comes from the control's own parents when it already has a host. Otherwise
            // the mesh under the mouse cursor is used.
            IxnelixMesh mesh = IxnelixMesh.GetMesh(c);
            if (mesh == null)
            {
                mesh = GetMeshAtPoint(Cursor.Position);
            }
            if (mesh == null)
            {
                return null;
            }
            // An empty bounds size keeps the control's current size. The resize happens before the
            // frame check, so a call rejected just below may still leave the control resized.
            if (bounds.Size != Size.Empty)
            {
                c.Size = bounds.Size;
            }
            if (!hidden && !mesh.IsFrameWindowsAllowed)
            {
                return null;
            }

            // A minimized notebook that owns the mesh is restored first, so the new floating frame
            // appears in a visible window.
            IxnelixNotebook nb = IxnelixNotebook.GetWindow(mesh);
            if (nb != null)
            {
                IxnelixNotebookView nbv = IxnelixNotebookView.GetIxnelixNotebookView(nb);
                if (nbv != null)
                {
                    if (nbv.WindowState == FormWindowState.Minimized)
                    {
                        nbv.Restore();
                    }
                }
            }

            // Returns the same control instance that was passed in. It is null only when no mesh
            // was found or frames are not allowed.
            ShowFloatingArticle(mesh, aceControl, showTabs, bounds.Location, hidden);

            return aceControl;
        }

        /// <summary>
        /// Finds the mesh under a screen point. It tries the notebook directly under the point,
        /// then a non-minimized notebook on that point's screen, then one including minimized
        /// windows. The fallback searches in GetWindowFromScreen also reach other screens. The
        /// result is the mesh of the chosen notebook's selected page.
        /// </summary>
        public static IxnelixMesh GetMeshAtPoint(Point pt)
        {
            IxnelixNotebook activeIxnelixNotebook = GetNotebook(pt);
            if (activeIxnelixNotebook == null)
            {
                activeIxnelixNotebook = GetWindowFromScreen(Solvelin.Ace.Util.Window.GetScreenId(pt),false);
            }
            if(activeIxnelixNotebook == null)
            {
                activeIxnelixNotebook = GetWindowFromScreen(Solvelin.Ace.Util.Window.GetScreenId(pt));
            }
            if (activeIxnelixNotebook == null)
            {
                return null;
            }
            IxnelixPageView v = activeIxnelixNotebook.PageViewCollection.SelectedPageView;
            if (v == null)
            {
                return null;
            }
            return v.IxnelixMesh;
        }

        /// <summary>
        /// Shows the control in a new JumpoutArticle tied to a placeholder. An empty posrect
        /// centres the article on the working area of the mouse's screen. Otherwise posrect sets
        /// the article's position and size exactly.
        /// </summary>
        public static IIxnelixControl OpenJumpout(IIxnelixControl aceControl, JumpoutPlaceHolderControl placeHolder, Rectangle posrect)
        {
            Control c = aceControl as Control;
            if (aceControl == null || c == null)
            {
                return null;
            }

            JumpoutArticle jArticle = new JumpoutArticle(placeHolder, aceControl);
            if (posrect.IsEmpty)
            {
                int screenId = Solvelin.Ace.Util.Window.GetScreenId(Control.MousePosition);
                Rectangle workingArea = Screen.AllScreens[screenId].WorkingArea;
                // The fill values are the control's size as a percentage of the working area. A
                // control under 50% on an axis takes half the working area on that axis. Otherwise
                // the article's current size on that axis is used.
                double xFill = (double)c.Width * (double)100 / (double)workingArea.Width;
                double yFill = (double)c.Height * (double)100 / (double)workingArea.Height;
                int x = jArticle.Width;
                if (xFill < 50)
                {
                    x = workingArea.Width / 2;
                }
                int y = jArticle.Height;
                if (yFill < 50)
                {
                    y = workingArea.Height / 2;
                }
                Size ringsize = new Size(x, y);
                c.Size = ringsize;
                // The extra 4 and 24 pixels make room for the article's frame around the control.
                // Example: a working area of 1920x1040 and a 600-wide control give a width of 960,
                // an outer width of 964, and x = left + 478.
                ringsize.Width += 4;
                ringsize.Height += 24;
                int newx = workingArea.Left + (workingArea.Width - ringsize.Width) / 2;
                int newy = workingArea.Top + (workingArea.Height - ringsize.Height) / 2;
                // Clamping keeps the top-left corner inside the working area when the article is
                // larger than the screen.
                if (newx < workingArea.Left)
                {
                    newx = workingArea.Left;
                }
                if (newy < workingArea.Top)
                {
                    newy = workingArea.Top;
                }
                jArticle.Location = new Point(newx, newy);
                jArticle.Size = ringsize;
            }
            else
            {
                jArticle.Location = posrect.Location;
                jArticle.Size = posrect.Size;
            }
            jArticle.Show();
            return aceControl;
        }

        /// <summary>
        /// Rebuilds a control from a template file and floats it. A missing file, any exception
        /// during loading or instantiation, or a created object that is not an IIxnelixControl
        /// gives null.
        /// </summary>
        public static IIxnelixControl OpenFloatingFromTemplate(string templateFile, Size aceControlSize)
        {
            if (!File.Exists(templateFile))
            {
                return null;
            }
            IIxnelixControl aceControl;
            try
            {
                IxnelixObjectTemplate template = new IxnelixObjectTemplate();
                XmlFileLoader.Load(templateFile, template);
                aceControl = template.CreateInstance(null) as IIxnelixControl;
            }
            catch (System.Exception)
            {
                return null;
            }

            if (aceControl == null)
            {
                return null;
            }
            return OpenFloatingControl(aceControl, aceControlSize);
        }

		/// <summary>
		/// Pastes a control from clipboard template XML. If the panel's mesh exists and
		/// AnyControlInSplitterPanel is false, the control opens as a floating window. Otherwise it
		/// is added to the given splitter panel and its article is marked active.
		/// </summary>
		public static void PasteControl( IxnelixSplitterPanel aceSplitterPanel )
		{
			string txt = ( string ) Clipboard.GetData( DataFormats.Text );
			if ( string.IsNullOrEmpty( txt ) )
			{
				return;
			}
			// TrimStart removes leading characters found in the set of letters of "CopyControl",
			// not the literal prefix. Because XML text starts with '<', trimming stops at the
			// markup.
			txt = txt.TrimStart( "CopyControl".ToCharArray( ) );
			
			IxnelixObjectTemplate template = new IxnelixObjectTemplate( );
			
			//load new clipboard-based AceControl
			XmlDocument doc = new XmlDocument( );
			doc.XmlResolver = null;
			try
			{
				doc.LoadXml( txt );
			}
			catch ( Exception ex )
			{
				// Text that is not valid XML is logged and ignored, so a paste of ordinary text
				// does nothing.
				Logger.WriteLine( ex.ToString( ) );
				return;
			}
			XmlElement xmlRoot = doc.DocumentElement;
            template.LoadFromElement( xmlRoot );

		    IIxnelixObject obj = template.CreateInstance( null );

            IxnelixMesh mesh = IxnelixMesh.GetMesh( aceSplitterPanel );
            if ( mesh != null && !mesh.AnyControlInSplitterPanel )
		    {
		        // Rectangle.Empty keeps the control's own size, and its empty location makes the
		        // frame use the cascaded default position.
		        OpenFloatingControl( ( IIxnelixControl ) obj, Rectangle.Empty );
		        return;
		    }
		    aceSplitterPanel.AddControl( ( IIxnelixControl ) obj );
            IxnelixArticle article = IxnelixArticle.GetArticle( obj as Control );
            article.SetActiveStatus( true );
		}

	    /// <summary>
		/// Returns true, if there is a pastable control in the clipboard, otherwise false.
		/// </summary>
		/// <returns>true, if there is a pastable control in the clipboard, otherwise false.</returns>
		public static bool CanPaste( )
		{
			// Runs cheap substring checks before parsing. The text must contain '<' and the full
			// name of IxnelixObjectTemplate, and then its root element name must equal that name
			// exactly.
			string cb = ( string ) Clipboard.GetData( DataFormats.Text );
            if ( string.IsNullOrEmpty( cb ) )
			{
				return false;
			}
            if ( !( cb.Contains( "<" ) && cb.Contains( typeof( IxnelixObjectTemplate ).FullName ) ) )
			{
				return false;
			}

			XmlDocument doc = new XmlDocument( );
			doc.XmlResolver = null;
			try
			{
				doc.LoadXml( cb );
			}
			catch 
			{
				return false;
			}
			XmlElement xmlRoot = doc.DocumentElement;
		    if (xmlRoot == null)
		    {
		        return false;
		    }

			if ( xmlRoot.Name != typeof( IxnelixObjectTemplate ).FullName )
			{
				return false;
			}
			return true;
		}

        /// <summary>
        /// Adds a new control of the described kind through NewControlCommand. When drag or
        /// clipboard data is present, it is passed to the command's Execute overload with the
        /// panel. Null panel or description does nothing.
        /// </summary>
        public static void AddNewControl(IxnelixSplitterPanel panel, IxnelixControlDescription desc, IDataObject data)
        {
            if(panel == null || desc == null)
            {
                return;
            }

            NewControlCommand cmd = new NewControlCommand(panel, desc);
            if (data != null)
            {
                cmd.Execute(panel, data);
            }
            else
            {
                cmd.Execute();
            }
        }

        /// <summary>
        /// Gives the object that styling applies to. If the object's type declares a
        /// GetObjectToStyle instance method, public or not, its result is returned. Otherwise the
        /// object itself is returned, and null input returns null.
        /// </summary>
        public static object GetObjectToStyle(object c)
        {
            if (c == null)
            {
                return null;
            }
            MethodInfo mi = c.GetType().GetMethod("GetObjectToStyle", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (mi == null)
            {
                return c;
            }
            // Invoke is called with a null argument list, which matches a method that takes no
            // parameters.
            return mi.Invoke(c, null);
        }
    }
}
