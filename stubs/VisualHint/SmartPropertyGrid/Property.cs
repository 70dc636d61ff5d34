// Stand-in for the VisualHint SmartPropertyGrid property model (Property, PropertyValue, enumerators, feels and looks) shown through the WinForms PropertyGrid.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
	/// <summary>
	/// A row of the grid: a category (no Value), a property of a target object, or a hyperlink.
	/// </summary>
	public class Property
	{
		#region Fields

		internal Property m_Parent;
		internal PropertyValue m_Value;
		internal bool m_Enabled = true;
		private Font m_Font;

		#endregion

		public Property(int id)
		{
			Id = id;
			ImageIndex = -1;
		}

		#region Properties

		public int Id { get; }

		public string DisplayName { get; set; }

		public string Comment { get; set; }

		public PropertyGrid ParentGridInternal { get; set; }

		/// <summary>Index of the row's image in the grid's ImageList, -1 for none.</summary>
		public int ImageIndex { get; set; }

		/// <summary>The value edited in the row, null for categories and hyperlinks.</summary>
		public PropertyValue Value
		{
			get { return m_Value; }
		}

		public PropertyFeel Feel { get; set; }

		public PropertyLook Look { get; set; }

		public Font Font
		{
			get { return m_Font ?? (ParentGridInternal != null ? ParentGridInternal.Font : Control.DefaultFont); }
			set { m_Font = value; }
		}

		#endregion

		/// <summary>
		/// Enables or disables the row of propEnum (a disabled row is read-only, and so are the rows under it).
		/// </summary>
		public void Enable(PropertyEnumerator propEnum, bool enable, bool withChildren, bool refresh)
		{
			propEnum.Property.m_Enabled = enable;
			if (refresh && ParentGridInternal != null)
				ParentGridInternal.InternalGrid.Refresh();
		}

		internal bool IsReadOnly
		{
			get
			{
				for (Property p = this; p != null; p = p.m_Parent)
				{
					if (!p.m_Enabled)
						return true;
				}
				return m_Value == null || m_Value.Descriptor.IsReadOnly;
			}
		}
	}

	/// <summary>
	/// A row that the user activates (its "..." button) to raise the grid's HyperLinkPropertyClicked.
	/// </summary>
	public class PropertyHyperLink : Property
	{
		public PropertyHyperLink(int id)
			: base(id)
		{
		}

		/// <summary>The part of the row given to the link's label: the value column.</summary>
		public virtual Rectangle GetLabelColumnRect(Rectangle itemRect, PropertyEnumerator enumerator)
		{
			int left = ParentGridInternal != null ? ParentGridInternal.LeftColumnWidth : itemRect.X;
			return new Rectangle(left, itemRect.Y, itemRect.Right - left, itemRect.Height);
		}

		/// <summary>The label column less the text margins.</summary>
		public virtual Rectangle GetLabelTextRect(Rectangle itemRect, PropertyEnumerator enumSelf)
		{
			Rectangle r = GetLabelColumnRect(itemRect, enumSelf);
			int margin = ParentGridInternal != null ? ParentGridInternal.GlobalTextMargin : 0;
			r.Inflate(-margin, 0);
			return r;
		}
	}

	/// <summary>
	/// The value of a property row: the named property of the target object.
	/// </summary>
	public class PropertyValue
	{
		internal PropertyValue(Property property, object target, PropertyDescriptor descriptor)
		{
			Property = property;
			Target = target;
			Descriptor = descriptor;
		}

		internal Property Property { get; }

		internal object Target { get; }

		internal PropertyDescriptor Descriptor { get; }

		/// <summary>Texts shown for the values, set through a PropertyValueDisplayedAsAttribute.</summary>
		internal string[] DisplayedAs { get; private set; }

		/// <summary>Images of the values (in the order of the sorted values) painted beside them.</summary>
		public ImageList ImageList { get; set; }

		public void SetAttribute(Attribute a)
		{
			PropertyValueDisplayedAsAttribute displayedAs = a as PropertyValueDisplayedAsAttribute;
			if (displayedAs != null)
				DisplayedAs = displayedAs.Values;
		}

		public void ResetToDefaultValue()
		{
			if (!Descriptor.CanResetValue(Target))
				return;
			Descriptor.ResetValue(Target);
			if (Property.ParentGridInternal != null)
				Property.ParentGridInternal.InternalGrid.Refresh();
		}
	}

	/// <summary>
	/// Texts to show for the values of a property: for an enum, one per value in ascending order; for a bool, false then true.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class PropertyValueDisplayedAsAttribute : Attribute
	{
		public PropertyValueDisplayedAsAttribute(string[] values)
		{
			Values = values;
		}

		public string[] Values { get; }
	}

	/// <summary>How a row is edited; the grid registers "checkbox" (a click toggles a bool) and "list".</summary>
	public class PropertyFeel
	{
		internal PropertyFeel(string name)
		{
			Name = name;
		}

		internal string Name { get; }
	}

	/// <summary>How a row's value is painted.</summary>
	public class PropertyLook
	{
	}

	/// <summary>Paints a bool value as a check box.</summary>
	public class PropertyCheckboxLook : PropertyLook
	{
	}

	/// <summary>Points at a row of the grid.</summary>
	public class PropertyEnumerator
	{
		internal PropertyEnumerator(Property property)
		{
			Property = property;
		}

		public Property Property { get; }
	}

	/// <summary>Points at a visible row (as handed to the draw manager).</summary>
	public class PropertyVisibleDeepEnumerator : PropertyEnumerator
	{
		internal PropertyVisibleDeepEnumerator(Property property)
			: base(property)
		{
		}
	}

	public class PropertyCreatedEventArgs : EventArgs
	{
		public PropertyCreatedEventArgs(PropertyEnumerator e)
		{
			PropertyEnum = e;
		}

		public PropertyEnumerator PropertyEnum { get; }
	}

	public class PropertyHyperLinkClickedEventArgs : EventArgs
	{
		public PropertyHyperLinkClickedEventArgs(PropertyEnumerator e)
		{
			PropertyEnum = e;
		}

		public PropertyEnumerator PropertyEnum { get; }
	}
}
