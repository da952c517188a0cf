/*
 * Tree of folders in which each node holds a folder and a list of child nodes, exposed both as
 * concrete types and through the ITreeNode interface. The constructor copies the given children
 * into a new list, and Clone copies the folder and deep-copies the child nodes. RootTreeNode fixes
 * the folder to RootFolder.Folder.
 */
using System.Collections.Generic;
using SEE;
using SEE.Extensions;


namespace ucCtrl.ConfigIf.Internal.Data
{
    public class TreeNode : ConfigIf.Data.ITreeNode, SEE.ICloneable<ConfigIf.Data.ITreeNode>, SEE.ICloneable<TreeNode>
    {
        readonly InterfaceList<TreeNode, ConfigIf.Data.ITreeNode> _listConverter;

        ConfigIf.Data.IFolder ConfigIf.Data.ITreeNode.Folder {
            get => Folder;
            // An IFolder that is not a Folder is stored as null.
            set => Folder = value as Folder;
        }

        public Folder Folder { get; set; }

        IList<ConfigIf.Data.ITreeNode> ConfigIf.Data.ITreeNode.Children => _listConverter;

        public List<TreeNode> Children { get; }

        public TreeNode( Folder folder, IEnumerable<TreeNode> children )
        {
            (Folder, Children) = (folder, children == null ? new List<TreeNode>() : new List<TreeNode>( children ));
            // The interface view is built over Children, so it must be created after that list
            // exists.
            _listConverter = new InterfaceList<TreeNode, ConfigIf.Data.ITreeNode>( Children );
        }

        public TreeNode Clone() => new TreeNode( Folder.Clone(), Children.CloneDeep() );

        ConfigIf.Data.ITreeNode ICloneable<ConfigIf.Data.ITreeNode>.Clone() => Clone();
    }

    public class RootTreeNode : TreeNode
    {
        public RootTreeNode( TreeNode[] children ) : base( RootFolder.Folder, children )
        {
        }
    }
}
