// Stand-in for DevExpress's TreeListColumn, which no registry serves here: only what FolderTreeList uses.
namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        public int ImageIndex { get; set; }

        public string Name { get; set; }

        public bool Visible { get; set; }

        public int VisibleIndex { get; set; }

        /// <summary>
        /// The hosted TreeView already scrolls to its widest node, so there is no width to fit.
        /// </summary>
        public void BestFit()
        {
        }
    }
}
