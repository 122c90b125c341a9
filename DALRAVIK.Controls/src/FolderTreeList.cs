using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DALRAVIK.Controls
{
    /// <summary>
    /// A treeview for browsing a user's directory structure
    /// </summary>
    public class FolderTreeList : TreeList
    {
        /// <summary>
        /// Text of the placeholder child added under every new node so the expand button shows
        /// before its real children are loaded.
        /// </summary>
        private const string DUMMY_NODE_NAME = "dummy";

        private const string MY_COMPUTER_NODE_TEXT = "My Computer";
        private const string DESKTOP_NODE_TEXT = "Desktop";
        private const string MY_DOCUMENTS_NODE_TEXT = "My Documents";

        /// <summary>
        /// Values are indexes into the list from ImageUtil.GetFileExplorerImages, so they must stay
        /// in step with the order images are added there.
        /// </summary>
        private enum FileExplorerTreeImage
        {
            Desktop = 0,
            MyComputer = 1,
            MyDocuments = 2,
            MyNetworkPlaces = 3,
            Drive = 4,
            Folder = 5,
        }

        public event EventHandler<DirectoryEventArgs> DirectorySelectionChanged;

        /// <summary>
        /// Guards SetupFileExplorerView so the top node is added only once, whether setup comes
        /// from OnLoadedCore or from NavigateToDirectory.
        /// </summary>
        private bool isInitialized;
        private System.ComponentModel.IContainer components;
        private TreeListColumn treeListColumn1;

        public FolderTreeList()
        {
            InitializeComponent();

            // while the image list is assigned in the designer, an exception was raised at runtime
            // when trying to set it as such (Designer MUST have a bug somewhere)
            this.StateImageList = ImageUtil.GetFileExplorerImages();
        }

        /// <summary>
        /// Override the event method that is raised when the control is completely loaded.
        /// This allows us to invoke our code AFTER the control is loaded.
        /// </summary>
        protected override void OnLoadedCore()
        {
            base.OnLoadedCore();

            if (!DesignMode)
            {
                // Skipped in design mode so the designer does not read the file system or build
                // the tree.
                SetupFileExplorerView();
            }
        }

        protected override void OnVisibleChanged(System.EventArgs e)
        {
            base.OnVisibleChanged(e);

            FitColumnWidth();
        }

        /// <summary>
        /// Navigates the tree view to the specified directory path
        /// </summary>
        /// <param name="path">A valid directory path</param>
        public void NavigateToDirectory(string path)
        {
            // validate the path
            if (string.IsNullOrEmpty(path))
                return;   // nothing to do
            if (!System.IO.Directory.Exists(path))
                return;

            // If the treeview control hasn't been initialized yet, we need to load it first
            if (!isInitialized)
            {
                // A caller may navigate before the control has loaded, so the tree is built here
                // on demand.
                SetupFileExplorerView();
            }

            // We need a minimum of 1 child node under our first node to begin navigation to a
            // directory path. If there are no children, there is no tree to navigate, so we return
            if (this.Nodes.Count > 0 && this.Nodes[0].Nodes.Count > 0)
            {
                // We have at least one node under the first node query, so we expand the first one. Otherwise
                // we cannot bring focus to anything in there.
                this.Nodes[0].Nodes[0].Expanded = true;
            }
            else
            {
                // The first node is Desktop and its first child is My Computer; without them no
                // drive node can be found.
                return;
            }

            try
            {
                // Exact string compare, so a differing case or a trailing separator will not match
                // and falls through to the drive walk below.
                if (path == DesktopDirectoryPath)
                {
                    this.FocusedNode = this.Nodes[0];
                }
                else if (path == Environment.GetFolderPath(Environment.SpecialFolder.Personal))
                {
                    if (this.Nodes[0].Nodes.Count > 1)
                    {
                        // My Documents is the second child of Desktop, as appended in
                        // PopulateDesktopNodeChildren.
                        this.FocusedNode = this.Nodes[0].Nodes[1];
                    }
                }
                else
                {
                    // determine the drive root from the given directory path
                    DirectoryInfo dirInfo = GetDirectoryInfoForPath(path);
                    // Folders under the Desktop or My Documents nodes are not searched; every
                    // other path is reached through its drive under My Computer.
                    if (dirInfo != null && dirInfo.Exists)
                    {
                        // we need to give a structure the path's root and all its parent directories
                        // then we can iterate and expand the tree to its final child node
                        TreeListNode driveTreeListNode = GetTreeListNode(dirInfo.Root.FullName, this.Nodes[0].Nodes[0].Nodes);
                        if (driveTreeListNode != null)
                        {
                            // Children are loaded here rather than left to BeforeExpand so the
                            // next level can be searched right away.
                            PopulateExpandableNode(driveTreeListNode);
                            driveTreeListNode.Expanded = true;

                            // Holds each folder below the root down to the target, so "C:\a\b"
                            // gives a then b.
                            List<DirectoryInfo> parentDirectories = GetParentDirectories(dirInfo);
                            TreeListNode treeListNode = driveTreeListNode;
                            foreach (DirectoryInfo dirParentInfo in parentDirectories)
                            {
                                // If a folder is missing from the tree this returns null and the
                                // next PopulateExpandableNode call returns; the Expanded access
                                // after it throws and is swallowed by the catch below.
                                treeListNode = GetTreeListNode(dirParentInfo.Name, treeListNode.Nodes);
                                PopulateExpandableNode(treeListNode);
                                treeListNode.Expanded = true;
                            }

                            this.FocusedNode = treeListNode;
                        }
                    }

                    FitColumnWidth();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Assumes a focused node with a non-null value in the main column; the value type decides
        /// how the folder is found.
        /// </summary>
        public DirectoryInfo GetDirectoryFromFocusedTreeNode()
        {
            object nodeData = this.FocusedNode.GetValue(TreeListMainColumn);

            DirectoryInfo dirInfo = null;

            // the type of the data will determine how we acquire the DirectoryInfo object
            if (nodeData.GetType() == typeof(string))
            {
                // String values are the fixed Desktop, My Computer and My Documents nodes; My
                // Computer gives null because it has no single folder.
                dirInfo = GetSecondTierDirectories(this.FocusedNode.GetDisplayText(TreeListMainColumn));
            }
            else if (nodeData.GetType() == typeof(DriveInfo))
            {
                dirInfo = (nodeData as DriveInfo).RootDirectory;
            }
            else if (nodeData.GetType() == typeof(DirectoryInfo))
            {
                dirInfo = nodeData as DirectoryInfo;
            }

            return dirInfo;
        }

        private static string DesktopDirectoryPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
            }
        }

        private DirectoryInfo GetDirectoryInfoForPath(string path)
        {
            try
            {
                if (!string.IsNullOrEmpty(path))
                {
                    return new DirectoryInfo(path);
                }
            }
            catch (Exception)
            {
            }

            // Null on an empty path or when DirectoryInfo rejects the path.
            return null;
        }

        private TreeListColumn TreeListMainColumn
        {
            get
            {
                // The tree has one column, set up in InitializeComponent, and it holds every
                // node's data.
                return Columns[0];
            }
        }

        private void SetupFileExplorerView()
        {
            if (isInitialized)
                return;

            PopulateTreeTopNode();
            // Expanding the Desktop node fires BeforeExpand, which swaps its dummy child for its
            // real children.
            ExpandDefaultNodes();

            isInitialized = true;
        }

        /// <summary>
        /// Populates the top-node for the tree, thus setting the entire tree's structure
        /// </summary>
        private void PopulateTreeTopNode()
        {
            AppendNodeToTreeListWithDummyNode(new object[] { DESKTOP_NODE_TEXT }, null);
        }

        private void ExpandDefaultNodes()
        {
            if (this.Nodes.Count > 0)
            {
                this.Nodes[0].Expanded = true;
            }
        }

        /// <summary>
        /// Dynamically populates TreeListNode objects that have an expandable state
        /// </summary>
        /// <param name="treeListNode">The node that requires finding subdirectories, and populating its child nodes</param>
        private void PopulateExpandableNode(TreeListNode treeListNode)
        {
            if (treeListNode == null)
                return;

            // Removes the dummy child and any earlier children so each expansion reloads the
            // current folder contents.
            treeListNode.Nodes.Clear();

            // Level 0 is Desktop, level 1 holds My Computer, My Documents and the desktop folders,
            // and deeper levels are drives and folders.
            if (treeListNode == this.Nodes[0])
            {
                PopulateDesktopNodeChildren(treeListNode);
            }
            else if (treeListNode.Level == 1)
            {
                PopulateSecondTierChildren(treeListNode);
            }
            else
            {
                object[] dirsInfo = GetSubDirectoriesFromTreeListNode(treeListNode);
                if (dirsInfo != null)
                {
                    PopulateNode(dirsInfo, treeListNode);
                }
            }
        }

        private void PopulateDesktopNodeChildren(TreeListNode treeListNode)
        {
            if (treeListNode == null)
                return;

            AppendNodeToTreeListWithDummyNode(new object[] { MY_COMPUTER_NODE_TEXT }, treeListNode);
            AppendNodeToTreeListWithDummyNode(new object[] { MY_DOCUMENTS_NODE_TEXT }, treeListNode);

            DirectoryInfo desktopDirInfo = GetDirectoryInfoForPath(DesktopDirectoryPath);
            if (desktopDirInfo != null)
            {
                // GetDirectories may throw on access errors; during expansion the BeforeExpand
                // handler catches it and shows a message.
                foreach (DirectoryInfo dirInfo in desktopDirInfo.GetDirectories())
                {
                    AppendNodeToTreeListWithDummyNode(new object[] { dirInfo }, treeListNode);
                }
            }
        }

        private void PopulateSecondTierChildren(TreeListNode treeListNode)
        {
            if (treeListNode == null)
                return;

            string nodeText = treeListNode.GetDisplayText(TreeListMainColumn);

            switch (nodeText)
            {
                case MY_COMPUTER_NODE_TEXT:
                    PopulateMyComputerNode(treeListNode);
                    break;

                case MY_DOCUMENTS_NODE_TEXT:
                    PopulateMyDocumentsNode(treeListNode);
                    break;

                default:
                    object[] dirsInfo = GetSubDirectoriesFromTreeListNode(treeListNode);
                    if (dirsInfo != null)
                    {
                        PopulateNode(dirsInfo, treeListNode);
                    }
                    break;
            }
        }

        private void PopulateMyComputerNode(TreeListNode treeListNode)
        {
            if (treeListNode == null)
                return;

            foreach (DriveInfo info in DriveInfo.GetDrives())
            {
                // Drives that are not ready, such as an empty optical drive, are left out because
                // their folders cannot be read.
                if (info.IsReady)
                {
                    AppendNodeToTreeListWithDummyNode(new object[] { info }, treeListNode);
                }
            }
        }

        private void PopulateMyDocumentsNode(TreeListNode treeListNode)
        {
            if (treeListNode == null)
                return;

            DirectoryInfo myDocumentsDirInfo = GetDirectoryInfoForPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            if (myDocumentsDirInfo != null)
            {
                foreach (DirectoryInfo dirInfo in myDocumentsDirInfo.GetDirectories())
                {
                    AppendNodeToTreeListWithDummyNode(new object[] { dirInfo }, treeListNode);
                }
            }
        }

        private void AppendNodeToTreeListWithDummyNode(object[] newNodeInfo, TreeListNode parentNode)
        {
            TreeListNode newTreeListNode = AppendNode(newNodeInfo, parentNode);
            // Every node gets a placeholder, so folders with no subfolders still show an expand
            // button until they are opened.
            AppendNode(new object[] { DUMMY_NODE_NAME }, newTreeListNode);
        }

        private void PopulateNode(object[] subDirectories, TreeListNode treeListNode)
        {
            if (treeListNode == null)
                return;

            foreach (object subDir in subDirectories)
            {
                AppendNodeToTreeListWithDummyNode(new object[] { subDir }, treeListNode);
            }
        }

        /// <summary>
        /// Retrieves all sub-directories from a TreeListNode
        /// </summary>
        private object[] GetSubDirectoriesFromTreeListNode(TreeListNode treeListNode)
        {
            if (treeListNode == null)
                return null;  // error, node cannot be null

            if (treeListNode.GetValue(TreeListMainColumn).GetType() == typeof(DriveInfo))
            {
                // A drive node's display text is used as its path, so the displayed drive text
                // must be a usable root path.
                return GetSubDirectories(treeListNode.GetDisplayText(TreeListMainColumn));
            }
            else if (treeListNode.GetValue(TreeListMainColumn).GetType() == typeof(DirectoryInfo))
            {
                return GetSubDirectories((treeListNode.GetValue(TreeListMainColumn) as DirectoryInfo).FullName);
            }

            // String nodes and the dummy placeholder return null, leaving the node with no
            // children.
            return null;  // error getting the directoryinfo
        }

        private object[] GetSubDirectories(string path)
        {
            object[] directoryInfos = null;

            DirectoryInfo dirInfo = GetDirectoryInfoForPath(path);
            if (dirInfo != null)
            {
                // DirectoryInfo[] is stored as object[] through array covariance so it can be
                // handed to PopulateNode.
                directoryInfos = dirInfo.GetDirectories();
            }

            return directoryInfos;
        }

        /// <summary>
        /// Retrieves a collection of parent directories leading from a certain child DirectoryInfo
        /// </summary>
        /// <param name="directory">The child directory from which we want a collection of parent directories</param>
        private List<DirectoryInfo> GetParentDirectories(DirectoryInfo directory)
        {
            List<DirectoryInfo> dirInfos = new List<DirectoryInfo>();
            DirectoryInfo dirInfo = directory;

            dirInfos.Add(directory);
            // Walks up to the root, so the list first runs from the target to the root.
            while (dirInfo.Parent != null)
            {
                dirInfo = dirInfo.Parent;
                dirInfos.Add(dirInfo);
            }

            dirInfos.Reverse();
            // After reversing, the first entry is the drive root, which has its own node already,
            // so it is dropped.
            dirInfos.RemoveAt(0);

            return dirInfos;
        }

        /// <summary>
        /// Searches a collection of TreeListNode objects for a specific one
        /// </summary>
        /// <param name="nodeText">The text of the TreeListNode we want to retrieve from the collection</param>
        /// <param name="treeListNodes">The node collection on which to perform the search</param>
        /// <returns>A TreeListNode (if found), or NULL if it couldn't be retrieved</returns>
        private TreeListNode GetTreeListNode(string nodeText, TreeListNodes treeListNodes)
        {
            // Case-insensitive match, because Windows paths may differ in case from the names
            // shown in the tree.
            nodeText = nodeText.ToLower();

            foreach (TreeListNode childNode in treeListNodes)
            {
                if (childNode.GetDisplayText(TreeListMainColumn).ToLower() == nodeText)
                {
                    return childNode;
                }
            }

            return null;
        }

        /// <summary>
        /// Raises the DirectorySelectionChanged event whenever the user focuses on another node
        /// or simply attempts to enter the control
        /// </summary>
        private void OnDirectorySelectionChanged(DirectoryInfo dirInfo)
        {
            if (DirectorySelectionChanged != null)
            {
                DirectorySelectionChanged(this, new DirectoryEventArgs(dirInfo));
            }
        }

        private void FitColumnWidth()
        {
            TreeListMainColumn.BestFit();
        }

        private FileExplorerTreeImage GetFileExplorerTreeImage(object nodeObject)
        {
            if (nodeObject == null)
                return FileExplorerTreeImage.MyNetworkPlaces;

            if (nodeObject.GetType() == typeof(DirectoryInfo))
            {
                return FileExplorerTreeImage.Folder;
            }
            else if (nodeObject.GetType() == typeof(DriveInfo))
            {
                return FileExplorerTreeImage.Drive;
            }
            else if (nodeObject.GetType() == typeof(string))
            {
                if (nodeObject.ToString() == DESKTOP_NODE_TEXT)
                {
                    return FileExplorerTreeImage.Desktop;
                }
                else if (nodeObject.ToString() == MY_COMPUTER_NODE_TEXT)
                {
                    return FileExplorerTreeImage.MyComputer;
                }
                else if (nodeObject.ToString() == MY_DOCUMENTS_NODE_TEXT)
                {
                    return FileExplorerTreeImage.MyDocuments;
                }
                else if (nodeObject.ToString() == "My Network Places")
                {
                    return FileExplorerTreeImage.MyNetworkPlaces;
                }
            }

            // Unmatched strings, including the dummy placeholder, get the folder image.
            return FileExplorerTreeImage.Folder;
        }

        private DirectoryInfo GetSecondTierDirectories(string nodeName)
        {
            try
            {
                switch (nodeName)
                {
                    case MY_DOCUMENTS_NODE_TEXT:
                        if (!string.IsNullOrEmpty(Environment.GetFolderPath(Environment.SpecialFolder.Personal)))
                            return new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                        break;

                    case DESKTOP_NODE_TEXT:
                        if (!string.IsNullOrEmpty(DesktopDirectoryPath))
                            return new DirectoryInfo(DesktopDirectoryPath);
                        break;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        private void FolderTreeList_Enter(object sender, EventArgs e)
        {
            DirectoryInfo dirInfo = GetDirectoryFromFocusedTreeNode();

            OnDirectorySelectionChanged(dirInfo);
        }

        private void FolderTreeList_BeforeExpand(object sender, BeforeExpandEventArgs e)
        {
            try
            {
                PopulateExpandableNode(e.Node);
            }
            catch (Exception ex)
            {
                // Any error while loading children, such as a denied folder, is shown to the user
                // rather than thrown out of the event.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void FolderTreeList_AfterExpand(object sender, NodeEventArgs e)
        {
            FitColumnWidth();
        }

        private void FolderTreeList_AfterFocusNode(object sender, NodeEventArgs e)
        {
            DirectoryInfo dirInfo = GetDirectoryFromFocusedTreeNode();

            OnDirectorySelectionChanged(dirInfo);
        }

        private void FolderTreeList_AfterCollapse(object sender, NodeEventArgs e)
        {
            FitColumnWidth();
        }

        private void FolderTreeList_GetStateImage(object sender, GetStateImageEventArgs e)
        {
            // The enum value is used directly as the index into StateImageList.
            e.NodeImageIndex = (int)GetFileExplorerTreeImage(e.Node.GetValue(TreeListMainColumn));
        }

        /// <summary>
        /// A custom event argument that encapsulates a manipulated DirectoryInfo object
        /// </summary>
        public class DirectoryEventArgs : EventArgs
        {
            /// <summary>
            /// A public field rather than a property; subscribers read it directly and it may be
            /// null when no folder maps to the node.
            /// </summary>
            public DirectoryInfo directoryInfo;

            public DirectoryEventArgs(DirectoryInfo directoryInfo)
            {
                this.directoryInfo = directoryInfo;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // treeListColumn1
            // 
            this.treeListColumn1.ImageIndex = 0;
            this.treeListColumn1.Name = "treeListColumn1";
            this.treeListColumn1.Visible = true;
            this.treeListColumn1.VisibleIndex = 0;
            // 
            // FolderTreeList
            // 
            this.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn1});
            this.LookAndFeel.SkinName = "Blue";
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.OptionsBehavior.Editable = false;
            this.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.OptionsView.ShowColumns = false;
            this.OptionsView.AutoWidth = false;
            this.OptionsView.ShowHorzLines = false;
            this.OptionsView.ShowIndicator = false;
            this.OptionsView.ShowVertLines = false;
            this.GetStateImage += new DevExpress.XtraTreeList.GetStateImageEventHandler(this.FolderTreeList_GetStateImage);
            this.BeforeExpand += new DevExpress.XtraTreeList.BeforeExpandEventHandler(this.FolderTreeList_BeforeExpand);
            this.AfterExpand += new DevExpress.XtraTreeList.NodeEventHandler(this.FolderTreeList_AfterExpand);
            this.AfterCollapse += new DevExpress.XtraTreeList.NodeEventHandler(this.FolderTreeList_AfterCollapse);
            this.AfterFocusNode += new DevExpress.XtraTreeList.NodeEventHandler(this.FolderTreeList_AfterFocusNode);
            this.Enter += new System.EventHandler(this.FolderTreeList_Enter);
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
