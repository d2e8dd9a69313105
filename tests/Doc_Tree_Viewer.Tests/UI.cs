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
    }
}
