/*
 * Provides the shared base for workspace panels and two helpers around it. IxnelixControlBase adds
 * each panel to the application's loaded-controls list on construction and removes it on dispose.
 * It also passes skin changes on to OnSkinChanged and turns ActiveStatus changes into activate and
 * deactivate callbacks. Saving and loading go through GetXmlElement and LoadFromElement, which
 * share m_XmlElement, m_Constructed and the Id, and the Locked flag is written as its own child
 * element. Context menus are shown through LanralinMenuManager with the virtual MenuClick as
 * callback, a pattern DummyIxnelixControl and IxnelixGuiObject reuse, while MTContentPanel docks a panel
 * opposite its tab strip and sizes both.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;

namespace Solvelin.Ace.UI
{
  #region IIxnelixControl

  /// <summary>
  /// Base for all panels: until activation or a successful load sets m_Constructed, GetXmlElement
  /// writes only the type name and Id.
  /// </summary>
  [IxnelixControl(false)]
  [ TypeConverter( typeof( IxnelixControlTypeConverter))]

  public abstract class IxnelixControlBase : UserControl, IIxnelixControl, IIxnelixGuiObject
  {
    /// <summary>
    /// The control is added to LoadedControls only when AceControlsManager.IsIxnelixControl accepts it
    /// and the manager chain exists; Dispose removes it under the same test, so the two checks must
    /// stay in step.
    /// </summary>
    public IxnelixControlBase() 
    {
      // Matches the unlocked default; the Locked setter keeps AllowDrop equal to the inverse of
      // Locked.
      AllowDrop = true;
      if ( IxnelixGui.Application != null)
        IxnelixGui.Application.CurrentSkinChanged += new SkinEventHandler( HandleCurrentSkinChanged);

      if( AceControlsManager.IsIxnelixControl( this) 
        && IxnelixGui.Application != null 
        && IxnelixGui.Application.AceControlsManager != null 
        && IxnelixGui.Application.AceControlsManager.LoadedControls != null)
        IxnelixGui.Application.AceControlsManager.LoadedControls.Add( this);
    }

    /// <summary>
    /// Setting the same value does nothing. Turning it on calls OnControlActivate with true the
    /// first time and false after that, and marks the control constructed so its full state is
    /// saved; turning it off calls OnControlDeactivated.
    /// </summary>
    public bool ActiveStatus 
    { 
      get { return m_ActiveStatus; } 
      set 
      {
        if ( m_ActiveStatus == value)
          return;

        m_ActiveStatus = value;
        if ( m_ActiveStatus)
        {
          OnControlActivate( m_FirstTime);
          m_FirstTime = false;
          m_Constructed = true;
        }
        else
        {
          OnControlDeactivated();
        }
      }
    }
    
    public bool AllowAutoClose
    {
      get { return false; }
    }

    [Saveable, DefaultValue( false)]
    public bool AlwaysActive
    {
      get { return m_AlwaysActive; }
      protected set { m_AlwaysActive = value; }
    }

    protected override void Dispose( bool disposing)
    {
      if ( disposing)
      {
        // A newly built delegate removes the handler because delegates compare equal by target and
        // method; otherwise the application's event would keep a reference to the disposed
        // control.
        IxnelixGui.Application.CurrentSkinChanged -= new SkinEventHandler( HandleCurrentSkinChanged);
        // Deactivates first, so a control that is still active gets its OnControlDeactivated call
        // during dispose.
        ActiveStatus = false;  
        if( AceControlsManager.IsIxnelixControl( this) 
          && IxnelixGui.Application != null 
          && IxnelixGui.Application.AceControlsManager != null 
          && IxnelixGui.Application.AceControlsManager.LoadedControls != null)
          IxnelixGui.Application.AceControlsManager.LoadedControls.Remove( this);
      }
      base.Dispose( disposing);
    }

    #region virtual members

    public virtual void NotifyEvent( AceApplicationEventArgs args)
    {
    }

    protected virtual void OnControlDeactivated()
    {
    }

    protected virtual void OnControlActivate( bool firstTime)
    {
    }

    public override string ToString()
    {
      return this.Text;
    }

    #endregion


    #region Image Property, PropertyList

    public Image Image
    {
      get
      {
        IxnelixControlAttribute attr = Solvelin.Ace.Util.Reflection.GetAttribute( typeof( IxnelixControlAttribute), GetType()) as IxnelixControlAttribute;
        return attr.Image;
      }
    }
     
    [GlobalizedDisplayName( "מאמר")]
    public string ContainingArticle
    {
      get
      {
        // When the control belongs to no article, a fixed localized text is returned instead of an
        // article name.
        IxnelixArticle article = IxnelixArticle.GetArticle( this);
        if ( article == null)
          return Solvelin.Ace.Util.Locale.GetString( "ללא מאמר");        

        return article.Text;
      }
    }
    
    /// <summary>
    /// Raises PropertyChanged; FillColor calls it only after a real change.
    /// </summary>
    protected virtual void OnPropertyChanged()
    {
      if ( PropertyChanged != null)
        PropertyChanged( this, EventArgs.Empty);      
    }

    #endregion

    private void HandleCurrentSkinChanged( object sender, EventArgs e)
    {
      OnSkinChanged();
    }

    /// <summary>
    /// Called on every application skin change; DummyIxnelixControl also calls it from its constructor
    /// to take its starting colors.
    /// </summary>
    protected virtual void OnSkinChanged()
    {
    }

    #region IIxnelixControl Members

    public virtual string Caption
    {
      get
      {
        return string.Empty;
      }
      set
      {
      }
    }

    public virtual string UserCaption 
    { 
      get { return ""; } 
      set 
      { 
      } 
    }

    [ IxnelixProperty( null, null, "lock.png", "FalseImage=unlock.png")]
    [ System.ComponentModel.DefaultValue( false)]
    public virtual bool Locked
    { 
      get { return m_Locked; }

      // Setting the same value is ignored, so LockedChanged fires only on a real change; a locked
      // control also refuses drops through AllowDrop.
      set 
      {
        if ( m_Locked == value)
        {
          return;
        }
        m_Locked = value;
        AllowDrop = ! m_Locked;
        OnLockedChanged();
      }
    }

    public event EventHandler LockedChanged;

    protected virtual void OnLockedChanged()
    {
      if ( LockedChanged != null)
      {
        LockedChanged( this, EventArgs.Empty);
      }
    }

    public event EventHandler CaptionChanged;

    protected void OnCaptionChanged()
    {
      if ( CaptionChanged != null)
        CaptionChanged( this, EventArgs.Empty);
    }

    #endregion

    /// <summary>
    /// True only while DoLoadFromElement applies saved state.
    /// </summary>
    public bool IsLoading { get { return m_IsLoading; } }

    public virtual void Print()
    {
      AcePrint ap = new AcePrint();
      ap.Print( this);
    }

    public FrameWinTilePos TilePosition
    {
      get { return FrameWinTilePos.Regular; }
    }

    [Saveable]
    public string TemplateFile { get; set; }

    [Saveable]
    public DateTime TemplateTime { get; set; }
    
    #region IIxnelixControl Members

    public bool Dirty { get; set; }

    #endregion

    #region IIxnelixControl Members

    public bool AllowInSplitter
    {
      get { return true; }
    }

    public virtual bool AllowDefaultToolbar
    {
      get { return true; }
    }

    /// <summary>
    /// Built on first read as the full type name plus the hash code, for example
    /// "Ns.MyPanel.46104728", then cached so the instance keeps one Id; an Id read by
    /// LoadFromElement replaces it.
    /// </summary>
    public string Id
    {
      get { if ( string.IsNullOrEmpty( m_Id) == true)
          {
            m_Id = string.Format( "{0}.{1}", GetType().FullName, GetHashCode());
          }
          return m_Id; 
        }
      protected internal set { m_Id = value; }
    }
    #endregion

    #region IIxnelixControl Members

    public event EventHandler PropertyChanged;

    #endregion

    #region IIxnelixControl Members

    public virtual List<ICommand> GetCurrentCommands( object caller)
    {
      List<ICommand> commands = new List<ICommand>();

      return commands;
    }

    #endregion

    #region IIxnelixControl Members

    public virtual bool DoSave
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Three cases, in order: an element that is still held is copied into doc unchanged. A control
    /// never activated or loaded yields only an element named after its type with an Id attribute.
    /// Otherwise SaveableHelper writes the saveable properties, always including Id.
    /// </summary>
    public virtual System.Xml.XmlElement GetXmlElement( System.Xml.XmlDocument doc, SaveableOption saveableOption)
    {
      // InternalLoadFromElement clears m_XmlElement only after applying it, so a held element
      // means the saved state was never applied, and it is written back unchanged.
      if ( m_XmlElement != null)
        return Lanralin.Misc.Misc.CopyXmlElement( m_XmlElement, doc);

      if( ! m_Constructed)
      {
        // EncodeName escapes characters that are not allowed in an XML name, so any type name
        // gives a valid element name.
        System.Xml.XmlElement xmlElement = doc.CreateElement( System.Xml.XmlConvert.EncodeName( GetType().FullName));
        xmlElement.SetAttribute( "Id", Id);
        return xmlElement;
      }

      SaveableHelper sh = new SaveableHelper( this);
      sh.WhiteList.Add( "Id");  // allways persist this

      // Raised before SaveableHelper reads the properties, so values that handlers set here are
      // included.
      if ( Serializing != null)
        Serializing( this, EventArgs.Empty);

      System.Xml.XmlElement ret = sh.GetXmlElement( doc);

      // this is saved explicitly here and not as a normal property to manage bw compatibility.
      if ( Locked)
      {
        // Written only when locked; on load, a missing element leaves Locked unchanged.
        System.Xml.XmlElement lockEl = doc.CreateElement( "Locked");
        lockEl.SetAttribute( "Value", Locked.ToString());
        ret.AppendChild( lockEl);
      }
      return ret;
    }

    public System.Xml.XmlElement GetXmlElement( System.Xml.XmlDocument doc)
    {
      return GetXmlElement( doc, SaveableOption.None);
    }

    public event EventHandler Serializing;

    #endregion

    #region IIxnelixControl Members

    /// <summary>
    /// Keeps the element and takes its Id attribute, or the lazily built default Id when the
    /// attribute is empty, then applies the element at once.
    /// </summary>
    public virtual void LoadFromElement( System.Xml.XmlElement xmlElement)
    {
      m_XmlElement = xmlElement;

      string id = xmlElement.GetAttribute("Id");
      if ( string.IsNullOrEmpty(id) == false)
      {
        m_Id = id;
      }
      else
      {
        // Reading Id here builds and caches the default Id, so the control has an Id before its
        // properties are loaded.
        m_Id = Id;
      }

      DoLoadFromElement();
    }
    /// <summary>
    /// Any exception is logged and not rethrown. A failed load leaves m_Constructed false and the
    /// element still held, so the original element is saved back; IsLoading is reset in finally
    /// either way.
    /// </summary>
    private void DoLoadFromElement()
    {
      try
      {
        m_IsLoading = true;

        // Captured before InternalLoadFromElement clears m_XmlElement, so the Locked child can
        // still be read afterwards.
        System.Xml.XmlElement xmlElement = m_XmlElement;
        InternalLoadFromElement();
        // Applied after the other properties, so the explicit Locked element is the last value
        // set.
        LoadLockedProperty( xmlElement);
        m_Constructed = true;
      }
      catch( Exception e)
      {
        Lanralin.Logger.WriteException( e, "Failed to load properties from XML element", System.Diagnostics.TraceEventType.Error);
      }
      finally
      {
        m_IsLoading = false;
      }
    }

    /// <summary>
    /// A missing node, a node that is not an element, or a value bool.TryParse rejects each leave
    /// Locked as it was; TryParse accepts True or False in any letter case.
    /// </summary>
    private void LoadLockedProperty( System.Xml.XmlElement xmlElement)
    {
      // this is saved explicitly here and not as a normal property to manage bw compatibility.
      if ( xmlElement == null)
        return;

      System.Xml.XmlNode lockNode =
        xmlElement.SelectSingleNode( "Locked");

      if ( lockNode == null)
        return;

      System.Xml.XmlElement lockEl = lockNode as System.Xml.XmlElement;
      if ( lockEl == null)
        return;

      string value = lockEl.GetAttribute( "Value");
      bool lockedResult = false;
      if ( bool.TryParse( value, out lockedResult) == false)
        return;

      Locked = lockedResult;
    }

    /// <summary>
    /// If an override leaves m_XmlElement set, GetXmlElement keeps writing that raw element instead
    /// of the current values.
    /// </summary>
    protected virtual void InternalLoadFromElement()
    {
      if ( m_XmlElement == null)
        return;

      SaveableHelper sh = new SaveableHelper( this);
      sh.LoadProperties( m_XmlElement);
      m_XmlElement = null;
    }

    protected XmlElement XmlElement { get { return m_XmlElement; } }

    public virtual bool Initialize()
    {
      return true;
    }

    public virtual void OverrideFromElement( XmlElement xmlElement)
    {      
    }

    /// <summary>
    /// Creates a new instance of the runtime type through its parameterless constructor, so every
    /// subclass needs one. The held element is shared by reference, not loaded. Copying
    /// ActiveStatus true makes the clone run OnControlActivate with firstTime true, and the clone
    /// builds its own Id.
    /// </summary>
    public virtual object Clone()
    {
      ConstructorInfo genInfo = GetType().GetConstructor( Type.EmptyTypes);
      IxnelixControlBase ret = genInfo.Invoke( new object[] { }) as IxnelixControlBase;
      ret.m_XmlElement = m_XmlElement;
      ret.ActiveStatus = ActiveStatus;
      return ret;
    }

    #endregion

    /// <summary>
    /// Returns c itself when it is a panel; otherwise it returns what Window.GetParent finds for c.
    /// </summary>
    public static IxnelixControlBase GetIxnelixControl( Control c)
    {
      IxnelixControlBase ret =
        c as IxnelixControlBase;
      if ( ret != null)
        return ret;

      // try to find parent
      return Solvelin.Ace.Util.Window.GetParent<IxnelixControlBase>( c);
    }

    #region IIxnelixControl Members

    public bool CanAcceptDragDrop(IDataObject data)
    {
      return false;
    }

    public void DropTheDrag(object sender, DragEventArgs drgevent)
    {
    }

    #endregion


    #region IIxnelixControl Members

    public List<ILTControl> GetControlButtons()
    {
      return null;
    }

    #endregion

    #region IIxnelixControl Members

    /// <summary>
    /// Unknown commands are ignored; subclasses override this and pass unhandled commands down, as
    /// DummyIxnelixControl does.
    /// </summary>
    public virtual void MenuClick( string component, string cmd, string parm)
    {
      switch ( cmd)
      {
        case "Style":
          IxnelixGui.Application.ShowStyleDialog( this);
          break;
        case "StyleCR":
          IxnelixGui.Application.ShowColorRefDialog( this);
          break;
        case "Properties":
          IxnelixGui.Application.ShowPropertiesForObject( this);
          break;
        case "SaveAsTemplate":
          IxnelixGui.Application.AceControlsManager.SaveAsTemplate( this, true);
          break;
      }
    }

    /// <summary>
    /// Passes MenuClick as the callback, so the chosen command reaches the override of the runtime
    /// type.
    /// </summary>
    public void ShowMenu( string component, Point at)
    {
      LanralinMenuManager.Instance.ShowMenu( this, component, at, MenuClick);
    }

    public void ShowMenu( Control c, object obj, string component, Point at)
    {
      LanralinMenuManager.Instance.ShowMenu( c, obj, component, at, MenuClick);
    }
    #endregion

    /// <summary>
    /// Set by the first activation or a successful load.
    /// </summary>
    private bool m_Constructed;

    private bool m_ActiveStatus;
    private bool m_AlwaysActive;
    /// <summary>
    /// Cleared on the first activation, so OnControlActivate sees firstTime true only once.
    /// </summary>
    private bool m_FirstTime = true;
    bool m_Locked;
    private bool m_IsLoading;
    private string m_Id;

    /// <summary>
    /// Element from LoadFromElement that has not yet been applied; InternalLoadFromElement clears
    /// it.
    /// </summary>
    XmlElement m_XmlElement;
  }

  #endregion

  #region DummyIxnelixControl

  /// <summary>
  /// Test panel that paints FillColor behind a centered label; clicking the label shifts the color,
  /// and a right click opens the Main menu.
  /// </summary>
  [IxnelixControl( "DummyControl", "Dummy control for testing", "", IxnelixControlUsage.All)]
  [TypeConverter(typeof(IxnelixControlTypeConverter))]
  public class DummyIxnelixControl : IxnelixControlBase
  {
    public DummyIxnelixControl()
    {
      // Double-buffered user painting with a full repaint on resize, since OnPaintBackground
      // paints the whole client area.
      SetStyle( ControlStyles.ContainerControl | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

      m_Label = new Label();
      m_Label.AutoSize = true;
      m_Label.Anchor = AnchorStyles.None;
      m_Label.TextAlign = ContentAlignment.MiddleCenter;
      m_Label.ForeColor = Color.Black;
      m_Label.BackColor = Color.WhiteSmoke;
      m_Label.Font = new Font( "Microsoft Sans Serif", 18, FontStyle.Bold, GraphicsUnit.Point, 177);
      m_Label.BorderStyle = BorderStyle.Fixed3D;
      m_Label.Padding = new Padding( 10);
      m_Label.Click += new EventHandler( Label_Click);
      m_Label.SizeChanged += new EventHandler( m_Label_SizeChanged);
      m_Label.Text = "Dummy control for testing purposes";
      Controls.Add( m_Label);
      MouseDown += new MouseEventHandler(DummyIxnelixControl_MouseDown);
      // Takes the current skin's colors and fonts, replacing the fixed label colors and font set
      // above.
      OnSkinChanged();
    }

    private void DummyIxnelixControl_MouseDown(object sender, MouseEventArgs e)
    {
      if ( e.Button == MouseButtons.Right)
        ShowMenu( "Main", e.Location);
    }

    protected override void OnSkinChanged()
    {
      // Reads two draw styles: one for the panel and one keyed by the label's path.
      DrawStyle style = IxnelixGui.Application.GetDrawStyle( "DummyIxnelixControl");
      
      BackColor = style.BackColor;
      ForeColor = style.ForeColor;
      Font = style.Font;

      style = IxnelixGui.Application.GetDrawStyle( "DummyIxnelixControl/Label");
      m_Label.BackColor = style.BackColor;
      m_Label.ForeColor = style.ForeColor;
      m_Label.Font = style.Font;
    }

    [GlobalizedDisplayName( "Background Color")]
    [GlobalizedCategory( "Properties")]
    [IxnelixProperty]
    [Saveable]
    public Color FillColor
    {
      get
      {
        return m_BackColor;
      }
      set
      {
        // Color.Equals also compares how the color was made, so a named color and the same ARGB
        // value count as different and still cause a repaint.
        if ( m_BackColor.Equals( value) == true)
          return;
        m_BackColor = value;
        Invalidate();
        OnPropertyChanged();
      }
    }

    void m_Label_SizeChanged(object sender, EventArgs e)
    {
      // Uses the same placement as OnResize, run again when the label's auto size changes.
      m_Label.Left = ( Width - m_Label.Width)/ 2;
      m_Label.Top = ( Height- m_Label.Height - 30)/ 2;
    }

    void Label_Click(object sender, EventArgs e)
    {
      OnLabelClick();
    }

    /// <summary>
    /// Adds 31, 61 and 97 to R, G and B modulo 256: from the default blue (0, 0, 255) the first
    /// click gives (31, 61, 96), since 255 + 97 = 352 and 352 % 256 = 96; the three-value FromArgb
    /// makes the result opaque.
    /// </summary>
    protected virtual void OnLabelClick()
    {
      Color color = FillColor;
      FillColor = Color.FromArgb( ( color.R + 31) % 256, (color.G + 61) % 256, ( color.B + 97) % 256);
    }

    public override string ToString()
    {
      return "Dummy Control";
    }

    protected virtual void SetLabelText( string text)
    {
      m_Label.Text = text;
    }

    #region Overriden

    protected override void OnPaintBackground( PaintEventArgs e)
    {
      Graphics g = e.Graphics;
      Rectangle r = ClientRectangle;

      // Fills with FillColor, not BackColor, so the skin's BackColor does not show in the client
      // area.
      using ( SolidBrush rgb = new SolidBrush( m_BackColor))
        g.FillRectangle( rgb, r);
    }

    protected override void OnResize(EventArgs e)
    {
      // Centers the label horizontally and places it 15 pixels above the vertical center: a panel
      // 300 high with a label 50 high gives Top (300 - 50 - 30) / 2 = 110 instead of 125.
      m_Label.Left = ( Width - m_Label.Width)/ 2;
      m_Label.Top = ( Height- m_Label.Height - 30)/ 2;
      
      base.OnResize( e);
    }

    #endregion

    public override string Caption
    {
      get
      {
        return "חלון דמא לבדיקה";
      }
    }

    #region IIxnelixControl Members
    
    public override void MenuClick( string component, string cmd, string parm)
    {
      switch ( cmd)
      {
        case "Style":
          // Style opens the dialog for the application's AceBar instead of this panel; every other
          // command uses the base handling.
          IxnelixGui.Application.ShowStyleDialog( IxnelixGui.Application.AceBar);
          break;
        default:
          base.MenuClick( component, cmd, parm);
          break;
      }
    }


    public override object Clone()
    {
      // The base clone builds a new DummyIxnelixControl through its constructor but copies only the
      // held element and ActiveStatus, so FillColor is copied here.
      DummyIxnelixControl dmc = base.Clone() as DummyIxnelixControl;
      dmc.FillColor = FillColor;
      return dmc;
    }
    #endregion

    Label m_Label;
    /// <summary>
    /// Starting FillColor, painted until the color is changed.
    /// </summary>
    Color m_BackColor = Color.Blue;
  }

  #endregion


  #region MTContentPanel

  /// <summary>
  /// Hosts one panel; for a multi-tab panel with an orientation, it adds the tab strip first and
  /// the panel second, and IxnelixControl relies on that order.
  /// </summary>
  [DisplayName( "פנל עם לשוניות")]
  public class MTContentPanel : Panel
  {
    public MTContentPanel( IIxnelixControl control)
    {
      Control ctrl = control as Control;
      System.Diagnostics.Trace.Assert( ctrl != null);
      m_IxnelixControl = ctrl;

      IMultiTabIxnelixControl mtc = control as IMultiTabIxnelixControl;
      if ( mtc != null && mtc.Orientation != MultiTabIxnelixControlOrientation.None)
      {
        // Docking waits for DoSomeLayout, which runs once the tab strip's handle exists and each
        // time the orientation changes.
        m_TabsPanel =  new UltraTabSelectionControl( mtc, this);
        m_TabsPanel.SetFromDrawStyles( "ContentPanel");
        m_TabsPanel.Appearance.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
        m_TabsPanel.SelectedTabAppearance.BorderAlpha = Infragistics.Win.Alpha.UseAlphaLevel;
        Controls.Add( m_TabsPanel);

        Controls.Add( ctrl);
        mtc.OrientationChanged += new EventHandler( DoSomeLayout);
        m_TabsPanel.HandleCreated += new EventHandler( DoSomeLayout);
      }
      else
      {
        // Without tabs, the panel simply fills the container.
        ctrl.Dock = DockStyle.Fill;
        Controls.Add( ctrl);
      }
      IxnelixGui.Application.CurrentSkinChanged += new SkinEventHandler( CurrentSkinChanged);
    }

    private void DoSomeLayout(object sender, EventArgs e)
    {
      SetControlsDocking();
      if ( m_TabsPanel != null)
        m_TabsPanel.AdjustPanelWidth();
    }

    private void CurrentSkinChanged( object sender, EventArgs e)
    {
      if ( m_TabsPanel != null)
        m_TabsPanel.SetFromDrawStyles( "ContentPanel");
    }

    /// <summary>
    /// Docks the tab strip to the side the orientation names and the panel to the opposite side
    /// rather than Fill, so the panel's size comes from SetTabsPanelWidth.
    /// </summary>
    void SetControlsDocking()
    {
      IMultiTabIxnelixControl imtc = m_IxnelixControl as IMultiTabIxnelixControl;
      if ( imtc == null || imtc.Orientation == MultiTabIxnelixControlOrientation.None)
      {
        return;
      }
      Control ctrl = imtc as Control;
      if ( ctrl == null)
      {
        return;
      }

      switch ( imtc.Orientation)
      {
        case MultiTabIxnelixControlOrientation.RightTop:
        case MultiTabIxnelixControlOrientation.RightBottom:
          m_TabsPanel.Dock = DockStyle.Right;
          ctrl.Dock = DockStyle.Left;
        break;
        case MultiTabIxnelixControlOrientation.LeftTop:
        case MultiTabIxnelixControlOrientation.LeftBottom:
          m_TabsPanel.Dock = DockStyle.Left;
          ctrl.Dock = DockStyle.Right;
        break;
        case MultiTabIxnelixControlOrientation.TopLeft:
        case MultiTabIxnelixControlOrientation.TopRight:
          m_TabsPanel.Dock = DockStyle.Top;
          ctrl.Dock = DockStyle.Bottom;
        break;
        case MultiTabIxnelixControlOrientation.BottomLeft:
        case MultiTabIxnelixControlOrientation.BottomRight:
          m_TabsPanel.Dock = DockStyle.Bottom;
          ctrl.Dock = DockStyle.Top;
        break;
      }
    }

    #region Overriden

    protected override void OnResize(EventArgs eventargs)
    {
 	    base.OnResize(eventargs);
      if ( m_TabsPanel != null)
        m_TabsPanel.AdjustPanelWidth();
    }

    protected override void Dispose( bool disposing)
    {
      if ( disposing)
      {
        // Unhooks the skin and orientation events so neither source keeps a reference to this
        // container, then disposes the tab strip it created.
        IxnelixGui.Application.CurrentSkinChanged -= new SkinEventHandler( CurrentSkinChanged);
        IMultiTabIxnelixControl imtc = m_IxnelixControl as IMultiTabIxnelixControl;
        if(imtc!=null)
        {
          imtc.OrientationChanged -= new EventHandler( DoSomeLayout);
        }
        m_IxnelixControl = null;
        if ( m_TabsPanel != null)
          m_TabsPanel.Dispose();
        m_TabsPanel = null;
      }
      base.Dispose( disposing);
    }

    #endregion

    /// <summary>
    /// w is the strip's thickness: its width for left or right tabs and its height for top or
    /// bottom ones, and the panel gets the rest; for example, a container 500 wide with w = 120
    /// leaves the panel 380 wide.
    /// </summary>
    internal void SetTabsPanelWidth( int w)
    {
      IMultiTabIxnelixControl imtc = m_IxnelixControl as IMultiTabIxnelixControl;
      if ( imtc == null)
        return;

      switch ( imtc.Orientation)
      {
        case MultiTabIxnelixControlOrientation.LeftTop:
        case MultiTabIxnelixControlOrientation.LeftBottom:
          m_TabsPanel.Width = w;
          m_IxnelixControl.Width = Width- w;
          break;
        case MultiTabIxnelixControlOrientation.RightTop:
        case MultiTabIxnelixControlOrientation.RightBottom:
          m_TabsPanel.Width = w;
          m_IxnelixControl.Width = Width- w;
          break;
        case MultiTabIxnelixControlOrientation.TopLeft:
        case MultiTabIxnelixControlOrientation.TopRight:
          m_TabsPanel.Height = w;
          m_IxnelixControl.Height = this.Height - w;
          break;
        case MultiTabIxnelixControlOrientation.BottomLeft:
        case MultiTabIxnelixControlOrientation.BottomRight:
          m_TabsPanel.Height = w;
          m_IxnelixControl.Height = this.Height - w;
          break;
        case MultiTabIxnelixControlOrientation.None:
          m_TabsPanel.Width = 0;
          m_TabsPanel.Height = 0;
          m_IxnelixControl.Height = Height;
          m_IxnelixControl.Width = Width;
          break;
      }
    }

    /// <summary>
    /// With a tab strip, the panel sits at index 1 after the strip, otherwise at index 0; the
    /// result is null when nothing was added.
    /// </summary>
    public IIxnelixControl IxnelixControl
    {
      get
      {
        IMultiTabIxnelixControl imtc = m_IxnelixControl as IMultiTabIxnelixControl;
        if ( imtc != null && imtc.Orientation != MultiTabIxnelixControlOrientation.None)
        {
          return Controls[1] as IIxnelixControl;
        }

        if ( Controls.Count > 0)
          return Controls[0] as IIxnelixControl;

        return null;
      }
    }

    private Control m_IxnelixControl;
    UltraTabSelectionControl m_TabsPanel;
  }
  #endregion

  /// <summary>
  /// Gives objects that are not controls the same menu routing as panels; MenuClick ignores every
  /// command until it is overridden.
  /// </summary>
  public class IxnelixGuiObject : IxnelixObject, IIxnelixGuiObject
  {
    public virtual void MenuClick( string component, string cmd, string parm)
    {
    }

    public virtual void ShowMenu( string component, Point at)
    {
      LanralinMenuManager.Instance.ShowMenu( this, component, at, MenuClick);
    }

    public virtual void ShowMenu( Control c, object obj, string component, Point at)
    {
      LanralinMenuManager.Instance.ShowMenu( c, obj, component, at, MenuClick);
    }
  }
}
