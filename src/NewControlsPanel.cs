/*
 * A right-to-left flow panel of NewControlTool buttons. The buttons are read from the user XML
 * file IxnelixPanelMenu.ace when the panel is built, and read again on each daily-update
 * application event. Drag events are passed to the enclosing splitter panel; if a drop leaves that
 * panel without a control, the default control type from options is created in it. A right click
 * starts a short timer that shows the splitter panel's menu while the panel is still empty. The
 * ISaveable and ICloneable members and the PropertyChanged event throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows.Forms;
using System.Drawing;
using System.Xml;

using Lanralin;

namespace Solvelin.Ace.UI
{
    [AceObjectImage("Solvelin.Ace.UI.Resources.emptyPanel.png;Ixnelix"),
    DisplayName("תפריט כתבות ריקות")]
    public class NewControlsPanel : FlowLayoutPanel, IIxnelixObject, ISaveable, ICloneable
    {
        private string m_Id;

        public NewControlsPanel()
        {
            FlowDirection = FlowDirection.RightToLeft;
            WrapContents = true;
            AutoScroll = true;
            AutoSize = true;

            BackColor = Color.Transparent;

            AllowDrop = true;
            DragEnter += new DragEventHandler(HandleDragEnter);
            DragDrop += new DragEventHandler(HandleDragDrop);
            DragLeave += new EventHandler(HandleDragLeave);

            HScroll = VScroll = AutoScroll = false;

			// The subscription to the application event is removed in Dispose, so the application
			// holds no reference to a disposed panel.
			IxnelixGui.Application.AceApplicationEvent += new AceApplicationEventHandler(Application_AceApplicationEvent);

            LoadItems();
        }

		private void Application_AceApplicationEvent(object sender, AceApplicationEventArgs e)
		{
			if (e.EventType != AceApplicationEventType.AceDailyUpdate)
				return;

			LoadItems();
            Refresh();
		}

        public override string ToString()
        {
            return "תפריט בכתבות ריקות";
        }

        /// <summary>
        /// Replaces every tool. The existing controls are detached and disposed first, then the XML
        /// file is read. If the file cannot be read, the panel stays empty.
        /// </summary>
        public void LoadItems()
        {
            // The controls are copied into a list before Clear, so disposing them never happens
            // while the panel's own collection is being enumerated.
            List<Control> oldControls = new List<Control>();
            foreach (Control control in Controls)
                oldControls.Add(control);
            Controls.Clear();
            foreach (Control control in oldControls)
            {
                NewControlTool oldTool = control as NewControlTool;
                if (oldTool != null)
                    oldTool.Click -= new EventHandler(HandleToolClick);
                control.Dispose();
            }
            XmlDocument doc = new XmlDocument();
            if (!AceFile.Instance.TryReadUserXmlFile(null, doc, "IxnelixPanelMenu.ace"))
                return;

            // Only top-level nodes named buttonmenu, matched in any case, are read. Each item
            // child, for example <item component="X" type="Y" visible="..."/>, becomes one tool.
            for (int menuIndex = 0; menuIndex < doc.ChildNodes.Count; menuIndex++)
            {
                XmlNode buttonMenuNode = doc.ChildNodes[menuIndex];
                if (buttonMenuNode.Name.ToLower() != "buttonmenu")
                    continue;

                for (int nodeIndex = 0; nodeIndex < buttonMenuNode.ChildNodes.Count; nodeIndex++)
                {
                    ToolStrip control = GetItemComponent(buttonMenuNode.ChildNodes[nodeIndex]);
                    // Items whose visible attribute evaluated to false are skipped.
                    if (control == null || control.Visible == false)
                        continue;

                    AddTool(control.Name, control.Tag as string);
                }
            }
        }

        /// <summary>
        /// A ToolStrip is used only to carry the parsed name, visibility and type. It is never
        /// added to the panel. The method returns null for nodes other than item and for items with
        /// no component or an empty component.
        /// </summary>
        private ToolStrip GetItemComponent(XmlNode node)
        {
            if (node.Name.ToLower() != "item")
                return null;

            ToolStrip control = new ToolStrip();
            control.Name = "";
            for (int attrIndex = 0; attrIndex < node.Attributes.Count; attrIndex++)
            {
                XmlAttribute attr = node.Attributes[attrIndex];
                switch (attr.Name.ToLower())
                {
                    case "component":
                        control.Name = attr.Value;
                        break;

                    case "visible":
                        bool val = false;
                        // The visible attribute is evaluated against the application. If
                        // evaluation fails, Visible keeps its default value.
                        if (!LanralinMenuManager.TryEvalBoolProperty(IxnelixGui.Application, attr.Value, ref val))
                            break;
                        control.Visible = val;
                        break;

                    case "type":
                        control.Tag = attr.Value;
                        break;

                    default:
                        break;
                }
            }

            if (!string.IsNullOrEmpty(control.Name))
                return control;

            return null;
        }

        /// <summary>
        /// Tools whose Available is false after construction are dropped without being added.
        /// </summary>
        private void AddTool(string component, string type)
        {
            if (component == "")
                return;

            NewControlTool tool = new NewControlTool(component, type);
            if (!tool.Available)
                return;

            tool.Click += new EventHandler(HandleToolClick);
            this.Controls.Add(tool);
        }

        /// <summary>
        /// Open split-button drop-downs are closed before the drag is passed on. Outside a splitter
        /// panel, the drop is refused.
        /// </summary>
        private void HandleDragEnter(object sender, DragEventArgs e)
        {
            foreach (Control control in Controls)
            {
                NewControlTool tool = control as NewControlTool;
                if (tool != null)
                    tool.SplitButton.HideDropDown();
            }

            IxnelixSplitterPanel splitterPanel = IxnelixSplitterPanel.GetIxnelixSplitterPanel(this);
            if (splitterPanel == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            DragEventsDispatcher.DispatchDragEnter(this, splitterPanel, e);
        }

        private void HandleDragLeave(object sender, EventArgs e)
        {
            IxnelixSplitterPanel splitterPanel = IxnelixSplitterPanel.GetIxnelixSplitterPanel(this);
            if (splitterPanel == null)
                return;

            DragEventsDispatcher.DispatchDragLeave(this, splitterPanel, e);
        }

        /// <summary>
        /// After the drop is dispatched, a splitter panel that is still empty gets a new control of
        /// the type named by NewPanelDefaultControl. An unknown type name is logged as a warning.
        /// </summary>
        private void HandleDragDrop(object sender, DragEventArgs e)
        {
            IxnelixSplitterPanel splitterPanel = IxnelixSplitterPanel.GetIxnelixSplitterPanel(this);
            if (splitterPanel == null)
                return;

            DragEventsDispatcher.DispatchDragDrop(this, splitterPanel, e);

            if (splitterPanel == null || splitterPanel.Control != null)
                return;

            string defaultControlTypeName = IxnelixGui.Application.Options.NewPanelDefaultControl;
            if (string.IsNullOrEmpty(defaultControlTypeName))
                return;

            IxnelixControlDescription controlDescription = AceControlsManager.Instance.GetIxnelixControlDescription(defaultControlTypeName);
            if (controlDescription == null)
            {
                Lanralin.Logger.WriteWarning("Cannot create a control of type {0}", defaultControlTypeName);
                return;
            }

            IIxnelixControl control = controlDescription.CreateControl();
            if (control == null)
                return;

            splitterPanel.AddControl(control);
        }

        private void HandleToolClick(object sender, EventArgs e)
        {
            NewControlTool tool = sender as NewControlTool;
        }

        #region NewControlClickEvent
        public event NewControlClickEventHandler NewControlClick;

        /// <summary>
        /// The event is raised only when it has subscribers.
        /// </summary>
        protected void OnNewControlClick(NewControlClickEventArgs e)
        {
            if (NewControlClick != null)
                NewControlClick(this, e);
        }

        #endregion //NewControlClickEvent


        #region IIxnelixObject Members

        /// <summary>
        /// The Id is built on first use from the type's full name and the hash code, for example
        /// "Solvelin.Ace.UI.NewControlsPanel.12345", and is then cached.
        /// </summary>
        string IIxnelixObject.Id
        {
            get
            {
                if (string.IsNullOrEmpty(m_Id))
                    m_Id = string.Format("{0}.{1}", this.GetType().FullName, this.GetHashCode());
                return m_Id;
            }
        }

        /// <summary>
        /// Adding or removing a PropertyChanged handler throws NotSupportedException.
        /// </summary>
        event EventHandler IIxnelixObject.PropertyChanged
        {
            add { throw new NotSupportedException(); }
            remove { throw new NotSupportedException(); }
        }

        List<ICommand> IIxnelixObject.GetCurrentCommands(object caller)
        {
            return null;
        }

        #endregion




		public string Caption
		{
			get { return "אזור פתיחה מהירה"; }
			set { }
		}

		/// <summary>
		/// This control can always be saved
		/// </summary>
		public bool DoSave { get { return true; } }

		/// <summary>
		/// Each ISaveable member listed here and ICloneable.Clone throw NotSupportedException, so
		/// the panel cannot be serialized, loaded or cloned through those interfaces.
		/// </summary>
		XmlElement ISaveable.GetXmlElement(XmlDocument doc, SaveableOption saveableOption) { throw new NotSupportedException(); }
		XmlElement ISaveable.GetXmlElement(XmlDocument doc) { throw new NotSupportedException(); }
		event EventHandler ISaveable.Serializing { add { throw new NotSupportedException(); } remove { throw new NotSupportedException(); } }
		void ISaveable.LoadFromElement(XmlElement xmlElement) { throw new NotSupportedException(); }
		object ICloneable.Clone() { throw new NotSupportedException(); }
        #region overridden methods

        /// <summary>
        /// A one-shot handler: the timer stops and disposes itself on its first tick. The menu is
        /// shown at the cursor, converted to client coordinates, only if the enclosing splitter
        /// panel is still empty.
        /// </summary>
        void Timer_Tick(object sender, EventArgs e)
        {
            Timer tick = sender as Timer;
            if (tick != null)
            {
                tick.Stop();
                tick.Dispose();
            }
            IxnelixSplitterPanel panel = IxnelixSplitterPanel.GetIxnelixSplitterPanel(this);
            if (panel == null)
                return;
            if (panel.Status != IxnelixSplitterPanel.PanelStatus.Empty)
                return;
            panel.ShowMenu(this, PointToClient(Cursor.Position));
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Right)
                return;

            //the reason for doing this and not OnClick is: the control should get the focus.
            Timer timer = new Timer();
            // Each right click creates its own 10 ms timer, and Timer_Tick frees that timer.
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Interval = 10;
            timer.Start();
        }

        /// <summary>
        /// Removing handlers with new delegates works because delegates compare equal when they
        /// have the same target and the same method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Solvelin.Ace.UI.IxnelixGui.Application.AceApplicationEvent -= new AceApplicationEventHandler(Application_AceApplicationEvent);
                foreach (object control in this.Controls)
                {
                    NewControlTool tool = control as NewControlTool;
                    if (tool != null)
                        tool.Click -= new EventHandler(HandleToolClick);
                }
            }
            base.Dispose(disposing);
        }

        #endregion
    }



    /// <summary>
    /// Carries the description of the control type chosen in a NewControlClick event.
    /// </summary>
    public class NewControlClickEventArgs : EventArgs
    {
        private IxnelixControlDescription m_IxnelixControlDescription;

        public NewControlClickEventArgs(IxnelixControlDescription aceControlDescription)
        {
            m_IxnelixControlDescription = aceControlDescription;
        }

        public IxnelixControlDescription IxnelixControlDescription
        { get { return m_IxnelixControlDescription; } }
    }

}
