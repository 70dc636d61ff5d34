/*
 * Wraps one notebook window as it appears in a zone. It keeps the window's saved bounds and
 * caption, and it turns the window's own moves, resizes and close requests into undoable commands.
 * The IxnelixNotebook setter attaches the window's event handlers once, and Close detaches them
 * and disposes the window. WindowEventsEnabled gates the handlers, so changes made by Show are not
 * recorded back as user actions. Most handlers act only when the view's collection belongs to the
 * selected zone. That collection is found by scanning all zones and is then cached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.ComponentModel;
using Solvelin.Ace;
using System.Windows.Forms;
using System.Drawing;
using System.Media;
using Infragistics.Win.UltraWinTabs;
namespace Solvelin.Ace.UI
{
    [AceView("IxnelixNotebook")]
    public class IxnelixNotebookView : IxnelixObject
    {
        public override string ToString()
        {
            if (m_IxnelixNotebook == null)
                return Util.Locale.GetString("ריק");
            return m_IxnelixNotebook.Text;
        }

        /// <summary>
        /// When false, HandleLocationChange and HandleIxnelixNotebookCaptionChanged return at once.
        /// HandleIxnelixNotebookClosing also stops before it issues a RemoveWindowViewCommand.
        /// </summary>
        private bool m_WindowEventsEnabled;
        public bool WindowEventsEnabled
        {
            get { return m_WindowEventsEnabled; }
            set
            {
                m_WindowEventsEnabled = value;
            }
        }

        private IxnelixNotebook m_IxnelixNotebook;
        [Saveable()]
        public virtual IxnelixNotebook IxnelixNotebook
        {
            get
            {
                return m_IxnelixNotebook;
            }
            set
            {
                // The property can be set only once. A null value or the same window is ignored. A
                // second, different window is refused with a log entry, so the handlers stay
                // attached to a single window.
                if (value == null)
                    return;
                if (ReferenceEquals(value, m_IxnelixNotebook))
                    return;
                if (m_IxnelixNotebook != null)
                {
                    Lanralin.Logger.WriteInfo("It is not allowed to change the IxnelixNotebook property after it was set");
                    return;
                }
                m_IxnelixNotebook = value;
                // The saved bounds start from the window's current bounds, so a Show before any
                // move leaves the window where it already is.
                m_Bounds = m_IxnelixNotebook.Bounds;
                m_IxnelixNotebook.Resize += new EventHandler(HandleLocationChange);
                m_IxnelixNotebook.Move += new EventHandler(HandleLocationChange);
                m_IxnelixNotebook.CaptionChanged += new EventHandler(HandleIxnelixNotebookCaptionChanged);
                m_IxnelixNotebook.Closing += new CancelEventHandler(HandleIxnelixNotebookClosing);
                WindowEventsEnabled = true;
            }
        }

        private IxnelixTrayItem m_AceTrayItem;

        private Rectangle m_Bounds;

        public void Close()
        {
            // A window that some zone still references is only hidden and keeps its handlers. A
            // window with no zones has its handlers detached and is disposed.
            if (m_IxnelixNotebook.Zones.Count > 0)
            {
                Hide();
                return;
            }
            WindowEventsEnabled = false;
            // Unsubscribing with a new delegate instance works because C# delegates compare equal
            // when their target and method match.
            m_IxnelixNotebook.Resize -= new EventHandler(HandleLocationChange);
            m_IxnelixNotebook.Move -= new EventHandler(HandleLocationChange);
            m_IxnelixNotebook.CaptionChanged -= new EventHandler(HandleIxnelixNotebookCaptionChanged);
            m_IxnelixNotebook.Closing -= new CancelEventHandler(HandleIxnelixNotebookClosing);
            m_IxnelixNotebook.Dispose();
            m_IxnelixNotebook = null;
        }

        private string m_Caption;

        /// <summary>
        /// לחלון ניווט יש לשוניות. זה יכול להיות בחלקם העליון
        /// בתחתיתן, בצד ימין או בצד שמאל
        /// </summary>
        [GlobalizedCategory("Properties"), GlobalizedDisplayName("מיקום הלשוניות")]
        public TabOrientation TabOrientation
        {
            get
            {
                if (IxnelixNotebook != null)
                    return IxnelixNotebook.TabOrientation;
                // With no window attached, the getter reports BottomRight and the setter does
                // nothing.
                return TabOrientation.BottomRight;
            }
            set
            {
                if (IxnelixNotebook == null)
                    return;
                IxnelixNotebook.TabOrientation = value;
            }
        }
        protected bool IsInCurrentZone()
        {
            IApplication a = IxnelixGui.Application;
            IxnelixZone theIxnelixZone = a.ZoneCollection.SelectedZone;
            if (IxnelixNotebookViewCollection == null)
                return false;
            if (ReferenceEquals(IxnelixNotebookViewCollection.IxnelixZone, theIxnelixZone) == false)
                return false;
            return true;
        }

        protected virtual void HandleIxnelixNotebookClosing(Object sender, CancelEventArgs e)
        {
            // Closing the AceBar window, or a view that is not in the selected zone, returns
            // without touching e.Cancel.
            if (ReferenceEquals(m_IxnelixNotebook, IxnelixGui.Application.AceBar))
                return;
            IxnelixZone currentZone = IxnelixGui.Application.ZoneCollection.SelectedZone;

            if (currentZone.WindowViewCollection.Contains(this) == false)
                return;

            AllowWindowClose allowWindowClose = IxnelixGui.Application.Options.AllowWindowClose;
            // A details window is removed from the zone and its native close is cancelled, without
            // consulting the AllowWindowClose option.
            if (m_IxnelixNotebook != null && m_IxnelixNotebook.IsDetailsWindow)
            {
                InternalRemoveWindowView();
                e.Cancel = true;
                return;
            }
            else
            {
                // With the No option, the close is refused and an exclamation sound plays.
                if (allowWindowClose == AllowWindowClose.No)
                {
                    e.Cancel = true;
                    SystemSounds.Exclamation.Play();
                    return;
                }
                // With the Prompt option, the object browser is hidden while the message box is
                // open. It is shown again only when the user cancels.
                if (allowWindowClose == AllowWindowClose.Prompt)
                {
                    ObjectBrowser ob = IxnelixGui.Application.ObjectBrowser;
                    Boolean visible = ob.Visible;
                    ob.Hide();
                    String message = "בחר את האפשרות הרצויה:";
                    String caption = "אשר סגירת דפדפת";
                    IWin32Window owner = sender as IWin32Window;
                    AceMessageBoxResult result;
                    // With more than one view in the zone, the user chooses among three buttons.
                    // With a single view, the result is forced to Yes, so closing the last
                    // notebook exits the application.
                    if (currentZone.WindowViewCollection.Count > 1)
                    {
                        String[] buttons = new String[] { "צא מהתוכנה", "סגור דפדפת זו", "ביטול" };
                        result = AceMessageBox.Show(owner, AceMessageBoxButtons.YesNoCancel, buttons, AceMessageBoxResult.Cancel,
                            caption, message);
                    }
                    else
                    {
                        result = AceMessageBoxResult.Yes;
                    }
                    if (result == AceMessageBoxResult.Cancel)
                    {
                        e.Cancel = true;
                        if (visible == true)
                            ob.Show();
                        return;
                    }
                    else if (result == AceMessageBoxResult.Yes)
                    {
                        // Yes exits the application. No falls through to the ordinary removal
                        // below.
                        IxnelixGui.Application.Exit();
                        return;
                    }
                }
            }
            if (WindowEventsEnabled == false)
                return;
            // The native close is always cancelled at this point. The view's removal is instead
            // handed to the undo list as a RemoveWindowViewCommand.
            e.Cancel = true;
            if (IsInCurrentZone())
                WindowEventsEnabled = false;

            RemoveWindowViewCommand rwvc = new RemoveWindowViewCommand(this);
            IApplication app = IxnelixGui.Application;
            app.AceCommandManager.AddToUndoList(rwvc, true);

        }

        public void InternalRemoveWindowView()
        {
            // Removes the view only from the selected zone, and only if the view belongs to that
            // zone. Otherwise nothing happens.
            if (IsInCurrentZone() == false)
                return;
            IApplication a = IxnelixGui.Application;
            IxnelixZone theIxnelixZone = a.ZoneCollection.SelectedZone;

            theIxnelixZone.WindowViewCollection.Remove(this);
        }

        private void HandleLocationChange(object sender, EventArgs e)
        {
            if (WindowEventsEnabled == false)
                return;
            IApplication a = IxnelixGui.Application;
            IxnelixZone theIxnelixZone = a.ZoneCollection.SelectedZone;
            if (IxnelixNotebookViewCollection == null)
                return;
            if (ReferenceEquals(IxnelixNotebookViewCollection.IxnelixZone, theIxnelixZone) == false)
                return;
            // Both Resize and Move land here. When the window's LastKnownBounds differ from the
            // saved bounds, a MoveWindowCommand records old and new bounds, and the saved bounds
            // are then updated. For example, saved (0,0,800,600) and a drag to (100,0,800,600)
            // record that pair, and Bounds becomes (100,0,800,600).
            if (Bounds.Equals(m_IxnelixNotebook.LastKnownBounds) == false)
            {
                MoveWindowCommand mwc = new MoveWindowCommand(this, Bounds, m_IxnelixNotebook.LastKnownBounds);
                a.AceCommandManager.AddToUndoList(mwc, false);
                Bounds = m_IxnelixNotebook.LastKnownBounds;
            }
        }

        private void HandleIxnelixNotebookCaptionChanged(object sender, EventArgs e)
        {
            if (WindowEventsEnabled == false)
                return;
            IApplication a = IxnelixGui.Application;
            IxnelixZone theIxnelixZone = a.ZoneCollection.SelectedZone;
            if (IxnelixNotebookViewCollection == null)
                return;
            if (ReferenceEquals(IxnelixNotebookViewCollection.IxnelixZone, theIxnelixZone) == false)
                return;
        }

        [Saveable()]
        public Rectangle Bounds
        {
            get
            {
                return m_Bounds;
            }
            set
            {
                m_Bounds = value;
            }
        }
        public void Show(IxnelixZone zone)
        {
            if (m_IxnelixNotebook == null)
            {
                Lanralin.Logger.WriteInfo("m_IxnelixNotebook is null");
                return;
            }
            // Events are off while the saved bounds are applied and the window is shown. This
            // keeps the resulting Move and Resize events from being recorded as a
            // MoveWindowCommand.
            WindowEventsEnabled = false;
            m_IxnelixNotebook.Bounds = m_Bounds;
            m_IxnelixNotebook.Visible = true;
            WindowEventsEnabled = true;
        }
        public void Restore()
        {
            // The window is returned to normal state first. The saved bounds are assigned only
            // when they differ from the window's bounds, and then the window is shown and brought
            // to the front.
            m_IxnelixNotebook.WindowState = FormWindowState.Normal;
            if (m_IxnelixNotebook.Bounds.Equals(Bounds) == false)
                m_IxnelixNotebook.Bounds = Bounds;
            m_IxnelixNotebook.Visible = true;
            m_IxnelixNotebook.BringToFront();
        }
        public void Hide()
        {
            if (m_IxnelixNotebook == null)
            {
                Lanralin.Logger.WriteInfo("m_IxnelixNotebook is null");
                return;
            }
            IApplication app = IxnelixGui.Application;
            // The window's last known bounds are captured into the saved bounds before hiding, so
            // a later Show puts it back there. A window that is already hidden keeps its saved
            // bounds.
            if (m_IxnelixNotebook.Visible)
            {
                Bounds = m_IxnelixNotebook.LastKnownBounds;

                m_IxnelixNotebook.Visible = false;
            }
        }
        public FormWindowState WindowState
        {
            get
            {
                if (IxnelixNotebook == null)
                    return FormWindowState.Normal;
                return IxnelixNotebook.WindowState;
            }
        }

        
        [GlobalizedDisplayName("כותרת")]
        [Saveable()]
        [GlobalizedCategory("Properties")]
        public string Caption
        {
            get
            {
                // Without a window, Caption falls back to ToString, which returns the locale's
                // empty-view text.
                if (IxnelixNotebook != null)
                    return IxnelixNotebook.Caption;
                return ToString();
            }
            set
            {
                // Null and empty captions are ignored. The value is kept in m_Caption even when no
                // window is attached yet, but the property-changed notification fires only once
                // the window's caption has been set.
                if (value == null)
                    return;
                if (value == "")
                    return;
                m_Caption = value;
                if (IxnelixNotebook == null)
                    return;
                IxnelixNotebook.Caption = value;
                OnPropertyChanged();
            }
        }
        public override List<ICommand> GetCurrentCommands(object caller)
        {
            // Returns a new list that copies the base commands for this view. A null result from
            // the base gives an empty list.
            List<ICommand> cl = new List<ICommand>();
            List<ICommand> cl2 = base.GetCurrentCommands(this);
            IApplication app = IxnelixGui.Application;
            if (cl2 != null)
            {
                foreach (ICommand c in cl2)
                    cl.Add(c);
            }

            return cl;
        }

        public void ShowProperties()
        {
            IApplication app = IxnelixGui.Application;
            app.ShowPropertiesForObject(this);
        }
        IxnelixNotebookViewCollection m_IxnelixNotebookViewCollection;
        public IxnelixNotebookViewCollection IxnelixNotebookViewCollection
        {
            get
            {
                // Scans every zone for a WindowViewCollection that contains this view and caches
                // the first match. If none is found, it logs each zone's contents and returns
                // null, and the search repeats on the next access.
                if (m_IxnelixNotebookViewCollection == null)
                {
                    IApplication a = IxnelixGui.Application;
                    IxnelixZoneCollection zc = a.ZoneCollection;
                    IxnelixNotebookViewCollection wvc;
                    foreach (IxnelixZone z in zc)
                    {
                        wvc = z.WindowViewCollection;
                        if (wvc.Contains(this))
                        {
                            m_IxnelixNotebookViewCollection = wvc;
                            break;
                        }
                    }
                    if (m_IxnelixNotebookViewCollection == null)
                    {
                        Lanralin.Logger.WriteError("Could not find a notebook view collection for notebook view {0} ({1})", this.Id, this.IxnelixNotebook.Id);
                        foreach (IxnelixZone z in zc)
                        {
                            Lanralin.Logger.WriteInfo("Checked in zone {0} '{1}' which contains the following notebooks:", z.Id, z.Caption);
                            IxnelixNotebookViewCollection wvc2 = z.WindowViewCollection;
                            foreach (IxnelixNotebookView wv2 in wvc2)
                                Lanralin.Logger.WriteInfo("notebook '{0}'", wv2.Id);
                            if (wvc2.Contains(this))
                                Lanralin.Logger.WriteInfo("contains me");
                            else
                                Lanralin.Logger.WriteInfo("does not contain me");
                        }
                    }
                }
                return m_IxnelixNotebookViewCollection;
            }
        }
        // 25.2.2016
        /// דפים
        [AceObject()]
        [GlobalizedDisplayName("דפים")]
        public IxnelixPageViewCollection PageCollection
        {
            get
            {
                if (IxnelixNotebook == null)
                    return null;
                return IxnelixNotebook.PageViewCollection;
            }
        }
        /// <summary>
        /// Sets the saved bounds and applies them through Restore. Unlike MaximizeInScreen, it adds
        /// no undo command. It does nothing when no window is attached.
        /// </summary>
        public void Move(Rectangle newBounds)
        {
            if (IxnelixNotebook == null)
                return;
            Bounds = newBounds;
            Restore();
        }
        /// <summary>
        /// 27.8.2016
        /// מכניס את החלון הנוכחי לשטח המלא של
        /// המסך.
        /// </summary>
        public void MaximizeInScreen()
        {
            if (IxnelixNotebook == null)
                return;
            // Takes the working area of the screen the window is on, found by index into
            // Screen.AllScreens. A MoveWindowCommand is added only when that area differs from the
            // saved bounds, and Bounds is not changed here directly.
            int screenId = Util.Window.GetScreenId(IxnelixNotebook);
            Rectangle r = Screen.AllScreens[screenId].WorkingArea;
            IApplication app = IxnelixGui.Application;
            if (Bounds.Equals(r) == false)
            {
                MoveWindowCommand mwc = new MoveWindowCommand(this, Bounds, r);
                app.AceCommandManager.AddToUndoList(mwc, true);
            }
        }
        public IxnelixNotebookView Clone()
        {
            // The notebook is cloned inside the initializer, so the one-time setter attaches
            // handlers to the copy. The Caption and TabOrientation setters then apply the copied
            // values to the cloned window.
            IxnelixNotebookView result = new IxnelixNotebookView()
            {
                IxnelixNotebook = IxnelixNotebook.Clone()
            };
            result.Bounds = Bounds;
            result.Caption = Caption;
            result.TabOrientation = TabOrientation;
            return result;
        }

        public static IxnelixNotebookView GetIxnelixNotebookView(IxnelixNotebook window)
        {
            // Searches only the first zone the window belongs to and matches by object identity.
            // It returns null when the window has no zones or no view holds it.
            ReadOnlyCollection<IxnelixZone> zones = window.Zones;
            if (zones.Count == 0)
                return null;
            foreach (IxnelixNotebookView view in zones[0].WindowViewCollection)
            {
                if (ReferenceEquals(view.IxnelixNotebook, window))
                    return view;
            }
            return null;
        }
    }
}
