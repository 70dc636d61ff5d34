/*
 * A right-to-left property grid that shows one object at a time and keeps back and forward
 * navigation history. Setting SelectedObject drops any forward history, appends the value and goes
 * through InternalSetObject. That method rebuilds the grid, updates the buttons and passes the
 * object to the application's object browser. In the normal view, BuildGrid lists properties in
 * the localized "Properties" category, sorted by display name, and turns Ace-object properties
 * into hyperlinks in a second category. In the advanced view the object goes straight to the base
 * grid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Solvelin.Ace.Util;
using Lanralin;
using VisualHint.SmartPropertyGrid;

namespace Solvelin.Ace.UI
{
	public class AceSPG : VisualHint.SmartPropertyGrid.PropertyGrid
	{
		/// <summary>
		/// Hyperlink ids below this value index m_LinkedProperties; ids at or above it index
		/// m_Commands after this value is subtracted, so id 1002 runs m_Commands[2].
		/// </summary>
		private const int FirstCommandId = 1000;
		/// <summary>
		/// Maps each detail property to its grid row so SelectAndFocusProperty can find it; it is
		/// replaced on every rebuild.
		/// </summary>
		private Dictionary<PropertyInfo, PropertyEnumerator> m_PropEnumsCache = new Dictionary<PropertyInfo, PropertyEnumerator>();
		/// <summary>
		/// Only properties whose first GlobalizedCategory equals this localized string get editable
		/// rows.
		/// </summary>
		private string m_DetailsCatName = Locale.GetString("Properties");
		/// <summary>
		/// Kept separately from the base grid's selection; the base only receives the object in
		/// advanced view.
		/// </summary>
		private object m_SelectedObject;
		private ToolStripButton m_BackButton = new ToolStripButton();
		private ToolStripButton m_ForwardButton = new ToolStripButton();
		private ToolStripButton m_StyleButton = new ToolStripButton();
		private bool m_AdvancedView;
		/// <summary>
		/// A property's position in this list is the id of its hyperlink row.
		/// </summary>
		private List<PropertyInfo> m_LinkedProperties = new List<PropertyInfo>();
		private List<object> m_History = new List<object>();
		/// <summary>
		/// Points at the current history entry, or -1 when the history is empty.
		/// </summary>
		private int m_HistoryIndex = -1;
		private List<ICommand> m_Commands;
		/// <summary>
		/// Image lists attached to enum rows, kept so the next BuildGrid can dispose them.
		/// </summary>
		private List<ImageList> m_EnumImageLists = new List<ImageList>();

		#region CTOR

		public AceSPG()
			: base()
		{
			RightToLeft = RightToLeft.Yes;
			CommentsVisibility = true;
			ToolbarVisibility = true;
			DisplayMode = DisplayModes.Categorized;
			LazyLoading = true;
			ShowDefaultValues = true;
			CommentsHeight = 70;
			this.BackColor = SystemColors.Control;
			this.BorderStyle = BorderStyle.None;
			CommentsBackColor = SystemColors.Control;
			GridBackColor = Color.Snow;
			GridColor = SystemColors.Control;
			ReadOnlyForeColor = SystemColors.Control;
			ReadOnlyVisual = ReadOnlyVisuals.ReadOnlyFeel;
			SelectedNotFocusedBackColor = SystemColors.Control;
			DrawManager = new AceDrawManager();
			this.Toolbar.AutoSize = true;
			// With the grid laid out right-to-left, the back button shows the right arrow and the
			// forward button the left arrow.
			Image backArrow = new Bitmap(ImageLoader.Load("RightArrow.png"));
			m_BackButton.Image = backArrow;
			m_BackButton.ImageScaling = ToolStripItemImageScaling.None;
			m_BackButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			m_BackButton.Enabled = false;
			m_BackButton.Visible = true;
			m_BackButton.ToolTipText = "הקודם";
			m_BackButton.Click += HandleBackClick;


			Image forwardArrow = new Bitmap(ImageLoader.Load("LeftArrow.png"));
			m_ForwardButton.Image = forwardArrow;
			m_ForwardButton.ImageScaling = ToolStripItemImageScaling.None;
			m_ForwardButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			m_ForwardButton.Enabled = false;
			m_ForwardButton.Visible = true;
			m_ForwardButton.ToolTipText = "הבא";
			m_ForwardButton.Click += HandleForwardClick;

			Image styleImage = new Bitmap(ImageLoader.Load("style.png"));
			m_StyleButton.Image = styleImage;
			m_StyleButton.ImageScaling = ToolStripItemImageScaling.None;
			m_StyleButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			m_StyleButton.Enabled = true;
			m_StyleButton.Visible = true;
			m_StyleButton.ToolTipText = "סגנון";
			m_StyleButton.Click += HandleStyleClick;

			ToolStripItemCollection items = Toolbar.Items;
			items.Add(m_BackButton);
			items.Add(m_ForwardButton);
			items.Add(m_StyleButton);
			// Add appends, so indexes 0 and 1 still reach the toolbar's earlier items, which
			// receive the categorized and alphabetical icons and tooltips.
			items[0].ToolTipText = Locale.GetString("Categorized");
			items[0].Image = new Bitmap(ImageLoader.Load("sort.png"));
			items[0].ImageScaling = ToolStripItemImageScaling.None;
			items[1].ToolTipText = Locale.GetString("Alphabetical");
			items[1].Image = new Bitmap(ImageLoader.Load("AtoZ.png"));
			items[1].ImageScaling = ToolStripItemImageScaling.None;

			HyperLinkPropertyClicked += HandleHyperLinkPropertyClicked;
		}

		#endregion

		#region Event Handling

		private void HandleBackClick(object sender, EventArgs e)
		{
			GoBack();
		}

		private void GoBack()
		{
			// At index 0, or -1 for an empty history, there is no earlier entry; the index is
			// decremented before the lookup.
			if (m_HistoryIndex <= 0)
				return;
			InternalSetObject(m_History[--m_HistoryIndex]);
		}

		private void HandleForwardClick(object sender, EventArgs e)
		{
			GoForward();
		}

		/// <summary>
		/// Opens the application's color reference dialog for the object currently shown.
		/// </summary>
		private void HandleStyleClick(object sender, EventArgs e)
		{
			IxnelixGui.Application.ShowColorRefDialog(m_SelectedObject);
		}

		/// <summary>
		/// Moves to the next history entry through InternalSetObject, which leaves the history list
		/// itself unchanged.
		/// </summary>
		private void GoForward()
		{
			if (m_HistoryIndex < 0 || m_HistoryIndex > m_History.Count - 1)
				return;
			InternalSetObject(m_History[++m_HistoryIndex]);
		}

		/// <summary>
		/// With 3 entries at index 1, both buttons are enabled; at index 2 only back is enabled.
		/// </summary>
		private void SetButtonsStatus()
		{
			m_BackButton.Enabled = m_HistoryIndex > 0;
			m_ForwardButton.Enabled = m_HistoryIndex >= 0 && m_HistoryIndex < m_History.Count - 1;
		}

		private void HandleHyperLinkPropertyClicked(object sender, PropertyHyperLinkClickedEventArgs e)
		{
			int id = e.PropertyEnum.Property.Id;
			// A link id reads that property's value from the current object and selects it, which
			// adds a history entry and rebuilds the grid.
			if (id < FirstCommandId)
			{
				PropertyInfo pi = m_LinkedProperties[e.PropertyEnum.Property.Id];
				object linkedObject = pi.GetValue(m_SelectedObject, null);
				SelectedObject = linkedObject;
			}
			else
			{
				ICommand command = m_Commands[id - FirstCommandId];
				command.Execute();
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Only valid in categorized mode. The parent grid is set on the property before the
		/// internal grid inserts it, and PropertyCreated is raised for the returned row.
		/// </summary>
		public PropertyEnumerator AppendAceHyperLinkProperty(PropertyEnumerator underCategory, int id, string propName, string comment)
		{
			if (DisplayMode != DisplayModes.Categorized)
				throw new AceException("Properties can only be inserted in categorized mode.");

			// 1. Specify the property's data
			Property prop = new AcePropertyHyperLink(id);
			prop.DisplayName = propName;
			prop.Comment = comment;

			prop.ParentGridInternal = this;
			InternalGrid grd = InternalGrid as InternalGrid;

			PropertyEnumerator enumProp = grd.AddPropertyUnder(underCategory, prop);

			// if one of property's ancestors is disabled, disable the new property too
			if (grd.IsAncestorDisabled(enumProp))
				prop.Enable(enumProp, false, true, true);

			//after we added a property we need to check whether the scrollbar
			//is to be shown
			grd.CheckScrollbar();
			OnPropertyCreated(new PropertyCreatedEventArgs(enumProp));
			return enumProp;
		}

		private void BuildGrid(object dataObject)
		{
			// Rows and the old enum image lists are released first, so a null object leaves an
			// empty grid.
			Clear();
			foreach (ImageList enumIl in m_EnumImageLists)
				enumIl.Dispose();
			m_EnumImageLists.Clear();
			m_LinkedProperties.Clear();
			if (dataObject == null)
				return;
			m_PropEnumsCache = new Dictionary<PropertyInfo, PropertyEnumerator>();
			DisplayMode = DisplayModes.Categorized;
			// The grid's image list is replaced on each build, so icon indexes added by
			// CustomizePropertyLook start again from 0.
			if (ImageList != null)
				ImageList.Dispose();
			ImageList = new ImageList();
			ImageList.ColorDepth = ColorDepth.Depth32Bit;
			List<PropertyInfo> properties = new List<PropertyInfo>(dataObject.GetType().GetProperties());
			// An object with no public properties gets no root category at all.
			if (properties.Count == 0)
				return;


			// Root category id 1 takes its title from the object's ToString passed through
			// MLRenderer.GetInnerText; detail rows take ids from 2 upward.
			PropertyEnumerator rootCategoryEnum = AppendRootCategory(1, string.Format("{0}", MLRenderer.GetInnerText(dataObject.ToString())));
			int propertyId = 2;

			// Sorting happens before the split, so detail rows and hyperlinks both follow
			// display-name order.
			properties.Sort(
				   delegate(PropertyInfo pi1, PropertyInfo pi2)
				   { return string.Compare(GetDisplayName(pi1), GetDisplayName(pi2)); });
			PropertyEnumerator lastAppendedEnum = null;
			foreach (PropertyInfo pi in properties)
			{
				try
				{
					if (pi.GetCustomAttributes(typeof(GlobalizedCategoryAttribute), true) is GlobalizedCategoryAttribute[] attrs &&
						attrs.Length > 0 && string.Equals(attrs[0].Category, m_DetailsCatName))
					{
						string propName = GetDisplayName(pi);
						string description = GetDescription(pi);
						lastAppendedEnum = AppendProperty(rootCategoryEnum, propertyId++, propName, dataObject, pi.Name, description);
						CustomizePropertyLook(pi, lastAppendedEnum);
						m_PropEnumsCache[pi] = lastAppendedEnum;
					}
					else
					{
						// Properties outside the details category appear only when their
						// AceObjectAttribute reports IsAceObject; all others are skipped.
						AceObjectAttribute aceObject = Reflection.GetAttribute(typeof(AceObjectAttribute), pi) as AceObjectAttribute;
						if (aceObject == null || !aceObject.IsAceObject)
							continue;
						m_LinkedProperties.Add(pi);
					}
				}
				catch (MemberAccessException mae)
				{
					Logger.WriteException(mae, string.Format("Failed to handle property {0}", pi.Name));
				}
				catch (Exception e)
				{
					Logger.WriteException(e, string.Format("Failed to handle property {0}", pi.Name));
				}
			}

			if (m_LinkedProperties.Count > 0)
			{
				// Each hyperlink's id is its index in m_LinkedProperties, starting at 0, which is
				// how the click handler finds the property again.
				rootCategoryEnum = AppendRootCategory(2, "תכונות מורכבות");
				for (int i = 0; i < m_LinkedProperties.Count; i++)
				{
					PropertyInfo pi = m_LinkedProperties[i];
					string propName = GetDisplayName(pi);
					string description = GetDescription(pi);
					lastAppendedEnum = AppendAceHyperLinkProperty(rootCategoryEnum, i, propName, description);
				}
			}

			// Scrolls the last appended row into view, then sizes the label column for the new
			// content.
			if (lastAppendedEnum != null)
				EnsureVisible(lastAppendedEnum);
			AdjustLabelColumn();
		}

		private void CustomizePropertyLook(PropertyInfo pi, PropertyEnumerator propEnum)
		{
			string imgPath = GetPropertyImage(pi);
			// The icon is appended to the grid's image list and the row points at the last slot;
			// the third icon added gets index 2.
			if (!string.IsNullOrEmpty(imgPath))
			{
				ImageList.Images.Add(ImageLoader.Load(imgPath));
				propEnum.Property.ImageIndex = ImageList.Images.Count - 1;
			}
			if (pi.PropertyType == typeof(bool))
			{
				// Both displayed strings are empty so a bool row shows only the checkbox.
				propEnum.Property.Value.SetAttribute(new PropertyValueDisplayedAsAttribute(new string[] { "", "" }));
				propEnum.Property.Feel = GetRegisteredFeel("checkbox");
				propEnum.Property.Look = new PropertyCheckboxLook();
			}
			else if (pi.PropertyType.IsEnum)
			{
				string[] displayValues;
				ImageList il;
				GetEnumMetaData(pi.PropertyType, out displayValues, out il);
				propEnum.Property.Value.SetAttribute(new PropertyValueDisplayedAsAttribute(displayValues));
				// The image list feel is used only when every enum value got an image. The list is
				// then kept for later disposal; otherwise it is disposed at once, while the
				// display names still apply.
				if (displayValues != null && il != null && il.Images.Count == displayValues.Length)
				{
					propEnum.Property.Feel = GetRegisteredFeel("list");
					propEnum.Property.Value.ImageList = il;
					m_EnumImageLists.Add(il);
				}
				else if (il != null)
					il.Dispose();
			}
		}

		private void GetEnumMetaData(Type enumType, out string[] displayValues, out ImageList il)
		{
			int i;
			// ToolStripItemDisplayStyle gets four fixed localized names in declaration order and
			// no image list.
			if (enumType == typeof(ToolStripItemDisplayStyle))
			{
				displayValues = new string[4];
				i = 0;
				displayValues[i++] = Properties.Heb.ToolStripItemDisplayStyleNone;
				displayValues[i++] = Properties.Heb.ToolStripItemDisplayStyleText;
				displayValues[i++] = Properties.Heb.ToolStripItemDisplayStyleImage;
				displayValues[i++] = Properties.Heb.ToolStripItemDisplayStyleImageAndText;
				il = null;
				return;
			}
			Array values = Enum.GetValues(enumType);
			List<object> sortedValues = new List<object>();
			foreach (object value in values)
				sortedValues.Add(value);
			// Values are sorted by their own comparison, which keeps the displayed names in the
			// same order as the sorted values.
			sortedValues.Sort();
			displayValues = new string[sortedValues.Count];
			il = new ImageList();
			il.ColorDepth = ColorDepth.Depth32Bit;
			i = 0;
			foreach (object value in sortedValues)
			{
				displayValues[i] = GetFieldEnumDisplayName(value);
				string imgPath = GetEnumValueImage(value);
				// Images are added only for values that have one, so an enum with 3 values and 2
				// images gives counts that differ, and the caller then skips the image list feel.
				if (!string.IsNullOrEmpty(imgPath))
					il.Images.Add((Bitmap)ImageLoader.Load(imgPath));
				++i;
			}
		}

		public void SelectAndFocusProperty(PropertyInfo pi)
		{
			// Properties declared on a base class do not match the object's exact runtime type and
			// are ignored; only cached detail rows can be focused.
			if (SelectedObject == null || pi.DeclaringType != SelectedObject.GetType())
				return;
			PropertyEnumerator pe;
			if (m_PropEnumsCache.TryGetValue(pi, out pe))
				base.SelectAndFocusProperty(pe, true);
		}

		public void ResetToDefaultValue()
		{
			PropertyEnumerator pe = SelectedPropertyEnumerator;
			if (pe == null || pe.Property == null || pe.Property.Value == null)
				return;
			pe.Property.Value.ResetToDefaultValue();
		}

		public void RebuildGrid()
		{
			// Advanced view empties the cache, so SelectAndFocusProperty finds nothing until
			// BuildGrid runs again.
			if (AdvancedView)
			{
				m_PropEnumsCache = new Dictionary<PropertyInfo, PropertyEnumerator>();
				base.SelectedObject = m_SelectedObject;
				AdjustLabelColumn();
			}
			else
				BuildGrid(m_SelectedObject);
		}

		private static string GetPropertyImage(PropertyInfo pi)
		{
			string ret;
			object[] atts = pi.GetCustomAttributes(typeof(AceObjectImageAttribute), true);
			// Returns the first attribute's location, or an empty string when the property has
			// none.
			ret = (atts != null && atts.Length > 0) ? ((AceObjectImageAttribute)atts[0]).LocationString : string.Empty;
			return ret;
		}

		private static string GetDescription(PropertyInfo pi)
		{
			string ret;
			object[] atts = pi.GetCustomAttributes(typeof(DescriptionAttribute), true);
			ret = (atts != null && atts.Length > 0) ? ((DescriptionAttribute)atts[0]).Description : string.Empty;
			return ret;
		}

		private static string GetDisplayName(PropertyInfo pi)
		{
			string str = Reflection.GetDisplayName(pi);
			// Falls back to the property's own name when no display name is found.
			if (string.IsNullOrEmpty(str))
				return pi.Name;
			return str;
		}

		private static string GetEnumValueImage(object value)
		{
			Type vt = value.GetType();
			// Enum attributes are read from the value's field, without inheritance.
			FieldInfo fi = vt.GetField(Enum.GetName(vt, value));
			object[] atts = fi.GetCustomAttributes(typeof(AceObjectImageAttribute), false);
			if (atts.GetLength(0) == 0)
				return string.Empty;
			AceObjectImageAttribute aceObject = (AceObjectImageAttribute)atts[0];
			return aceObject.LocationString;
		}

		private static string GetFieldEnumDisplayName(object value)
		{
			string enumValueDisplayName = null;
			Type vt = value.GetType();
			FieldInfo fi = vt.GetField(Enum.GetName(vt, value));
			object[] atts = fi.GetCustomAttributes(typeof(EnumDisplayNameAttribute), false);
			// The display name is chosen in order from EnumDisplayName, then DisplayName, then
			// Description, and finally the field name.
			if (atts != null && atts.Length > 0)
			{
				EnumDisplayNameAttribute aceObject = (EnumDisplayNameAttribute)atts[0];
				enumValueDisplayName = aceObject.EnumDisplayName;
			}
			else
			{
				atts = fi.GetCustomAttributes(typeof(DisplayNameAttribute), false);
				if (atts != null && atts.Length > 0)
				{
					DisplayNameAttribute aceObject = (DisplayNameAttribute)atts[0];
					enumValueDisplayName = aceObject.DisplayName;
				}
				else
				{
					atts = fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
					if (atts != null && atts.Length > 0)
					{
						DescriptionAttribute aceObject = (DescriptionAttribute)atts[0];
						enumValueDisplayName = aceObject.Description;
					}
				}
			}
			if (string.IsNullOrEmpty(enumValueDisplayName))
				return fi.Name;
			return enumValueDisplayName;
		}

		#endregion

		#region Properties

		public bool AdvancedView
		{
			get { return m_AdvancedView; }
			// Only changes button visibility; the grid changes view at the next RebuildGrid.
			set
			{
				m_AdvancedView = value;
				m_BackButton.Visible = !m_AdvancedView;
				m_ForwardButton.Visible = !m_AdvancedView;
			}
		}

		public override object SelectedObject
		{
			get
			{
				return m_SelectedObject;
			}
			set
			{
				if (m_SelectedObject == value)
					return;
				// Entries after the current one are dropped: history [A,B,C] at index 0 becomes
				// [A,D] at index 1 when D is selected.
				m_History.RemoveRange(m_HistoryIndex + 1, m_History.Count - m_HistoryIndex - 1);
				m_History.Add(value);
				m_HistoryIndex = m_History.Count - 1;
				InternalSetObject(value);
			}
		}

		/// <summary>
		/// Shared by selection and navigation and never changes the history; the grid is rebuilt
		/// before the buttons are refreshed.
		/// </summary>
		private void InternalSetObject(object value)
		{
			m_SelectedObject = value;
			RebuildGrid();
			SetButtonsStatus();
			IxnelixGui.Application.ObjectBrowser.ReferencedObject = value;
		}

		#endregion

		#region Internal Methods

		/// <summary>
		/// Only the history is reset; the object being shown stays on screen.
		/// </summary>
		internal void ClearHistory()
		{
			m_History.Clear();
			m_HistoryIndex = -1;
			SetButtonsStatus();
		}

		#endregion

	}
}
