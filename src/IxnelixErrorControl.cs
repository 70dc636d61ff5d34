/*
 * Stands in for a control that could not be found, constructed or initialized. It paints a hatched
 * background and shows a red label describing the failure. It keeps the XML element it was loaded
 * from, so saving writes that element back out instead of this control's own state. Setting
 * Problem or Reason rebuilds the label text through SetErrorText. The FailedControlName setter
 * does not rebuild it, so the name must be set before Problem or Reason for it to appear.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Win32;

namespace Solvelin.Ace.UI {
    /// <summary>
    /// This control inherits from IxnelixControlBase which implement SaveObjectImplement and save/load using an XmlElement
    /// The reason we are inheriting from IxnelixControlBase is because we do not want the IxnelixErrorControl.cs class
    /// to save itself, we want the control that got the error to re-try.
    /// </summary>
    [Ace.ObjectBrowserUsage(ObjectBrowserUsage.AceSaveOnlyNoChildren)] 
    [TypeConverter(typeof(IxnelixControlTypeConverter))]
    [IxnelixControl("Error Control", "Dummy Control indicating error")]
    public class IxnelixErrorControl : IxnelixControlBase {

        /// <summary>
        /// Selects the Problem line in SetErrorText; Unknown and any unlisted value use the default
        /// message.
        /// </summary>
        public enum ProblemType {
            Unknown,
            NotFound,
            Constructor,
            Initialization,
        }


        private ProblemType m_ProblemType;
        private Label m_ProblemLabel;
        private string m_FailedControlName;
        private string m_Reason;
        private System.Xml.XmlElement m_XmlElement;
        /// <summary>
        /// Fills the whole client area in place of the normal background. It is owned by this
        /// control and released in Dispose(true).
        /// </summary>
        private HatchBrush m_br = new HatchBrush(HatchStyle.LightDownwardDiagonal,
                                                 Color.LightGray,
                                                 Color.Gray);

        public IxnelixErrorControl() {
            m_ProblemLabel = new Label();
            // AutoSize makes the label width follow its text, which the centering in OnResize
            // relies on.
            m_ProblemLabel.AutoSize = true;
            m_ProblemLabel.Location = new Point(10, 10);
            m_ProblemLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            m_ProblemLabel.TextAlign = ContentAlignment.MiddleLeft;
            m_ProblemLabel.ForeColor = Color.DarkRed;
            m_ProblemLabel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            m_ProblemLabel.Font = new Font("Microsoft Sans Serif", 12.0F, FontStyle.Italic, GraphicsUnit.Point, ((byte)(177)));        
            this.Controls.Add(m_ProblemLabel);
        }

        public override string ToString() {
            return "Error";
        }

        protected override void OnPaintBackground(PaintEventArgs e) {
            Graphics g = e.Graphics;
            g.FillRectangle(m_br, ClientRectangle);
        }

        protected override void OnResize(System.EventArgs e) {
            // Centers the label horizontally. With Width 400 and a label width of 300, Left
            // becomes 50.
            m_ProblemLabel.Left = ((Width - m_ProblemLabel.Width) / 2);
            base.OnResize(e);
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                m_br.Dispose();
            }
            base.Dispose(disposing);
        }

        public string FailedControlName {
            get {
                // Both accessors assert a non-empty name. SetErrorText reads the field directly
                // and shows Unknown when it is empty.
                System.Diagnostics.Trace.Assert(!string.IsNullOrEmpty(m_FailedControlName));
                return m_FailedControlName;
            }
            set { 
                System.Diagnostics.Trace.Assert(!string.IsNullOrEmpty(value));
                m_FailedControlName = value;
            }
        }

        /// <summary>
        /// Builds a "replaced control" sentence, a Problem line chosen by m_ProblemType, and a
        /// Message line only when Reason is non-empty. For example, NotFound with Reason "x" gives
        /// three lines.
        /// </summary>
        private void SetErrorText() {
            string strText = string.Format("This control is here in place of {0}.", (string.IsNullOrEmpty(m_FailedControlName) ? "Unknown" : m_FailedControlName));
            string strProblem = "\nProblem: ";
            switch (m_ProblemType) {
                case ProblemType.NotFound:
                    strProblem += "Requested control was not found, DLL missing?";
                    break;
                case ProblemType.Constructor:
                    strProblem += "Requested control failed on its creation (constructor)";
                    break;
                case ProblemType.Initialization:
                    strProblem += "Requested control failed on its initialization";
                    break;
                default:
                    strProblem += "Requested control failed for unknown reasons";
                    break;
            }
            if  (!string.IsNullOrEmpty(m_Reason)) {
                strProblem += "\nMessage: " + m_Reason;
            }
            m_ProblemLabel.Text = strText + strProblem;            
        }

        public ProblemType Problem {
            get { return m_ProblemType; }
            set { m_ProblemType = value; SetErrorText(); }
        }

        public string Reason {
            get { return m_Reason; }
            set { m_Reason = value; SetErrorText(); }
        }

        /// <summary>
        /// If the xml element has not been set, return null.
        /// If we have got a data element, return a full copy of it.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public override XmlElement GetXmlElement(XmlDocument doc,Ace.SaveableOption saveableOption) {
            // A control that never loaded an element returns null. Otherwise a copy made for doc
            // is returned, not the stored element itself.
            if (m_XmlElement == null) {
                return null;
            } else {
                return Aoc.Misc.Misc.CopyXmlElement(m_XmlElement, doc);
            }
        }

        /// <summary>
        /// Just save the xml element from the parameter. 
        /// </summary>
        /// <param name="xmlElement"></param>
        public override void LoadFromElement(XmlElement xmlElement) {
            base.LoadFromElement(xmlElement);
            // Keeps the given element itself, after base processing, so GetXmlElement can
            // reproduce the failed control's saved data.
            m_XmlElement = xmlElement;
        }
    }
}
