using System.Windows.Forms;

namespace Doc_Tree_Viewer
{
    /// <summary>
    /// TreeView with double buffering, so rebuilding the tree does not flicker.
    /// </summary>
    public class BufferedTreeView : TreeView
    {
        public BufferedTreeView()
        {
            this.DoubleBuffered = true;
        }
    }
}
