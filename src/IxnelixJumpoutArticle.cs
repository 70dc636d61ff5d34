using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Solvelin.Ace.Util;
using Aocell;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// This class implements the jumpout article.
	/// </summary>
	public class JumpoutArticle : Form, IIxnelixObject
	{
		private static List<JumpoutArticle>	m_ActiveJumpouts = new List<JumpoutArticle>();

        IxnelixZone                 m_Zone;

		JumpoutPlaceHolderControl	m_PlaceHolderControl;
		IIxnelixControl				m_IxnelixControl;
		IxnelixArticle				m_AceArticle;
	
		private bool			m_AlwaysVisible = true;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="placeHolder">Dummy control which holds the place for the control to jumpout</param>
		/// <param name="aceControl">the control to jumpout</param>
		public JumpoutArticle(JumpoutPlaceHolderControl placeHolder, IIxnelixControl aceControl)
		{
            this.m_Zone = IxnelixGui.Application.ZoneCollection.SelectedZone;
			this.m_PlaceHolderControl = placeHolder;
			
			if (aceControl == null)
				return;
			// get the article
			IxnelixArticle article = IxnelixArticle.GetArticle(aceControl as Control);
			if (article == null)
				return;
            IxnelixGui.Application.ZoneCollection.SelectedZoneChanged += new ZoneEventHandler(ZoneCollection_SelectedZoneChanged);

			// init the controls properties
			this.AutoScaleMode = AutoScaleMode.Font;
			this.RightToLeft = RightToLeft.Yes;
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.StartPosition = FormStartPosition.Manual;
			this.Size = article.Size;
			this.TopMost = true;

			// create the article that shows the jumped out control
			this.m_AceArticle = new IxnelixArticle();
			this.m_AceArticle.ShowTitle = article.ShowTitle;
			this.m_AceArticle.SetJumpoutMode();
			this.m_AceArticle.Dock = DockStyle.Fill;

			// set the size, font, ... of the form
			this.m_AceArticle.RightToLeft = article.RightToLeft;

			// add the article to the form
			this.Controls.Add(this.m_AceArticle);

			
			// add event for close
			this.Closed   += new EventHandler(this.JumpoutArticleClosed);
			
			// adjust the context menu
			this.ContextMenuStrip = new ContextMenuStrip();
			this.ContextMenuStrip.Opening	+= new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip_Opening);
			
			// remember this jumpout
			m_ActiveJumpouts.Add(this);

			// add the control itself
			this.m_IxnelixControl = aceControl;
			this.m_IxnelixControl.CaptionChanged -= new EventHandler(this.value_CaptionChanged);


			// exchange the placeholder with the IxnelixControl
		
			// first get controlviews
			IxnelixControlView aceControlView = IxnelixControlView.GetIxnelixControlView(this.m_IxnelixControl);
			if (aceControlView == null)
				return;
			IxnelixSplitterPanel splitterPanel = IxnelixSplitterPanel.GetIxnelixSplitterPanel((Control)this.m_IxnelixControl);
			if (splitterPanel == null)
				return;
			int i = article.ControlViewCollection.SelectedIndex;
			// the control moves: its article must not dispose it
			aceControlView.IxnelixControlPanel.CanDispose = false;
			article.ControlViewCollection.Remove(aceControlView);

			// remove the control view, fill in place holder
			splitterPanel.InternalAddControl(this.m_PlaceHolderControl, i);

			// add the control, 
			this.m_AceArticle.InternalAddIxnelixControlView(aceControlView, -1);
			aceControlView.IxnelixControlPanel.CanDispose = true;
			this.Text	= MLRenderer.GetInnerText(this.m_IxnelixControl.Caption);
			
			this.m_IxnelixControl.CaptionChanged += new EventHandler(this.value_CaptionChanged);

			// register this class for mouse events
			((Control)this.m_IxnelixControl).MouseUp += new MouseEventHandler(this.HandleMouseUp);

		}

		/// <summary>
		/// whether the jumpout should be visible at all times or only in the current zone
		/// </summary>
		public bool AlwaysVisible
		{
			get { return this.m_AlwaysVisible; }
			set { this.m_AlwaysVisible = value; }
		}
        
        private void ZoneCollection_SelectedZoneChanged(object sender, EventArgs e)
        {
            if (this.m_Zone == IxnelixGui.Application.ZoneCollection.SelectedZone)
            {
                this.Show();
                return;
            }
            if (this.m_AlwaysVisible)
            {
                this.Show();
                return;
            }
            this.Hide();
        }

		#region context menu handling
		private void ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			BuildContextMenu();
		}

		private void BuildContextMenu()
		{
			ContextMenuStrip cms = this.ContextMenuStrip;

			cms.Items.Clear();
			if (this.IxnelixControl == null)
				return;
            
        	List<ICommand> cmds = ((IIxnelixObject)this.IxnelixControl).GetCurrentCommands(this);
			foreach (ICommand cmd in cmds)
				cms.Items.Add(ObjectBrowser.ToolStripItemFromCommand(cmd));
		}
		#endregion

        public new void Show()
        {
            this.IxnelixControl.ActiveStatus = true;
            base.Show();
        }

		/// <summary>
		/// Closes all jumped out controls
		/// </summary>
		public static void CloseAll()
		{
			JumpoutArticle[] temp = new JumpoutArticle[JumpoutArticle.m_ActiveJumpouts.Count];

			JumpoutArticle.m_ActiveJumpouts.CopyTo(temp);
			foreach (JumpoutArticle j in temp)
			{
				j.Close();
			}
			JumpoutArticle.m_ActiveJumpouts.Clear();
		}

		/// <summary>
		/// Closed the just closed jumpout controlview
		/// </summary>
		/// <param name="sender">Sender</param>
		/// <param name="e">unused</param>
		private void JumpoutArticleClosed(object sender, EventArgs e)
		{
			// update list of jumpouts
			JumpoutArticle.m_ActiveJumpouts.Remove(this);
            
            IxnelixGui.Application.ZoneCollection.SelectedZoneChanged -= new ZoneEventHandler(ZoneCollection_SelectedZoneChanged);

            // reintegrate the control
			if (this.m_PlaceHolderControl == null)	// already taken place
				return;
			IIxnelixControl ixnelixControl = this.IxnelixControl;
			if (ixnelixControl == null)
				return;
			// unregister event handler
			ixnelixControl.CaptionChanged -= new EventHandler(this.value_CaptionChanged);
			((Control)ixnelixControl).MouseUp -=  new MouseEventHandler(this.HandleMouseUp);

			// first get controlview
			IxnelixControlView aceControlView = IxnelixControlView.GetIxnelixControlView(this.m_PlaceHolderControl);
			if (aceControlView == null)
				return;
			// get IxnelixSplitterPanel
			IxnelixSplitterPanel splitterPanel = IxnelixSplitterPanel.GetIxnelixSplitterPanel((Control)this.m_PlaceHolderControl);
			if (splitterPanel == null)
				return;
			// get its article
			IxnelixArticle article = IxnelixArticle.GetArticle(this.m_PlaceHolderControl);
			if (article == null)
				return;

			// remove the place holder control
			int i = article.ControlViewCollection.IndexOf(aceControlView);

			article.ControlViewCollection.Remove(aceControlView);

			// remove this control and replace with the original IxnelixControl
			IxnelixArticle jumpoutIxnelixArticle = IxnelixArticle.GetArticle((Control)ixnelixControl);
			if (jumpoutIxnelixArticle == null)
				return;
			IxnelixControlView ixnelixControlView = IxnelixControlView.GetIxnelixControlView(ixnelixControl);
			if (ixnelixControlView == null)
				return;
			ixnelixControlView.IxnelixControlPanel.CanDispose = false;
			jumpoutIxnelixArticle.ControlViewCollection.Remove(ixnelixControlView);

			splitterPanel.InternalAddControlView(ixnelixControlView, i);
			ixnelixControlView.IxnelixControlPanel.CanDispose = true;

			// everything OK		
			this.m_PlaceHolderControl = null;
			IxnelixArticle.GetArticle((Control)ixnelixControl).JumpoutRectangle = new Rectangle(this.Location, this.Size);
            
		}

		/// <summary>
		/// Returns the jumpout article the control is assigned to or null
		/// </summary>
		/// <param name="c">Control</param>
		/// <returns>The jumpout article or null</returns>
		public static JumpoutArticle GetJumpoutArticle(Control c)
		{
			return Window.GetParent<JumpoutArticle>(c);
		}

		/// <summary>
		/// Handle 'Esc' key to close
		/// </summary>
		/// <param name="msg">Msg</param>
		/// <param name="keyData">Key data</param>
		/// <returns></returns>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				this.Close();
				return true;
			}

			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// IIxnelixControl jumped out
		/// </summary>
		public IIxnelixControl IxnelixControl
		{
			get { return this.m_IxnelixControl; }
		}
		#region Mouse click handler
		private void HandleMouseUp(object sender, MouseEventArgs e)
		{
			ContextMenuStrip cms = this.ContextMenuStrip;
			if (cms == null)
				return;

			// setup RTL
			Control c = this.IxnelixControl as Control;
			if (c != null)
				cms.RightToLeft = c.RightToLeft;

			if (e.Button == MouseButtons.Right)
				cms.Show(MousePosition);
		}
		#endregion

		#region Value handlers
		/// <summary>
		/// Eventhandler is called when the name of the data object has changed
		/// </summary>
		/// <param name="sender">The object which changed its name</param>
		/// <param name="e">unused</param>
		private void value_CaptionChanged(object sender, EventArgs e)
		{
			this.Text = MLRenderer.GetInnerText(this.IxnelixControl.Caption);
		}
		#endregion

		/// <summary>
		/// Handles when the jumpout article is closing
		/// </summary>
		/// <param name="m">window message</param>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == 0xa3/*WM_NC_LBUTTONDBLCLK*/)
			{
				Close();
				return;
			}

			base.WndProc (ref m);
		}


		#region IIxnelixObject Members

		public bool DoSave
		{
			get { return true; }
		}

		public System.Xml.XmlElement GetXmlElement(System.Xml.XmlDocument doc, SaveableOption saveableOption)
		{
			SaveableHelper helper = new SaveableHelper(this);
			helper.WhiteList.Add("Id");

			// fire event
			if (Serializing != null)
				Serializing(this, EventArgs.Empty);
			
			return helper.GetXmlElement(doc);
		}

		public System.Xml.XmlElement GetXmlElement(System.Xml.XmlDocument doc)
		{
			return GetXmlElement(doc, SaveableOption.Object);
		}

		/// <summary>
		/// Event will be fired while the object is serialized
		/// </summary>
		public event EventHandler Serializing;

		public void LoadFromElement(System.Xml.XmlElement xmlElement)
		{
			SaveableHelper helper = new SaveableHelper(this);
			helper.LoadProperties(xmlElement);
		}

		/// <summary>
		/// Id of the object
		/// </summary>
		public string Id
		{
			get
			{
				if (string.IsNullOrEmpty(this.m_Id))
					this.m_Id = string.Format("{0}.{1}", this.GetType().FullName, this.GetHashCode());
				return this.m_Id;
			}
			protected internal set
			{
				this.m_Id = value;
			}
		}
		string m_Id;

		public event EventHandler PropertyChanged;

		protected void OnPropertyChanged()
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, EventArgs.Empty);
		}

		public List<ICommand> GetCurrentCommands(object caller)
		{
			List<ICommand> result = new List<ICommand>();
			return result;
		}


		public object Clone()
		{
			JumpoutArticle j = IxnelixObject.DeepCopy(this) as JumpoutArticle;
			return j;
		}

		#endregion

        #region IIxnelixControl interface
        public string Caption
        {
            get { return IxnelixControl.Caption; }
            set { }
        }
        #endregion

	}


	/// <summary>
	/// This class implements a control which can be used as holder when a control is jumped out.
	/// </summary>
	[IxnelixControlAttribute("ממלא מקום לכתבה", "Dummy holding place for jumpout control", "", IxnelixControlUsage.None)]
	[TypeConverter(typeof(IxnelixControlTypeConverter))]
	public class JumpoutPlaceHolderControl : PlaceHolderControl
	{
		IIxnelixControl	m_JumpoutControl;

		/// <summary>
		/// Constructor.
		/// </summary>
		public JumpoutPlaceHolderControl()
		{
		}

		public override string ToString()
		{
			return "Jumpout Dummy Place Holder";
		}

		protected override void OnLabelClick()
		{
			if (this.m_JumpoutControl != null && this.m_JumpoutControl is Control)
			{
				Form form = ((Control)this.m_JumpoutControl).FindForm();
				form.Close();
			}
		}

		/// <summary>
		/// Control held in this location
		/// </summary>
		public IIxnelixControl JumpoutControl
		{
			get { return this.m_JumpoutControl; }
			set
			{
				this.m_JumpoutControl = value;
				this.SetLabelText("החלון בחוץ. לחץ כאן להחזירו");
                this.SetBackgroundImage(value as Control);
			}
		}

		public override string Caption
		{
			get { return "המאמר הפעיל נמצא בחוץ"; }
		}

		/// <summary>
		/// Overrides xml element initialization
		/// </summary>
		/// <returns></returns>
		public override XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption)
		{
			if (this.XmlElement == null)
				return null;
			return Aoc.Misc.Misc.CopyXmlElement(this.XmlElement, doc);
		}

	}
}
