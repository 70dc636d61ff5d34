/*
 * Keeps its own list of selected nodes beside the tree's single selection. After each selection
 * change it updates the list according to the modifier keys held. Nodes in the list are shown by
 * painting them with the system highlight colors.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Solvelin.Ace
{
    /// <summary>
    /// A tree view where Ctrl+click adds or removes a node from the selection and Shift+click
    /// selects the siblings between the last clicked node and this one. SelectedNodes lists them.
    /// </summary>
    public class TreeViewMultiSelect : TreeView
    {
        /// <summary>
        /// Within this class only Mark changes the list, which keeps the list and the node colors
        /// in step. Order is the order in which nodes were marked.
        /// </summary>
        private readonly List<TreeNode> m_SelectedNodes = new List<TreeNode>();
        /// <summary>
        /// Anchor for Shift ranges: the node of the previous selection change, set whichever branch
        /// ran.
        /// </summary>
        private TreeNode m_LastNode;

        public List<TreeNode> SelectedNodes
        {
            get { return m_SelectedNodes; }
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            TreeNode node = e.Node;
            if ((ModifierKeys & Keys.Control) != 0)
            {
                // Works as a toggle: a node already in the list is unmarked, any other node is
                // added.
                Mark(node, !m_SelectedNodes.Contains(node));
            }
            else if ((ModifierKeys & Keys.Shift) != 0 && m_LastNode != null && m_LastNode.Parent == node.Parent)
            {
                // The range goes by sibling index in either direction. For example, anchor 5 and
                // clicked node 2 mark nodes 2 to 5, skipping any that are already listed.
                int from = System.Math.Min(m_LastNode.Index, node.Index);
                int to = System.Math.Max(m_LastNode.Index, node.Index);
                // Top-level nodes have no Parent, so their siblings are the tree's own Nodes.
                TreeNodeCollection siblings = node.Parent == null ? Nodes : node.Parent.Nodes;
                for (int i = from; i <= to; i++)
                {
                    if (!m_SelectedNodes.Contains(siblings[i]))
                    {
                        Mark(siblings[i], true);
                    }
                }
            }
            else
            {
                // Unmarks from the front until the list is empty, because Mark removes each node
                // from this same list and resets its colors.
                while (m_SelectedNodes.Count > 0)
                {
                    Mark(m_SelectedNodes[0], false);
                }
                Mark(node, true);
            }
            m_LastNode = node;
        }

        private void Mark(TreeNode node, bool selected)
        {
            if (selected)
            {
                m_SelectedNodes.Add(node);
            }
            else
            {
                m_SelectedNodes.Remove(node);
            }
            node.BackColor = selected ? SystemColors.Highlight : Color.Empty;
            node.ForeColor = selected ? SystemColors.HighlightText : Color.Empty;
        }
    }
}
