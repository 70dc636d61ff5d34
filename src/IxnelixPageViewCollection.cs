using System;
using System.Text;
using System.Windows.Forms;
using Solvelin.Ace;
using Solvelin.Ace.Util;
using Solvelin.Ace.UI;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// Represents a collection of all visible pages of a given notebook.
	/// </summary>
	[AceObjectImage( "Solvelin.Ace.UI.Resources.pages.png;Ixnelix" )]
	[SaveAsElement]
	public class IxnelixPageViewCollection : AceCollectionWithEvents<IxnelixPageView>
	{
		/// <summary>
		/// Returns a string that can be used to represent this collection.
		/// </summary>
		public override string ToString()
		{
			return Locale.GetString( "דפים" ) ;
		}
		/// <summary>
		/// Raised when a different, non-null page view becomes the <see cref="SelectedPageView"/>.
		/// </summary>
		public event EventHandler SelectedPageViewChanged ;
		/// <summary>
		/// Override of <see cref="AceElement.Id"/>, gets an empty string.
		/// </summary>
		public override string Id
		{
			get
			{
				return String.Empty ;
			}
		}
		/// <summary>
		/// Gets or sets the page (that is, the <see cref="IxnelixPageView"/>) that is currently selected.
		/// </summary>
		[GlobalizedCategory( "Properties" )]
		[GlobalizedDisplayName( "דף נוכחי" )]
		public IxnelixPageView SelectedPageView
		{
			get
			{
				if( this.m_SelectedPageView != null )
				{
					return this.m_SelectedPageView ;
				}
				if( this.Count == 1 )
				{
					this.m_SelectedPageView = this [ 0 ] ;
					return this.m_SelectedPageView ;
				}
				return null ;
			}
			set
			{
				if( value == null )
				{
					this.m_SelectedPageView = null ;
					return ;
				}
				if( this.m_SelectedPageView == value )
				{
					return ;
				}
				if
					(
					this.m_SelectedPageView != null
					&&
					this.m_SelectedPageView.IxnelixPage != null
					)
				{
					this.m_SelectedPageView.IxnelixPage.SetActiveStatus( false ) ;
				}
				this.InternalSetPageView( value ) ;
				IxnelixZone zone = IxnelixGui.Application.ZoneCollection.SelectedZone ;
				if( zone == null )
				{
					return ;
				}
				if
					(
					value.IxnelixNotebook != null
					&&
					IxnelixNotebook.IsInZone( value.IxnelixNotebook, zone )
					&&
					value.IxnelixPage != null
					)
				{
					value.IxnelixPage.SetActiveStatus( true ) ;
				}
			}
		}
		/// <summary>
		/// This method does not check the current value of <see cref="m_SelectedPageView"/>.
		/// </summary>
		internal
			void
			InternalSetPageView
			(
			IxnelixPageView acePageView
			)
		{
			this.m_SelectedPageView = acePageView ;
			if( this.SelectedPageViewChanged != null )
			{
				this.SelectedPageViewChanged( this, EventArgs.Empty ) ;
			}
		}
		IxnelixPageView m_SelectedPageView ;
		/// <summary>
		/// Finds the page view for the specified <paramref name="page"/>.
		/// </summary>
		/// <returns>
		/// The <see cref="IxnelixPageView"/> which corresponds to the given <paramref name="page"/>, or <b>null</b> if no such element exists.
		/// </returns>
		public IxnelixPageView
			GetAcePageView( IxnelixPage page )
		{
			foreach( IxnelixPageView pageView in this )
			{
				if( pageView.IxnelixPage == page )
				{
					return pageView ;
				}
			}
			return null ;
		}
	}
}
