/*
 * Declares toolbar layout metadata for a class: a toolbar name, whether the toolbar is visible,
 * and its Edge. A class may carry several of these attributes.
 */
using Solvelin.Ace.Util;
using System;

namespace Solvelin.Ace.UI
{



	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class ToolBarLayoutAttribute : Attribute
	{

		private string m_ToolbarName;
		
		private bool m_Visible;
		private Edge m_Edge;

		/// <summary>
		/// Use static constants in class
		/// </summary>
		/// <param name="toolbarName"></param>
		/// <param name="visible"></param>
		/// <param name="edge"></param>
		public ToolBarLayoutAttribute(string toolbarName, bool visible, Edge edge)
		{

			// The name passed in is looked up with Locale.GetString, so ToolbarName returns the
			// result of that lookup, not the argument.
			m_ToolbarName = Locale.GetString(toolbarName);
			m_Visible = visible;
			m_Edge = edge;
		}

		public string ToolbarName
		{
			get
			{
				return m_ToolbarName;
			}
		}

		public bool Visible
		{

			get
			{
				return m_Visible;
			}
		}

		public Edge Edge
		{
			get
			{
				return m_Edge;
			}
		}


	}
}
