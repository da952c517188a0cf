using System.Collections.Generic;
using ucCtrl.ConfigIf.Data;

namespace ucCtrl.ConfigIf.Internal.Data
{
    /// <summary>Builds the settings tree from the folder list the device sends.</summary>
    public static class INodeConverter
    {
        /// <summary>
        /// The folders come in tree order, each with its level: a folder hangs under the last one
        /// before it of a lower level, the top level under the root.
        /// </summary>
        public static TreeNode TreeFromFolderList(IEnumerable<IFolder> folders)
        {
            TreeNode root = new RootTreeNode(new TreeNode[0]);
            var parents = new Stack<TreeNode>();
            foreach (Folder folder in folders)
            {
                TreeNode node = new TreeNode(folder, null);
                while (parents.Count > 0 && parents.Peek().Folder.Level >= folder.Level)
                    parents.Pop();
                (parents.Count > 0 ? parents.Peek() : root).Children.Add(node);
                parents.Push(node);
            }
            return root;
        }
    }
}
