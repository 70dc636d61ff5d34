/*
 * Carries the id and text of a caption button to caption event handlers, with optional drag
 * details; the two-argument constructor leaves the drag details null, and they can be set later.
 */
#region Imports

using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Timers;

#endregion

namespace Solvelin.Ace.UI
{
    /// <summary>
    /// Event args for caption events
    /// </summary>
    public class TitleBarCaptionEventArgs : EventArgs
    {
        DragSourceHelperEventArgs m_DragEventArgs;
        string m_Id = string.Empty;
        string m_Text = string.Empty;

        /// <summary>
        /// Construct with button details
        /// </summary>
        /// <param name="id"></param>
        /// <param name="text"></param>
        /// <param name="drag_args"></param>
        public TitleBarCaptionEventArgs(string id, string text, DragSourceHelperEventArgs drag_args)
        {
            m_Id = id;
            m_Text = text;
            // May be null; the setter below lets a handler attach it after construction.
            m_DragEventArgs = drag_args;
        }

        /// <summary>
        /// Construct with at least something
        /// </summary>
        /// <param name="id"></param>
        /// <param name="text"></param>
        public TitleBarCaptionEventArgs(string id, string text)
            : this(id, text, null)
        {
        }

        /// <summary>
        /// Empty unless an id is passed to a constructor.
        /// </summary>
        public string Id
        {
            get
            {
                return m_Id;
            }
        }

        /// <summary>
        /// Get the button text where it applies
        /// </summary>
        public string Text
        {
            get
            {
                return m_Text;
            }
        }

        /// <summary>
        /// Relevant if button id is Drag, and then will include drag event args
        /// </summary>
        public DragSourceHelperEventArgs DragEventArgs
        {
            get
            {
                return m_DragEventArgs;
            }
            set
            {
                m_DragEventArgs = value;
            }
        }

    }
}
