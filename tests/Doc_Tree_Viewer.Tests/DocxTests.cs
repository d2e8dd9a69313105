using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Docs.Word;
using Xunit;

namespace Doc_Tree_Viewer.Tests
{
    public class DocxTests
    {
        const string S0 = "Main document/Section 0/";

        [Theory]
        [InlineData("sample.docx")]
        [InlineData("sample-lo.docx")]
        public void OpenDocxShowsTheTree(string Name)
        {
            using (Form1 F = UI.Open(Name))
            {
                TreeNode Root = UI.Get<TreeView>(F, "TreeView1").Nodes[0];
                Assert.Equal("Document - data/" + Name, Root.Text);
                Assert.Equal(new[] { "Main document", "Footnotes", "Endnotes", "Comments", "Textboxes", "Header Textboxes (empty)" },
                             Root.Nodes.Cast<TreeNode>().Select(N => N.Text));
                Assert.Equal(new[] { "Section 0", "Section 1" }, UI.Kids(F, "Main document"));
                Assert.Equal(new[] { "Header - Odd page", "Footer - Odd page" }, UI.Kids(F, S0 + "Headers & Footers"));
                Assert.Equal(new[] { "Textrun 0", "Textrun 1", "Textrun 2", "Textrun 3" }, UI.Kids(F, S0 + "Node 1 - Paragraph"));
                Assert.Equal(new[] { "Textrun 0", "Hyperlink 1", "Textrun 2" }, UI.Kids(F, S0 + "Node 2 - Paragraph"));
                Assert.Equal(new[] { "Textrun 0", "Form Field 1" }, UI.Kids(F, S0 + "Node 6 - Paragraph"));
                Assert.Equal(new[] { "Cell 0", "Cell 1" }, UI.Kids(F, S0 + "Node 8 - Table/Row 1"));
                Assert.Equal(new[] { "Textrun 0", "Image 1" }, UI.Kids(F, S0 + "Node 9 - Paragraph"));
                Assert.Equal(new[] { "Textrun 0", "Line Break 1", "Textrun 2" }, UI.Kids(F, S0 + "Node 10 - Paragraph"));
                Assert.Equal("Second section in landscape.\r\nText box: \r\n", ((Section)UI.Node(F, "Main document/Section 1").Tag).SectionText);
                Assert.Equal("Inside the text box\r\n", ((BasicSection)UI.Node(F, "Textboxes/Textbox 0").Tag).SectionText);
                Assert.Equal("Document is loaded.", UI.Get<ToolStripStatusLabel>(F, "StripStatusLabel1").Text);
            }
        }

        [Theory]
        [InlineData("missing.docx")]
        [InlineData("sample.txt")]
        public void UnreadableFileIsReported(string Name)
        {
            using (Form1 F = UI.Open(Name))
            {
                Assert.Equal("Cannot read the file " + Path.Combine("data", Name), UI.Text(F, "TextRTB"));
                Assert.Empty(UI.Get<TreeView>(F, "TreeView1").Nodes);
            }
        }

