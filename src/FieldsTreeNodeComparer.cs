/*
 * Ranks every pair of tree nodes as equal, so sorting with it imposes no order.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Solvelin.Ace.UI
{
	public class FieldsTreeNodeComparer : IComparer<TreeNode>
	{
		public int Compare(TreeNode x, TreeNode y)
		{
			return 0;
		}
	}
}
