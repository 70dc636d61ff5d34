/*
 * Carries the source component, data, allowed effects and cancel flag of a pending drag to
 * BeforeStartDrag handlers, which may change all of these before DragSourceHelper acts on them.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
   public class DragSourceHelperEventArgs: EventArgs
   {
      Component m_DragSource;
      Object m_Data;
      DragDropEffects m_AllowedEffects;
      Point m_Location;
      bool m_Cancel;
      /// <summary>
      /// Only code in this assembly creates these; Cancel starts false so the drag proceeds unless
      /// a handler sets it.
      /// </summary>
      internal DragSourceHelperEventArgs( Component dragSource, Object data, Point location, DragDropEffects allowedEffects)
      {
         m_DragSource = dragSource;
         m_Data = data;
         m_AllowedEffects = allowedEffects;
         m_Location = location;
         m_Cancel = false;
      }
      public Component  DragSource 
      { 
         get { return m_DragSource; }
         set { m_DragSource = value;}
      }
      public Object Data
      {
         get { return m_Data; }
         set { m_Data = value;}
      }
      public DragDropEffects AllowedEffects
      {
         get { return m_AllowedEffects; }
         set { m_AllowedEffects = value;}
      }
      public Point Location { get { return m_Location; } }
      public bool Cancel 
      { 
         get { return m_Cancel; }
         set { m_Cancel = value;}
      }
   }
}
