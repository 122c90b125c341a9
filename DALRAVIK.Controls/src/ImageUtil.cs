/*
 * Builds the 16x16 icon list that FolderTreeList uses for its state images, with black pixels
 * drawn as transparent.
 */
using System.Windows.Forms;
using System.Drawing;

namespace DALRAVIK.Controls
{
    internal static class ImageUtil
    {
        internal static ImageList GetFileExplorerImages()
        {
            ImageList imageList = new ImageList();

            imageList.ImageSize = new Size(16, 16);
            imageList.TransparentColor = Color.Black;
            // The order of these adds sets each image's index, which must match
            // FileExplorerTreeImage, from Desktop at 0 to Folder at 5.
            imageList.Images.Add(Properties.Resources.desktop);
            imageList.Images.Add(Properties.Resources.btn_mycomputer);
            imageList.Images.Add(Properties.Resources.mydocuments);
            imageList.Images.Add(Properties.Resources.btn_mynetwork);
            imageList.Images.Add(Properties.Resources.btn_drive);
            imageList.Images.Add(Properties.Resources.btn_folder);

            return imageList;
        }
    }
}
