/*
 * A tool strip that shows a single menu-driven button for one component. Its text, image and
 * drop-down items come from the menu that LanralinMenuManager returns for "IxnelixPanelMenu" and
 * that component. SetButtonDropDownMenu rebuilds everything at construction and again each time
 * the drop-down opens: it fetches the menu item, copies its text and image onto both buttons,
 * clones its children into the split button, and shows either the split button or the plain one.
 * Clicks and drag-drops both reach DoMenuCommand, which splits the item's Tag into a command and
 * its parenthesised parameters. Clicks are dispatched through MenuClick, while drops go straight
 * to the enclosing splitter panel; skin changes re-apply the "SplitterPanel" draw style.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Solvelin.Ace;
using Solvelin.Ace.Util;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Xml;


namespace Solvelin.Ace.UI
{
    [DisplayName("אייקון תפריט בכתבות ריקות")]
    class NewControlTool : ToolStrip , IIxnelixGuiObject 
    {
        /// <summary>
        /// Shown when the component's menu item has child items; its drop-down holds clones of
        /// those children built by BuildButtonMenuItems.
        /// </summary>
        ToolStripSplitButton m_Button ;
        /// <summary>
        /// Shown instead of m_Button when there is no menu item or it has no children, so exactly
        /// one of the two buttons is visible after SetButtonsVisibility.
        /// </summary>
        ToolStripButton m_NoItemsButton ;
        /// <summary>
        /// Menu item last returned by GetComponentMenu, or null when the menu manager has none for
        /// the component; it is replaced every time the drop-down opens.
        /// </summary>
        ToolStripMenuItem m_MenuItem ;
        /// <summary>
        /// Key used to look up the menu; it also appears in the placeholder button text and is
        /// passed to MenuClick for clicked commands.
        /// </summary>
        string m_Component = "" ;
        /// <summary>
        /// When not empty, overrides the control type parsed from a command's parameters when
        /// CanAcceptObjects looks up a control description.
        /// </summary>
        string m_Type = "" ;
        public NewControlTool (string component , string type)
        {
            // Both fields are set before SetButtonDropDownMenu runs, because the placeholder text
            // built in SetCommonButtonProperties reads m_Component.
            m_Component = component ;
            m_Type  = type ;

            this.RightToLeft = RightToLeft.Yes;

            AllowItemReorder = false;
            m_Button = new ToolStripSplitButton();
            m_NoItemsButton = new ToolStripButton();

            m_Button.ImageScaling = ToolStripItemImageScaling.None;
            m_NoItemsButton.ImageScaling = ToolStripItemImageScaling.None ;

            // Builds the menu once now so the strip has text, image and the right visible button
            // before it is first shown.
            SetButtonDropDownMenu(component);

            // The split button reacts only to its main part via ButtonClick; the arrow part opens
            // the drop-down, which raises DropDownOpening instead.
            m_Button.ButtonClick +=new EventHandler(HandleClick);
            m_NoItemsButton.Click +=new EventHandler(HandleClick);

            m_Button.DragOver += new DragEventHandler(Button_DragOver);
            m_Button.DragDrop +=new DragEventHandler(button_DragDrop);

            m_NoItemsButton.DragOver +=new DragEventHandler(Button_DragOver);
            m_NoItemsButton.DragDrop +=new DragEventHandler(button_DragDrop);

            m_Button.DropDownOpening +=new EventHandler(m_Button_DropDownOpening);

            // Drop handlers on the top-level drop-down let a drag target one item; Menu_DragOver
            // attaches the same handlers to submenus as they open during a drag.
            ToolStripDropDownMenu menu = m_Button.DropDown as ToolStripDropDownMenu ;
            menu.AllowDrop  = true ;
            menu.DragOver +=new DragEventHandler(Menu_DragOver);
            menu.DragDrop +=new DragEventHandler(Menu_DragDrop);

            this.AllowDrop = true ;
            BackColor = Color.Transparent;
            CanOverflow = true;
            Dock = DockStyle.None;
            GripStyle = ToolStripGripStyle.Hidden;
            Items.Add(m_Button);
            Items.Add(m_NoItemsButton);
            Renderer = LanralinMenuManager.Instance.CreateMenuRenderer() ;
            MouseHover +=new EventHandler(this.HandleMouseHover);

            ApplySkin() ;
            // Dispose removes this subscription, so the application-wide event stops calling into
            // a disposed strip.
            IxnelixGui.Application.CurrentSkinChanged += new SkinEventHandler(HandleCurrentSkinChanged);
        }

        private void m_Button_DropDownOpening(object sender, EventArgs e)
        {
            // Rebuilding on every opening picks up changes to the managed menu since the last
            // opening, and replaces the button images each time.
            SetButtonDropDownMenu(m_Component);
        }

        private void CopyMi()
        {
        }

        private void copyMi_Click(object sender, EventArgs e)
        {
            CopyMi();
        }
        private void ChangeImage()
        {
        }
        private void Delete()
        {
        }
        private void deleteMi_Click(object sender, EventArgs e)
        {
            Delete();
        }

        private void ShowProperties()
        {
            // The strip itself is the object whose properties are shown, unlike GetObjectToStyle,
            // which prefers the enclosing panel.
            IxnelixGui.Application.ShowPropertiesForObject(this);
        }

        private void mi1_Click(object sender, EventArgs e)
        {
            ShowProperties();
        }
        private void ShowStyleDialog()
        {
            IxnelixGui.Application.ShowStyleDialog (this);
        }

        private void HandleCurrentSkinChanged(object sender, EventArgs e)
        {
            ApplySkin();
        }

        private void ApplySkin()
        {
            DrawStyle ds = IxnelixGui.Application.GetDrawStyle("SplitterPanel");

            m_Button.ForeColor = ds.ForeColor;
            m_Button.BackColor = ds.BackColor;
            m_Button.Font = ds.Font;

            m_NoItemsButton.ForeColor = ds.ForeColor;
            m_NoItemsButton.BackColor = ds.BackColor;
            m_NoItemsButton.Font = ds.Font;

            Renderer = LanralinMenuManager.Instance.CreateMenuRenderer();
            Refresh();
        }

        /// <summary>
        /// Returns the enclosing splitter panel when there is one, so style edits apply to the
        /// panel; otherwise it falls back to the strip itself.
        /// </summary>
        public virtual object GetObjectToStyle()
        {
            IxnelixSplitterPanel msp = IxnelixSplitterPanel.GetIxnelixSplitterPanel(this);
            object result = msp;
            if (msp == null)
                result = this;

            return result;
        }
        /// <summary>
        /// m_MenuItem must be assigned before SetButtonsVisibility, which reads the field rather
        /// than a parameter.
        /// </summary>
        private void SetButtonDropDownMenu(string component)
        {
            m_MenuItem = GetComponentMenu(component);
            SetCommonButtonProperties(m_Button, m_MenuItem );
            SetCommonButtonProperties(m_NoItemsButton, m_MenuItem );

            BuildButtonMenuItems(m_MenuItem);
            SetButtonsVisibility();
        }

        /// <summary>
        /// Returns null when the manager gives an empty menu. With several items, it logs and uses
        /// only the first; if that first item is not a ToolStripMenuItem, the cast also yields
        /// null.
        /// </summary>
        private ToolStripMenuItem GetComponentMenu(string component)
        {
            ContextMenuStrip  components = LanralinMenuManager.Instance.GetObjectMenus(this , "IxnelixPanelMenu", component);
            if (components.Items.Count == 0)
                return null ;

            if (components.Items.Count != 1)
                Lanralin.Logger.WriteLine("IxnelixPanelMenu.{0} should not contains more than ONE main Menu Item. Only the first item is relevant", component);

            return components.Items[0] as ToolStripMenuItem;
        }
        /// <summary>
        /// Copies the menu item's text and image onto a button. With a null menu item, the text
        /// becomes a placeholder containing the component name, the image falls back to
        /// ImageLoader.DefaultImage, dropping is turned off and the Tag is cleared, so clicks and
        /// drops do nothing.
        /// </summary>
        private void SetCommonButtonProperties(ToolStripItem button, ToolStripMenuItem menuItem)
        {
            button.TextImageRelation = TextImageRelation.ImageAboveText;
            button.ImageScaling = ToolStripItemImageScaling.None;

            Image image = null;
            string text = string.Format("לא מוגדר [{0}]", m_Component);
            if (menuItem != null)
            {
                text = menuItem.Text;
                image = menuItem.Image;
            }

            image = image ?? ImageLoader.DefaultImage;

            Image oldImage = button.Image;
            // The button gets its own Bitmap copy, so disposing the previous copy on the next
            // rebuild never touches the menu item's image; without the dispose, every drop-down
            // opening would leave one undisposed bitmap per button.
            button.Image = new Bitmap(image);
            if (oldImage != null)
                oldImage.Dispose();
            button.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            button.Text = text;

            button.Alignment = ToolStripItemAlignment.Left;
            if (menuItem != null)
            {
                button.AllowDrop = true;
                button.Margin = new Padding(4);
                // The Tag carries the command string that ParseMenuCommand later splits, so it
                // must come from the menu item.
                button.Tag = menuItem.Tag;
            }
            else
            {
                button.AllowDrop = false;
                button.Tag = null;
            }
        }

        private void BuildButtonMenuItems(ToolStripMenuItem mi)
        {
            // Clearing first keeps repeated rebuilds from stacking duplicate items.
            m_Button.DropDownItems.Clear();

            if (mi == null)
                return;

            for (int i = 0; i < mi.DropDownItems.Count; i++)
            {
                m_Button.DropDownItems.Add(GetClonedItem(mi.DropDownItems[i]));
            }
        }

        /// <summary>
        /// Recursively copies an item and its whole submenu tree. Anything that is not a
        /// ToolStripMenuItem becomes a new separator, and its visibility and colours are copied
        /// only if the source really was a separator. Every cloned menu item, at any depth, is
        /// wired to HandleClick.
        /// </summary>
        private ToolStripItem GetClonedItem(ToolStripItem mi)
        {
            ToolStripMenuItem iMenuItem = mi as ToolStripMenuItem;
            if (iMenuItem == null)
            {
                ToolStripSeparator separator = mi as ToolStripSeparator;
                ToolStripSeparator result = new ToolStripSeparator();

                if (separator != null)
                {
                    result.Available = separator.Available;
                    CloneToolStripItemProperties(separator, result);
                }
                return result;
            }

            ToolStripMenuItem clone = new ToolStripMenuItem();
            clone.Text = iMenuItem.Text;
            clone.Available = iMenuItem.Available;
            clone.Enabled = iMenuItem.Enabled;
            clone.Checked = iMenuItem.Checked;
            clone.CheckOnClick = iMenuItem.CheckOnClick;
            // The image object is assigned, not copied, so the clone and the source refer to the
            // same Image.
            clone.Image = iMenuItem.Image;
            clone.Tag = iMenuItem.Tag;
            clone.ImageScaling = iMenuItem.ImageScaling;
            CloneToolStripItemProperties(iMenuItem, clone);
            clone.Click += new EventHandler(HandleClick);

            for (int i = 0; i < iMenuItem.DropDownItems.Count; i++)
            {
                ToolStripItem curItem = GetClonedItem(iMenuItem.DropDownItems[i]);
                clone.DropDownItems.Add(curItem);
            }

            return clone;
        }

        /// <summary>
        /// Only colours and font are carried over; other appearance settings of the source are not
        /// copied.
        /// </summary>
        private void CloneToolStripItemProperties(ToolStripItem source, ToolStripItem dest)
        {
            dest.BackColor = source.BackColor;
            dest.ForeColor = source.ForeColor;
            dest.Font = source.Font;
        }

        private void SetButtonsVisibility()
        {
            // For example, a menu item with three children shows the split button, while a null
            // item or one with zero children shows the plain button.
            bool showDropdown = (m_MenuItem != null && m_MenuItem.DropDownItems.Count > 0);
            m_Button.Visible = showDropdown;
            m_NoItemsButton.Visible = !showDropdown;
        }
        /// <summary>
        /// Handles dragging over an open drop-down: it selects the item under the cursor and allows
        /// Copy only if CanAcceptObjects accepts the data for that item. Points that are not on a
        /// ToolStripMenuItem, such as a separator, leave the effect unchanged.
        /// </summary>
        private void Menu_DragOver(object sender, DragEventArgs e)
        {
            ToolStripDropDownMenu menu = sender as ToolStripDropDownMenu;
            if (menu == null)
                return;

            // Drag coordinates arrive in screen space and must be converted before GetItemAt.
            Point p = menu.PointToClient(new Point(e.X, e.Y));

            ToolStripMenuItem mi = menu.GetItemAt(p) as ToolStripMenuItem;
            if (mi == null)
                return;

            mi.Select();
            bool canDrop = CanAcceptObjects(mi, e.Data);
            e.Effect = canDrop ? DragDropEffects.Copy : DragDropEffects.None;

            if (mi.HasDropDownItems)
            {
                // Opening the submenu during the drag lets the user reach nested items, which need
                // the same drop handlers as the top-level menu.
                mi.ShowDropDown();
                ToolStripDropDownMenu subMenu = mi.DropDown as ToolStripDropDownMenu;
                subMenu.AllowDrop = true;

                // Removing before adding keeps one subscription per submenu, since DragOver fires
                // repeatedly and removing a handler that is not attached does nothing.
                subMenu.DragDrop -= new DragEventHandler(Menu_DragDrop);
                subMenu.DragOver -= new DragEventHandler(Menu_DragOver);
                subMenu.DragDrop += new DragEventHandler(Menu_DragDrop);
                subMenu.DragOver += new DragEventHandler(Menu_DragOver);
            }

        }
        
        private void Menu_DragDrop(object sender, DragEventArgs e)
        {
            ToolStripDropDownMenu menu = sender as ToolStripDropDownMenu;
            if (menu == null)
                return;

            // Drop point converted from screen to menu coordinates, as in Menu_DragOver.
            Point p = menu.PointToClient(new Point(e.X, e.Y));
            // Taken before the menu closes: for Mono, whose closed menu has no item at any point.
            ToolStripMenuItem mi = menu.GetItemAt(p) as ToolStripMenuItem;
            // Both the menu and the split button's drop-down are closed before the command runs,
            // so the command's UI does not open under a still-visible menu.
            menu.Close();
            m_Button.HideDropDown();
            DoMenuCommand(mi, e.Data, true);
        }

        private void Button_DragOver(object sender, DragEventArgs e)
        {
            // Drags over either button are judged against the top-level menu item, not against the
            // sender.
            bool canDrop = CanAcceptObjects(m_MenuItem, e.Data);
            e.Effect = canDrop ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void button_DragDrop(object sender, DragEventArgs e)
        {
            m_Button.HideDropDown();
            DoMenuCommand(m_MenuItem, e.Data, true);
        }

        /// <summary>
        /// Decides whether a dragged data object can be dropped on an item. Only "NewControl" and
        /// "OpenTemplate" commands qualify. The first comma-separated parameter names the control
        /// type unless m_Type overrides it. For example, a Tag of "NewControl(Grid, x)" with an
        /// empty m_Type looks up the description for "Grid"; with m_Type set to "Chart", the lookup
        /// uses "Chart" instead.
        /// </summary>
        private bool CanAcceptObjects(ToolStripItem mi, IDataObject data)
        {
            if (mi == null || mi.Tag == null)
                return false;

            string cmd = "";
            string parms = "";
            ParseMenuCommand(mi.Tag.ToString(), out cmd, out parms);
            bool isNewControl = (cmd == "NewControl");
            bool isArticleTemplate = (cmd == "OpenTemplate");
            if (!isNewControl && !isArticleTemplate)
                return false;

            // With no parentheses, parms is empty and ps[0] is an empty string, so the lookup runs
            // on an empty type name unless m_Type is set.
            string[] ps = parms.Split(new char[] { ',' });
            int len = ps.Length;
            if (len == 0)
                return false;

            string type = ps[0].Trim();
            string component = type;
            if (!string.IsNullOrEmpty(m_Type))
                component = m_Type;

            IxnelixControlDescription c = IxnelixGui.Application.AceControlsManager.GetIxnelixControlDescription(component);
            if (c == null)
                return false;

            return c.CanAcceptObjects(data);
        }

        internal ToolStripSplitButton SplitButton
        {
            get { return m_Button; }
        }
        private void HandleMouseHover(object sender, EventArgs e)
        {
            // Focuses the enclosing page before the strip itself, so focus ends on the strip.
            IxnelixPage page = IxnelixPage.GetPage(this);
            if (page != null)
                page.Focus();

            this.Focus();

            // The tooltip depends on whether the drop-down has any items; with no items the method
            // returns early and the other text is never set.
            if (m_Button.DropDownItems.Count == 0)
            {
                m_Button.ToolTipText = "תפריט זה ריק";
                return;
            }

            m_Button.ToolTipText = "לחץ על החץ על מנת לראות עוד אפשרויות";
        }

        internal ToolStripSplitButton Button
        {
            get { return m_Button; }
        }
        public string Component
        {
            get { return m_Component; }
        }

        public bool Available
        {
            // True only when a menu item was found for the component and that item is Available.
            get { return m_MenuItem != null && m_MenuItem.Available ; }
        }

        /// <summary>
        /// An item whose Tag is null, while the split button is visible, opens the drop-down
        /// instead of running a command; for example, clicking the main part of a split button
        /// whose top menu item has no Tag. On the plain button the split button is hidden, so a
        /// null Tag goes to DoMenuCommand, which ignores it.
        /// </summary>
        private void HandleClick(object sender, EventArgs e)
        {
            ToolStripItem toolStripMenuItem = sender as ToolStripItem;
            if (toolStripMenuItem != null && toolStripMenuItem.Tag == null && m_Button.Visible)
            {
                    m_Button.ShowDropDown();
                return;
            }
            DoMenuCommand(toolStripMenuItem);
        }

        private LanralinAttribsList GetUserTemplateMenus()
        {
            return IxnelixSplitterPanel.GetUserTemplateMenus();
        }
        private void DoMenuCommand(ToolStripItem mi)
        {
            DoMenuCommand (mi, null, false);
        }
        /// <summary>
        /// Splits a command string at its parentheses. For example, "OpenTemplate(a.xml, p)" gives
        /// cmd "OpenTemplate" and parms "a.xml, p". Text without parentheses stays whole in cmd
        /// with empty parms. The greedy pattern spans from the first '(' to the last ')', and
        /// Replace removes every occurrence of the matched text.
        /// </summary>
        private void ParseMenuCommand(string fullCmd, out string cmd, out string parms)
        {
            parms = "";
            cmd = fullCmd;
            Match match = Regex.Match(fullCmd, @"\((.*)\)");
            if (match.Success)
            {
                parms = match.Groups[1].Value.Trim();
                string m = match.Groups[0].Value;
                cmd = cmd.Replace(m, "");
            }
        }
        /// <summary>
        /// Drops skip MenuClick and go straight to the splitter panel's OpenNewControlFromMenu,
        /// flagged as a template when the command is "OpenTemplate". Clicks go through MenuClick
        /// with this strip's component; nothing happens without a Tag, or for a drop when no panel
        /// encloses the strip.
        /// </summary>
        private void DoMenuCommand(ToolStripItem mi, IDataObject data, bool draged)
        {
            if (mi == null || mi.Tag == null)
                return;

            string cmd = "";
            string parms = "";
            ParseMenuCommand(mi.Tag.ToString(), out cmd, out parms);

            if (draged)
            {
                IxnelixSplitterPanel MSP = IxnelixSplitterPanel.GetIxnelixSplitterPanel(this);
                if (MSP == null)
                    return;

                IxnelixSplitterPanel.OpenNewControlFromMenu(MSP, parms, data, cmd == "OpenTemplate", false);
            }
            else
                MenuClick(m_Component, cmd, parms);
        }

        /// <summary>
        /// Handles a fixed set of commands locally and forwards every other one to the enclosing
        /// splitter panel, or drops it when there is none. "OpenTemplate" is handled locally only
        /// when the template loads; otherwise it falls through to the panel. It also serves as the
        /// callback for ShowMenu, so context-menu choices use the same dispatch.
        /// </summary>
        public void MenuClick(string component, string cmd, string parm)
        {
            switch (cmd)
            {
                case "Delete":
                    Delete();
                    return;
                case "Copy":
                    CopyMi();
                    return;
                case "Style":
                    ShowStyleDialog();
                    return;
                case "StyleCR":
                    IxnelixGui.Application.ShowColorRefDialog(this);
                    return;
                case "Properties":
                    ShowProperties();
                    return;
                case "ChangeImage":
                    ChangeImage();
                    return;
                case "OpenTemplate":
                    if (OpenArticleTemplate(parm))
                        return;
                    break;
            }
            IxnelixSplitterPanel MSP = IxnelixSplitterPanel.GetIxnelixSplitterPanel(this);
            if (MSP == null)
                return;

            MSP.MenuClick(component, cmd, parm);
        }

        /// <summary>
        /// Loads a template into the enclosing article. When the strip is in no article, it loads
        /// into a new article and adds that article's real control views to the splitter panel.
        /// Returns false when loading fails or when no panel is found in the new-article case,
        /// which lets MenuClick fall back to the panel.
        /// </summary>
        private bool OpenArticleTemplate(string parm)
        {
            IxnelixArticle oldArticle = IxnelixArticle.GetArticle(this);
            bool isFree = (oldArticle == null);
            if (oldArticle == null)
                oldArticle = new IxnelixArticle();

            string fileName, proc, param;
            IDataObject data = null;
            IxnelixSplitterPanel.ParseOpenCommandParameters(parm, out fileName, out proc, out param, ref data);
            if (!oldArticle.LoadArticleTemplate(fileName, false))
                return false;

            if (isFree)
            {
                IxnelixSplitterPanel MSP = IxnelixSplitterPanel.GetIxnelixSplitterPanel(this);
                if (MSP == null)
                    return false;

                foreach (IxnelixControlView view in oldArticle.ControlViewCollection)
                {
                    if (view.IxnelixControl != null && IxnelixArticle.IsRealControl(view.IxnelixControl))
                        MSP.InternalAddControlView(view, -1);
                }

            }

            // The open command's procedure, parameter and data parsed above are applied only after
            // a successful load.
            oldArticle.SetOpenCommandProperties(proc, param, data);
            return true;
        }

        public void ShowMenu(string component, Point at)
        {
            // MenuClick is the selection callback, so items chosen here follow the same command
            // dispatch as button clicks.
            LanralinMenuManager.Instance.ShowMenu(this, component, at, MenuClick);

        }
        public void ShowMenu(Control c, object obj, string component, Point at)
        {
            LanralinMenuManager.Instance.ShowMenu(c, obj , component, at, MenuClick);
        }

        /// <summary>
        /// Evaluates a word expression left to right with no precedence, and returns false for
        /// null. Operator words set op for every value word after them. A value word before any
        /// operator replaces the result, after "+" the result stays true only if both sides are
        /// true, and after "|" it becomes true if either side is. Unrecognised value words count as
        /// false. For example, true | false + false evaluates as (true | false) + false, which is
        /// false.
        /// </summary>
        private bool GetProperty(string p)
        {
            if (p == null)
                return false;

            string[] pars = Lanralin.StringExtensions.SplitToWords(p);
            bool result = false;
            string op = null;

            for (int i = 0; i < pars.Length; i++)
            {
                string cur = pars[i];
                if (cur == (Lanralin.rx)(Lanralin.rx_i)@"^&|&&|\+|and$")
                {
                    op = "+";
                }
                else if (cur == (Lanralin.rx)(Lanralin.rx_i)@"^\||\|\||or$")
                {
                    op = "|";
                }
                else
                {
                    bool curVal = false;
                    if (cur == (Lanralin.rx)(Lanralin.rx_i)"^(in)?float(ing)?$")
                    {
                        curVal = IsInFloatingWindow;
                    }
                    else if (cur == (Lanralin.rx)(Lanralin.rx_i)"^single(tab)?$")
                    {
                        curVal = (TabsCount == 0);
                    }
                    else if (cur == (Lanralin.rx)(Lanralin.rx_i)"^app:(.+)$")
                    {
                        cur = Lanralin.rx.D1;
                        // The application property counts only when it is a bool; any other value,
                        // including null, leaves curVal false.
                        object o = GetAppProperty(cur);
                        if (o is bool)
                            curVal = (bool)o;
                    }

                    if (op == null)
                        result = curVal;
                    else if (op == "+")
                        result = result ? curVal : false;
                    else if (op == "|")
                        result = result ? true : curVal;
                    else
                        Lanralin.Logger.WriteError("Unexpected op {0} in menu call to GetProperty({1})", op, p);
                }
            }

            return result;
        }

        private object GetAppProperty(string p)
        {
            return IxnelixGui.Application.GetProperty(p);
        }

        /// <summary>
        /// Counts the article's control views, leaving out the last one when it is a
        /// NewControlsControl. For example, three views ending in a NewControlsControl give 2, and
        /// no enclosing article gives 0.
        /// </summary>
        private int TabsCount
        {
            get
            {
                IxnelixArticle article = IxnelixArticle.GetArticle(this);
                if (article == null)
                    return 0;

                int result = article.ControlViewCollection.Count;
                if ((result > 0) && (article.ControlViewCollection[result - 1].IxnelixControl is NewControlsControl))
                    result--;

                return result;
            }
        }

        private bool IsInFloatingWindow
        {
            get
            {
                // True whenever GetAceFrameWin finds a frame window for the strip.
                IxnelixFrameWin frame = IxnelixFrameWin.GetAceFrameWin(this);
                return !(frame == null);
            }
        }

        #region IIxnelixGuiObject Members

        /// <summary>
        /// Id, GetCurrentCommands, Caption, both GetXmlElement overloads, LoadFromElement and Clone
        /// all throw NotSupportedException, so callers going through these interfaces must not use
        /// them on this strip.
        /// </summary>
        public string Id
        {
            get { throw new NotSupportedException(); }
        }

        public event EventHandler PropertyChanged;

        public List<ICommand> GetCurrentCommands(object caller)
        {
            throw new NotSupportedException();
        }
        #endregion

        
        #region ISaveable Members

        public string Caption
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public bool DoSave
        {
            // Always true, although the serialisation methods below throw.
            get { return true; }
        }

        public XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption)
        {
            throw new NotSupportedException();
        }

        public XmlElement GetXmlElement(XmlDocument doc)
        {
            throw new NotSupportedException();
        }

        public event EventHandler Serializing;

        public void LoadFromElement(System.Xml.XmlElement xmlElement)
        {
            throw new NotSupportedException();
        }

        public object Clone()
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Detaches every handler the constructor attached and clears the cloned drop-down items
        /// before the base disposal. Both button fields become null afterwards, so later code must
        /// not rely on them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The skin event is removed first because it is the only subscription held by an
                // object that outlives the strip.
                IxnelixGui.Application.CurrentSkinChanged -= new SkinEventHandler(HandleCurrentSkinChanged);
                if (m_Button != null)
                {
                    m_Button.ButtonClick -= new EventHandler(HandleClick);
                    m_Button.DragOver -= new DragEventHandler(Button_DragOver);
                    m_Button.DragDrop -= new DragEventHandler(button_DragDrop);
                    m_Button.DropDownOpening -= new EventHandler(m_Button_DropDownOpening);
                    ToolStripDropDownMenu menu = m_Button.DropDown as ToolStripDropDownMenu;
                    if (menu != null)
                    {
                        menu.AllowDrop = false;
                        menu.DragOver -= new DragEventHandler(Menu_DragOver);
                        menu.DragDrop -= new DragEventHandler(Menu_DragDrop);
                    }
                    m_Button.DropDownItems.Clear();
                    m_Button = null;
                }
                if (m_NoItemsButton != null)
                {
                    m_NoItemsButton.Click -= new EventHandler(HandleClick);
                    m_NoItemsButton.DragOver -= new DragEventHandler(Button_DragOver);
                    m_NoItemsButton.DragDrop -= new DragEventHandler(button_DragDrop);
                    m_NoItemsButton = null;
                }
                Renderer = null;
                MouseHover -= new EventHandler(this.HandleMouseHover);
            }
            base.Dispose(disposing);
        }

    }
}
