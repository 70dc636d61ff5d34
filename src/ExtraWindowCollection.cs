/*
 * Keeps the extra windows in a collection that can be rebuilt from XML, shown and closed together.
 * LoadFromElement first closes and empties the current windows, then creates one window per child
 * element and loads its saved properties. ShowWindows shows only the windows whose status is
 * Ready.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using Lanralin;
using Solvelin.Ace;

namespace Solvelin.Ace.UI
{
    /// <summary>
    /// A simple collection of extra windows
    /// </summary>
    public class ExtraWindowCollection : AceCollectionWithEvents<ExtraWindow>
    {
        public ExtraWindowCollection() : base()
        {
        }

        #region ILoadSaveable Members

        public override void LoadFromElement(XmlElement xmlElement)
        {
            // remove current windows if any
            CloseAndClearAll();

            if (xmlElement == null) return;

            // Each child is handled on its own. Elements that do not produce an ExtraWindow are
            // skipped, and an exception is logged with the element name while the remaining
            // children still load.
            foreach (XmlNode itemNode in xmlElement.ChildNodes)
            {
                try
                {
                    // create a proper child
                    ExtraWindow ew = SaveableHelper.CreateBareFromElement(itemNode as XmlElement) as ExtraWindow;
                    if (ew == null)
                        continue;

                    // load its properties from the xml element and add it to the collection
                    ew.LoadFromElement(itemNode as XmlElement);
                    Add(ew);

                }
                catch (Exception x)
                {
                    Logger.WriteException(x, String.Format("fail to load ExtraWindow from element. {0}", itemNode.Name));
                }
            }
        }
        #endregion

        protected override void InsertItem(int index, ExtraWindow item)
        {
            base.InsertItem(index, item);
        }

        public void ShowWindows()
        {
            for (int i = 0; i < Count; i++)
            {
                ExtraWindow w = this[i];
                if (w.WindowStatus == ExtraWindow.Status.Ready)
                {
                    w.Show();
                }
            }
        }

        public void CloseAndClearAll()
        {
            for (int i = 0; i < Count; i++)
            {
                ExtraWindow w = this[i];
                // Windows that are already Disposed are not closed again. Afterwards Clear removes
                // every window, whether it was closed or not.
                if (w.WindowStatus != ExtraWindow.Status.Disposed)
                {
                    w.Owner = null; // so not dispose will be called
                    w.ForceClose();
                }
            }
            Clear();
        }
    }
}
