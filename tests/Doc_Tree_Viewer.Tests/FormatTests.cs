using System.Linq;
using System.Windows.Forms;
using Docs.Word;
using Xunit;

namespace Doc_Tree_Viewer.Tests
{
    public class FormatTests
    {
        const string S0 = "Main document/Section 0/";

        [Fact]
        public void OpenRtfShowsTheTree()
        {
            using (Form1 F = UI.Open("sample.rtf"))
            {
                Assert.Equal(new[] { "Headers & Footers", "Node 0 - Paragraph", "Node 1 - Paragraph", "Node 2 - Paragraph", "Node 3 - Paragraph",
                    "Node 4 - Paragraph", "Node 5 - Table", "Node 6 - Paragraph", "Node 7 - Paragraph", "Node 8 - Paragraph" }, UI.Kids(F, "Main document/Section 0"));
                Assert.Equal(new[] { "Header - Odd page", "Footer - Odd page" }, UI.Kids(F, S0 + "Headers & Footers"));
                Assert.Equal(new[] { "Textrun 0", "Line Break 1", "Textrun 2" }, UI.Kids(F, S0 + "Node 8 - Paragraph"));
                Assert.Contains("Paragraph style name\t:  heading 1", UI.Select(F, S0 + "Node 0 - Paragraph"));
                string R = UI.Select(F, S0 + "Node 1 - Paragraph/Textrun 1");
                Assert.Contains("Font\t\t\t:  Times New Roman", R);
                Assert.Contains("Font size\t\t\t:  14", R);
                Assert.Contains("Text color\t\t\t:  FFFF0000", R);
                UI.Select(F, S0 + "Node 1 - Paragraph/Textrun 2");
                Assert.Equal("<Footnote text>\r\n\u0002 Footnote text.\r\n", UI.Text(F, "TextRTB"));
                UI.Select(F, S0 + "Node 2 - Paragraph/Hyperlink 1");
                Assert.Equal("http://example.com/\r\n\r\nExample site", UI.Text(F, "TextRTB"));
                Assert.Contains("Has Comment with index\t:  0", UI.Select(F, S0 + "Node 3 - Paragraph/Textrun 1"));
                Assert.Contains("Author name\t:  Ann Reviewer", UI.Select(F, "Comments/Comment 0"));
                Assert.Contains("Field content\t:  \"AUTHOR\"", UI.Select(F, S0 + "Node 4 - Paragraph/Field 1"));
                Assert.Contains("Width\t\t:  4680  Dxa", UI.Select(F, S0 + "Node 5 - Table/Row 1/Cell 1"));
                Assert.Contains("Width\t\t:  30.00", UI.Select(F, S0 + "Node 6 - Paragraph/Image 1"));
                Assert.Equal(new System.Drawing.Size(4, 2), UI.Get<PictureBox>(F, "PictBox").Image.Size);
                Assert.Contains("Page orientation\t\t:  Landscape", UI.Select(F, "Main document/Section 1"));
                Assert.Contains("Created\t\t\t:  4 Mar 2025, 9:15", UI.Select(F, ""));
            }
        }

        [Fact]
        public void OpenDocShowsTheTree()
        {
            using (Form1 F = UI.Open("sample.doc"))
            {
                Assert.Equal(new[] { "Main document", "Footnotes", "Endnotes", "Comments", "Textboxes", "Header Textboxes (empty)" },
                             UI.Kids(F, "").Select(K => K.Replace("Document - data/sample.doc", "")));
                Assert.Equal(new[] { "Headers & Footers", "Node 0 - Paragraph", "Node 1 - Paragraph" }, UI.Kids(F, "Main document/Section 1"));
                Assert.Equal(new[] { "Textrun 0", "Hyperlink 1", "Textrun 2" }, UI.Kids(F, S0 + "Node 2 - Paragraph"));
                Assert.Equal(new[] { "Textrun 0", "Line Break 1", "Textrun 2" }, UI.Kids(F, S0 + "Node 10 - Paragraph"));
                Assert.Contains("Spacing after paragraph\t:  240", UI.Select(F, S0 + "Node 1 - Paragraph"));
                string R = UI.Select(F, S0 + "Node 1 - Paragraph/Textrun 1");
                Assert.Contains("Font size\t\t\t:  14", R);
                Assert.Contains("Text color\t\t\t:  FFFF0000", R);
                Assert.Contains("Has Footnote with index\t:  0", UI.Select(F, S0 + "Node 1 - Paragraph/Textrun 2"));
                Assert.Contains("Item 2\t\t\t:  Gamma", UI.Select(F, S0 + "Node 6 - Paragraph/Form Field 1"));
                Assert.Contains("Width\t\t:  4679  Dxa", UI.Select(F, S0 + "Node 8 - Table/Row 1/Cell 0"));
                Assert.Contains("Width\t\t:  60.00", UI.Select(F, S0 + "Node 9 - Paragraph/Image 1"));
                Assert.Contains("Author name\t:  Ann Reviewer", UI.Select(F, "Comments/Comment 0"));
                Assert.Contains("Page orientation\t\t:  Landscape", UI.Select(F, "Main document/Section 1"));
                Assert.Equal("Inside the text box\r\n", ((BasicSection)UI.Node(F, "Textboxes/Textbox 0").Tag).SectionText);
                Assert.Contains("Zoom\t\t\t:  120", UI.Select(F, ""));
            }
        }
    }
}
