/*
 * Turns a press-and-move on a control or tool strip item into a drag-and-drop operation once the
 * pointer has moved far enough from where the button went down. MouseDown records the press point,
 * MouseUp or MouseLeave clears it, and MouseMove starts the drag by building
 * DragSourceHelperEventArgs, letting BeforeStartDrag subscribers change or cancel them, then
 * calling the component's DoDragDrop through reflection. For controls it also swaps in replace
 * cursors during the drag when the reported effect carries the Scroll bit. Dispose removes the
 * handlers it attached.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;
using System.Drawing;
using Solvelin.Ace;
using Aoc;

namespace Solvelin.Ace.UI
{
   public class DragSourceHelper
   {
      /// <summary>
      /// Threshold in pixels per axis: a press at (10,10) moving to (13,12) is ignored, while a
      /// move to (14,10) reaches 4 on X and starts the drag.
      /// </summary>
      private const int MinimalDragStartInterval = 4;
      protected Component m_Control;
      protected MethodInfo m_DoDragDrop;
      /// <summary>
      /// Point.Empty means no press is pending; any other value is the location of the last
      /// MouseDown.
      /// </summary>
      protected Point m_DragPoint;
      public event DragSourceHelperEventHandler BeforeStartDrag;
      protected DragSourceHelper()
      {
      }
      public DragSourceHelper(Control control)
      {
         if (control== null )
         {
            throw new AceNullParameterException("control");
         }
         m_DoDragDrop = control.GetType().GetMethod("DoDragDrop");
         if (m_DoDragDrop ==null)
         {
            throw new AceException("Given component does not implement DoDragDrop method");
         }
         m_Control = control;
         control.MouseDown += HandleMouseDown;
         control.MouseMove += HandleMouseMove;
         control.MouseLeave += HandleResetDragPoint;
         control.MouseUp += HandleResetDragPoint;
         control.GiveFeedback += HandleGiveFeedback;
      }
      public void Abort()
      {
         m_DragPoint = Point.Empty;
      }
      private void HandleResetDragPoint( Object sender, EventArgs e)
      {
         m_DragPoint = Point.Empty;
      }

      /// <summary>
      /// Unlike the Control constructor, GiveFeedback is not attached here, so HandleGiveFeedback
      /// never runs for a tool strip item.
      /// </summary>
      public DragSourceHelper( ToolStripItem toolStripItem)
      {
         if (toolStripItem== null )
         {
            throw new AceNullParameterException("toolStripItem");
         }
         m_DoDragDrop = toolStripItem.GetType().GetMethod("DoDragDrop");
         if (m_DoDragDrop ==null)
         {
            throw new AceException("Given component does not implement DoDragDrop method");
         }
         m_Control = toolStripItem;
         toolStripItem.MouseDown += HandleMouseDown;
         toolStripItem.MouseMove += HandleMouseMove;
         toolStripItem.MouseLeave += HandleResetDragPoint;
         toolStripItem.MouseUp += HandleResetDragPoint;
      }
      protected void HandleMouseMove( Object sender, MouseEventArgs e)
      {
         if (m_DragPoint == Point.Empty)
         {
            return;
         }
         Point location = e.Location;
         int xMove = Math.Abs(location.X - m_DragPoint.X),
             yMove = Math.Abs(location.Y - m_DragPoint.Y);
         // Prestartup test, so close that we are not interested
         if ( xMove < MinimalDragStartInterval && yMove < MinimalDragStartInterval)
         {
            return;
         }
         DragSourceHelperEventArgs de =GetDragSourceArgs(m_DragPoint);
         // Cleared before the event is raised so one press starts at most one drag; later moves
         // return at the top until a new MouseDown.
         m_DragPoint = Point.Empty;
         if (BeforeStartDrag != null)
         {
            BeforeStartDrag(this, de); //  Try to resolve eventhandler and able user  to modify DragSourceHelperEventAargs or cancel dragging.
         }
         // A null Data becomes an empty DataObject, and any other value that is not an
         // IDataObject, such as the component GetDragSourceArgs supplies, is wrapped in one, so
         // the component entry below can always be added.
         if (de.Data == null)
         {
            de.Data = new DataObject();
         }
         else if ( !(de.Data is IDataObject))
         {
            DataObject dobj = new DataObject();
            dobj.SetData(de.Data);
            de.Data = dobj;
         }
         IDataObject ido =de.Data as IDataObject;
         ido.SetData(typeof(IIxnelixControl),m_Control);
         // Handlers suppress the drag either by setting Cancel or by clearing DragSource.
         if (de.DragSource != null && !de.Cancel)
         {
            m_DoDragDrop.Invoke(m_Control,new Object[] { de.Data, de.AllowedEffects});
         }
      }
      /// <summary>
      /// By default the component is both drag source and data, and Scroll is allowed alongside
      /// copy, move and link so that a target may report it and get the replace cursors.
      /// </summary>
      protected virtual DragSourceHelperEventArgs GetDragSourceArgs(Point location)
      {
         return new DragSourceHelperEventArgs ( m_Control, m_Control, location, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Link  | DragDropEffects.Scroll);
      }
      protected void HandleMouseDown ( Object  sender, MouseEventArgs e)
      {
         m_DragPoint = e.Location;
      }
      private static Cursor DropReplace, DropMoveReplace, DropCopyReplace, DropLinkReplace;

      protected void HandleGiveFeedback(Object sender, GiveFeedbackEventArgs e)
      {
         e.UseDefaultCursors = true;
         // The Scroll bit selects the replace cursors; each later check overwrites the earlier
         // one, so with Copy | Move | Scroll the move-replace cursor wins, giving priority move,
         // copy, link, then plain replace.
         if ((e.Effect & DragDropEffects.Scroll)==DragDropEffects.Scroll)
         {
            if (DropReplace ==null)
            {
               DropReplace = new Cursor(GetType(),"General.replace.cur");
               DropCopyReplace = new Cursor(GetType(),"General.copyreplace.cur");
               DropMoveReplace =new Cursor(GetType(),"General.movereplace.cur");
               DropLinkReplace = new Cursor(GetType(),"General.linkreplace.cur");
            }
            Cursor.Current = DropReplace;
            if ((e.Effect & DragDropEffects.Link ) == DragDropEffects.Link )
            {
               Cursor.Current = DropLinkReplace;
            }
            if ((e.Effect & DragDropEffects.Copy ) == DragDropEffects.Copy )
            {
               Cursor.Current = DropCopyReplace;
            }
            if ((e.Effect & DragDropEffects.Move ) == DragDropEffects.Move )
            {
               Cursor.Current = DropMoveReplace;
            }
            e.UseDefaultCursors = false;
         }
      }

      #region IDisposable Members

      public void Dispose()
      {
         ToolStripItem tsi = m_Control as ToolStripItem;
         Control c = m_Control as Control;
         if (tsi!=null)
         {
            tsi.MouseDown -= HandleMouseDown;
            tsi.MouseMove -= HandleMouseMove;
            tsi.MouseLeave -= HandleResetDragPoint;
            tsi.MouseUp -= HandleResetDragPoint;
         }
         else if (c!=null)
         {
            c.MouseDown -= HandleMouseDown;
            c.MouseMove -= HandleMouseMove;
            c.MouseLeave -= HandleResetDragPoint;
            c.MouseUp -= HandleResetDragPoint;
            c.GiveFeedback -= HandleGiveFeedback;
         }
         m_Control = null;
      }

      #endregion
   }

}
