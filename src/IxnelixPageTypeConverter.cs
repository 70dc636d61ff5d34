using System.ComponentModel ;
using Aoc ;
using Solvelin.Ace.UI ;
using Solvelin.Ace ;

namespace Solvelin.Ace.UI
{
	/// <summary>
	/// Represents a type converter for a Ace page ( that is, <see cref="IxnelixPage"/>) property.
	/// </summary>
	public class IxnelixPageTypeConverter : RatherGeneralTypeConverter
	{
		/// <summary>
		/// Create a new instance of <see cref="IxnelixPageTypeConverter"/>.
		/// </summary>
		public IxnelixPageTypeConverter()
			: base( true )
		{
		}
		/// <summary>
		/// Converts the given value object to the type of this converter, using the specified context and culture information.
		/// </summary>
		public override object ConvertFrom
			(
			ITypeDescriptorContext context,
			System.Globalization.CultureInfo culture,
			object value
			)
		{
			if( value == null )
			{
				return null ;
			}
			if( ! ( value is string ) )
			{
				throw new AceException( "Unexpected value type" ) ;
			}
			IApplication application = IxnelixGui.Application ;
			IxnelixPageCollection collection = application.PageCollection ;
			foreach( IxnelixPage page in collection )
			{
				if( page.Id == value.ToString() )
				{
					return page ;
				}
			}
			throw new AceException( "Cannot find a page whose id is {0}", value ) ;
		}
		/// <summary>
		/// Returns a collection of standard values valid for the data type that this type converter is designed for, when provided with a format context.
		/// </summary>
		public override System.ComponentModel.TypeConverter.StandardValuesCollection
			GetStandardValues
			(
			ITypeDescriptorContext context
			)
		{
			IApplication application = IxnelixGui.Application ;
			IxnelixPageCollection collection = application.PageCollection ;
			return new System.ComponentModel.TypeConverter.StandardValuesCollection( collection ) ;
		}
	}
}
