using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Doc_Tree_Viewer.Tests
{
    // Reaches Form1's designer controls and handlers as the program wires them
    static class UI
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        internal static T Get<T>(object O, string Name)
        {
            return (T)O.GetType().GetField(Name, Any).GetValue(O);
        }

        internal static object Call(object O, string Name, params object[] Args)
        {
            return O.GetType().GetMethod(Name, Any).Invoke(O, Args);
        }

        // Shows Form1 and opens a file as File > Open file does
        internal static Form1 Open(string Name)
        {
            Form1 F = new Form1();
            F.Show();
            Call(F, "LoadFile", Path.Combine("data", Name));
            return F;
        }

        // The node at a path of node texts below the document node, as "Main document/Section 0"
        internal static TreeNode Node(Form1 F, string NodePath)
        {
            TreeNode N = Get<TreeView>(F, "TreeView1").Nodes[0];
            foreach (string Part in NodePath.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries))
                N = N.Nodes.Cast<TreeNode>().First(C => C.Text == Part);
            return N;
        }

        internal static string[] Kids(Form1 F, string NodePath)
        {
            return Node(F, NodePath).Nodes.Cast<TreeNode>().Select(N => N.Text).ToArray();
        }

        // Selects a node as a click does and answers the properties pane
        internal static string Select(Form1 F, string NodePath)
        {
            Get<TreeView>(F, "TreeView1").SelectedNode = Node(F, NodePath);
            return Text(F, "PropsRTB");
        }

        // Selects a node and checks that its text or properties pane shows each of Expected
        internal static void Shows(Form1 F, string NodePath, params string[] Expected)
        {
            string P = Select(F, NodePath) + Text(F, "TextRTB");
            foreach (string E in Expected) Xunit.Assert.Contains(E, P);
        }

        internal static string Text(Form1 F, string Control)
        {
            return Get<Control>(F, Control).Text;
        }

        // Every node below the document, its label without numbers, with the text it shows when selected
        // and, with Props, its properties
        internal static string Tree(Form1 F, bool Props)
        {
            System.Text.StringBuilder SB = new System.Text.StringBuilder();
            Walk(F, Get<TreeView>(F, "TreeView1").Nodes[0], SB, Props);
            return SB.ToString();
        }

        static void Walk(Form1 F, TreeNode N, System.Text.StringBuilder SB, bool Props)
        {
            Get<TreeView>(F, "TreeView1").SelectedNode = N;
            SB.AppendLine(new string(' ', N.Level) + (N.Level == 0 ? "" : new string(N.Text.Where(C => !char.IsDigit(C)).ToArray()))
                          + "|" + Text(F, "TextRTB") + "|" + (Props ? Text(F, "PropsRTB") : ""));
            foreach (TreeNode C in N.Nodes) Walk(F, C, SB, Props);
        }

        // A key pressed in the tree
        internal static void Key(Form1 F, Keys K)
        {
            typeof(Control).GetMethod("OnKeyDown", Any).Invoke(Get<TreeView>(F, "TreeView1"), new object[] { new KeyEventArgs(K) });
        }

        internal static void Delete(Form1 F, string NodePath)
        {
            Select(F, NodePath);
            Key(F, Keys.Delete);
        }
    }
}
