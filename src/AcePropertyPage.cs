/*
 * Base user control for custom property editors. The SelectedObject setter rejects any non-null
 * value that does not implement IIxnelixObject. It also rejects values that cannot be assigned to
 * the allowed type, when a type was given. It then stores the value and calls
 * OnSelectedObjectChanged. That method, ContainsProperty and SelectedProperty all throw
 * AceMustOverrideException in the base class, so a subclass must override them.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Lanralin;
using VisualHint.SmartPropertyGrid;

namespace Solvelin.Ace.UI
{
	public class AcePropertyPage : UserControl
	{
		#region Members

		protected object m_SelectedObject;
		/// <summary>
		/// Stays null when the parameterless constructor is used, which turns off the type
		/// restriction.
		/// </summary>
		private readonly Type m_AllowedObjectType;

		#endregion

		#region CTOR

		public AcePropertyPage()
		{
			BorderStyle = BorderStyle.FixedSingle;
		}

		public AcePropertyPage(Type allowedObjectType)
			: this()
		{
			m_AllowedObjectType = allowedObjectType;
		}

		#endregion

		#region Visual Events

		protected virtual void OnSelectedObjectChanged()
		{
			throw new AceMustOverrideException();
		}

		#endregion

		#region Public Methods

		public virtual bool ContainsProperty(PropertyInfo pi)
		{
			throw new AceMustOverrideException();
		}

		#endregion

		#region Properties

		public object SelectedObject
		{
			get { return m_SelectedObject; }
			set
			{
				// The same reference is ignored; null is accepted and still raises
				// OnSelectedObjectChanged.
				if (m_SelectedObject == value)
					return;
				if (value != null && !typeof(IIxnelixObject).IsAssignableFrom(value.GetType()))
					throw new AceException("{0} isn't assignable from {1}", typeof(IIxnelixObject).FullName, value.GetType().FullName);
				if (value != null && m_AllowedObjectType != null && !m_AllowedObjectType.IsAssignableFrom(value.GetType()))
					throw new AceException("{0} isn't assignable from {1}", m_AllowedObjectType.FullName, value.GetType().FullName);
				m_SelectedObject = value;
				OnSelectedObjectChanged();
			}
		}

		public virtual PropertyInfo SelectedProperty
		{
			get { throw new AceMustOverrideException(); }
			set { throw new AceMustOverrideException(); }
		}

		#endregion
	}
}
