/*
 * A savable collection of IxnelixSplitterPanel items; all of its behavior comes from AceCollection
 * and its interfaces.
 */
using System;
using Solvelin.Ace;
using Solvelin.Ace.Util;
using Lanralin;

namespace Solvelin.Ace.UI
{
	[SaveAsElement]
	public class IxnelixPanelCollection : AceCollection<IxnelixSplitterPanel>, IIxnelixObject, ISaveable, ICloneable
	{
		#region CTOR

		public IxnelixPanelCollection()
			: base()
		{
		}

		#endregion
	}
}
