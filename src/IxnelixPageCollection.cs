using System;
using System.Collections.Generic;
using System.Text;
using Aoc;
using Solvelin.Ace;
using Solvelin.Ace.Design;
using Solvelin.Ace.Util;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// Collection of all pages defined for the entire application.
	/// </summary>
	[AceObjectImage("Solvelin.Ace.UI.Resources.pages.png;Ixnelix")]
	[SaveAsElement]
	public class IxnelixPageCollection : AceCollectionWithEvents<IxnelixPage>
	{
		/// <summary>
		/// Remove all pages that have no windows.
		/// </summary>
		public void CleanOrphans()
		{
			IxnelixPage[] pages = new IxnelixPage[ this.Count ] ;
			this.CopyTo( pages, 0 ) ;
			foreach( IxnelixPage page in pages )
			{
				if( page.Windows.Count == 0 )
				{
					this.Remove( page ) ;
					page.Dispose() ;
				}
			}
		}
		/// <summary>
		/// Return a string that can be used to represent this collection.
		/// </summary>
		public override string ToString()
		{
			return Locale.GetString( "כל הדפים" ) ;
		}
		/// <summary>
		/// Gets the Id of this page collection (an empty string).
		/// </summary>
		public override string Id
		{
			get
			{
				return String.Empty ;
			}
		}
		/// <summary>
		/// Gets a string that can be used as the caption of a new <see cref="IxnelixPage"/> that is about to be created.
		/// </summary>
		public string GetProposedCaption()
		{
			for( int ixPage = 1 ; ixPage <= this.Count + 1 ; ++ ixPage )
			{
				string proposedCaption = String.Format( "{0} {1}", Locale.GetString( "דף" ), ixPage ) ;
				bool doesExist = false ;
				foreach( IxnelixPage page in this )
				{
					if( String.Compare( page.Caption, proposedCaption, true ) == 0 )
					{
						doesExist = true ;
						break ;
					}
				}
				if( ! doesExist )
				{
					return proposedCaption ;
				}
			}
			throw new AceException( "Internal error: code should not reach this point" ) ;
		}
	}
}
