/*
 * Defines undoable UI commands and the toolbar and menu items that present commands. Each
 * BasicCommand subclass records state, either in its constructor or during Execute, so that
 * Execute applies a change and UnExecute puts back what came before; several of them mark the
 * application Dirty. The two ToolStrip classes build WinForms items from an ICommand. They copy
 * its caption and image, follow its Enabled and Visible state, and turn SubCommands into nested
 * menu items, drawing AceSeparatorCommand entries as separators. The drop-down button rebuilds its
 * list every time it opens, so the list follows the command's current sub-commands.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using Lanralin;
using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI
{
    /// <summary>
    /// Single shared marker command. The protected constructor lets only this class and subclasses
    /// create instances, and menu builders test for this type to insert a ToolStripSeparator
    /// instead of a clickable item.
    /// </summary>
    public class AceSeparatorCommand : AceSimpleCommand
    {
        private static readonly AceSeparatorCommand m_Instance = new AceSeparatorCommand();

        public static AceSeparatorCommand Instance
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// A plain type test, so subclasses of AceSeparatorCommand are also treated as separators.
        /// </summary>
        public static bool IsSeparator(ICommand command)
        {
            return command is AceSeparatorCommand;
        }

        protected AceSeparatorCommand()
        {
        }
    }

    /// <summary>
    /// Tiles the zone's window views in one direction, and keeps each view's bounds so that undo
    /// can restore them.
    /// </summary>
    public class ArrangeWindowsCommand : BasicCommand
    {
        private IxnelixZone m_IxnelixZone;
        private Rectangle[] m_OriginalBounds;
        private TileDirection m_TileDirection;

        public ArrangeWindowsCommand(IxnelixZone aceZone, TileDirection direction)
        {
            Caption = "סדר ";
            Caption += direction == TileDirection.Horizontal ? Locale.GetString("אופקית") : Locale.GetString("אנכית");

            m_IxnelixZone = aceZone;
            m_TileDirection = direction;

            IApplication app = Solvelin.Ace.UI.IxnelixGui.Application;
            // Bounds are captured when the command is built, not when Execute runs. Slot i matches
            // the view at position i in WindowViewCollection, and UnExecute depends on that order.
            m_OriginalBounds = new Rectangle[m_IxnelixZone.WindowViewCollection.Count];
            int i = 0;
            foreach (IxnelixNotebookView item in m_IxnelixZone.WindowViewCollection)
            {
                m_OriginalBounds[i] = item.Bounds;
                i++;
            }
        }

        public override void Execute()
        {
            Solvelin.Ace.UI.IApplication app = Solvelin.Ace.UI.IxnelixGui.Application;
            // The application is marked modified before the zone is retiled.
            app.Dirty = true;

            m_IxnelixZone.Tile(m_TileDirection, false);
        }

        public override void UnExecute()
        {
            Solvelin.Ace.UI.IApplication app = Solvelin.Ace.UI.IxnelixGui.Application;
            app.Dirty = true;

            // Restores by position: the view now at index i gets the rectangle saved from index i
            // and is shown in the zone again. This loop assumes the collection still holds at
            // least as many views as were saved.
            for (int i = 0; i < m_OriginalBounds.Length; i++)
            {
                IxnelixNotebookView windowView = m_IxnelixZone.WindowViewCollection[i];
                windowView.Bounds = m_OriginalBounds[i];
                windowView.Show(m_IxnelixZone);
            }
        }
    }

    /// <summary>
    /// Docks a toolbar on a different edge. The caller supplies both the old and the new edge and
    /// location, so Execute and UnExecute are mirror images.
    /// </summary>
    public class ChangeToolStripEdgeCommand : BasicCommand
    {
        private AceToolBar m_AceToolStrip;

        private Edge m_OldEdge;
        private Point m_OldLocation;

        private Edge m_NewEdge;
        private Point m_NewLocation;

        public ChangeToolStripEdgeCommand(AceToolBar aceToolBar, Edge oldEdge, Point oldLocation, Edge newEdge, Point newLocation)
            : base("שנה מיקום סרגל כלים")
        {
            m_AceToolStrip = aceToolBar;

            m_OldEdge = oldEdge;
            m_OldLocation = oldLocation;

            m_NewEdge = newEdge;
            m_NewLocation = newLocation;
        }

        public override void Execute()
        {
            // PanelFromEdge picks the docking panel for the edge, and ToolStripPanel.Join places
            // the toolbar in that panel at the given location.
            ToolStripPanel newPanel = m_AceToolStrip.PanelFromEdge(m_NewEdge);
            newPanel.Join(m_AceToolStrip, m_NewLocation);
        }

        public override void UnExecute()
        {
            ToolStripPanel oldPanel = m_AceToolStrip.PanelFromEdge(m_OldEdge);
            oldPanel.Join(m_AceToolStrip, m_OldLocation);
        }
    }

    /// <summary>
    /// Switches the application's current zone and switches back on undo. Either zone may be null,
    /// but not both.
    /// </summary>
    public class ChangeZoneCommand : BasicCommand
    {
        private IxnelixZone m_OriginalZone;
        private IxnelixZone m_NewZone;
        private IApplication m_Application;

        public ChangeZoneCommand(IxnelixZone originalZone, IxnelixZone newZone)
        {
            m_OriginalZone = originalZone;
            m_NewZone = newZone;

            m_Application = Solvelin.Ace.UI.IxnelixGui.Application;

			if (originalZone == null && newZone == null)
				throw new Lanralin.AceException("Cannot have both zones equal to null");

			// Both-null was rejected above, so newZone is non-null here and its Caption can be
			// read.
			if (originalZone == null)
            {
                Caption = string.Format("עבור ל-{0}", newZone.Caption);
                return;
            }

			// When the target zone is null, the caption is left at whatever the base class set.
			if (newZone != null)
				Caption = string.Format("עבור ל-{0}", newZone.Caption);
        }

        public override void Execute()
        {
            m_Application.Dirty = true;
            // m_NewZone is null here if the command was built to leave the original zone for no
            // zone.
            m_Application.ZoneCollection.InternalSetZone(m_NewZone);
        }

        public override void UnExecute()
        {
            m_Application.Dirty = true;
            m_Application.ZoneCollection.InternalSetZone(m_OriginalZone);
        }
    }

    /// <summary>
    /// Empties a splitter panel. Undo puts back the control that was inside it at the most recent
    /// Execute.
    /// </summary>
    public class ClearAllCommand : BasicCommand
    {
        private IxnelixSplitterPanel m_IxnelixSplitterPanel;
        private IIxnelixObject m_InnerControl;

        public ClearAllCommand(IxnelixSplitterPanel aceSplitterPanel)
            : base(Locale.GetString("מחק הכל"))
        {
            m_IxnelixSplitterPanel = aceSplitterPanel;
        }

        public override void Execute()
        {
            // The inner control is taken at Execute time, not at construction, so a redo after
            // other edits saves whatever is present at that moment.
            m_InnerControl = m_IxnelixSplitterPanel.Control;
            m_IxnelixSplitterPanel.InternalClearAll();
        }

        public override void UnExecute()
        {
            m_IxnelixSplitterPanel.Control = m_InnerControl;
        }
    }

    /// <summary>
    /// Drop-down toolbar button tied to an ICommand. Its enabled state, visibility and drop-down
    /// contents follow the command.
    /// </summary>
    public class CommandToolStripDropDownButton : ToolStripDropDownButton
    {
        private Solvelin.Ace.ICommand m_Command;

        public CommandToolStripDropDownButton(Solvelin.Ace.ICommand command)
        {
            m_Command = command;

            // A new Bitmap is made from the command's image so that the button owns its own copy.
            // Disposing that copy never touches command.Image.
            if (command.Image != null)
				this.Image = new Bitmap(command.Image);
            this.Text = command.Caption;
            this.Visible = command.Visible;

            Enabled = command.Enabled;
			// A command with no image, or only the default placeholder, plus a non-empty caption
			// is shown as text only. Any other command uses the application's CommandsDisplayStyle
			// option.
			if ((command.Image == ImageLoader.DefaultImage || command.Image == null) && !string.IsNullOrEmpty(Text))
				DisplayStyle = ToolStripItemDisplayStyle.Text;
			else
				DisplayStyle = IxnelixGui.Application.Options.CommandsDisplayStyle;

			this.DropDownOpening += new EventHandler(this.CommandToolStripDropDownButton_DropDownOpening);
			// These handlers keep the button in step with the command. Through its events, the
			// command holds references to this button.
			command.EnabledChanged += delegate(object sender, EventArgs e)
			{
				this.Enabled = command.Enabled;
			};
			command.VisibleChanged += delegate(object sender, EventArgs e)
			{
				this.Visible = command.Visible;
			};

            // Initial drop-down list. DropDownOpening throws it away and rebuilds it before the
            // user sees it.
            foreach (Solvelin.Ace.ICommand subCommand in m_Command.SubCommands)
				this.DropDownItems.Add(new CommandToolStripMenuItem(subCommand));
        }

		/// <summary>
		/// Rebuilds the drop-down each time it opens. Colours are taken from the first existing
		/// item, which has the menu draw-style colours, before the old items are disposed. If there
		/// are no items, the button's own colours are used.
		/// </summary>
		private void CommandToolStripDropDownButton_DropDownOpening(object sender, EventArgs e)
		{
			Color backColor = this.BackColor;
			Color foreColor = this.ForeColor;
			if (this.DropDownItems.Count > 0)
			{
				foreColor = this.DropDownItems[0].ForeColor;
				backColor = this.DropDownItems[0].BackColor;
			}

			// Old items and their copied bitmaps are disposed before the list is emptied, so
			// reopening the drop-down does not pile up undisposed images.
			DisposeItems(this.DropDownItems);
			this.DropDownItems.Clear();
			foreach (Solvelin.Ace.ICommand subCommand in m_Command.SubCommands)
			{
				ToolStripItem toolStripItem;
				if (subCommand is AceSeparatorCommand)
                    toolStripItem = new ToolStripSeparator();
				else
                    toolStripItem = new CommandToolStripMenuItem(subCommand);

				toolStripItem.ForeColor = foreColor;
                toolStripItem.BackColor = backColor;
                this.DropDownItems.Add(toolStripItem);
            }
		}

		/// <summary>
		/// Works from the last item to the first and disposes nested drop-downs before their owner.
		/// Counting down keeps the remaining indexes valid if disposing an item removes it from the
		/// collection.
		/// </summary>
		private static void DisposeItems(ToolStripItemCollection items)
		{
			for (int i = items.Count - 1; i >= 0; i--)
			{
				ToolStripItem item = items[i];
				ToolStripDropDownItem dropDownItem = item as ToolStripDropDownItem;
				if (dropDownItem != null && dropDownItem.HasDropDownItems)
					DisposeItems(dropDownItem.DropDownItems);
				// The image reference is read before the item is disposed, so the copied bitmap
				// can still be reached and disposed afterwards.
				Image image = item.Image;
				item.Dispose();
				if (image != null)
					image.Dispose();
			}
		}

		/// <summary>
		/// The setter ignores every value assigned through this property, including the assignments
		/// in the constructor. Reads return the base class's value.
		/// </summary>
		public override ToolStripItemDisplayStyle DisplayStyle
		{
			get { return base.DisplayStyle; }
			set { }
		}

		/// <summary>
		/// Reports the command's state directly. Only the getter is overridden, so assignments
		/// still reach the base setter.
		/// </summary>
		public override bool Enabled
		{
			get { return m_Command.Enabled; }
		}

		protected Solvelin.Ace.ICommand Command
        {
            get { return m_Command; }
        }
    }

    /// <summary>
    /// Menu item for a command. A click runs the command's Execute, sub-commands become nested
    /// items, and a checked bool command is shown with its alternate caption and image.
    /// </summary>
    public class CommandToolStripMenuItem : ToolStripMenuItem
    {
        private Solvelin.Ace.ICommand m_Command;

        public CommandToolStripMenuItem(Solvelin.Ace.ICommand command)
        {
            m_Command = command;

            Text = command.Caption;
            if (command.Image != null)
                Image = new Bitmap(command.Image);

            // Initialize the draw style
			DrawStyle drawStyle = LanralinMenuManager.Instance.DrawStyle;
			// Colours and font come from the shared menu draw style. The drop-down button copies
			// them from its first item when it rebuilds.
			BackColor = drawStyle.BackColor;
			ForeColor = drawStyle.ForeColor;
			Font = drawStyle.Font;

            Click += delegate(object sender, EventArgs e)
            {
                m_Command.Execute();
            };

            // Each sub-command builds its own item, which recurses into that command's
            // sub-commands. The recursion stops at commands whose SubCommands is null or empty.
            if (command.SubCommands != null)
            {
                foreach (Solvelin.Ace.ICommand subCommand in command.SubCommands)
                {
                    if (subCommand is AceSeparatorCommand)
                        DropDownItems.Add(new ToolStripSeparator());
                    else
                        DropDownItems.Add(new CommandToolStripMenuItem(subCommand));
                }
            }

            AceSimpleBoolCommand boolCommand = command as AceSimpleBoolCommand;
			// Only the checked state changes the display. For example, a checked command with
			// CaptionTrue "Hide" shows "Hide", while an empty CaptionTrue keeps the normal
			// caption, and an unchecked command keeps both its Caption and its Image.
			if (boolCommand != null && boolCommand.Checked)
            {
                Checked = boolCommand.Checked;
                
                if (!string.IsNullOrEmpty(boolCommand.CaptionTrue))
                    Text = boolCommand.CaptionTrue;

				if (boolCommand.ImageTrue != null)
					Image = new Bitmap(boolCommand.ImageTrue);
            }
        }

        /// <summary>
        /// Enabled always mirrors the command, and assignments to it are ignored.
        /// </summary>
        public override bool Enabled
        {
            get { return m_Command.Enabled; }
            set {}
        }

        public Solvelin.Ace.ICommand Command
        {
            get { return m_Command; }
        }
    }

    /// <summary>
    /// Moves a control view from the article in one splitter panel to the article in another.
    /// Execute records the original index so that undo can reinsert the view at the same position.
    /// </summary>
    public class MoveIxnelixControlCommand : BasicCommand
    {
        private IIxnelixControl m_Control;
        private IxnelixSplitterPanel m_Source;
        private int m_SourceIndex;
        /// <summary>
        /// Stays 0 when the three-argument constructor is used, so 0 is passed to
        /// InternalAddControlView.
        /// </summary>
        private int destinationIndex;
        private IxnelixSplitterPanel m_Destination;

        public MoveIxnelixControlCommand(IIxnelixControl control, IxnelixSplitterPanel source, IxnelixSplitterPanel destination, int destinationIndex)
            : this(control, source, destination)
        {
            this.destinationIndex = destinationIndex;
        }

        public MoveIxnelixControlCommand(IIxnelixControl control, IxnelixSplitterPanel source, IxnelixSplitterPanel destination)
        {
            m_Control = control;
            m_Source = source;
            m_Destination = destination;
        }

        public override void Execute()
        {
            IxnelixArticle sourceArticle = m_Source.Control as IxnelixArticle;
            IxnelixArticle destinationArticle = m_Destination.Control as IxnelixArticle;

            // Nothing happens unless the source panel currently holds an article and the control
            // has a view.
            if (sourceArticle == null)
                return;

            IxnelixControlView controlView = IxnelixControlView.GetIxnelixControlView(m_Control);
            if (controlView == null)
                return;

            // A move inside the same article is skipped when that article holds exactly two views.
            // In that case m_SourceIndex keeps its earlier value.
            if (sourceArticle == destinationArticle && sourceArticle.ControlViewCollection.Count == 2)
                return;

            m_SourceIndex = sourceArticle.ControlViewCollection.IndexOf(controlView);
            // CanDispose is cleared while the view is taken out of the source and added to the
            // destination, then set again. UnExecute brackets its move the same way.
            controlView.IxnelixControlPanel.CanDispose = false;
            sourceArticle.ControlViewCollection.Remove(controlView);
            m_Destination.InternalAddControlView(controlView, destinationIndex);
            controlView.IxnelixControlPanel.CanDispose = true;
        }

        public override void UnExecute()
        {
            IxnelixArticle sourceArticle = m_Source.Control as IxnelixArticle;
            IxnelixArticle destinationArticle = m_Destination.Control as IxnelixArticle;

            // Undo needs an article in the destination panel. The view is removed from it and
            // reinserted at m_SourceIndex in the source panel.
            if (destinationArticle == null)
                return;

            IxnelixControlView controlView = IxnelixControlView.GetIxnelixControlView(m_Control);
            if (controlView == null)
                return;

            controlView.IxnelixControlPanel.CanDispose = false;
            destinationArticle.ControlViewCollection.Remove(controlView);
            m_Source.InternalAddControlView(controlView, m_SourceIndex);
            controlView.IxnelixControlPanel.CanDispose = true;
        }
    }

    /// <summary>
    /// Execute moves the article into the destination panel, and UnExecute calls
    /// InternalMoveArticle the other way round. A null panel is logged and the call does nothing.
    /// </summary>
    public class MoveArticleCommand : BasicCommand
    {
        private IxnelixSplitterPanel m_Source;
        private IxnelixSplitterPanel m_Destination;

        public MoveArticleCommand(IxnelixSplitterPanel source, IxnelixSplitterPanel destination)
            : base(Locale.GetString("העבר מאמר"))
        {
            m_Source = source;
            m_Destination = destination;
        }

        public override void Execute()
        {
            if (m_Destination == null)
            {
                Lanralin.Logger.WriteInfo("Cannot execute MoveArticleCommand. m_Destination is null");
                return;
            }

            m_Destination.InternalMoveArticle(m_Source);
        }

        public override void UnExecute()
        {
            if (m_Source == null)
            {
                Lanralin.Logger.WriteInfo("Cannot unexecute MoveArticleCommand. m_Source is null");
                return;
            }
            m_Source.InternalMoveArticle(m_Destination);
        }
    }

    /// <summary>
    /// Moves or resizes a notebook window between two given rectangles.
    /// </summary>
    public class MoveWindowCommand : BasicCommand
    {
        private IxnelixNotebookView m_IxnelixNotebookView;
        private Rectangle m_OriginalBounds;
        private Rectangle m_NewBounds;

        public MoveWindowCommand(IxnelixNotebookView aceWindowView, Rectangle originalBounds, Rectangle newBounds)
            : base(Locale.GetString("הזז חלון"))
        {
            Solvelin.Ace.UI.IApplication app = Solvelin.Ace.UI.IxnelixGui.Application;
            // The application is marked modified when the command is built. Execute and UnExecute
            // do not mark it themselves.
            app.Dirty = true;

            m_IxnelixNotebookView = aceWindowView;
            m_OriginalBounds = originalBounds;
            m_NewBounds = newBounds;
        }

        public override void Execute()
        {
            m_IxnelixNotebookView.Move(m_NewBounds);
        }

        public override void UnExecute()
        {
            m_IxnelixNotebookView.Move(m_OriginalBounds);
        }
    }
}
