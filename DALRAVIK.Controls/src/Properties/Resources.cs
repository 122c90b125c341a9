/*
 * Loads the control's folder and drive icons from PNG files embedded in the assembly, each
 * property fetching its image by name through GetImage.
 */
using System.Drawing;

namespace DALRAVIK.Controls.Properties
{
    /// <summary>
    /// The control's images, embedded from the Resources folder.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap desktop
        {
            get { return GetImage("desktop"); }
        }

        internal static Bitmap btn_mycomputer
        {
            get { return GetImage("btn_mycomputer"); }
        }

        internal static Bitmap mydocuments
        {
            get { return GetImage("mydocuments"); }
        }

        internal static Bitmap btn_mynetwork
        {
            get { return GetImage("btn_mynetwork"); }
        }

        internal static Bitmap btn_drive
        {
            get { return GetImage("btn_drive"); }
        }

        internal static Bitmap btn_folder
        {
            get { return GetImage("btn_folder"); }
        }

        private static Bitmap GetImage(string name)
        {
            // Each read builds a new Bitmap, so two reads of one property never share an image,
            // and a name such as "desktop" reads the resource
            // DALRAVIK.Controls.Resources.desktop.png.
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("DALRAVIK.Controls.Resources." + name + ".png"));
        }
    }
}
