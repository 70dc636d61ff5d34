/*
 * Abstract base for commands that keeps a caption, an image, a toolbar name and enabled and
 * visible flags. Enabled and Visible can be set only from inside the assembly, and they raise
 * their change events only when the value actually differs. Subclasses supply Execute and
 * UnExecute.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Aoc;
using Solvelin.Ace.Memo;
using Solvelin.Ace.Users;
using Solvelin.Ace.Util;
using System.Windows.Forms;


namespace Solvelin.Ace.UI
{
	public abstract class BasicCommand : ICommand
	{
		/// <summary>
		/// Parameterless construction chains to the caption constructor, which leaves the caption
		/// empty rather than null.
		/// </summary>
		protected BasicCommand() : this(string.Empty)
		{ }


		bool m_Enabled = true;
		public virtual bool Enabled
		{
			get
			{
				return m_Enabled;
			}
			internal set
			{
				if (m_Enabled == value)
					return;

				m_Enabled = value;
				if (EnabledChanged != null)
					EnabledChanged(this, EventArgs.Empty);
			}
		}

		public event EventHandler EnabledChanged;

		bool m_Visible = true;

		public BasicCommand(string caption)
		{
			this.m_Caption = caption;
		}

		public BasicCommand(string caption, Image image)
		{
			this.m_Caption = caption;
			this.m_Image = image;
		}

		string m_Caption;
		public string Caption
		{
			get
			{
				return m_Caption;
			}
			internal set
			{
				m_Caption = value;
			}
		}

		Image m_Image;
		public virtual Image Image
		{
			get
			{
				return m_Image;
			}
			set
			{
				m_Image = value;
			}
		}

		public abstract void Execute();

		public abstract void UnExecute();

		/// <summary>
		/// Defaults to true, and subclasses override it to report otherwise.
		/// </summary>
		public virtual bool CanUndo
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Null, not an empty list, marks a command with no sub-commands, so callers must check for
		/// null before iterating.
		/// </summary>
		public virtual List<ICommand> SubCommands
		{
			get
			{
				return null;
			}
		}

		public virtual bool Visible
		{
			get
			{
				return m_Visible;
			}
			internal set
			{
				if (value == m_Visible)
					return;

				m_Visible = value;
				if (VisibleChanged != null)
					VisibleChanged(this, EventArgs.Empty);
			}
		}

		public event EventHandler VisibleChanged;


		string m_ToolbarName;
		public string ToolbarName
		{
			get
			{
				return m_ToolbarName;
			}
			set
			{
				m_ToolbarName = value;
			}
		}

	}



}
