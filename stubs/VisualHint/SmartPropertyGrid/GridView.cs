// Stand-in for the VisualHint SmartPropertyGrid rows: a type descriptor that shows the appended rows in the WinForms PropertyGrid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
	/// <summary>
	/// What the WinForms grid is given: an object whose properties are the appended rows (categories excluded).
	/// </summary>
	internal class GridView : CustomTypeDescriptor
	{
		/// <summary>
		/// Unlike SmartPropertyGrid, which shows categories as rows of their own, this stub gives a
		/// row only to properties with a value and to hyperlinks. A category's name reaches the
		/// grid only as the Category of the rows beneath it.
		/// </summary>
		private PropertyDescriptorCollection m_Descriptors;

		public GridView(InternalGrid grid, List<Property> properties)
		{
			List<PropertyDescriptor> list = new List<PropertyDescriptor>();
			foreach (Property p in properties)
			{
				if (p.Value != null || p is PropertyHyperLink)
					list.Add(new ItemDescriptor(grid, p, list.Count));
			}
			m_Descriptors = new PropertyDescriptorCollection(list.ToArray());
		}

		public override PropertyDescriptorCollection GetProperties()
		{
			return m_Descriptors;
		}

		public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
		{
			return m_Descriptors;
		}

		public override object GetPropertyOwner(PropertyDescriptor pd)
		{
			return this;
		}
	}

	/// <summary>
	/// One row: the target's property under the row's display name, category and comment.
	/// </summary>
	internal class ItemDescriptor : PropertyDescriptor
	{
		private InternalGrid m_Grid;

		public ItemDescriptor(InternalGrid grid, Property p, int index)
			: base("p" + index, null)
		{
			m_Grid = grid;
			Property = p;
		}

		public Property Property { get; }

		public override string DisplayName
		{
			get { return Property.DisplayName ?? string.Empty; }
		}

		public override string Description
		{
			get { return Property.Comment ?? string.Empty; }
		}

		public override string Category
		{
			get
			{
				Property p = Property;
				// A row appended under another property row is not nested beneath its parent,
				// unlike in SmartPropertyGrid. It shows flat, grouped under the display name of
				// its topmost ancestor. For example, root category A holding property B holding
				// property C puts both B and C in category A.
				while (p.m_Parent != null)
					p = p.m_Parent;
				return p != Property ? p.DisplayName : string.Empty;
			}
		}

		public override Type ComponentType
		{
			get { return typeof(GridView); }
		}

		public override Type PropertyType
		{
			get { return Property.Value != null ? Property.Value.Descriptor.PropertyType : typeof(string); }
		}

		public override bool IsReadOnly
		{
			get { return Property.IsReadOnly; }
		}

		public override TypeConverter Converter
		{
			get
			{
				PropertyValue v = Property.Value;
				if (v == null)
					return base.Converter;
				if (v.DisplayedAs != null)
					return new ValueConverter(v, Property.Feel == null || Property.Feel.Name != "checkbox");
				return v.Descriptor.Converter;
			}
		}

		public override object GetEditor(Type editorBaseType)
		{
			UITypeEditor editor = Property.Value != null ? Property.Value.Descriptor.GetEditor(editorBaseType) as UITypeEditor : null;
			return new FeelEditor(m_Grid.Owner, Property, editor);
		}

		public override object GetValue(object component)
		{
			PropertyValue v = Property.Value;
			return v != null ? v.Descriptor.GetValue(v.Target) : string.Empty;
		}

		public override void SetValue(object component, object value)
		{
			PropertyValue v = Property.Value;
			v.Descriptor.SetValue(v.Target, value);
			OnValueChanged(component, EventArgs.Empty);
		}

		public override bool CanResetValue(object component)
		{
			PropertyValue v = Property.Value;
			return v != null && !IsReadOnly && v.Descriptor.CanResetValue(v.Target);
		}

		public override void ResetValue(object component)
		{
			Property.Value.ResetToDefaultValue();
		}

		public override bool ShouldSerializeValue(object component)
		{
			PropertyValue v = Property.Value;
			return v != null && v.Descriptor.ShouldSerializeValue(v.Target);
		}
	}

	/// <summary>
	/// Shows the values of an enum or bool under the texts of a PropertyValueDisplayedAsAttribute.
	/// </summary>
	internal class ValueConverter : TypeConverter
	{
		private PropertyValue m_Value;
		private bool m_List;

		public ValueConverter(PropertyValue value, bool list)
		{
			m_Value = value;
			m_List = list;
		}

		/// <summary>The values in ascending order (false, true for a bool).</summary>
		internal static List<object> SortedValues(Type type)
		{
			List<object> values = new List<object>();
			if (type == typeof(bool))
			{
				values.Add(false);
				values.Add(true);
			}
			else if (type.IsEnum)
			{
				foreach (object o in Enum.GetValues(type))
					values.Add(o);
				values.Sort();
			}
			return values;
		}

		private string[] Texts
		{
			get { return m_Value.DisplayedAs; }
		}

		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			return sourceType == typeof(string) || m_Value.Descriptor.Converter.CanConvertFrom(context, sourceType);
		}

		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
		{
			List<object> values = SortedValues(m_Value.Descriptor.PropertyType);
			int i = value is string ? Array.IndexOf(Texts, (string)value) : -1;
			if (i >= 0 && i < values.Count)
				return values[i];
			return m_Value.Descriptor.Converter.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				int i = SortedValues(m_Value.Descriptor.PropertyType).IndexOf(value);
				if (i >= 0 && i < Texts.Length)
					return Texts[i];
			}
			return m_Value.Descriptor.Converter.ConvertTo(context, culture, value, destinationType);
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return m_List;
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			return new StandardValuesCollection(SortedValues(m_Value.Descriptor.PropertyType));
		}
	}

	/// <summary>
	/// Edits and paints a row by its kind: a hyperlink raises HyperLinkPropertyClicked and is drawn by the draw manager,
	/// the "checkbox" feel toggles a bool, the check box look paints one, value and row images are painted; otherwise the
	/// property's own editor works.
	/// </summary>
	internal class FeelEditor : UITypeEditor
	{
		private PropertyGrid m_Grid;
		private Property m_Property;
		private UITypeEditor m_Editor;

		public FeelEditor(PropertyGrid grid, Property property, UITypeEditor editor)
		{
			m_Grid = grid;
			m_Property = property;
			m_Editor = editor;
		}

		private bool IsLink
		{
			get { return m_Property is PropertyHyperLink; }
		}

		private bool Toggles
		{
			get { return m_Property.Feel != null && m_Property.Feel.Name == "checkbox" && m_Property.Value.Descriptor.PropertyType == typeof(bool); }
		}

		private ImageList ValueImages
		{
			get { return m_Property.Value != null ? m_Property.Value.ImageList : null; }
		}

		private bool HasRowImage
		{
			get { return m_Grid.ImageList != null && m_Property.ImageIndex >= 0 && m_Property.ImageIndex < m_Grid.ImageList.Images.Count; }
		}

		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (IsLink || Toggles)
				return UITypeEditorEditStyle.Modal;
			return m_Editor != null ? m_Editor.GetEditStyle(context) : UITypeEditorEditStyle.None;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (IsLink)
			{
				m_Grid.OnHyperLinkPropertyClicked(m_Property);
				return value;
			}
			if (Toggles)
				return !(bool)value;
			return m_Editor != null ? m_Editor.EditValue(context, provider, value) : value;
		}

		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return IsLink || m_Property.Look is PropertyCheckboxLook || ValueImages != null || HasRowImage
				|| (m_Editor != null && m_Editor.GetPaintValueSupported(context));
		}

		public override void PaintValue(PaintValueEventArgs e)
		{
			m_Grid.LeftColumnWidth = e.Bounds.X;
			if (IsLink)
			{
				Rectangle row = new Rectangle(0, e.Bounds.Y, (int)e.Graphics.VisibleClipBounds.Right, e.Bounds.Height);
				PropertyVisibleDeepEnumerator self = new PropertyVisibleDeepEnumerator(m_Property);
				Rectangle label = ((PropertyHyperLink)m_Property).GetLabelTextRect(row, self);
				m_Grid.DrawManager.DrawPropertyHyperlinkLabelText(e.Graphics, label, SystemColors.HotTrack, self);
			}
			else if (m_Property.Look is PropertyCheckboxLook && e.Value is bool)
			{
				ControlPaint.DrawCheckBox(e.Graphics, e.Bounds, (bool)e.Value ? ButtonState.Checked | ButtonState.Flat : ButtonState.Flat);
			}
			else if (ValueImages != null)
			{
				int i = ValueConverter.SortedValues(m_Property.Value.Descriptor.PropertyType).IndexOf(e.Value);
				if (i >= 0 && i < ValueImages.Images.Count)
					e.Graphics.DrawImage(ValueImages.Images[i], e.Bounds);
			}
			else if (m_Editor != null && m_Editor.GetPaintValueSupported(e.Context))
			{
				m_Editor.PaintValue(e);
			}
			else if (HasRowImage)
			{
				e.Graphics.DrawImage(m_Grid.ImageList.Images[m_Property.ImageIndex], e.Bounds);
			}
		}
	}
}
