/*
 * A lazily created singleton tracks registered frames and, when the CloseHiddenDetails option is
 * on, closes details frames hidden behind regular frames. Each AfterBringToFront event records the
 * page and sets a flag. A one-second timer waits until 500 ms have passed since the last event,
 * then runs DoAutoCloseFrameWin once for that page. Option changes turn the timer on or off.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace Solvelin.Ace.UI
{
    public class IxnelixFrameWinManager
    {
        private static IxnelixFrameWinManager m_Instance;
        public static IxnelixFrameWinManager Instance
        {
            get
            {
                if (m_Instance == null) m_Instance = new IxnelixFrameWinManager();
                return m_Instance;
            }
        }

        private HashSet<IxnelixFrameWin> m_FrameWinList = new HashSet<IxnelixFrameWin>();
        private Timer m_Timer;
        private DateTime m_LastAddToFront = DateTime.MinValue;

        /// <summary>
        /// The constructor reads IxnelixGui.Application.Options, so the first Instance access needs
        /// the application set up.
        /// </summary>
        public IxnelixFrameWinManager()
        {
            m_Timer = new Timer();
            m_Timer.Interval = 1000;
            m_Timer.Tick += new EventHandler(TimerEvent);
            if (IxnelixGui.Application.Options.CloseHiddenDetails)
            {
                m_Timer.Start();
            }
            IxnelixGui.Application.Options.PropertyChanged += new EventHandler(Options_PropertyChanged);
        }

        void Options_PropertyChanged(object sender, EventArgs e)
        {
            m_Timer.Enabled = IxnelixGui.Application.Options.CloseHiddenDetails;
        }


        public void Register(IxnelixFrameWin win)
        {
            // Null and duplicate registrations are ignored, so the handler is attached once per
            // frame.
            if (win == null || m_FrameWinList.Contains(win)) return;
            m_FrameWinList.Add(win);
            win.AfterBringToFront += HandleAfterBringToFront;
        }

        public void UnRegister(IxnelixFrameWin win)
        {
            if (m_FrameWinList.Contains(win))
            {
                win.AfterBringToFront -= HandleAfterBringToFront;
                m_FrameWinList.Remove(win);
            }
        }


        void HandleAfterBringToFront(object sender, EventArgs e)
        {
            if (!IxnelixGui.Application.Options.CloseHiddenDetails) return;
            IxnelixFrameWin win = sender as IxnelixFrameWin;
            if (win != null)
            {
                m_ActivePage = IxnelixPage.GetPage(win);
            }
            m_NeedCheckAutoClose = true;
            m_LastAddToFront = DateTime.Now;
        }

        private volatile bool m_NeedCheckAutoClose;
        private IxnelixPage m_ActivePage;

        /// <summary>
        /// For example, a bring-to-front at time T is skipped by a tick at T + 0.3 s and handled at
        /// T + 1.3 s. The flag is cleared before the work runs, so a failure is logged once rather
        /// than retried on every tick.
        /// </summary>
        private void TimerEvent(Object myObject, EventArgs myEventArgs)
        {
            if (!m_NeedCheckAutoClose || ((DateTime.Now - m_LastAddToFront).TotalMilliseconds) < 500) return;
            try
            {

                m_NeedCheckAutoClose = false;

                DoAutoCloseFrameWin(m_ActivePage);
            }
            catch (Exception ex)
            {
                Aoc.Logger.WriteException(ex, "Error on Auto Close hidden controls");
            }
            finally
            {
                m_Timer.Enabled = IxnelixGui.Application.Options.CloseHiddenDetails;

            }
        }

        /// <summary>
        /// The collection is walked in order, and regular frames are merged into one region. A
        /// details frame is closed when its bounds add nothing to the union of regular frames seen
        /// earlier in the collection. For example, an earlier regular frame at (0, 0, 400, 300)
        /// hides a later details frame at (50, 50, 100, 100). Closing waits until after the walk,
        /// so the collection is not changed while it is indexed.
        /// </summary>
        public static void DoAutoCloseFrameWin(IxnelixPage page)
        {
            if (page == null || !page.ActiveStatus) return;
            IxnelixFrameWinCollection coll = page.IxnelixMesh.AceFrameWinCollection;
            List<IxnelixFrameWin> toClose = new List<IxnelixFrameWin>();
            Graphics g = page.CreateGraphics();
            Region details = null;

            for (int i = 0; i < coll.Count; i++)
            {
                IxnelixFrameWin win = coll[i];
                if (win.IsDetails)
                {


                    if (win.AllowAutoClose && IsRegionContainsWin(details, win, g))
                    {
                        toClose.Add(win);
                    }

                }
                else
                {
                    if (details == null)
                    {
                        details = new Region(win.Bounds);
                    }
                    else
                    {
                        details.Union(win.Bounds);
                    }
                }
            }
            for (int i = 0; i < toClose.Count; i++)
            {
                toClose[i].Close();
            }

            if (details != null)
            {
                details.Dispose();
            }
            g.Dispose();

        }

        /// <summary>
        /// Containment is tested by adding the frame's bounds to a copy of the region and comparing
        /// it with the original; a null region contains nothing.
        /// </summary>
        private static bool IsRegionContainsWin(Region region, IxnelixFrameWin win, Graphics g)
        {
            if (region == null)
                return false;
            Region clone = region.Clone();
            clone.Union(win.Bounds);

            bool ret = region.Equals(clone, g);
            clone.Dispose();
            return ret;

        }

    }
}
