using System;
using System.Windows.Forms;
using MeshProcess;

namespace Example
{
    static class Program
    {
        /// <summary>
        /// Shows the drawing named on the command line in a mesh editor docked in a form.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            var form = new Form { Text = "UCMeshEditor", Width = 800, Height = 600 };
            var editor = new UCMeshEditor { Dock = DockStyle.Fill, PointLayerName = "wells", OtherLineLayerName = "outline" };
            form.Controls.Add(editor);
            form.Shown += (sender, e) => editor.OpenFile(args[0]);
            Application.Run(form);
        }
    }
}
