/*
 * Toolbar buttons that mirror an ICommand. The constructor copies the command's image, caption,
 * enabled and visible state. A click runs the command, and the command's change events keep the
 * button in step until Dispose unhooks them. The derived button also works as a drag source that
 * carries the command's link.
 */
using System;
using System.Windows.Forms;

using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI
{
	public class CommandToolStripButton : ToolStripButton
	{
		private ICommand m_Command;

		public CommandToolStripButton(ICommand command) : base()
		{
			m_Command = command;

            // The image is copied into a new Bitmap, so the button holds its own image rather than
            // the command's instance.
            if(command.Image != null) 
                this.Image = (System.Drawing.Image)new System.Drawing.Bitmap(command.Image);

            this.Visible = command.Visible;
			this.Enabled = command.Enabled;
			this.Text = command.Caption;

            // Shows text only when there is no real image and there is a caption. For example, a
            // null image with caption "Save" shows just "Save"; an empty caption falls back to the
            // application's display style.
            if ((command.Image == ImageLoader.DefaultImage || command.Image == null) && !String.IsNullOrEmpty(this.Text))
                this.DisplayStyle = ToolStripItemDisplayStyle.Text;
            else
                this.DisplayStyle = IxnelixGui.Application.Options.CommandsDisplayStyle;

			this.Click += CommandButton_Click;
			command.EnabledChanged += Command_EnabledChanged;
            command.VisibleChanged += Command_VisibleChanged;
		}

		private void CommandButton_Click(object sender, EventArgs e) { m_Command.Execute(); }

		private void Command_EnabledChanged(object sender, EventArgs e) { this.Enabled = m_Command.Enabled; }

		private void Command_VisibleChanged(object sender, EventArgs e) { this.Visible = m_Command.Visible; }

		/// <summary>
		/// The getter always reads the command, so the button reports the command's state whatever
		/// was last assigned.
		/// </summary>
		public override bool Enabled
		{
            get { return m_Command.Enabled; }
		}

		protected ICommand Command
		{
			get { return m_Command; }
		}
		  
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_Command != null)
				{
					// The handlers are removed so the command's events no longer hold a reference
					// to this disposed button.
					this.Click -= CommandButton_Click;
					m_Command.EnabledChanged -= Command_EnabledChanged;
					m_Command.VisibleChanged -= Command_VisibleChanged;
				}

				m_Command = null;
			}

			base.Dispose(disposing);
		}
	}

	public class AceLinkToolStripButton : CommandToolStripButton
	{
		private DragSourceHelper m_DragSourceHelper;
		/// <summary>
		/// Kept as the concrete type so the drag handler can reach AceLink, which the base class's
		/// ICommand field does not expose.
		/// </summary>
		private AceLinkCommand m_Command;

		public AceLinkToolStripButton(AceLinkCommand command) : base(command)
		{
			m_DragSourceHelper = new DragSourceHelper(this);
			m_DragSourceHelper.BeforeStartDrag += new DragSourceHelperEventHandler(m_DragSourceHelper_BeforeStartDrag);
			this.ToolTipText = command.Caption;
			m_Command = command;
		}

		private void m_DragSourceHelper_BeforeStartDrag(object sender, DragSourceHelperEventArgs e)
		{
			// The drag payload is read from the command each time a drag starts, so it reflects
			// the link's current value.
			e.AllowedEffects = DragDropEffects.All;
			e.Data = m_Command.AceLink;
		}
	}
}
