using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Lanralin;
using Solvelin.Ace;

namespace Solvelin.Ace.UI
{
    #region tool strip color picker

    public class AceToolStripColorPicker : ToolStripControlHost
    {
        IIxnelixControl m_IxnelixControl;
        PropertyInfo m_PropertyInfo;

        public AceToolStripColorPicker(IIxnelixControl c, PropertyInfo pi)
            : base(new ColorPicker())
        {
            this.m_IxnelixControl = c;
            this.m_PropertyInfo = pi;

            this.RightToLeft = RightToLeft.No;

            //
            // update the control's value
            //
            Color value = (Color)pi.GetValue(m_IxnelixControl, null);
            this.Value = value;

            //
            // I need to respond to model change
            m_IxnelixControl.PropertyChanged += new EventHandler(m_IxnelixControl_PropertyChanged);
        }

        /// <summary>
        /// Updates the picker to the control's property value.
        /// </summary>
        private void m_IxnelixControl_PropertyChanged(object sender, EventArgs e)
        {
            Color value = (Color)m_PropertyInfo.GetValue(m_IxnelixControl, null);

            //
            // update the picker if changed
            if (!Object.Equals(value, this.Value))
            {
                this.Value = value;
            }
        }

        public ColorPicker ColorPickerControl
        {
            get
            {
                return this.Control as ColorPicker;
            }
        }

        public Color Value
        {
            get
            {
                return this.ColorPickerControl.Value;
            }

            set
            {
                this.ColorPickerControl.Value = value;
            }
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            // Call the base so the base events are connected.
            base.OnSubscribeControlEvents(control);

            ColorPicker cp = control as ColorPicker;

            if (cp == null)
            {
                return;
            }

            // Suscribe to the events of the control(s) hosted by the ToolStripControlHost.
            cp.ValueChanged += new EventHandler(OnValueChanged);

        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            try
            {
                m_PropertyInfo.SetValue(m_IxnelixControl, this.Value, null);
            }
            catch (Exception ex)
            {
                Logger.WriteInfo("Failed to update color value. {0}",
                         ex.Message);
            }
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            // Call the base method so the basic events are unsubscribed.
            base.OnUnsubscribeControlEvents(control);

            ColorPicker cp = control as ColorPicker;

            if (cp == null)
            {
                return;
            }

            // Unsubscribe from the events of the control(s) hosted by the ToolStripControlHost.
            cp.ValueChanged -= new EventHandler(OnValueChanged);

        }

        /// <summary>
        /// Provide an accurate size for the control.
        /// </summary>
        public override Size GetPreferredSize(Size constrainingSize)
        {
            Size s = base.GetPreferredSize(constrainingSize);

            s.Width = 114;

            return s;
        }

    }

    #endregion

    #region tool strip dash style picker

    public class AceToolStripDashStylePicker : ToolStripControlHost
    {
        IIxnelixControl m_IxnelixControl;
        PropertyInfo m_PropertyInfo;

        public AceToolStripDashStylePicker(IIxnelixControl c, PropertyInfo pi)
            : base(new DashStylePicker())
        {
            this.m_IxnelixControl = c;
            this.m_PropertyInfo = pi;

            this.RightToLeft = RightToLeft.No;

            //
            // update the control's value
            //
            System.Drawing.Drawing2D.DashStyle value = (System.Drawing.Drawing2D.DashStyle)pi.GetValue(m_IxnelixControl, null);
            this.Value = value;

            //
            // I need to respond to model change
            m_IxnelixControl.PropertyChanged += new EventHandler(m_IxnelixControl_PropertyChanged);
        }

        /// <summary>
        /// Updates the picker to the control's property value.
        /// </summary>
        private void m_IxnelixControl_PropertyChanged(object sender, EventArgs e)
        {
            System.Drawing.Drawing2D.DashStyle value = (System.Drawing.Drawing2D.DashStyle)m_PropertyInfo.GetValue(m_IxnelixControl, null);

            //
            // update the picker if changed
            if (!Object.Equals(value, this.Value))
            {
                this.Value = value;
            }
        }

        public DashStylePicker DashStylePickerControl
        {
            get
            {
                return this.Control as DashStylePicker;
            }
        }

