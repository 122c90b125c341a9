using System;
using System.IO;
using System.Windows.Forms;

namespace DALRAVIK.Controls.Example
{
    /// <summary>
    /// A window holding a FolderTreeList that prints each folder it selects.
    /// Usage: FolderTreeList.Example.exe [folder to navigate to]
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            // Expanding the Desktop node needs the Desktop folder; without it the tree shows an error box.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));

            var tree = new FolderTreeList { Dock = DockStyle.Fill };
            tree.DirectorySelectionChanged += (sender, e) =>
                Console.WriteLine(e.directoryInfo == null ? "My Computer" : e.directoryInfo.FullName);
            var form = new Form { Text = "Folders", Width = 400, Height = 600 };
            form.Controls.Add(tree);
            if (args.Length > 0)
            {
                form.Shown += (sender, e) => tree.NavigateToDirectory(args[0]);
            }
            Application.Run(form);
        }
    }
}
