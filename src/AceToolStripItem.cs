/*
 * Builds tool strip items that edit one property of a control or view, created by reflection
 * through a public constructor taking (IIxnelixControl, PropertyInfo). GetToolStripItem first
 * reads the property's IxnelixPropertyAttribute; an item type named there wins, otherwise
 * GetDefaultToolStripItem picks one from the property type, and CreateInstance unwraps views to
 * their control before invoking the constructor. The same file holds an address combo box bound to
 * a string property, two zoom items built on fixed percentage lists, and a host that stretches its
 * control across the strip's leftover width.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Solvelin.Ace.UI;
using System.Reflection;
using System.Diagnostics;
using Aoc;

namespace Solvelin.Ace.UI
{
    public class AceToolStripItem
    {
        /// <summary>
        /// Sets the constructor signature every item type must expose and the default
        /// property-type-to-item map; the map is keyed by exact type, so a subclass of a listed
        /// type is not found in it.
        /// </summary>
        static AceToolStripItem()
        {
            ConstructorParameters = new System.Type[]
                                {
                                    typeof(IIxnelixControl),
                                    typeof(PropertyInfo)
                                };

            m_ToolStripItemTypesDictionary = new Dictionary<System.Type, System.Type>();
            m_ToolStripItemTypesDictionary.Add(typeof(string), typeof(AceToolStripTextBox));
            m_ToolStripItemTypesDictionary.Add(typeof(bool), typeof(AceToolStripCheckBox));
            m_ToolStripItemTypesDictionary.Add(typeof(Font), typeof(AceToolStripFontPicker));
            m_ToolStripItemTypesDictionary.Add(typeof(Color), typeof(AceToolStripColorPicker));
            m_ToolStripItemTypesDictionary.Add(typeof(DateTime), typeof(AceToolStripDatePicker));
            m_ToolStripItemTypesDictionary.Add(typeof(System.Drawing.Drawing2D.DashStyle), typeof(AceToolStripDashStylePicker));
            m_ToolStripItemTypesDictionary.Add(typeof(System.Drawing.Drawing2D.HatchStyle), typeof(AceToolStripHatchStylePicker));
        }

        /// <summary>
        /// A type qualifies only if it derives from ToolStripItem and has a public instance
        /// constructor taking exactly (IIxnelixControl, PropertyInfo), in that order.
        /// </summary>
        public static bool IsAceToolStripItem(Type t)
        {
            if (typeof(ToolStripItem).IsAssignableFrom(t) == false)
            {
                return false;
            }

            ConstructorInfo ci = t.GetConstructor(ConstructorParameters);
            return ci != null;
        }

        public static bool IsAceToolStripItem(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            return IsAceToolStripItem(obj.GetType());
        }
     
        /// <summary>
        /// A property without IxnelixPropertyAttribute gets no item at all (null), so callers must
        /// expect null here as well as from every failure in CreateInstance.
        /// </summary>
        public static ToolStripItem GetToolStripItem(IIxnelixObject aceObject, PropertyInfo pi)
        {
            IxnelixPropertyAttribute at = Util.Reflection.GetAttribute(typeof(IxnelixPropertyAttribute),pi) as IxnelixPropertyAttribute;
            if (at == null)
            {
                return null;
            }

            if (at.ToolStripItemType == null)
            {
                return GetDefaultToolStripItem(aceObject,pi);
            }

            return CreateInstance(at.ToolStripItemType, aceObject, pi);
        }

        private static  ToolStripItem CreateInstance(Type toolStripItemType, IIxnelixObject aceObject, PropertyInfo pi)
        {
            IIxnelixControl control;

            // A view is not a control itself, so the control found by
            // AceViewAttribute.GetBaseObject is what the item's constructor receives and binds to.
            if ((aceObject is IIxnelixControl) == false)
            {
                control = AceViewAttribute.GetBaseObject(aceObject) as IIxnelixControl;
                if (control == null)
                {
                    Logger.WriteInfo("Given object is not a control and not a view");
                    return null;
                }

                aceObject = control;
            }

            ConstructorInfo ci = toolStripItemType.GetConstructor(ConstructorParameters);
            // Types passed here should already satisfy IsAceToolStripItem; the assert reports one
            // that does not.
            Trace.Assert(ci != null);
            ToolStripItem tsi = null;
            try
            {
                // Reflection wraps an exception thrown inside the constructor in a
                // TargetInvocationException, so the logged message is the wrapper's and the item
                // is null.
                tsi = ci.Invoke(new object[] { aceObject, pi }) as ToolStripItem;
            }
            catch (Exception e)
            {
                Logger.WriteInfo("Failed to construct ToolStripItem for object {0} (property {1}). {2}",aceObject.Id,pi.Name, e.Message);
                return null;
            }

            return tsi;
        }

        /// <summary>
        /// Checks run in order: enums first, since enum types are not map keys, then the exact-type
        /// map, then a text box for everything else; an int property, for example, is neither enum
        /// nor key and gets AceToolStripTextBox.
        /// </summary>
        public static ToolStripItem GetDefaultToolStripItem(IIxnelixObject aceObject, PropertyInfo pi)
        {
            if (pi.PropertyType.IsEnum)
            {
                return CreateInstance(typeof(AceToolStripEnumDropDownButtonText), aceObject, pi);
            }

            if (m_ToolStripItemTypesDictionary.ContainsKey(pi.PropertyType))
            {
                return CreateInstance(m_ToolStripItemTypesDictionary[pi.PropertyType], aceObject, pi);
            }

            return CreateInstance(typeof(AceToolStripTextBox), aceObject, pi);
        }

        private static Type[] ConstructorParameters;

        private static Dictionary<Type, Type> m_ToolStripItemTypesDictionary;
    }

    /// <summary>
    /// An editable combo box with URL autocompletion for a string property; values are written on
    /// Enter or on a committed list choice, and the box follows the control's PropertyChanged
    /// event.
    /// </summary>
    public class AceToolStripWebAddress : ToolStripComboBox
    {
        public AceToolStripWebAddress(IIxnelixControl c  , PropertyInfo pi)
        {
            m_IxnelixControl = c;
            m_PropertyInfo = pi;
            RightToLeft = RightToLeft.No;
            ComboBox.DropDownStyle = ComboBoxStyle.DropDown;
            ComboBox.SelectionChangeCommitted += new EventHandler(ComboBox_SelectionChangeCommitted);
            ComboBox.KeyDown += new KeyEventHandler(ComboBox_KeyDown);
            // The direct cast requires the property to hold a string; a null value simply leaves
            // the text empty.
            string value = (string)pi.GetValue(m_IxnelixControl, null);
            ComboBox.AutoCompleteMode = AutoCompleteMode.Suggest;
            ComboBox.AutoCompleteSource = AutoCompleteSource.AllUrl;
            ComboBox.Text = value;
            // This handler keeps the item reachable from the control, which is why Dispose removes
            // it.
            c.PropertyChanged += new EventHandler(HandlePropertyChanged);
        }

        void HandlePropertyChanged(object sender, EventArgs e)
        {
            Control c = sender as Control;
            if (c == null || c.IsDisposed)
            {
                return;
            }

            // The value is re-read on any PropertyChanged, whichever property changed.
            string value = (string)m_PropertyInfo.GetValue(m_IxnelixControl, null);
            ComboBox.Text = value;
        }

        void ComboBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Return)
            {
                return;
            }

            UpdateValue(ComboBox.Text);
        }

        void ComboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (SelectedItem != null)
            {
                UpdateValue(SelectedItem.ToString());
                return;
            }

            UpdateValue(string.Empty);
        }

        /// <summary>
        /// After the set attempt the text is reloaded from the property, so a setter that throws or
        /// alters the value leaves the box showing what the control actually holds.
        /// </summary>
        private void UpdateValue(string s)
        {
            try
            {
                m_PropertyInfo.SetValue(m_IxnelixControl, s, null);
            }
            catch (Exception e)
            {
                Logger.WriteInfo("Failed to update Web address value. {0}",e.Message);
            }

            string value = (string)m_PropertyInfo.GetValue(m_IxnelixControl, null);
            ComboBox.Text = value;
        }

        public override Size GetPreferredSize(Size constrainingSize)
        {
            Size s = base.GetPreferredSize(constrainingSize);
            // Width is fixed at 300 whatever the constraint; only the height comes from the base.
            s.Width = 300;
            return s;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_IxnelixControl != null)
            {
                // A new delegate for the same target and method compares equal, so this removes
                // the handler added in the constructor.
                m_IxnelixControl.PropertyChanged -= new EventHandler(HandlePropertyChanged);
            }

            base.Dispose(disposing);
        }

        private IIxnelixControl m_IxnelixControl;
        private PropertyInfo m_PropertyInfo;
    }

   /// <summary>
   /// Both zoom items only hand their own descending percentage list to the base class.
   /// </summary>
   public class AceToolStripZoomItem : AceToolStripPercentItem
   {
       public AceToolStripZoomItem(IIxnelixControl c, PropertyInfo pi)
           : base(c, pi, new int[] { 400, 200, 150, 100, 50, 25, 12 })
       {
       }
   }

   public class AceToolStripZoomItem1 : AceToolStripPercentItem
   {
       public AceToolStripZoomItem1(IIxnelixControl c, PropertyInfo pi)
           : base(c, pi, new int[] { 300,250, 200, 150, 125,100, 75, 50, 25 })
       {
       }
   }

   /// <summary>
   /// Hosts a control that takes up the horizontal space left in its strip, shared evenly among all
   /// stretch hosts in it.
   /// </summary>
   public class ToolStripStretchHost : ToolStripControlHost
    {
        public ToolStripStretchHost(Control c, string name)
            : base(c,name)
        {    
        }

        public override Size GetPreferredSize(Size constrainingSize)
        {
            // Mono lays out a disposing strip with its already removed items
            if (IsOnOverflow || Owner == null || Owner.Orientation == Orientation.Vertical )
            {
                return DefaultSize;
            }


            // Starting from the display width, fixed items subtract width plus margins and stretch
            // hosts only margins; e.g. width 800, a 100-wide button with margins 4 and two hosts
            // with margins 4 each gives 800-104-4-4 = 688, then 344 per host.
            int width = Owner.DisplayRectangle.Width;
            if (Owner.OverflowButton.Visible)
            {
                width = width - Owner.OverflowButton.Width - Owner.OverflowButton.Margin.Horizontal;
            }

            int stretchItems = 0;
            foreach (ToolStripItem item in Owner.Items)
            {
                if (item.IsOnOverflow == false)
                {
                    if (item is ToolStripStretchHost)
                    {
                        stretchItems++;
                        width -= item.Margin.Horizontal;
                    }
                    else
                    {
                        width = width - item.Width - item.Margin.Horizontal;
                    }
                }
            }

            // Integer division drops any remainder pixels.
            if (stretchItems > 1)
            {
                width = width / stretchItems;
            }

            // The control's minimum width is a floor and can make the item wider than the space
            // that is left.
            if (width < Control.MinimumSize.Width)
            {
                width = Control.MinimumSize.Width;
            }

            Size tmp = base.GetPreferredSize(constrainingSize);
            tmp.Width = width;
            return tmp;
        }
    }
}
