/*
 * Lists every node of a WinForms tree collection depth first, each node before its children, built
 * lazily as enumeration goes on.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Obsalin.Shared
{
    public static class TreeNodeExtensions
    {
        public static IEnumerable<TreeNode> Descendants(this TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                // Each depth adds one nested iterator.
                foreach (var child in node.Nodes.Descendants())
                    yield return child;
            }
        }
    }
}
