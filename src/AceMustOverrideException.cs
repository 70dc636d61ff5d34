/*
 * Exception thrown by base-class members that a subclass must override before they can be used.
 */
using Lanralin;

namespace Solvelin.Ace.UI
{
	public class AceMustOverrideException : AceException
	{
		public AceMustOverrideException()
			: base("You must override this method in order to use it.")
		{
		}
	}
}
