/*
 * Adds a designer-visible Language property to text boxes and combo boxes, and switches the
 * keyboard input language to it whenever such a control gets focus. LanguageManager keeps each
 * control's LanguageSelection in a hashtable and hooks GotFocus. LanguageSelectionConverter lets
 * the designer write the setting back as a constructor call. LanguageEditor offers the installed
 * input languages in a drop-down list built by LanguageComboBox.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Windows.Forms;
using System.Globalization;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel.Design.Serialization;
using System.Reflection;

namespace Solvelin.Ace.UI
{
  [MergableProperty(true)]
  [ProvideProperty("Language", typeof(Control))]
  [ExtenderProvidedProperty]
  public class LanguageManager : System.ComponentModel.Component, IExtenderProvider
  {
    private Container components;
    private Hashtable m_languages = new Hashtable();

    public LanguageManager(IContainer container)
    {
      ///
      /// Required for Windows.Forms Class Composition Designer support
      ///
      container.Add(this);
      InitializeComponent();
    }

    public LanguageManager()
    {
      //
      // Required for Windows.Forms Class Composition Designer support
      //
      InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        if (components != null)
          components.Dispose();
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
    }
    #endregion

    public bool CanExtend(object extendee)
    {
      if (extendee is TextBox)
        return true;
      if (extendee is ComboBox)
        return true;
      return false;
    }

    /// <summary>
    /// Controls without a setting get a new selection holding an empty string, never null.
    /// </summary>
    public LanguageSelection GetLanguage(Control control)
    {
      if (m_languages.ContainsKey(control) == false)
        return new LanguageSelection(string.Empty);
      return (LanguageSelection)m_languages[control];
    }

    /// <summary>
    /// A first value subscribes to GotFocus and is stored. A later value replaces the entry and
    /// keeps the handler. Null unsubscribes and removes the entry, leaving the control unset.
    /// </summary>
    public void SetLanguage(Control control, LanguageSelection value)
    {
      if (m_languages.ContainsKey(control) == true)
      {
        if (value == null)
          control.GotFocus -= new EventHandler(control_GotFocus);
        m_languages.Remove(control);
      }
      else if (value != null)
        control.GotFocus += new EventHandler(control_GotFocus);
      if (value == null)
        return;
      m_languages.Add(control, value);
    }

    private void control_GotFocus(object sender, EventArgs e)
    {
      Control c = (Control)sender;
      LanguageSelection ls = GetLanguage(c);
      if (ls == null)
        return;
      CultureInfo ci = null;
      try
      {
        // Culture names that CultureInfo rejects throw an ArgumentException, and the focus change
        // then leaves the input language as it was.
        ci = new CultureInfo(ls.Language);
      }
      catch (ArgumentException)
      {
        return;
      }
      // Picks the installed input language matching the culture, so a control set to fr-FR
      // switches the keyboard to that layout when it gets focus.
      InputLanguage.CurrentInputLanguage = InputLanguage.FromCulture(ci);
    }


    /// <summary>
    /// The designer finds this method through its ShouldSerialize name pattern. Only controls with
    /// a stored entry get Language written into the designer code.
    /// </summary>
    private bool ShouldSerializeLanguage(Control c)
    {
      if (m_languages.ContainsKey(c) == true)
        return true;
      return false;
    }
  }

  [TypeConverter(typeof(LanguageSelectionConverter))]
  [Editor(typeof(LanguageEditor), typeof(UITypeEditor))]
  public class LanguageSelection
  {
    public string m_language = string.Empty;

    public LanguageSelection(string language)
    {
      m_language = language;
    }

    public string Language
    {
      get
      {
        return m_language;
      }
    }

    public override string ToString()
    {
      if (m_language == null)
        return "";
      return m_language;
    }
  }

  public class LanguageSelectionConverter : TypeConverter
  {
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      // Declaring InstanceDescriptor support lets the designer serializer ask ConvertTo for a
      // constructor-based form of the value.
      if (destinationType == typeof(InstanceDescriptor))
        return true;
      return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (value is LanguageSelection
        && destinationType == typeof(InstanceDescriptor))
      {
        // Describes the value as a call to the single-string constructor with the stored language,
        // for example new LanguageSelection("fr-FR").
        ConstructorInfo ci = typeof(LanguageSelection).GetConstructor(new Type[] { typeof(string) });
        string l = ((LanguageSelection)value).Language;
        return new InstanceDescriptor(ci, new object[] { l });
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }

  public class LanguageEditor : UITypeEditor
  {

    /// <summary>
    /// Shown as a drop-down in the property grid whenever a design context exists.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      if (context != null)
        return UITypeEditorEditStyle.DropDown;
      return base.GetEditStyle(context);
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      if (context != null && provider != null)
      {
        IWindowsFormsEditorService wfes = (IWindowsFormsEditorService)
          provider.GetService(typeof(IWindowsFormsEditorService));
        if (wfes != null)
        {
          // DropDownControl blocks until the list closes the drop-down. Picking the blank first
          // entry returns null, which SetLanguage treats as removing the setting.
          LanguageComboBox lcb = new LanguageComboBox(wfes);
          lcb.Language = ((LanguageSelection)value).Language;
          wfes.DropDownControl(lcb);
          if (lcb.Language == "")
            return null;
          return new LanguageSelection(lcb.Language);
        }
      }
      return base.EditValue(context, provider, value);
    }
  }

  public class LanguageComboBox : ListBox
  {
    private IWindowsFormsEditorService m_editorService = null;
    private String m_language;

    public LanguageComboBox(IWindowsFormsEditorService editorService)
    {
      m_editorService = editorService;
      this.SelectedIndexChanged += new System.EventHandler(this.LanguageComboBox_Click);
      FillList();
    }

    private void FillList()
    {
      // The blank first item lets the user clear the choice. The other items are the culture names
      // of the installed input languages.
      this.Items.Add("");
      foreach (InputLanguage il in InputLanguage.InstalledInputLanguages)
        this.Items.Add(il.Culture.Name);
      // The height leaves one spare row: three items with 13-pixel rows give 52 pixels.
      this.Height = this.ItemHeight * (this.Items.Count + 1);
    }

    public string Language
    {
      get
      {
        return m_language;
      }
      set
      {
        m_language = value;
      }
    }

    /// <summary>
    /// Runs on every selection change. It stores the chosen item's text and closes the drop-down,
    /// which returns control to EditValue.
    /// </summary>
    private void LanguageComboBox_Click(object sender, System.EventArgs e)
    {
      Language = this.Items[this.SelectedIndex].ToString();
      if (m_editorService != null)
      {
        m_editorService.CloseDropDown();
      }
    }
  }
}
