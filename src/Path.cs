/*
 * Forwards mouse events raised on one Windows Forms control to another by calling the
 * destination's non-public On* handler methods through reflection. The MouseEventsDispatcher
 * constructor subscribes to the chosen source events and caches the matching destination methods.
 * Each handler then converts the event position from source to destination coordinates through
 * MouseLocation before invoking the cached method. StopDispatch runs on Dispose or when either
 * control is disposed; it unsubscribes everything, clears the cached methods and references, and
 * sets a flag that makes later handler calls return early. TabControlHelper separately finds which
 * tab header contains a point.
 */
using System;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;


namespace Solvelin.Ace.UI
{
    /// <summary>
    /// Mouse event dispatcher, enables dispatching events from one control to another.
    /// </summary>
    /// <remarks>
    /// With this it's easy to dispatch events from child controls to their ancestors.
    /// Note that default parents do not receive mouse events of their children.
    /// 
    /// But make sure that the destination control does not do the same dispatch on its
    /// own otherwise you will receive each event twice. In this case you should stop 
    /// dispatching every time the source is destroyed.
    /// </remarks>
    public class MouseEventsDispatcher : IDisposable
    {
        private Control m_Source;
        private Control m_Destination;
	    /// <summary>
	    /// Each cached method stays null unless its flag was requested; it is looked up by name on
	    /// the destination's runtime type, so an inherited protected handler is found too.
	    /// </summary>
	    private	MethodInfo	m_OnMouseDown;
        private MethodInfo m_OnMouseMove;
        private MethodInfo m_OnMouseUp;
        private	MethodInfo	m_OnMouseClick;
        private	MethodInfo	m_OnMouseDoubleClick;
        private	MethodInfo	m_OnMouseEnter;
        private	MethodInfo	m_OnMouseLeave;
        private	MethodInfo	m_OnMouseWheel;
        private	MethodInfo	m_OnMouseHover;

        /// <summary>
        /// Bit values combine freely, for example Down|Up = 0x5 subscribes only MouseDown and
        /// MouseUp; All sets every defined bit, so each test in the constructor passes.
        /// </summary>
        [Flags()]
        public enum Events 
        {
            None=0x0, 
            Down=0x1, 
            Move=0x2,
            Up=0x4,
            Click=0x8,
            DoubleClick=0x10,
            Enter=0x20,
            Leave=0x40, 
            Wheel=0x80, 
            Hover=0x100,
            All=0xFFFF
        }

		public MouseEventsDispatcher(Control source, Control destination, Events events) 

        {
            m_Destination = destination;
            m_Source = source;

            // With either control null nothing is subscribed, but both references are still
            // stored, and StopDispatch tolerates that state.
            if (destination == null || source == null)
                return;

            // Listening for Disposed on both controls means disposing either one ends forwarding
            // without an explicit StopDispatch call.
            m_Destination.Disposed += HandleDisposed;
            m_Source.Disposed += HandleDisposed;

            // Each block below follows one pattern: subscribe to the source event and cache the
            // destination method the handler will invoke.
            if ((events & Events.Down) != 0)
            {
                source.MouseDown +=HandleMouseDown;
		        m_OnMouseDown = destination.GetType().GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
            }

            if ((events & Events.Move) != 0)
            {
                source.MouseMove +=HandleMouseMove;
		        m_OnMouseMove = destination.GetType().GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance);
            }

            if ((events & Events.Up) != 0)
            {
                source.MouseUp +=HandleMouseUp;
		        m_OnMouseUp = destination.GetType().GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance);
            }

