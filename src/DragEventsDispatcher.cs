/*
 * Forwards drag-and-drop events raised on one control to the protected OnDragEnter, OnDragLeave,
 * OnDragDrop and OnDragOver methods of another control, found by reflection and called through
 * Invoke. An instance subscribes to the source events chosen by an Events mask at construction and
 * keeps forwarding until StopDispatch or Dispose detaches them, while the static Dispatch methods
 * do a single forward for callers that handle the source event themselves. For enter, over and
 * drop the destination receives the args returned by MouseLocation.Translate, and whatever Effect
 * its handler sets is copied back onto the source's args, so the source event reports the
 * destination's choice.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

namespace Solvelin.Ace.UI
{
   public class DragEventsDispatcher: IDisposable
   {
      /// <summary>
      /// Bit flags, so values combine; for example Enter | Drop (5) forwards only DragEnter and
      /// DragDrop, and All covers every one of the four bits.
      /// </summary>
      [Flags]
      public enum Events
      {
         None =0,
         Enter =1,
         Leave =2,
         Drop =4,
         Over =8,
         All = 0xffff,
      }
      Control m_Source;
      Control m_Destination;
      MethodInfo m_OnDragEnter;
      MethodInfo m_OnDragLeave;
      MethodInfo m_OnDragDrop;
      MethodInfo m_OnDragOver;
      /// <summary>
      /// Each flag present in events both subscribes the source event and looks up the matching
      /// destination method, so method fields for flags that are not set stay null.
      /// </summary>
      public DragEventsDispatcher(Control source, Control destination, Events events)
      {
         // store control instances and derive
         // onDragXXX MethodInfo referneces
         m_Destination = destination;
         m_Source = source;
         if ((events & Events.Enter)!=0)
         {
            source.DragEnter+= HandleDragEnter;
            m_OnDragEnter = destination.GetType().GetMethod("OnDragEnter", BindingFlags.Instance | BindingFlags.NonPublic);
         }
         if ((events & Events.Leave)!=0)
         {
            source.DragLeave+= HandleDragLeave;
            m_OnDragLeave = destination.GetType().GetMethod("OnDragLeave", BindingFlags.Instance | BindingFlags.NonPublic);
         }
         if ((events & Events.Drop)!=0)
         {
            source.DragDrop+= HandleDragDrop;
            m_OnDragDrop = destination.GetType().GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic);
         }
         if ((events & Events.Over)!=0)
         {
            source.DragOver += HandleDragOver;
            m_OnDragOver = destination.GetType().GetMethod("OnDragOver", BindingFlags.Instance | BindingFlags.NonPublic);
         }
      }
      /// <summary>
      /// Removes all four handlers whatever flags were given; removing a handler that was never
      /// added leaves the event unchanged.
      /// </summary>
      public void StopDispatch()
      {
         m_Source.DragEnter -= HandleDragEnter;
         m_Source.DragLeave -= HandleDragLeave;
         m_Source.DragDrop -= HandleDragDrop;
         m_Source.DragOver -= HandleDragOver;
      }
      /// <summary>
      /// One-off forward of a DragEnter; it silently returns when there is no destination or its
      /// type has no nonpublic instance OnDragEnter, leaving e.Effect as it was.
      /// </summary>
      public static void DispatchDragEnter ( Control source, Control destination, DragEventArgs e)
      {
         if (destination ==null )
         {
            return; // can do anything, therefore we do nothig
         }
         MethodInfo mi = destination.GetType().GetMethod("OnDragEnter", BindingFlags.Instance | BindingFlags.NonPublic);
         if (mi==null)
         {
            return; // same case as above
         }
         DragEventArgs de = MouseLocation.Translate(source, destination, e);

         mi.Invoke(destination, new Object[] {de});
         // copy new effect from translated args to original source args.
         e.Effect = de.Effect;
      }
      public static void DispatchDragDrop(Control source, Control destination, DragEventArgs e)
      {
         if (destination ==null )
         {
            return; // can do anything, therefore we do nothig
         }
         MethodInfo mi = destination.GetType().GetMethod("OnDragDrop", BindingFlags.Instance | BindingFlags.NonPublic);
         if (mi==null)
         {
            return; // same case as above
         }
         DragEventArgs de = MouseLocation.Translate(source, destination, e);
         mi.Invoke ( destination, new Object[] {de});
                          // copy new effect from translated args to original source args.
         e.Effect = de.Effect;
      }

      public static void DispatchDragOver(Control source, Control destination, DragEventArgs e)
      {
         if (destination ==null )
         {
            return; // can do anything, therefore we do nothig
         }
         MethodInfo mi = destination.GetType().GetMethod("OnDragOver", BindingFlags.Instance | BindingFlags.NonPublic);
         if (mi==null)
         {
            return; // same case as above
         }
         DragEventArgs de = MouseLocation.Translate(source, destination, e);
         mi.Invoke(destination, new Object[] { de });
         // copy new effect from translated args to original source args.

         e.Effect = de.Effect;
      }
      public static void DispatchDragLeave(Control source, Control destination, EventArgs e)
      {
         if (destination ==null )
         {
            return; // can do anything, therefore we do nothig
         }
         MethodInfo mi = destination.GetType().GetMethod("OnDragLeave", BindingFlags.Instance | BindingFlags.NonPublic);
         if (mi==null)
         {
            return; // same case as above
         }
         mi.Invoke(destination, new Object[] {e});
      }
      void HandleDragEnter (Object sender, DragEventArgs e)
      {
         HandleDragMethod (e, m_OnDragEnter);
      }
      void HandleDragLeave( Object sender, EventArgs e)
      {
         // Leave args carry no position or Effect, so e goes to the destination unchanged and
         // nothing is copied back.
         m_OnDragLeave.Invoke(m_Destination, new Object[] {e});
      }
      void HandleDragDrop ( Object sender, DragEventArgs e)
      {
         HandleDragMethod(e, m_OnDragDrop);
      }
      void HandleDragOver(Object sender, DragEventArgs e)
      {
         HandleDragMethod(e, m_OnDragOver);
      }
      /// <summary>
      /// Shared body for enter, over and drop: the destination handler works on the args from
      /// MouseLocation.Translate, and copying its Effect back onto e is what lets the source's drag
      /// operation see the effect the destination chose.
      /// </summary>
      void HandleDragMethod(DragEventArgs e, MethodInfo mi)
      {
         DragEventArgs de = MouseLocation.Translate(m_Source, m_Destination, e);
         mi.Invoke ( m_Destination, new Object[] {de});
                          // copy new effect from translated args to original source args.
         e.Effect = de.Effect;
      }
      public Control Destination 
      {
         get { return m_Destination;}
      }
      #region IDisposable Members

      public void Dispose()
      {
         StopDispatch();
      }

      #endregion
   }
}
