// Stand-in for DevExpress's TreeList, which no registry serves here: a WinForms control that shows its nodes
// in a hosted TreeView, with only the members that FolderTreeList uses.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);

    public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);

    public delegate void NodeEventHandler(object sender, NodeEventArgs e);

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node)
        {
            Node = node;
        }

        public TreeListNode Node { get; private set; }
    }

    public class BeforeExpandEventArgs : NodeEventArgs
    {
        public BeforeExpandEventArgs(TreeListNode node) : base(node)
        {
        }
    }

    public class GetStateImageEventArgs : NodeEventArgs
    {
        public GetStateImageEventArgs(TreeListNode node) : base(node)
        {
            NodeImageIndex = -1;
        }

        /// <summary>
        /// The node's index in StateImageList; -1 shows no image.
        /// </summary>
        public int NodeImageIndex { get; set; }
    }

    /// <summary>
    /// Look-and-feel and option settings are kept but change nothing in the hosted TreeView.
    /// </summary>
    public class TreeListLookAndFeel
    {
        public string SkinName { get; set; }

        public bool UseDefaultLookAndFeel { get; set; }
    }

    public class TreeListOptionsBehavior
    {
        public bool Editable { get; set; }
    }

    public class TreeListOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; }
    }

    public class TreeListOptionsView
    {
        public bool ShowColumns { get; set; }

        public bool AutoWidth { get; set; }

        public bool ShowHorzLines { get; set; }

        public bool ShowIndicator { get; set; }

        public bool ShowVertLines { get; set; }
    }

    public class TreeList : Control, ISupportInitialize
    {
        private readonly TreeView view = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private TreeListNode focusedNode;
        private bool loaded;
        private bool clearing;
        private bool focusingView;

        public TreeList()
        {
            Nodes = new TreeListNodes(this, null, view.Nodes);
            Columns = new List<TreeListColumn>();
            LookAndFeel = new TreeListLookAndFeel();
            OptionsBehavior = new TreeListOptionsBehavior();
            OptionsSelection = new TreeListOptionsSelection();
            OptionsView = new TreeListOptionsView();
            Controls.Add(view);
            // The TreeView raises these whether the user or a node's Expanded opens or closes a node.
            view.BeforeExpand += (sender, e) => BeforeExpand?.Invoke(this, new BeforeExpandEventArgs((TreeListNode)e.Node.Tag));
            view.AfterExpand += (sender, e) => AfterExpand?.Invoke(this, new NodeEventArgs((TreeListNode)e.Node.Tag));
            view.AfterCollapse += (sender, e) => AfterCollapse?.Invoke(this, new NodeEventArgs((TreeListNode)e.Node.Tag));
            // The hosted view's own selection moves while nodes are removed are not focus changes.
            view.AfterSelect += (sender, e) =>
            {
                if (!clearing)
                    FocusedNode = (TreeListNode)e.Node.Tag;
            };
        }

        public event GetStateImageEventHandler GetStateImage;

        public event BeforeExpandEventHandler BeforeExpand;

        public event NodeEventHandler AfterExpand;

        public event NodeEventHandler AfterCollapse;

        public event NodeEventHandler AfterFocusNode;

        public TreeListNodes Nodes { get; private set; }

        public List<TreeListColumn> Columns { get; private set; }

        public TreeListLookAndFeel LookAndFeel { get; private set; }

        public TreeListOptionsBehavior OptionsBehavior { get; private set; }

        public TreeListOptionsSelection OptionsSelection { get; private set; }

        public TreeListOptionsView OptionsView { get; private set; }

        public ImageList StateImageList
        {
            get { return view.ImageList; }
            set { view.ImageList = value; }
        }

        /// <summary>
        /// Setting it selects the node and raises AfterFocusNode; the first node added to an empty
        /// tree becomes the focused node.
        /// </summary>
        public TreeListNode FocusedNode
        {
            get { return focusedNode; }
            set
            {
                if (value == focusedNode)
                    return;
                focusedNode = value;
                view.SelectedNode = value == null ? null : value.ViewNode;
                AfterFocusNode?.Invoke(this, new NodeEventArgs(value));
            }
        }

        /// <summary>
        /// Adds a node holding one value per column; a null parent makes it a top node.
        /// </summary>
        public TreeListNode AppendNode(object[] values, TreeListNode parent)
        {
            var node = new TreeListNode(this, values);
            (parent == null ? Nodes : parent.Nodes).Add(node);
            var args = new GetStateImageEventArgs(node);
            GetStateImage?.Invoke(this, args);
            node.ViewNode.ImageIndex = args.NodeImageIndex;
            node.ViewNode.SelectedImageIndex = args.NodeImageIndex;
            if (focusedNode == null)
            {
                FocusedNode = node;
            }
            return node;
        }

        /// <summary>
        /// Removes the nodes; when the focused node goes with them, the focus moves to their parent.
        /// </summary>
        internal void ClearNodes(TreeNodeCollection viewNodes, TreeListNode parent)
        {
            clearing = true;
            viewNodes.Clear();
            clearing = false;
            if (focusedNode != null && focusedNode.ViewNode.TreeView != view)
                FocusedNode = parent;
        }

        /// <summary>
        /// The focus given to the control goes to its hosted view, which takes the keys.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            focusingView = true;
            view.Focus();
            focusingView = false;
        }

        /// <summary>
        /// Raised once as the focus comes in, not again as it moves on to the hosted view.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            if (!focusingView)
                base.OnEnter(e);
        }

        /// <summary>
        /// Called once, when the control is first loaded (its handle created).
        /// </summary>
        protected virtual void OnLoadedCore()
        {
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!loaded)
            {
                loaded = true;
                OnLoadedCore();
            }
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}