        public System.Drawing.Drawing2D.DashStyle Value
        {
            get
            {
                return this.DashStylePickerControl.Value;
            }

            set
            {
                this.DashStylePickerControl.Value = value;
            }
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            // Call the base so the base events are connected.
            base.OnSubscribeControlEvents(control);

            DashStylePicker cp = control as DashStylePicker;

            if (cp == null)
            {
                return;
            }

            // Suscribe to the events of the control(s) hosted by the ToolStripControlHost.
            cp.ValueChanged += new EventHandler(OnValueChanged);

        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            try
            {
                m_PropertyInfo.SetValue(m_IxnelixControl, this.Value, null);
            }
            catch (Exception ex)
            {
                Logger.WriteInfo("Failed to update DashStyle value. {0}",
                         ex.Message);
            }
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            // Call the base method so the basic events are unsubscribed.
            base.OnUnsubscribeControlEvents(control);

            DashStylePicker cp = control as DashStylePicker;

            if (cp == null)
            {
                return;
            }

            // Unsubscribe from the events of the control(s) hosted by the ToolStripControlHost.
            cp.ValueChanged -= new EventHandler(OnValueChanged);

        }

        /// <summary>
        /// Provide an accurate size for the control.
        /// </summary>
        public override Size GetPreferredSize(Size constrainingSize)
        {
            Size s = base.GetPreferredSize(constrainingSize);

            s.Width = 126;

            return s;
        }

    }

    #endregion

    #region tool strip date time picker

    public class AceToolStripDatePicker : ToolStripControlHost
    {
        IIxnelixControl m_IxnelixControl;
        PropertyInfo m_PropertyInfo;

        public AceToolStripDatePicker(IIxnelixControl c, PropertyInfo pi)
            : base(new DatePicker())
        {
            this.m_IxnelixControl = c;
            this.m_PropertyInfo = pi;

            this.RightToLeft = RightToLeft.No;

            //
            // update the control's value
            //
            DateTime value = (DateTime)pi.GetValue(m_IxnelixControl, null);
            this.Value = value;

            //
            // I need to respond to model change
            m_IxnelixControl.PropertyChanged += new EventHandler(m_IxnelixControl_PropertyChanged);
        }

        /// <summary>
        /// Updates the picker to the control's property value.
        /// </summary>
        private void m_IxnelixControl_PropertyChanged(object sender, EventArgs e)
        {
            DateTime value = (DateTime)m_PropertyInfo.GetValue(m_IxnelixControl, null);

            //
            // update the picker if changed
            if (!DateTime.Equals(value, this.Value))
            {
                this.Value = value;
            }
        }

        public DatePicker DatePickerControl
        {
            get
            {
                return this.Control as DatePicker;
            }
        }

        public DateTime Value
        {
            get
            {
                return this.DatePickerControl.Value;
            }

            set
            {
                this.DatePickerControl.Value = value;
            }
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            // Call the base so the base events are connected.
            base.OnSubscribeControlEvents(control);

            DatePicker cp = control as DatePicker;

            if (cp == null)
            {
                return;
            }

            // Suscribe to the events of the control(s) hosted by the ToolStripControlHost.
            cp.ValueChanged += new EventHandler(OnValueChanged);

        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            try
            {
                m_PropertyInfo.SetValue(m_IxnelixControl, this.Value, null);
            }
            catch (Exception ex)
            {
                Logger.WriteInfo("Failed to update DateTime value. {0}",
                         ex.Message);
            }
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            // Call the base method so the basic events are unsubscribed.
            base.OnUnsubscribeControlEvents(control);

            DatePicker cp = control as DatePicker;

            if (cp == null)
            {
                return;
            }

            // Unsubscribe from the events of the control(s) hosted by the ToolStripControlHost.
            cp.ValueChanged -= new EventHandler(OnValueChanged);

        }

        /// <summary>
        /// Provide an accurate size for the control.
        /// </summary>
        public override Size GetPreferredSize(Size constrainingSize)
        {
            Size s = base.GetPreferredSize(constrainingSize);

            s.Width = 86;

            return s;
        }

    }

    #endregion

    #region tool strip font picker

    public class AceToolStripFontPicker : ToolStripControlHost
    {
        IIxnelixControl m_IxnelixControl;
        PropertyInfo m_PropertyInfo;

        public AceToolStripFontPicker(IIxnelixControl c, PropertyInfo pi)
            : base(new FontPicker())
        {
            this.m_IxnelixControl = c;
            this.m_PropertyInfo = pi;

            this.RightToLeft = RightToLeft.No;

            //
            // update the control's value
            //
            System.Drawing.Font value = (System.Drawing.Font)pi.GetValue(m_IxnelixControl, null);
            this.Value = value;

            //
            // I need to respond to model change
            m_IxnelixControl.PropertyChanged += new EventHandler(m_IxnelixControl_PropertyChanged);
        }

        /// <summary>
        /// Updates the picker to the control's property value.
        /// </summary>
        private void m_IxnelixControl_PropertyChanged(object sender, EventArgs e)
        {
            System.Drawing.Font value = (System.Drawing.Font)m_PropertyInfo.GetValue(m_IxnelixControl, null);

            //
            // update the picker if changed
            if (!Object.Equals(value, this.Value))
            {
                this.Value = value;
            }
        }