        [Fact]
        public void SelectingEachNodeKindShowsItsProperties()
        {
            using (Form1 F = UI.Open("sample.docx"))
            {
                Assert.Contains("Revision\t\t\t:  3", UI.Select(F, ""));
                Assert.Contains("Created\t\t\t:  4 Mar 2025, 9:15", UI.Text(F, "PropsRTB"));
                Assert.Contains("Page orientation\t\t:  Landscape", UI.Select(F, "Main document/Section 1"));
                Assert.Contains("Has footer for odd pages\t:  TRUE", UI.Select(F, S0 + "Headers & Footers"));
                string P = UI.Select(F, S0 + "Node 1 - Paragraph");
                Assert.Contains("Alignment\t\t\t:  Center", P);
                Assert.Contains("Left indent\t\t:  720", P);
                Assert.Equal("Hello world\u0002 and more text.", UI.Text(F, "TextRTB"));
                Assert.Contains("Paragraph style name\t:  heading 1", UI.Select(F, S0 + "Node 0 - Paragraph"));
                Assert.Contains("Bold\t\t\t:  TRUE", UI.Select(F, S0 + "Node 1 - Paragraph/Textrun 0"));
                Assert.Equal("48 65 6C 6C 6F 20", UI.Text(F, "CharsRTB"));
                string R = UI.Select(F, S0 + "Node 1 - Paragraph/Textrun 1");
                Assert.Contains("Font size\t\t\t:  14", R);
                Assert.Contains("Text color\t\t\t:  FFFF0000", R);
                Assert.Contains("Has Footnote with index\t:  0", UI.Select(F, S0 + "Node 1 - Paragraph/Textrun 2"));
                Assert.StartsWith("<Footnote text>", UI.Text(F, "TextRTB"));
                Assert.Contains("Has Comment with index\t:  0", UI.Select(F, S0 + "Node 3 - Paragraph/Textrun 1"));
                UI.Select(F, S0 + "Node 2 - Paragraph/Hyperlink 1");
                Assert.Equal("http://example.com/\r\n\r\nExample site", UI.Text(F, "TextRTB"));
                Assert.Contains("Maximal length of text\t:  20", UI.Select(F, S0 + "Node 4 - Paragraph/Form Field 1"));
                Assert.Contains("Current state\t\t:  True", UI.Select(F, S0 + "Node 5 - Paragraph/Form Field 1"));
                Assert.Contains("Item 2\t\t\t:  Gamma", UI.Select(F, S0 + "Node 6 - Paragraph/Form Field 1"));
                Assert.Equal("Beta", UI.Text(F, "TextRTB"));
                Assert.Contains("Field content\t:  \"AUTHOR\"", UI.Select(F, S0 + "Node 7 - Paragraph/Field 1"));
                Assert.Contains("Preferred width\t:  5000 Pct", UI.Select(F, S0 + "Node 8 - Table"));
                UI.Select(F, S0 + "Node 8 - Table/Row 1");
                Assert.Equal("<Row>\r\n\r\nA2\tB2", UI.Text(F, "TextRTB"));
                Assert.Contains("Width\t\t:  4680  Dxa", UI.Select(F, S0 + "Node 8 - Table/Row 0/Cell 1"));
                Assert.Equal("B1\r\n", UI.Text(F, "TextRTB"));
                Assert.Contains("Width\t\t:  60.00", UI.Select(F, S0 + "Node 9 - Paragraph/Image 1"));
                Assert.True(UI.Get<PictureBox>(F, "PictBox").Visible);
                Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0), ((System.Drawing.Bitmap)UI.Get<PictureBox>(F, "PictBox").Image).GetPixel(5, 5));
                Assert.Contains("Author name\t:  Ann Reviewer", UI.Select(F, "Comments/Comment 0"));
                Assert.False(UI.Get<PictureBox>(F, "PictBox").Visible);
            }
        }

        [Fact]
        public void HideEmptyPropertiesFilter()
        {
            using (Form1 F = UI.Open("sample.docx"))
            {
                Assert.Contains("Italic\t\t\t:  False", UI.Select(F, S0 + "Node 1 - Paragraph/Textrun 0"));
                UI.Get<CheckBox>(F, "HideNullProps").Checked = true;
                string P = UI.Text(F, "PropsRTB");
                Assert.DoesNotContain(":  False", P);
                Assert.DoesNotContain(":  None", P);
                Assert.DoesNotContain("=====  OTHER", UI.Select(F, S0 + "Node 12 - Paragraph"));
            }
        }

        [Fact]
        public void HoverShowsPreviewInStatusLine()
        {
            using (Form1 F = UI.Open("sample.docx"))
            {
                TreeView TV = UI.Get<TreeView>(F, "TreeView1");
                typeof(TreeView).GetMethod("OnNodeMouseHover", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(TV, new object[] { new TreeNodeMouseHoverEventArgs(UI.Node(F, S0 + "Node 2 - Paragraph/Hyperlink 1")) });
                Assert.Equal("Hyperlink 1 - \"http://example.com/\"", UI.Get<ToolStripStatusLabel>(F, "StripStatusLabel1").Text);
            }
        }

        [Fact]
        public void DeleteRemovesNodeFromTreeAndDocument()
        {
            using (Form1 F = UI.Open("sample.docx"))
            {
                Section S = (Section)UI.Node(F, "Main document/Section 0").Tag;
                UI.Select(F, S0 + "Node 0 - Paragraph");
                UI.Key(F, Keys.Delete);
                Assert.Equal(12, S.Nodes.Count);
                Assert.DoesNotContain("Node 0 - Paragraph", UI.Kids(F, "Main document/Section 0"));
                UI.Select(F, S0 + "Node 8 - Table/Row 0");
                UI.Key(F, Keys.Delete);
                Assert.Equal("A2\tB2\r\n", ((Table)UI.Node(F, S0 + "Node 8 - Table").Tag).TableText);
                UI.Select(F, S0 + "Node 1 - Paragraph/Textrun 1");
                UI.Key(F, Keys.Delete);
                Assert.Equal("Hello \u0002 and more text.", ((Paragraph)UI.Node(F, S0 + "Node 1 - Paragraph").Tag).Text);
                UI.Select(F, "Footnotes/Footnote 0");
                UI.Key(F, Keys.Delete);
                Assert.Equal("Footnotes (empty)", UI.Node(F, "Footnotes (empty)").Text);
                Assert.Empty(UI.Get<Document>(F, "Doc").Footnotes);
            }
        }

        [Fact]
        public void InsertAddsRunNodeToParagraph()
        {
            using (Form1 F = UI.Open("sample.docx"))
            {
                UI.Select(F, S0 + "Node 0 - Paragraph");
                UI.Key(F, Keys.Insert);
                Assert.Equal(new[] { "Textrun 0", "Textrun 1" }, UI.Kids(F, S0 + "Node 0 - Paragraph"));
                Assert.Contains("Textrun type\t\t:  Standart", UI.Select(F, S0 + "Node 0 - Paragraph/Textrun 1"));
            }
        }

        [Fact]
        public void DocStartShowsDocumentFromMemory()
        {
            Document D = Document.ReadDOCX(Path.Combine("data", "sample.docx"));
            Directory.CreateDirectory("DSO");
            using (FileStream FS = new FileStream(@"DSO\document.dso", FileMode.Create))
                new BinaryFormatter().Serialize(FS, D);
            using (Form1 F = new Form1())
            {
                F.NewDocFlag = true;
                F.Show();
                UI.Call(F, "LoadFile", "any file");
                Assert.Equal("Document - Document from memory", UI.Get<TreeView>(F, "TreeView1").Nodes[0].Text);
                Assert.Equal(D.DocumentText, F.Doc.DocumentText);
                Assert.Contains("Inside the text box", F.Doc.Textboxes[0].SectionText);
            }
        }
    }
}
