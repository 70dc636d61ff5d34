/*
 * Holds the application object and the state of at most one maximized control in static fields,
 * and moves that control either to a separate notebook view or to a full-size frame, then back.
 * MaximizeIxnelixControl records the control. In InsideParent mode it enlarges the control's frame
 * to cover its mesh. Otherwise it puts a placeholder where the control was and moves the control's
 * view onto a new page of a new notebook view in the selected zone. RestoreMaximizedIxnelixControl
 * undoes whichever path was taken, using the presence of the placeholder to tell the two apart.
 * Most properties forward to the application object, so Application must be set before they are
 * read; the dialog helpers open their forms next to the mouse pointer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Solvelin.Ace.UI;
using Solvelin.Ace;
using Solvelin.Ace.Util;

using Locale = Solvelin.Ace.Util.Locale;
using Window = Solvelin.Ace.Util.Window;
using Reflection = Solvelin.Ace.Util.Reflection;

namespace Solvelin.Ace.UI
{
    public static class IxnelixGui
    {
        /// <summary>
        /// Assigned through Application; every member that forwards to it, except the Dirty setter,
        /// reads it without a null check.
        /// </summary>
        static IApplication m_Application;
        /// <summary>
        /// The single control that is currently maximized, or null; MaximizeIxnelixControl sets it
        /// and the restore methods clear it.
        /// </summary>
        static IIxnelixControl m_MaximizedControl;
        /// <summary>
        /// Frame bounds saved by an InsideParent maximize; Rectangle.Empty means nothing was saved,
        /// and RestoreMaximizedIxnelixControlInParent then returns without changing the frame.
        /// </summary>
        static Rectangle m_RestoreRectangle = Rectangle.Empty;
        /// <summary>
        /// The page, zone, placeholder and notebook view built for a maximize outside the parent; a
        /// non-null m_PlaceHolderControl is what makes RestoreMaximizedIxnelixControl take the
        /// notebook-view restore path.
        /// </summary>
        static MaxAcePage m_MaxPage;
        static IxnelixZone m_MaxZone;
        static MaxPlaceHolderControl m_PlaceHolderControl;
        static MaxIxnelixNotebookView m_MaxView;

        public static IApplication Application
        {
            get
            {
                return m_Application;
            }
            set
            {
                m_Application = value;
            }
        }

        /// <summary>
        /// Reading needs Application to be set; writing is silently skipped when it is null.
        /// </summary>
        public static bool Dirty
        {
            get
            {
                return m_Application.Dirty;
            }
            set
            {
                if (m_Application != null)
                {
                    m_Application.Dirty = value;
                }
            }
        }

        public static int MaxAllowedNotebooks
        {
            get
            {
                return m_Application.MaxAllowedNotebooks;
            }
        }

        public static bool PageLeftEdgeToolbars { get; set; }

        public static bool NewPageWithFloatingWindow { get; set; }

        public static bool AllowFramewinCrossings { get; set; }

        public static string SplitterPanelInfoText { get; set; }

        public static int MaxAllowedZones
        {
            get
            {
                return m_Application.MaxAllowedZones;
            }
        }

        public static bool AllowSplitters
        {
            get
            {
                return m_Application.AllowSplitters;
            }
        }

        public static MaximizeType MaximizeMode
        {
            get
            {
                return m_Application.MaximizeMode;
            }
        }

        public static IIxnelixControl MaximizedControl
        {
            get
            {
                return m_MaximizedControl;
            }
        }

        /// <summary>
        /// In InsideParent mode the whole frame is enlarged, so any control sharing the maximized
        /// control's IxnelixFrameWin counts as maximized. In other modes only the exact control
        /// does. Objects that are not WinForms controls match only by identity.
        /// </summary>
        public static bool IsMaximized(IIxnelixControl control)
        {
            if (MaximizeMode != MaximizeType.InsideParent)
            {
                return (control == m_MaximizedControl);
            }

            if (control == m_MaximizedControl)
            {
                return true;
            }

            Control a = control as Control;
            Control b = m_MaximizedControl as Control;
            if ((a == null) || (b == null))
            {
                return false;
            }

            // The wa != null test stops two controls that both lack a frame from matching each
            // other through null == null.
            IxnelixFrameWin wa = IxnelixFrameWin.GetAceFrameWin(a);
            return (wa != null) && (wa == IxnelixFrameWin.GetAceFrameWin(b));
        }

        public static MaxPlaceHolderControl MaxPlaceHolderControl
        {
            get
            {
                return m_PlaceHolderControl;
            }
        }

        internal static MaxIxnelixNotebookView MaxView
        {
            get
            {
                return m_MaxView;
            }
        }

        /// <summary>
        /// Returns default_pos unless there is a current article and more than one screen. In that
        /// case it returns the top-left of the working area of a screen chosen from the screen
        /// showing the article's form.
        /// </summary>
        static Point GetMaxViewPosition(IxnelixControlView view, Point default_pos)
        {
            Point location = default_pos;

            if (view == null)
            {
                return location; // this is OK, it may be macro
            }

            IxnelixArticle article = view.GetCurrentArticle();;
            if (article == null)
            {
                return location;
            }

            // Now we have the current form. From it, we need to
            // know on which monitor it is being displayed, then
            // place the frame on a window on the other monitor.
            // We must not use the screen on which it's displayed,
            // because not all users have two monitors.

            if (Screen.AllScreens.Length == 1)
            {
                return location;
            }

            int screenId = Window.GetScreenId(article.FindForm());
            
            // In NewNotebookInOtherScreen mode, screen 0 maps to 1 and any other screen maps to 0;
            // for example, a form on screen 2 of three gives screen 0. In other modes the form's
            // own screen is used.
            if (MaximizeMode == MaximizeType.NewNotebookInOtherScreen)
            {
                screenId = (screenId == 0 ? 1 : 0);                
            }

            Screen scr = Screen.AllScreens[screenId];
            location = scr.WorkingArea.Location;

            return location;
        }

        /// <summary>
        /// Uses the screen under the mouse pointer and returns the size of its working area, which
        /// leaves out taskbars and docked toolbars.
        /// </summary>
        public static Size GetCurrentScreenWorkingArea()
        {
            // We have the mouse position. From it, we need to know
            // on which monitor it is being displayed.
            int screenId = Window.GetScreenId(Control.MousePosition);
            Screen scr = Screen.AllScreens[screenId];
            Size size = scr.WorkingArea.Size;

            return size;
        }

        /// <summary>
        /// Maximizes using the application's configured MaximizeMode.
        /// </summary>
        public static void MaximizeIxnelixControl(IIxnelixControl control)
        {
            MaximizeIxnelixControl(control, MaximizeMode);
        }

        /// <summary>
        /// Only one control is maximized at a time. Passing the control that is already maximized
        /// does nothing. Passing a different control first restores the current one; if both
        /// controls are on the same page the call ends there, so the second request only restores.
        /// </summary>
        public static void MaximizeIxnelixControl(IIxnelixControl control, MaximizeType maxType)
        {
            if (m_MaximizedControl == control)
            {
                return;
            }

            if (m_MaximizedControl != null)
            {
                IxnelixPage currentPage = IxnelixPage.GetPage(m_MaximizedControl as Control);
                IxnelixPage newControlPage = IxnelixPage.GetPage(control as Control);
                RestoreMaximizedIxnelixControl();
                if (currentPage == newControlPage)
                {
                    return;
                }
            }

            // A placeholder stands in for a control already maximized elsewhere, so it is never
            // maximized itself; the method returns before m_MaximizedControl is assigned.
            if (control is MaxPlaceHolderControl)
            {
                return; // do not maximize this
            }
            
            // Assigned before the null check, so a null control that reaches this point leaves
            // nothing recorded as maximized.
            m_MaximizedControl = control;

            if (control == null)
            {
                return;
            }

            // InsideParent enlarges the control's frame in place; the rest of this method builds a
            // separate notebook view instead.
            if (maxType == MaximizeType.InsideParent)
            {
                MaximizeIxnelixControlInParent();
                return;
            }

            // The new notebook view goes into the currently selected zone; if no zone is selected,
            // nothing is built.
            m_MaxZone = m_Application.ZoneCollection.SelectedZone;
            if (m_MaxZone == null)
            {
                return;
            }

            if (control is Control)
            {
                (control as Control).Update();
            }

            // Created by type name through the object creator; the placeholder keeps a reference
            // to the maximized control so it can be found again when restoring.
            m_PlaceHolderControl = AceObjectsCreator.Create("Solvelin.Ace.UI.MaxPlaceHolderControl") as MaxPlaceHolderControl;
            if (m_PlaceHolderControl == null)
            {
                return; // this was not supposed to happen
            }

            m_PlaceHolderControl.MaximizedControl = control;

            IxnelixControlView aceControlView = IxnelixControlView.GetIxnelixControlView(control);
            IxnelixSplitterPanel splitterPanel = IxnelixSplitterPanel.GetIxnelixSplitterPanel(control as Control);

            // The notebook stays hidden while its page and content are set up, and is only
            // positioned and shown further down.
            m_MaxView = new MaxIxnelixNotebookView();
            m_MaxZone.WindowViewCollection.Add(m_MaxView);

            m_MaxPage = new MaxAcePage();
            m_MaxView.IxnelixNotebook.Visible = false;
            m_MaxView.IxnelixNotebook.InternalAddPage(m_MaxPage, -1);
            m_MaxView.Caption = "החלון הוגדל למסך מלא. סגור כדי להחזיר למקומו";

            IxnelixArticle currentArticle = IxnelixArticle.GetArticle(control as Control);

            // Computed while the view is still in its original article, because GetMaxViewPosition
            // reads the view's current article.
            Point maxViewPosition = GetMaxViewPosition(aceControlView, m_MaxView.IxnelixNotebook.Location);

            // Remembers which control view was selected in the article, so the placeholder takes
            // that slot and the selection can be set back after the view has moved.
            int indexOfRestore = 0;
            if (currentArticle != null)
            {
                indexOfRestore = currentArticle.ControlViewCollection.SelectedIndex;
            }

            if (splitterPanel != null)
            {
                splitterPanel.InternalAddControl(m_PlaceHolderControl, indexOfRestore); // there has to be *something* there instead of the article
            }

            if (aceControlView != null)
            {
                // CanDispose is off while the view is removed from its article and added to the
                // max page, then turned back on, so the removal step does not dispose the panel
                // being moved.
                aceControlView.IxnelixControlPanel.CanDispose = false;

                if (currentArticle != null)
                {
                    currentArticle.ControlViewCollection.Remove(aceControlView);
                }

                m_MaxPage.IxnelixMesh.SplitterPanel.InternalAddControlView(aceControlView, -1);
                aceControlView.IxnelixControlPanel.CanDispose = true;
            }
            else
            {
                // A control without a control view is added directly to the max page's splitter
                // panel.
                m_MaxPage.IxnelixMesh.SplitterPanel.AddControl(control);
            }

            m_MaxView.IxnelixNotebook.Location = maxViewPosition;
            m_MaxView.IxnelixNotebook.Visible = true;
            m_MaxView.WindowEventsEnabled = true;

            // The original article gets SetMaximizeStatus(true, false) and the article that now
            // hosts the view gets (true, true) below; restoring sets (false, false).
            if (currentArticle != null)
            {
                currentArticle.SetMaximizeStatus(true, false);

                // SelectedIndex can be -1 when nothing was selected; in that case it is not
                // written back.
                if (indexOfRestore >= 0)
                {
                    currentArticle.ControlViewCollection.SelectedIndex = indexOfRestore;
                }
            }

            m_MaxView.IxnelixNotebook.BringToFront();

            // Looked up again because the view now lives in the max page, so GetCurrentArticle
            // returns the article there rather than the original one.
            IxnelixControlView cv = IxnelixControlView.GetIxnelixControlView(control);
            if (cv != null)
            {
                IxnelixArticle article = cv.GetCurrentArticle();
                if (article != null)
                {
                    article.SetMaximizeStatus(true, true);
                }
            }
        }

        /// <summary>
        /// Enlarges the frame that holds the maximized control to cover its mesh and saves the old
        /// bounds in m_RestoreRectangle. A control with no frame first has MakeJumpout called on
        /// its article. MaxFromSplitter records that case so the restore calls MakeJumpout again.
        /// </summary>
        static void MaximizeIxnelixControlInParent()
        {
            // Maximized control had alraeady been "removed" from the Mesh. Now we are
            // just setting the frame to full screen.

            if (m_MaximizedControl == null)
            {
                return;
            }

            Control control = m_MaximizedControl as Control;
            if (control == null)
            {
                return;
            }

            bool makeJumpout = false;
            IxnelixFrameWin ixnelixFrameWin = IxnelixFrameWin.GetAceFrameWin(control);
            if (ixnelixFrameWin == null)
            {
                // this is a "hole" that had been used instead of the control. The control itself is
                // no longer in the mesh - it's just a reference. We can only get the rectangle of the
                // parent mesh.

                IxnelixArticle hole = IxnelixArticle.GetArticle(control);
                if (hole == null)
                {
                    return;
                }

                makeJumpout = true;
                hole.MakeJumpout();
            }

            // Looked up again, because MakeJumpout may have put the control into a frame.
            ixnelixFrameWin = IxnelixFrameWin.GetAceFrameWin(control);
            if (ixnelixFrameWin == null)
            {
                return;
            }

            // Assign to the restore rectangle and then maximize
            m_RestoreRectangle = new Rectangle(ixnelixFrameWin.Location, ixnelixFrameWin.Size);

            IxnelixMesh ixnelixMesh = IxnelixMesh.GetMesh(ixnelixFrameWin); // note that the frame buffers around the mesh (there are gaps)
            if (ixnelixMesh == null)
            {
                return;
            }

            // Places the frame at the mesh origin and gives it the mesh's full width and height.
            ixnelixFrameWin.Location = new Point(0, 0);
            ixnelixFrameWin.Size = new Size(ixnelixMesh.Width, ixnelixMesh.Height);

            IxnelixArticle article = IxnelixArticle.GetArticle(control);
            if (article == null)
            {
                return;
            }

            article.SetMaximizeStatus(true, true);
            article.MaxFromSplitter = makeJumpout;
        }

        public static void CloseAllJumpouts()
        {
            JumpoutArticle.CloseAll();
        }

        /// <summary>
        /// InsideParent mode with no placeholder means the frame was enlarged in place. A
        /// placeholder means the notebook-view path was used, which can happen even in InsideParent
        /// mode when the caller passed a different maxType.
        /// </summary>
        public static void RestoreMaximizedIxnelixControl()
        {
            // we make them be the same thing in default mode, just to make sure
            if ((MaximizeMode == MaximizeType.InsideParent) && (m_PlaceHolderControl == null))
            {
                RestoreMaximizedIxnelixControlInParent();
                return;
            }

            // Cleared before the checks below, so an early return still leaves nothing recorded as
            // maximized.
            IIxnelixControl control = m_MaximizedControl;
            m_MaximizedControl = null;

            if (m_PlaceHolderControl == null)
            {
                return;
            }

            if (control == null)
            {
                return;
            }

            IxnelixControlView placeHolderView = IxnelixControlView.GetIxnelixControlView(m_PlaceHolderControl);
            if (m_MaxPage == null)
            {
                return;
            }

            IxnelixSplitterPanel splitterPanel = IxnelixSplitterPanel.GetIxnelixSplitterPanel(m_PlaceHolderControl);
            IxnelixArticle oldArticle = IxnelixArticle.GetArticle(m_PlaceHolderControl);
            // Slot the placeholder holds in the original article; the control view goes back into
            // this slot and the slot is then selected. Stays 0 if the article or the placeholder
            // view cannot be found.
            int indexOfMaximized = 0;

            if ((oldArticle != null) && (placeHolderView != null))
            {
                indexOfMaximized = oldArticle.ControlViewCollection.IndexOf(placeHolderView);
            }

            IxnelixArticle article = IxnelixArticle.GetArticle(control as Control);
            if (article == null)
            {
                return;
            }

            IxnelixControlView ixnelixControlView = IxnelixControlView.GetIxnelixControlView(control);
            if (ixnelixControlView == null)
            {
                return;
            }

            // As when maximizing, disposal is switched off while the view moves from the max page
            // back into the splitter panel.
            ixnelixControlView.IxnelixControlPanel.CanDispose = false;
            article.ControlViewCollection.Remove(ixnelixControlView);

            if (splitterPanel != null)
            {
                splitterPanel.InternalAddControlView(ixnelixControlView, indexOfMaximized);
            }

            ixnelixControlView.IxnelixControlPanel.CanDispose = true;

            if (oldArticle != null)
            {
                // This will dispose the placeholder view
                oldArticle.ControlViewCollection.Remove(placeHolderView);
                oldArticle.ControlViewCollection.SelectedIndex = indexOfMaximized;
            }

            // Restoring: Remove the maximized view

            if (Application.PageCollection.Contains(m_MaxPage))
            {
                Application.PageCollection.Remove(m_MaxPage);
            }

            // Clears, closes and removes the max notebook from its notebook and zone collections,
            // so no reference to it remains after the restore.
            m_MaxView.IxnelixNotebook.PageViewCollection.Clear();
            m_MaxView.ForceClose();
            m_MaxView.InternalRemoveWindowView();            
            m_MaxView.IxnelixNotebookViewCollection.Remove(m_MaxView);

            if (m_MaxZone != null)
            {
                if (m_MaxZone.WindowViewCollection.Contains(m_MaxView))
                {
                    m_MaxZone.WindowViewCollection.Remove(m_MaxView);
                }
            }

            m_MaxView.Hide();
            // Clearing the placeholder lets the next restore in InsideParent mode take the
            // in-parent path.
            m_PlaceHolderControl = null;

            // Looked up again after the move, so this is the article that hosts the view now.
            IxnelixArticle maxArticle = IxnelixArticle.GetArticle(control as Control);
            if (maxArticle != null)
            {
                maxArticle.SetMaximizeStatus(false, false);
            }
        }

        /// <summary>
        /// Undoes MaximizeIxnelixControlInParent: it puts the frame back to m_RestoreRectangle,
        /// then clears both that rectangle and m_MaximizedControl.
        /// </summary>
        static void RestoreMaximizedIxnelixControlInParent()
        {
            // Maximized control had alraeady been "removed" from the Mesh. Now we are
            // just setting the frame to normal again.

            if (m_MaximizedControl == null)
            {
                return;
            }

            Control control = m_MaximizedControl as Control;
            if (control == null)
            {
                return;
            }

            IxnelixFrameWin ixnelixFrameWin = IxnelixFrameWin.GetAceFrameWin(control);
            if (ixnelixFrameWin == null)
            {
                return;
            }

            if (m_RestoreRectangle.IsEmpty)
            {
                return;
            }

            ixnelixFrameWin.Location = new Point(m_RestoreRectangle.X, m_RestoreRectangle.Y);
            ixnelixFrameWin.Size = new Size(m_RestoreRectangle.Width, m_RestoreRectangle.Height);
            m_RestoreRectangle = Rectangle.Empty;
            m_MaximizedControl = null;

            IxnelixArticle article = IxnelixArticle.GetArticle(control);
            if (article == null)
            {
                return;
            }

            article.SetMaximizeStatus(false, false);

            // MaxFromSplitter was set when the maximize had to call MakeJumpout; it is called
            // again here for that case.
            if (article.MaxFromSplitter)
            {
                article.MakeJumpout();
            }
        }

        /// <summary>
        /// The shorter overloads pass null for the missing data arguments; every overload needs
        /// Application to be set.
        /// </summary>
        public static void OnAceApplicationEvent(AceApplicationEventType eventType, object data, object data1)
        {
            m_Application.OnAceApplicationEvent(eventType, data, data1);
        }

        public static void OnAceApplicationEvent(AceApplicationEventType eventType, object data)
        {
            m_Application.OnAceApplicationEvent(eventType, data, null);
        }

        public static void OnAceApplicationEvent(AceApplicationEventType eventType)
        {
            m_Application.OnAceApplicationEvent(eventType, null, null);
        }

        /// <summary>
        /// Returns the trimmed text when the result is OK and null for any other result; the form
        /// is disposed on both paths.
        /// </summary>
        public static string RenameDialogBox(string header, string currentValue)
        {
            InputForm inputForm = new InputForm();
            inputForm.Header = header;
            inputForm.Text = currentValue;

            // Puts the form's bottom-right corner at the pointer. The pointer is first limited to
            // the right and bottom of its screen, and the result is limited to 0 at the left and
            // top. For example, pointer (300, 200) with a 400-wide form gives x = 300 - 400 =
            // -100, clamped to 0.
            Point pos = Control.MousePosition;
            {
                int screenId = Window.GetScreenId(pos);
                Rectangle rect = Screen.AllScreens[screenId].Bounds;

                int x = pos.X;
                if (x > rect.Right)
                {
                    x = rect.Right;
                }

                x -= inputForm.Width;
                if (x < 0)
                {
                    x = 0;
                }

                int y = pos.Y;
                if (y > rect.Bottom)
                {
                    y = rect.Bottom;
                }

                y -= inputForm.Height;
                if (y < 0)
                {
                    y = 0;
                }

                inputForm.Location = new Point(x, y);
            }

            DialogResult result = inputForm.ShowDialog();
            if (result != DialogResult.OK)
            {
                inputForm.Dispose();
                return null;
            }

            string text = inputForm.Text.Trim();
            inputForm.Dispose();
            return text;
        }

        /// <summary>
        /// Returns orgUserCaption unchanged when the dialog is not confirmed with OK. On OK it
        /// returns the edited caption, with suffixes added as described below.
        /// </summary>
        public static string ChangeTitleDialog(string header, string orgUserCaption)
        {
            // we are trying to support AccountTitleInCaption and this means displaying the
            // original user creation caption, which is $.
            // the account appears after the caption ONLY if the $ is followed by space, which
            // means that we need to get "$ " is is the value is "$";
            // the "zero" user does not have that, thus the orgUserCaption
            // will be "!$", and that's why the original title is "$"
            string orgTitle = orgUserCaption;
            bool appendHierAccountTitle = true; // append account to caption
            // A caption matching the converted "!$" value opens the form with Aoc.rx.Pre as its
            // text and the append option off.
            if (orgTitle != null && orgTitle == (Aoc.rx)"!$")
            {
                appendHierAccountTitle = false;
                orgTitle = Aoc.rx.Pre;
            }

            ChangeTitleForm titleForm = new ChangeTitleForm();
            titleForm.Header = header;
            titleForm.Text = orgTitle;
            titleForm.AppendHierAccountTitle = appendHierAccountTitle;

            // Same placement rule as RenameDialogBox: the bottom-right corner goes at the pointer,
            // clamped to the screen edges and to 0.
            Point pos = Control.MousePosition;
            {
                int screenId = Window.GetScreenId(pos);
                Rectangle rect = Screen.AllScreens[screenId].Bounds;

                int x = pos.X;
                if (x > rect.Right)
                {
                    x = rect.Right;
                }

                x -= titleForm.Width;
                if (x < 0)
                {
                    x = 0;
                }

                int y = pos.Y;
                if (y > rect.Bottom)
                {
                    y = rect.Bottom;
                }

                y -= titleForm.Height;
                if (y < 0)
                {
                    y = 0;
                }

                titleForm.Location = new Point(x, y);
            }

            DialogResult result = titleForm.ShowDialog();
            if (result != DialogResult.OK)
            {
                titleForm.Dispose();
                return orgUserCaption;
            }

            string capt = titleForm.Text;
            if (capt == (Aoc.rx)"!$")
            {
                capt += " "; // this is needed so we will not be confused later on with HierAccount                
            }

            // The suffixes are applied in this order. A caption matching the "!$" value, returned
            // with the option off, therefore ends with a space followed by "!".
            if (titleForm.AppendHierAccountTitle == false)
            {
                capt += "!";
            }

            titleForm.Dispose();
            return capt;
        }

        /// <summary>
        /// Filters offer common image extensions or all files. Returns null on cancel; otherwise
        /// loads the chosen file through ImageLoader.Load with its second argument set to true.
        /// </summary>
        public static Image ChangeImageFileDialog(string imagesFolder)
        {
            OpenFileDialog fd = new OpenFileDialog();
            fd.InitialDirectory = imagesFolder;
            fd.Title = "בחר תמונה";
            fd.Filter = "תמונות|*.BMP;*.JPG;*.GIF;*.png;*.jpeg;*.tiff|All files (*.*)|*.*";

            DialogResult result = fd.ShowDialog();
            if (result != DialogResult.OK)
            {
                return null;
            }

            return ImageLoader.Load(fd.FileName, true);
        }

        /// <summary>
        /// Tries, in order, a DisplayNameAttribute on the type, then the Name of the registered
        /// control description, then the full type name; returns null for a null type.
        /// </summary>
        public static string GetDisplayName(Type t)
        {
            if (t == null)
            {
                return null;
            }

            Attribute a = Reflection.GetAttribute(typeof(DisplayNameAttribute), t);
            DisplayNameAttribute displayNameAttribute = a as DisplayNameAttribute;
            if (displayNameAttribute != null)
            {
                return displayNameAttribute.DisplayName;
            }

            IxnelixControlDescription ixnelixControlDescription = AceControlsManager.Instance.GetIxnelixControlDescription(t);
            if (ixnelixControlDescription != null)
            {
                return ixnelixControlDescription.Name;
            }

            return t.FullName;
        }
    }
}