        public FontPicker FontPickerControl
        {
            get
            {
                return this.Control as FontPicker;
            }
        }

        public System.Drawing.Font Value
        {
            get
            {
                return this.FontPickerControl.Value;
            }

            set
            {
                this.FontPickerControl.Value = value;
            }
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            // Call the base so the base events are connected.
            base.OnSubscribeControlEvents(control);

            FontPicker cp = control as FontPicker;

            if (cp == null)
            {
                return;
            }

            // Suscribe to the events of the control(s) hosted by the ToolStripControlHost.
            cp.ValueChanged += new EventHandler(OnValueChanged);

        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            try
            {
                m_PropertyInfo.SetValue(m_IxnelixControl, this.Value, null);
            }
            catch (Exception ex)
            {
                Logger.WriteInfo("Failed to update font value. {0}",
                         ex.Message);
            }
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            // Call the base method so the basic events are unsubscribed.
            base.OnUnsubscribeControlEvents(control);

            FontPicker cp = control as FontPicker;

            if (cp == null)
            {
                return;
            }

            // Unsubscribe from the events of the control(s) hosted by the ToolStripControlHost.
            cp.ValueChanged -= new EventHandler(OnValueChanged);

        }

        /// <summary>
        /// Provide an accurate size for the control.
        /// </summary>
        public override Size GetPreferredSize(Size constrainingSize)
        {
            Size s = base.GetPreferredSize(constrainingSize);

            s.Width = 140;

            return s;
        }
    }

    #endregion

    #region tool strip hatch style picker

    public class AceToolStripHatchStylePicker : ToolStripControlHost
    {
        IIxnelixControl m_IxnelixControl;
        PropertyInfo m_PropertyInfo;

        public AceToolStripHatchStylePicker(IIxnelixControl c, PropertyInfo pi)
            : base(new HatchStylePicker())
        {
            this.m_IxnelixControl = c;
            this.m_PropertyInfo = pi;

            this.RightToLeft = RightToLeft.No;

            //
            // update the control's value
            //
            System.Drawing.Drawing2D.HatchStyle value = (System.Drawing.Drawing2D.HatchStyle)pi.GetValue(m_IxnelixControl, null);
            this.Value = value;

            //
            // I need to respond to model change
            m_IxnelixControl.PropertyChanged += new EventHandler(m_IxnelixControl_PropertyChanged);
        }

        /// <summary>
        /// Updates the picker to the control's property value.
        /// </summary>
        private void m_IxnelixControl_PropertyChanged(object sender, EventArgs e)
        {
            System.Drawing.Drawing2D.HatchStyle value = (System.Drawing.Drawing2D.HatchStyle)m_PropertyInfo.GetValue(m_IxnelixControl, null);

            //
            // update the picker if changed
            if (!Object.Equals(value, this.Value))
            {
                this.Value = value;
            }
        }

        public HatchStylePicker HatchStylePickerControl
        {
            get
            {
                return this.Control as HatchStylePicker;
            }
        }

        public System.Drawing.Drawing2D.HatchStyle Value
        {
            get
            {
                return this.HatchStylePickerControl.Value;
            }

            set
            {
                this.HatchStylePickerControl.Value = value;
            }
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            // Call the base so the base events are connected.
            base.OnSubscribeControlEvents(control);

            HatchStylePicker cp = control as HatchStylePicker;

            if (cp == null)
            {
                return;
            }

            // Suscribe to the events of the control(s) hosted by the ToolStripControlHost.
            cp.ValueChanged += new EventHandler(OnValueChanged);

        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            try
            {
                m_PropertyInfo.SetValue(m_IxnelixControl, this.Value, null);
            }
            catch (Exception ex)
            {
                Logger.WriteInfo("Failed to update HatchStyle value. {0}",
                         ex.Message);
            }
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            // Call the base method so the basic events are unsubscribed.
            base.OnUnsubscribeControlEvents(control);

            HatchStylePicker cp = control as HatchStylePicker;

            if (cp == null)
            {
                return;
            }

            // Unsubscribe from the events of the control(s) hosted by the ToolStripControlHost.
            cp.ValueChanged -= new EventHandler(OnValueChanged);

        }

        /// <summary>
        /// Provide an accurate size for the control.
        /// </summary>
        public override Size GetPreferredSize(Size constrainingSize)
        {
            Size s = base.GetPreferredSize(constrainingSize);

            s.Width = 114;

            return s;
        }

    }

    #endregion

}
