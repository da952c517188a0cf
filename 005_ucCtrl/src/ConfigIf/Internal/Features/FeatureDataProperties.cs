/*
 * Property feature data kept as one tree root. The root can be given directly or built from a flat
 * folder list by INodeConverter.TreeFromFolderList, and Clone clones that root.
 */
using System;
using System.Collections.Generic;
using ucCtrl.ConfigIf.Data;
using ucCtrl.ConfigIf.Features;
using ucCtrl.ConfigIf.Internal.Data;
using ucCtrl.control.Features;
using SEE;
using SEE.Extensions;

namespace ucCtrl.ConfigIf.Internal.Features
{
    public class FeatureDataProperties : IFeatureDataProperties, ICloneable<FeatureDataProperties>
    {
        #region Properties

        public TreeNode RootItem { get; }
        ITreeNode IFeatureDataProperties.RootItem => RootItem;

        #endregion

        #region .ctor

        /// <summary>
        /// Uses "as", so a node that is not a TreeNode leaves RootItem null.
        /// </summary>
        public FeatureDataProperties(ITreeNode root) : this(root as TreeNode) { }

        public FeatureDataProperties(IEnumerable<Folder> items)
        {
            // Builds the tree from the flat folder sequence in one step.
            this.RootItem = INodeConverter.TreeFromFolderList(items);                         
        }

        public FeatureDataProperties(TreeNode rootItem)
        {
            this.RootItem = rootItem;
        }

        /// <summary>
        /// Clones the root node so the copy has its own tree object.
        /// </summary>
        public FeatureDataProperties Clone() => new FeatureDataProperties(this.RootItem.Clone());

        #endregion

        IFeatureData ICloneable<IFeatureData>.Clone() => Clone();
    }
}
