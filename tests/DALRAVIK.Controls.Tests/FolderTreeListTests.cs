/*
 * Hosts a FolderTreeList in a shown WinForms window and drives it on temporary folders a, a/b and
 * a/c. The tests cover expanding nodes, NavigateToDirectory, and the DirectorySelectionChanged and
 * GetStateImage events. Each test gets a new instance, so the constructor builds a fresh form,
 * tree and folder, and Dispose closes the form and deletes the folder. Handlers record each raised
 * directory in selections, and the last image index per node text in images.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using Xunit;

// WinForms under Mono runs one window at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DALRAVIK.Controls.Tests
{
    /// <summary>
    /// Runs FolderTreeList in a window, on folders the tests make.
    /// </summary>
    public class FolderTreeListTests : IDisposable
    {
        private static readonly string Desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
        private readonly Form form = new Form();
        private readonly FolderTreeList tree = new FolderTreeList();
        /// <summary>
        /// Holds every directory DirectorySelectionChanged raised, in order; null entries are kept.
        /// </summary>
        private readonly List<DirectoryInfo> selections = new List<DirectoryInfo>();
        /// <summary>
        /// Keyed by node display text, so a later event for the same text overwrites the earlier
        /// index.
        /// </summary>
        private readonly Dictionary<string, int> images = new Dictionary<string, int>();
        private readonly string folder;

        public FolderTreeListTests()
        {
            // Without a Desktop folder, expanding the Desktop node shows a modal error box.
            Directory.CreateDirectory(Desktop);
            folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "a", "b"));
            Directory.CreateDirectory(Path.Combine(folder, "a", "c"));
            tree.DirectorySelectionChanged += (sender, e) => selections.Add(e.directoryInfo);
            tree.GetStateImage += (sender, e) => images[e.Node.GetDisplayText(tree.Columns[0])] = e.NodeImageIndex;
            // The Button is added first, so Controls[0] is a second control that the last test can
            // focus to move the focus away from the tree.
            form.Controls.Add(new Button());
            form.Controls.Add(tree);
            form.Show();
            // Pumping the message queue once lets the shown form process its pending messages
            // before a test runs.
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Close();
            // The temporary tree is deleted recursively.
            Directory.Delete(folder, true);
        }

        private string[] Texts(TreeListNodes nodes)
        {
            // Display text of each node, read from the tree's first column.
            return nodes.Select(n => n.GetDisplayText(tree.Columns[0])).ToArray();
        }

        [Fact]
        public void TreeShowsDesktopAndLoadsAFoldersSubfoldersWhenExpanded()
        {
            string desktopFolder = Path.Combine(Desktop, Path.GetFileName(folder));
            // Folder a is moved onto the Desktop under the temporary folder's name. The finally
            // block moves it back so Dispose can delete it.
            Directory.Move(Path.Combine(folder, "a"), desktopFolder);
            try
            {
                // Collapsing and then expanding Desktop again, after the move, is how the new
                // folder comes to appear among its children.
                tree.Nodes[0].Expanded = false;
                tree.Nodes[0].Expanded = true;

                TreeListNode desktop = Assert.Single(tree.Nodes);
                Assert.Equal(new[] { "My Computer", "My Documents" }, Texts(desktop.Nodes).Take(2));
                TreeListNode folderNode = desktop.Nodes.Single(n => n.GetDisplayText(tree.Columns[0]) == Path.GetFileName(folder));
                // Before expansion, the folder holds one child with the text dummy. Expanding it
                // brings the real subfolders, whose order is not assumed.
                Assert.Equal(new[] { "dummy" }, Texts(folderNode.Nodes));
                folderNode.Expanded = true;
                Assert.Equal(new[] { "b", "c" }, Texts(folderNode.Nodes).OrderBy(t => t));
                desktop.Nodes[0].Expanded = true;
                Assert.Contains(Path.GetPathRoot(folder), Texts(desktop.Nodes[0].Nodes));

                // Each index is the last one recorded for that text; b stands for a plain
                // subfolder and the drive root for a drive.
                Assert.Equal(new[] { 0, 1, 2, 5, 4 }, new[] { "Desktop", "My Computer", "My Documents", "b", Path.GetPathRoot(folder) }.Select(t => images[t]));
            }
            finally
            {
                Directory.Move(desktopFolder, Path.Combine(folder, "a"));
            }
        }

        [Fact]
        public void NavigatingToANestedFolderFocusesItAndRaisesTheSelection()
        {
            string nested = Path.Combine(folder, "a", "b");
            tree.NavigateToDirectory(nested);

            Assert.Equal(nested, tree.GetDirectoryFromFocusedTreeNode().FullName);
            Assert.Equal(nested, selections.Last().FullName);

            // Reloading the drive's folders takes the focus from b to the drive, then on to c.
            selections.Clear();
            string beside = Path.Combine(folder, "a", "c");
            tree.NavigateToDirectory(beside);

            // Since selections was cleared, only this navigation's events are compared.
            Assert.Equal(new[] { Path.GetPathRoot(folder), beside }, selections.Select(d => d.FullName));
            Assert.Equal(beside, tree.GetDirectoryFromFocusedTreeNode().FullName);
        }

        [Fact]
        public void DesktopAndMyDocumentsFocusTheirOwnNodes()
        {
            tree.NavigateToDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            // The Personal folder is focused at Desktop's second child rather than through the
            // drive tree.
            Assert.Same(tree.Nodes[0].Nodes[1], tree.FocusedNode);

            tree.NavigateToDirectory(Desktop);
            Assert.Same(tree.Nodes[0], tree.FocusedNode);
            // Navigating to the Desktop path focuses the root node and raises the Desktop
            // directory.
            Assert.Equal(Desktop, selections.Last().FullName);
        }

        [Fact]
        public void AnEmptyOrMissingPathChangesNothing()
        {
            TreeListNode focused = tree.FocusedNode;
            selections.Clear();

            // An empty path and a path that doesn't exist are both ignored.
            tree.NavigateToDirectory("");
            tree.NavigateToDirectory(Path.Combine(folder, "missing"));

            Assert.Same(focused, tree.FocusedNode);
            // The first Desktop child stays collapsed, so neither call began walking the drive
            // tree.
            Assert.False(tree.Nodes[0].Nodes[0].Expanded);
            Assert.Empty(selections);
        }

        [Fact]
        public void MovingTheFocusOrEnteringTheControlRaisesTheSelection()
        {
            tree.FocusedNode = tree.Nodes[0].Nodes[0];
            // This first Desktop child maps to no directory, and the event is raised with null.
            Assert.Null(tree.GetDirectoryFromFocusedTreeNode());
            Assert.Null(selections.Last());

            tree.FocusedNode = tree.Nodes[0];
            selections.Clear();
            form.Controls[0].Focus();
            // Focusing the Button and then the tree, with messages pumped, raises the selection
            // exactly once, for the focused Desktop node.
            tree.Focus();
            Application.DoEvents();
            Assert.Equal(Desktop, Assert.Single(selections).FullName);
        }
    }
}
