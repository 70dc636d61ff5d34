/*
 * Provides a base form whose status, size and location are written to and read from XML through
 * SaveableHelper, so a window can be recreated where the user left it. GetXmlElement saves the
 * properties marked Saveable, plus Id and Image, after first raising Serializing, and
 * LoadFromElement applies the saved values back. While the window is minimized or maximized, the
 * saved size and location come from values captured in WndProc just before the system command, not
 * from the current bounds. Clone copies the saved properties into a fresh ExtraWindow by way of a
 * new XML document.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Lanralin;
using Solvelin.Ace;

namespace Solvelin.Ace.UI
{
    /// <summary>
    /// A window whose status, size and location are saveable,
    /// so it can be restored with its last size and location
    /// </summary>
    public class ExtraWindow : Form, IIxnelixObject, ISaveable, ICloneable
    {
        private const int WM_SYSCOMMAND = 0x112;
        protected String m_Caption;
        protected string m_Name = "";
        /// <summary>
        /// Hold the normal size and location recorded just before a minimize or maximize command.
        /// They stay Empty until the first such command arrives.
        /// </summary>
        protected Size HoldSize = Size.Empty;
        protected Point HoldLocation = Point.Empty;
        private string m_Id;
        private bool m_FirstTime = true;
        private System.ComponentModel.IContainer components = null;

        public ExtraWindow()
        {
            InitializeComponent();
            // Starts as Created, and ExtraWindowCollection.ShowWindows shows only windows whose
            // status is Ready.
            WindowStatus = Status.Created;
        }

        // for open windows status is Ready, for close windows status is Closed
        public enum Status
        {
            Created,
            Ready,
            Closed,
            Disposed
        };

        [Saveable]
        public ExtraWindow.Status WindowStatus { get; set; }

        public String Id 
        {
            get
            {
                if (String.IsNullOrEmpty(m_Id))
                {
                    // The Id is built once, on first read, from the full type name, a dot and the
                    // hash code, and is then kept, so every later read returns the same string.
                    m_Id = String.Format("{0}.{1}",this.GetType().FullName,this.GetHashCode());
                }
                return m_Id;
            }
            
            protected internal set
            {
                m_Id = value;
            }
        }

        public string ControlName
        {
            get { return m_Name; }
            protected set { m_Name = value; }
        }

        [GlobalizedCategory("Properties")]
        [GlobalizedDisplayName("כותרת")]
        public String Caption
        {
            get 
            {
                // Returns ControlName alone when no caption is set. Otherwise it joins the two as
                // ControlName, then "- ", then the caption, for example "Chart- Daily".
                if (String.IsNullOrEmpty(m_Caption))
                {
                    return ControlName; 
                }
                return (ControlName + "- " + m_Caption);
            }
            set { 
                m_Caption = value;            
            }
        }
       
        #region saveable properties

        [Saveable]
        public Size WindowSize
        {
            get
            {
                // do not remember maximized\minimized size & location
                if (this.WindowState == FormWindowState.Minimized ||
                    this.WindowState == FormWindowState.Maximized)
                {
                    return HoldSize;
                }

                return this.Size;
            }
            set
            {
                this.Size = value;
            }
        }

        [Saveable]
        public Point WindowLocation
        {
            get
            {
                // do not save maximized\minimized control size & location
                if (this.WindowState == FormWindowState.Minimized ||
                    this.WindowState == FormWindowState.Maximized)
                {
                    return HoldLocation;
                }

                return this.Location;
            }
            set
            {
                this.Location = value;
            }
        }
        #endregion saveable properties

        public virtual void ForceClose()
        {
            Close();
        }

        public event EventHandler PropertyChanged;

        /// <summary>
        ///  Generic property changed notifier
        /// </summary>
        private void OnPropertyChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, EventArgs.Empty);
        }

        public List<ICommand> GetCurrentCommands(Object caller)
        {
            List<ICommand> allCommands = new List<ICommand>();

            return allCommands;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // OnControlActivate receives true only the first time the window becomes visible, and
            // false on every later show.
            if (this.Visible)
            {
                OnControlActivate(m_FirstTime);
                m_FirstTime = false;
            }
        }


        // overridables for inheriting controls

        protected virtual void OnControlActivate(bool firstTime)
        {
        }

        protected virtual void OnMinimizeRequest(EventArgs e)
        {
            // before minimizing we need to keep the original control
            // size and location !
            if (this.WindowState == FormWindowState.Normal)
            {
                this.HoldSize = this.Size;
                this.HoldLocation = this.Location;
            }
        }

        protected virtual void OnMaximizeRequest(EventArgs e)
        {
            // before mazimizing we need to keep the original control
            // size and location !
            this.HoldSize = this.Size;
            this.HoldLocation = this.Location;
        }

        /// <summary>
        /// get a message, and eventually let go of it
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_SYSCOMMAND)
            {
                // Both handlers run before base.WndProc acts on the command, so the bounds they
                // capture are still the normal, pre-command ones.
                if ((m.WParam.ToInt32() & 0xFFF0) == 0xF020) // minimize
                    OnMinimizeRequest(EventArgs.Empty);
                if ((m.WParam.ToInt32() & 0xFFF0) == 0xF030) // maximize
                    OnMaximizeRequest(EventArgs.Empty);
                Logger.WriteInfo("commane {0}", m.WParam.ToInt32());
            }

            // hand over the message to the base class
            base.WndProc(ref m);
        }

        #region ILoadSaveable Members

        public XmlElement GetXmlElement(XmlDocument doc, SaveableOption saveableOption)
        {
            SaveableHelper saveable = new SaveableHelper(this);
            saveable.WhiteList.Add("Id"); // add Id property which is otherwise not saved as a property 
            saveable.WhiteList.Add("Image");

            // Raised before the helper reads the properties, so handlers can update values that
            // should be written.
            if (Serializing != null)
                Serializing(this, EventArgs.Empty);

            XmlElement respElement = saveable.GetXmlElement(doc);
            return respElement;
        }

        /// <param name="doc"></param>
        /// <returns></returns>
        public XmlElement GetXmlElement(XmlDocument doc)
        {
            // since this inheritor is not critical, don't save anything as critical
            return GetXmlElement(doc, SaveableOption.None);
        }

        public event EventHandler Serializing;

        public void LoadFromElement(XmlElement xmlElement)
        {
            InternalLoadProperties(xmlElement);
        }

        private void InternalLoadProperties(XmlElement xmlElement)
        {
            // A null element leaves the window unchanged.
            if (xmlElement == null)
                return;

            SaveableHelper saveable = new SaveableHelper(this);
            saveable.LoadProperties(xmlElement);
        }
        #endregion
        #region ISaveable Members

        public virtual bool DoSave
        {
            get { return true; }
        }


        #endregion

        public virtual object Clone()
        {
            // Copies only what GetXmlElement writes: this window is saved to a new document, and
            // that element is loaded into a new plain ExtraWindow.
            ExtraWindow ew = new ExtraWindow();
            XmlDocument doc = new XmlDocument();

            XmlElement ewElement = GetXmlElement(doc);
            ew.LoadFromElement(ewElement);
            return ew;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Virtual so that derived forms can replace the layout. StartPosition Manual lets a loaded
        /// WindowLocation decide where the form opens.
        /// </summary>
        protected virtual void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ExtraWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(547, 412);
            this.Name = "ExtraWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);
        }
    }
}
