using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Doc_Tree_Viewer.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTrialTitleAndLimitationsFirst()
        {
            using (Form1 F = new Form1())
            {
                F.Show();
                Assert.Equal("Document Tree Viewer - Trial Version", F.Text);
                Assert.True(Form1.isTrial);
                ToolStripMenuItem About = UI.Get<ToolStripMenuItem>(F, "aboutToolStripMenuItem2");
                Assert.Equal(new[] { "Trial Limitations", "About" }, About.DropDownItems.Cast<ToolStripItem>().Select(I => I.Text));
            }
        }
    }
}
