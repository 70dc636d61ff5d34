// Stand-in for the VisualHint SmartPropertyGrid control: a UserControl hosting the WinForms PropertyGrid, which shows and edits the properties.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
	/// <summary>
	/// A property grid that either shows every property of SelectedObject, or the rows built with AppendRootCategory
	/// and AppendProperty (under their display names and comments).
	/// </summary>
	public class PropertyGrid : UserControl
	{
		public enum DisplayModes
		{
			Flat = 0,
			Categorized = 1
		}

		public enum ReadOnlyVisuals
		{
			Disabled = 0,
			ReadOnlyFeel = 1
		}

		#region Fields

		/// <summary>Whether the hosted WinForms grid mirrors its layout when right to left (Mono's does not).</summary>
		private static readonly bool s_GridMirrors = Type.GetType("Mono.Runtime") == null;

		private InternalGrid m_Grid;
		private ToolStrip m_Toolbar = new ToolStrip();
		private ToolStripButton m_CategorizedButton = new ToolStripButton();
		private ToolStripButton m_AlphabeticalButton = new ToolStripButton();
		private object m_SelectedObject;
		private LightColorDrawManager m_DrawManager;
		private Dictionary<string, PropertyFeel> m_Feels = new Dictionary<string, PropertyFeel>();

		#endregion

		#region Events

		public event EventHandler<PropertyHyperLinkClickedEventArgs> HyperLinkPropertyClicked;
		public event EventHandler<PropertyCreatedEventArgs> PropertyCreated;

		#endregion

		public PropertyGrid()
		{
			m_Grid = new InternalGrid(this);
			m_Grid.Dock = DockStyle.Fill;
			m_Grid.ToolbarVisible = false;
			Controls.Add(m_Grid);
			// The grid's own toolbar: sort buttons first, then what the user of the grid adds.
			m_CategorizedButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			m_CategorizedButton.Click += delegate { DisplayMode = DisplayModes.Categorized; };
			m_AlphabeticalButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
			m_AlphabeticalButton.Click += delegate { DisplayMode = DisplayModes.Flat; };
			m_Toolbar.GripStyle = ToolStripGripStyle.Hidden;
			m_Toolbar.Dock = DockStyle.Top;
			m_Toolbar.Items.Add(m_CategorizedButton);
			m_Toolbar.Items.Add(m_AlphabeticalButton);
			Controls.Add(m_Toolbar);
			m_Feels["checkbox"] = new PropertyFeel("checkbox");
			m_Feels["list"] = new PropertyFeel("list");
			DrawManager = new LightColorDrawManager();
		}

		#region Properties

		/// <summary>The object whose properties all show; null while rows are appended instead.</summary>
		public virtual object SelectedObject
		{
			get { return m_SelectedObject; }
			set
			{
				m_Grid.Clear();
				m_SelectedObject = value;
				m_Grid.SelectedObject = value;
			}
		}

		public InternalGrid InternalGrid
		{
			get { return m_Grid; }
		}

		/// <summary>The toolbar above the grid; its first two buttons sort by category and alphabetically.</summary>
		public ToolStrip Toolbar
		{
			get { return m_Toolbar; }
		}

		public bool CommentsVisibility
		{
			get { return m_Grid.HelpVisible; }
			set { m_Grid.HelpVisible = value; }
		}

		public bool ToolbarVisibility
		{
			get { return m_Toolbar.Visible; }
			set { m_Toolbar.Visible = value; }
		}

		public DisplayModes DisplayMode
		{
			get { return m_Grid.PropertySort == PropertySort.Alphabetical ? DisplayModes.Flat : DisplayModes.Categorized; }
			set
			{
				m_Grid.PropertySort = value == DisplayModes.Flat ? PropertySort.Alphabetical : PropertySort.Categorized;
				m_CategorizedButton.Checked = value == DisplayModes.Categorized;
				m_AlphabeticalButton.Checked = value == DisplayModes.Flat;
			}
		}

		public Color CommentsBackColor
		{
			get { return m_Grid.HelpBackColor; }
			set { m_Grid.HelpBackColor = value; }
		}

		public Color GridBackColor
		{
			get { return m_Grid.ViewBackColor; }
			set { m_Grid.ViewBackColor = value; }
		}

		public Color GridColor
		{
			get { return m_Grid.LineColor; }
			set { m_Grid.LineColor = value; }
		}

		// Settings the WinForms grid has no counterpart for: kept as given.
		public bool LazyLoading { get; set; }
		public bool ShowDefaultValues { get; set; }
		public int CommentsHeight { get; set; }
		public Color ReadOnlyForeColor { get; set; }
		public ReadOnlyVisuals ReadOnlyVisual { get; set; }
		public Color SelectedNotFocusedBackColor { get; set; }

		/// <summary>Draws the hyperlink rows.</summary>
		public LightColorDrawManager DrawManager
		{
			get { return m_DrawManager; }
			set
			{
				m_DrawManager = value;
				m_DrawManager.Grid = this;
			}
		}

		/// <summary>Images of the rows (Property.ImageIndex).</summary>
		public ImageList ImageList { get; set; }

		/// <summary>Width of the label column: where the value column starts, as last painted.</summary>
		public int LeftColumnWidth { get; internal set; }

		/// <summary>Margin left on each side of a text.</summary>
		public int GlobalTextMargin
		{
			get { return 2; }
		}

		/// <summary>The row that has the focus, or null.</summary>
		public PropertyEnumerator SelectedPropertyEnumerator
		{
			get
			{
				GridItem item = m_Grid.SelectedGridItem;
				if (item == null || item.PropertyDescriptor == null)
					return null;
				ItemDescriptor d = item.PropertyDescriptor as ItemDescriptor;
				if (d != null)
					return new PropertyEnumerator(d.Property);
				// A row of the object shown whole: a row of its own for it.
				object target = item.Parent != null && item.Parent.GridItemType == GridItemType.Property ? item.Parent.Value : m_SelectedObject;
				Property p = new Property(0);
				p.DisplayName = item.Label;
				p.ParentGridInternal = this;
				p.m_Value = new PropertyValue(p, target, item.PropertyDescriptor);
				return new PropertyEnumerator(p);
			}
		}

		#endregion

		#region Methods

		/// <summary>Removes every row.</summary>
		public void Clear()
		{
			m_SelectedObject = null;
			m_Grid.Clear();
		}

		public PropertyEnumerator AppendRootCategory(int id, string name)
		{
			Property category = new Property(id);
			category.DisplayName = name;
			category.ParentGridInternal = this;
			PropertyEnumerator e = m_Grid.AddPropertyUnder(null, category);
			m_Grid.CheckScrollbar();
			OnPropertyCreated(new PropertyCreatedEventArgs(e));
			return e;
		}

		/// <summary>
		/// Appends a row under parent that edits the property propertyName of target.
		/// </summary>
		public PropertyEnumerator AppendProperty(PropertyEnumerator parent, int id, string name, object target, string propertyName, string comment)
		{
			System.ComponentModel.PropertyDescriptor descriptor = System.ComponentModel.TypeDescriptor.GetProperties(target)[propertyName];
			if (descriptor == null)
				throw new ArgumentException(propertyName + " is not a property of " + target.GetType().Name, "propertyName");
			Property p = new Property(id);
			p.DisplayName = name;
			p.Comment = comment;
			p.ParentGridInternal = this;
			p.m_Value = new PropertyValue(p, target, descriptor);
			PropertyEnumerator e = m_Grid.AddPropertyUnder(parent, p);
			m_Grid.CheckScrollbar();
			OnPropertyCreated(new PropertyCreatedEventArgs(e));
			return e;
		}

		protected virtual void OnPropertyCreated(PropertyCreatedEventArgs e)
		{
			PropertyCreated?.Invoke(this, e);
		}

		internal void OnHyperLinkPropertyClicked(Property p)
		{
			HyperLinkPropertyClicked?.Invoke(this, new PropertyHyperLinkClickedEventArgs(new PropertyEnumerator(p)));
		}

		public PropertyFeel GetRegisteredFeel(string name)
		{
			PropertyFeel feel;
			return m_Feels.TryGetValue(name, out feel) ? feel : null;
		}

		/// <summary>Expands the categories above the row.</summary>
		public void EnsureVisible(PropertyEnumerator e)
		{
			GridItem item = m_Grid.FindItem(e.Property);
			for (item = item != null ? item.Parent : null; item != null; item = item.Parent)
			{
				if (item.Expandable)
					item.Expanded = true;
			}
		}

		/// <summary>
		/// Lays the rows out anew with their final looks (the WinForms grid sizes the label column itself).
		/// </summary>
		public void AdjustLabelColumn()
		{
			m_Grid.CheckScrollbar();
		}

		public void SelectAndFocusProperty(PropertyEnumerator e, bool focus)
		{
			GridItem item = m_Grid.FindItem(e.Property);
			if (item == null)
				return;
			m_Grid.SelectedGridItem = item;
			if (focus)
				m_Grid.Focus();
		}

		/// <summary>Mirrors r in the grid when the grid lays out right to left.</summary>
		public Rectangle TransformRectIfRTL(Rectangle r)
		{
			if (RightToLeft == RightToLeft.Yes && s_GridMirrors)
				r.X = m_Grid.ClientSize.Width - r.Right;
			return r;
		}

		#endregion
	}

	/// <summary>
	/// The WinForms PropertyGrid inside the control: holds the appended rows and shows them.
	/// </summary>
	public class InternalGrid : System.Windows.Forms.PropertyGrid
	{
		private PropertyGrid m_Owner;
		private List<Property> m_Properties = new List<Property>();

		internal InternalGrid(PropertyGrid owner)
		{
			m_Owner = owner;
		}

		internal PropertyGrid Owner
		{
			get { return m_Owner; }
		}

		/// <summary>Adds p under the row of under (null: at the root); it shows at the next CheckScrollbar.</summary>
		public PropertyEnumerator AddPropertyUnder(PropertyEnumerator under, Property p)
		{
			p.m_Parent = under != null ? under.Property : null;
			m_Properties.Add(p);
			return new PropertyEnumerator(p);
		}

		public bool IsAncestorDisabled(PropertyEnumerator e)
		{
			for (Property p = e.Property.m_Parent; p != null; p = p.m_Parent)
			{
				if (!p.m_Enabled)
					return true;
			}
			return false;
		}

		/// <summary>Shows the rows added so far (the WinForms grid then shows its scrollbar as needed).</summary>
		public void CheckScrollbar()
		{
			SelectedObject = m_Properties.Count > 0 ? new GridView(this, m_Properties) : null;
		}

		internal void Clear()
		{
			m_Properties.Clear();
			SelectedObject = null;
		}

		internal GridItem FindItem(Property p)
		{
			GridItem root = SelectedGridItem;
			while (root != null && root.Parent != null)
				root = root.Parent;
			return root != null ? FindItem(root, p) : null;
		}

		private static GridItem FindItem(GridItem item, Property p)
		{
			ItemDescriptor d = item.PropertyDescriptor as ItemDescriptor;
			if (d != null && d.Property == p)
				return item;
			foreach (GridItem child in item.GridItems)
			{
				GridItem found = FindItem(child, p);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
