// Stand-in for DevExpress's TreeListNode and TreeListNodes, which no registry serves here: only what
// FolderTreeList uses, each node shown by a node of the TreeList's hosted TreeView.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        private readonly TreeList treeList;
        private readonly object[] values;
        internal readonly TreeNode ViewNode;

        internal TreeListNode(TreeList treeList, object[] values)
        {
            this.treeList = treeList;
            this.values = values;
            ViewNode = new TreeNode { Tag = this };
            ViewNode.Text = GetDisplayText(treeList.Columns[0]);
            Nodes = new TreeListNodes(treeList, this, ViewNode.Nodes);
        }

        public TreeListNodes Nodes { get; private set; }

        /// <summary>
        /// 0 for a top node.
        /// </summary>
        public int Level
        {
            get { return ViewNode.Level; }
        }

        /// <summary>
        /// Opening a collapsed node raises the TreeList's BeforeExpand first.
        /// </summary>
        public bool Expanded
        {
            get { return ViewNode.IsExpanded; }
            set
            {
                if (value)
                    ViewNode.Expand();
                else
                    ViewNode.Collapse();
            }
        }

        public object GetValue(TreeListColumn column)
        {
            return values[treeList.Columns.IndexOf(column)];
        }

        /// <summary>
        /// The text shown for the value: a folder or a drive by its name, anything else as its text.
        /// </summary>
        public string GetDisplayText(TreeListColumn column)
        {
            object value = GetValue(column);
            if (value is DirectoryInfo folder)
                return folder.Name;
            if (value is DriveInfo drive)
                return drive.Name;
            return value == null ? "" : value.ToString();
        }
    }

    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        private readonly TreeList treeList;
        private readonly TreeListNode parent;
        private readonly TreeNodeCollection viewNodes;

        internal TreeListNodes(TreeList treeList, TreeListNode parent, TreeNodeCollection viewNodes)
        {
            this.treeList = treeList;
            this.parent = parent;
            this.viewNodes = viewNodes;
        }

        public int Count
        {
            get { return viewNodes.Count; }
        }

        public TreeListNode this[int index]
        {
            get { return (TreeListNode)viewNodes[index].Tag; }
        }

        public void Clear()
        {
            treeList.ClearNodes(viewNodes, parent);
        }

        internal void Add(TreeListNode node)
        {
            viewNodes.Add(node.ViewNode);
        }

        public IEnumerator<TreeListNode> GetEnumerator()
        {
            return viewNodes.Cast<TreeNode>().Select(n => (TreeListNode)n.Tag).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