            if ((events & Events.Click) != 0)
            {
                source.MouseClick +=HandleMouseClick;
		        m_OnMouseClick = destination.GetType().GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance);
            }

            if ((events & Events.DoubleClick) != 0)
            {
                source.MouseDoubleClick +=HandleMouseDoubleClick;
		        m_OnMouseDoubleClick = destination.GetType().GetMethod("OnMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance);
            }

            if ((events & Events.Enter) != 0)
            {
                source.MouseEnter +=HandleMouseEnter;
		        m_OnMouseEnter = destination.GetType().GetMethod("OnMouseEnter", BindingFlags.NonPublic | BindingFlags.Instance);
            }

            if ((events & Events.Leave) != 0)
            {
                source.MouseLeave +=HandleMouseLeave;
		        m_OnMouseLeave = destination.GetType().GetMethod("OnMouseLeave", BindingFlags.NonPublic | BindingFlags.Instance);
            }

            if ((events & Events.Wheel) != 0)
            {
                source.MouseWheel +=HandleMouseWheel;
		        m_OnMouseWheel = destination.GetType().GetMethod("OnMouseWheel", BindingFlags.NonPublic | BindingFlags.Instance);
            }

            if ((events & Events.Hover) != 0)
            {
                source.MouseHover +=HandleMouseHover;
		        m_OnMouseHover = destination.GetType().GetMethod("OnMouseHover", BindingFlags.NonPublic | BindingFlags.Instance);
            }
		}

        private void HandleDisposed(object sender, EventArgs e)
        {
            StopDispatch();
        }

        /// <summary>
        /// Calling this twice is harmless: the second call sets the flag and returns because
        /// m_Source is already null. Removing a handler that was never added is a no-op, so all
        /// nine events are detached regardless of the flags passed in.
        /// </summary>
        public void StopDispatch()
        {
            // The flag is set before anything is detached, so any handler invoked afterwards
            // returns instead of using cleared fields.
            m_Stopped = true;

            if (m_Source == null)
                return;

            m_Source.MouseDown -= HandleMouseDown;
            m_Source.MouseMove -= HandleMouseMove;
            m_Source.MouseUp -= HandleMouseUp;
            m_Source.MouseClick -= HandleMouseClick;
            m_Source.MouseDoubleClick -= HandleMouseDoubleClick;
            m_Source.MouseEnter -= HandleMouseEnter;
            m_Source.MouseLeave -= HandleMouseLeave;
            m_Source.MouseWheel -= HandleMouseWheel;
            m_Source.MouseHover -= HandleMouseHover;

            m_OnMouseDown = null;
            m_OnMouseMove = null;
            m_OnMouseUp = null;
            m_OnMouseClick = null;
            m_OnMouseDoubleClick = null;
            m_OnMouseEnter = null;
            m_OnMouseLeave = null;
            m_OnMouseWheel = null;
            m_OnMouseHover = null;

            m_Source.Disposed -= HandleDisposed;
            // Destination may be null here when only the source was supplied to the constructor.
            if (m_Destination != null)
                m_Destination.Disposed -= HandleDisposed;

            m_Source = null;
            m_Destination = null;
        }

        /// <summary>
        /// The event position is relative to the source, so it is converted through screen
        /// coordinates into the destination's client coordinates before the call.
        /// </summary>
        private void HandleMouseDown(object sender, MouseEventArgs e)
        {
            if (m_Stopped) return;
            m_OnMouseDown.Invoke(m_Destination, new object[] { MouseLocation.Translate(m_Source, m_Destination, e) });
        }

        private void HandleMouseMove(object sender, MouseEventArgs e)
        {
            if (m_Stopped) return;
            m_OnMouseMove.Invoke(m_Destination, new object[] { MouseLocation.Translate(m_Source, m_Destination, e) });
        }

        private void HandleMouseUp(object sender, MouseEventArgs e)
        {
            if (m_Stopped) return;
            m_OnMouseUp.Invoke(m_Destination, new object[] { MouseLocation.Translate(m_Source, m_Destination, e) });
        }

        private void HandleMouseClick(object sender, MouseEventArgs e)
        {
            if (m_Stopped) return;
            m_OnMouseClick.Invoke(m_Destination, new object[] { MouseLocation.Translate(m_Source, m_Destination, e) });
        }

        private void HandleMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (m_Stopped) return;
            m_OnMouseDoubleClick.Invoke(m_Destination, new object[] { MouseLocation.Translate(m_Source, m_Destination, e) });
        }

        /// <summary>
        /// Enter, Leave and Hover carry no position, so their arguments are passed through
        /// unchanged.
        /// </summary>
        private void HandleMouseEnter(object sender, EventArgs e)
        {
            if (m_Stopped) return;
            m_OnMouseEnter.Invoke(m_Destination, new object[] { e });
        }

        private void HandleMouseLeave(object sender, EventArgs e)
        {
            if (m_Stopped) return;
            m_OnMouseLeave.Invoke(m_Destination, new object[] { e });
        }

        /// <summary>
        /// The translated arguments carry the source's Handled value in. After the call, the
        /// destination's Handled value is copied back, so the source's caller sees whether the
        /// destination consumed the wheel.
        /// </summary>
        private void HandleMouseWheel(object sender, MouseEventArgs e)
        {
            if (m_Stopped) return;
            MouseEventArgs args = MouseLocation.Translate(m_Source, m_Destination, e);
            m_OnMouseWheel.Invoke(m_Destination, new object[] { args });

            HandledMouseEventArgs srcHandled = e as HandledMouseEventArgs;
            HandledMouseEventArgs dstHandled = args as HandledMouseEventArgs;
            if (srcHandled != null && dstHandled != null)
                srcHandled.Handled = dstHandled.Handled;
        }

        private void HandleMouseHover(object sender, EventArgs e)
        {
            if (m_Stopped) return;
            m_OnMouseHover.Invoke(m_Destination, new object[] { e });
        }

        /// <summary>
        /// Returns null after StopDispatch or disposal.
        /// </summary>
        public Control Destination
        {
            get { return m_Destination; }
        }

        /// <summary>
        /// Once set, this flag is never cleared; a stopped dispatcher cannot be restarted.
        /// </summary>
        private bool m_Stopped;

        #region IDisposable Members

        public void Dispose()
        {
            StopDispatch();
        }

        #endregion
    }

    public static class MouseLocation
    {
        /// <summary>
        /// Subtracts the destination's client origin in screen space. For example, screen point
        /// (500,300) with the origin at (420,250) gives (80,50).
        /// </summary>
        public static Point Translate(Point screenPoint, Control destination)
        {
            Point destOrigin = destination.PointToScreen(Point.Empty);
            Point result = new Point(screenPoint.X - destOrigin.X, screenPoint.Y - destOrigin.Y);

            return result;
        }

        /// <summary>
        /// Converts the source's client point to screen coordinates first, then into the
        /// destination's client coordinates.
        /// </summary>
        public static Point Translate(Control source, Control destination, Point pt)
        {
            Point screenPoint = source.PointToScreen(pt);
            return Translate(screenPoint, destination);
        }

        /// <summary>
        /// Same conversion for an LTControl source, using its own PointToScreen.
        /// </summary>
        public static Point Translate(LTControl source, Control destination, Point pt)
        {
            Point screenPoint = source.PointToScreen(pt);
            return Translate(screenPoint, destination);
        }

        /// <summary>
        /// Only the location changes; button, clicks and delta are copied. A HandledMouseEventArgs
        /// is rebuilt as the same type with its Handled value, so wheel handlers can read and set
        /// it.
        /// </summary>
        public static MouseEventArgs Translate(Control source, Control destination, MouseEventArgs e)
        {
            Point pt = e.Location;
            Point dstPoint = Translate(source, destination, pt);

            HandledMouseEventArgs handledArgs = e as HandledMouseEventArgs;

            if(handledArgs != null)
            {
                return new HandledMouseEventArgs(handledArgs.Button, handledArgs.Clicks, dstPoint.X, dstPoint.Y, handledArgs.Delta, handledArgs.Handled);
            }
            else
            {
                return new MouseEventArgs(e.Button, e.Clicks, dstPoint.X, dstPoint.Y, e.Delta);
            }
        }

        /// <summary>
        /// Same as the Control overload, with the screen conversion done by the LTControl source.
        /// </summary>
        public static MouseEventArgs Translate(LTControl source, Control destination, MouseEventArgs e)
        {
            Point pt = e.Location;
            Point dstPoint = Translate(source, destination, pt);

            HandledMouseEventArgs handledArgs = e as HandledMouseEventArgs;

            if (handledArgs != null)
            {
                return new HandledMouseEventArgs(handledArgs.Button, handledArgs.Clicks, dstPoint.X, dstPoint.Y, handledArgs.Delta, handledArgs.Handled);
            }
            else
            {
                return new MouseEventArgs(e.Button, e.Clicks, dstPoint.X, dstPoint.Y, e.Delta);
            }
        }

        /// <summary>
        /// Drag event X and Y are screen coordinates in Windows Forms, so they are copied unchanged
        /// and the two controls are not consulted.
        /// </summary>
        public static DragEventArgs Translate(Control source, Control destination, DragEventArgs e)
        {
            Point pt = new Point(e.X, e.Y);
            Point dstPoint = pt;

            return new DragEventArgs
                (
                    e.Data,
                    e.KeyState,
                    dstPoint.X,
                    dstPoint.Y,
                    e.AllowedEffect,
                    e.Effect
                );
        }
    }

    public static class TabControlHelper
    {
        /// <summary>
        /// Returns the index of the first tab whose header rectangle contains the point, or -1 when
        /// none does or there are no pages.
        /// </summary>
        public static int GetTabIndexFromLocation(TabControl tabControl, Point location)
        {
            // Under right-to-left layout the X coordinate is mirrored against the control width;
            // for example, width 300 and X 40 give 260.
            if (tabControl.RightToLeftLayout) 
                location = new Point(tabControl.Width - location.X, location.Y);

            for (int i = 0; i < tabControl.TabPages.Count; i++)
            {
                if (tabControl.GetTabRect(i).Contains(location))
                    return i;
            }

            return -1;
        }
    }
}
