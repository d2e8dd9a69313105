/*
 * Drives Form1 as a user would, through the UI helper, which reaches the form's private controls
 * and handlers by name with reflection. Most tests open a sample from the data folder, select tree
 * nodes, and check the text of the properties pane, the text pane, the status label or the tree
 * itself. The tests share files on disk (DSO\document.dso and the temp SAVED files), and UI.cs
 * turns off parallel runs. Renaming a designer field or handler breaks these tests even though
 * they still compile.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using Docs.Word;
using Xunit;

namespace Doc_Tree_Viewer.Tests
{
    // One test a job of Form1, through Form1 as the program creates it
    public class FormTests
    {
        /// <summary>
        /// Prefix for nodes of the first section: S0 + "Node 1 - Paragraph" gives "Main
        /// document/Section 0/Node 1 - Paragraph", which UI.Node splits on '/' to walk down from
        /// the document node.
        /// </summary>
        const string S0 = "Main document/Section 0/";

        [Fact]
        public void StartShowsTrialTitleAndLimitationsFirst()
        {
            using (Form1 F = new Form1())
            {
                F.Show();
                Assert.Equal("Document Tree Viewer - Trial Version", F.Text);
                Assert.True(Form1.isTrial);
                // The menu items are compared in order, so "Trial Limitations" has to stay ahead
                // of "About" in the drop-down.
                Assert.Equal(new[] { "Trial Limitations", "About" },
                             UI.Get<ToolStripMenuItem>(F, "aboutToolStripMenuItem2").DropDownItems.Cast<ToolStripItem>().Select(I => I.Text));
            }
        }

        [Theory]
        [InlineData("sample.docx")]
        [InlineData("sample-lo.docx")]
        public void OpenDocxShowsTheTree(string Name)
        {
            // Both samples have to give the same tree, with the same group nodes, headers and
            // text.
            using (Form1 F = UI.Open(Name))
            {
                TreeNode Root = UI.Get<TreeView>(F, "TreeView1").Nodes[0];
                Assert.Equal("Document - data/" + Name, Root.Text);
                Assert.Equal(new[] { "Main document", "Footnotes", "Endnotes", "Comments", "Textboxes", "Header Textboxes (empty)" },
                             Root.Nodes.Cast<TreeNode>().Select(N => N.Text));
                Assert.Equal(new[] { "Header - Odd page", "Footer - Odd page" }, UI.Kids(F, S0 + "Headers & Footers"));
                // The line break between two runs is a node of its own and takes index 1, so run
                // numbering counts breaks too.
                Assert.Equal(new[] { "Textrun 0", "Line Break 1", "Textrun 2" }, UI.Kids(F, S0 + "Node 10 - Paragraph"));
                // The section text holds only the label before the text box; the text box's own
                // text sits under the Textboxes group, as the next assertion shows.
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
                // A missing file and an unreadable .txt get the same message, and the tree stays
                // empty.
                Assert.Equal("Cannot read the file " + Path.Combine("data", Name), UI.Text(F, "TextRTB"));
                Assert.Empty(UI.Get<TreeView>(F, "TreeView1").Nodes);
            }
        }

        [Fact]
        public void SelectingEachNodeKindShowsItsProperties()
        {
            using (Form1 F = UI.Open("sample.docx"))
            {
                // An empty path selects the document node itself, whose pane shows document
                // properties; the tabs in the expected strings must match the form's label padding
                // exactly.
                UI.Shows(F, "", "Revision\t\t\t:  3");
                UI.Shows(F, "Main document/Section 1", "Page orientation\t\t:  Landscape");
                UI.Shows(F, S0 + "Node 1 - Paragraph", "Alignment\t\t\t:  Center", "Hello world\u0002 and more text.");
                UI.Shows(F, S0 + "Node 0 - Paragraph", "Paragraph style name\t:  heading 1");
                UI.Select(F, S0 + "Node 1 - Paragraph/Textrun 0");
                // The chars pane shows each char of the run in hex: "Hello " gives six values, the
                // last one 20 for the trailing space.
                Assert.Equal("48 65 6C 6C 6F 20", UI.Text(F, "CharsRTB"));
                UI.Shows(F, S0 + "Node 1 - Paragraph/Textrun 1", "Font size\t\t\t:  14", "Text color\t\t\t:  FFFF0000");
                UI.Shows(F, S0 + "Node 1 - Paragraph/Textrun 2", "Has Footnote with index\t:  0");
                UI.Shows(F, S0 + "Node 3 - Paragraph/Textrun 1", "Has Comment with index\t:  0");
                UI.Shows(F, S0 + "Node 2 - Paragraph/Hyperlink 1", "http://example.com/\r\n\r\nExample site");
                UI.Shows(F, S0 + "Node 4 - Paragraph/Form Field 1", "Maximal length of text\t:  20");
                UI.Shows(F, S0 + "Node 5 - Paragraph/Form Field 1", "Current state\t\t:  True");
                UI.Shows(F, S0 + "Node 6 - Paragraph/Form Field 1", "Item 2\t\t\t:  Gamma");
                UI.Shows(F, S0 + "Node 7 - Paragraph/Field 1", "Field content\t:  \"AUTHOR\"");
                // In OOXML a Pct width is counted in fiftieths of a percent, so 5000 is the full
                // width.
                UI.Shows(F, S0 + "Node 8 - Table", "Preferred width\t:  5000 Pct");
                UI.Shows(F, S0 + "Node 8 - Table/Row 1", "<Row>\r\n\r\nA2\tB2");
                // 4680 Dxa is 4680 twentieths of a point, which is 3.25 inches.
                UI.Shows(F, S0 + "Node 8 - Table/Row 0/Cell 1", "Width\t\t:  4680  Dxa");
                UI.Shows(F, S0 + "Node 9 - Paragraph/Image 1", "Width\t\t:  60.00");
                // The picture box has to appear for an image node and hide again once a non-image
                // node is selected.
                Assert.True(UI.Get<PictureBox>(F, "PictBox").Visible);
                UI.Shows(F, "Comments/Comment 0", "Author name\t:  Ann Reviewer");
                Assert.False(UI.Get<PictureBox>(F, "PictBox").Visible);
            }
        }

        [Fact]
        public void HideEmptyPropertiesFilter()
        {
            using (Form1 F = UI.Open("sample.docx"))
            {
                UI.Shows(F, S0 + "Node 1 - Paragraph/Textrun 0", "Italic\t\t\t:  False");
                // Setting Checked through the field is expected to rebuild the pane for the node
                // that is still selected, so P is read after it.
                UI.Get<CheckBox>(F, "HideNullProps").Checked = true;
                string P = UI.Text(F, "PropsRTB");
                Assert.DoesNotContain(":  False", P);
                Assert.DoesNotContain(":  None", P);
                // With the filter on, a newly selected paragraph shows no OTHER section header
                // either.
                Assert.DoesNotContain("=====  OTHER", UI.Select(F, S0 + "Node 12 - Paragraph"));
            }
        }

        [Fact]
        public void HoverShowsPreviewInStatusLine()
        {
            using (Form1 F = UI.Open("sample.docx"))
            {
                // The hover handler is called directly by name with a null sender; the status line
                // shows the node label and the link in quotes.
                UI.Call(F, "TreeView1_NodeMouseHover", null, new TreeNodeMouseHoverEventArgs(UI.Node(F, S0 + "Node 2 - Paragraph/Hyperlink 1")));
                Assert.Equal("Hyperlink 1 - \"http://example.com/\"", UI.Get<ToolStripStatusLabel>(F, "StripStatusLabel1").Text);
            }
        }

        [Fact]
        public void DeleteRemovesNodeFromTreeAndDocument()
        {
            using (Form1 F = UI.Open("sample.docx"))
            {
                // The Section object is taken before the delete, so the check covers the document
                // model as well as the tree: 13 nodes (Node 0 to Node 12) become 12.
                Section S = (Section)UI.Node(F, "Main document/Section 0").Tag;
                UI.Delete(F, S0 + "Node 0 - Paragraph");
                Assert.Equal(12, S.Nodes.Count);
                Assert.DoesNotContain("Node 0 - Paragraph", UI.Kids(F, "Main document/Section 0"));
                // The later paths still use the old labels (Node 8 is still the table), so the
                // test expects the remaining nodes to keep their numbers after a delete.
                UI.Delete(F, S0 + "Node 8 - Table/Row 0");
                // Only Row 1 is left: its cells are joined by a tab, and the row ends in CRLF.
                Assert.Equal("A2\tB2\r\n", ((Table)UI.Node(F, S0 + "Node 8 - Table").Tag).TableText);
                UI.Delete(F, S0 + "Node 1 - Paragraph/Textrun 1");
                // Deleting Textrun 1 ("world") leaves "Hello " followed by the footnote mark.
                Assert.Equal("Hello \u0002 and more text.", ((Paragraph)UI.Node(F, S0 + "Node 1 - Paragraph").Tag).Text);
                UI.Delete(F, "Footnotes/Footnote 0");
                // Removing the only footnote relabels the group "Footnotes (empty)" and empties
                // Doc.Footnotes.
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
                // Insert pressed on a paragraph is expected to add a new standard run after the
                // existing one.
                UI.Key(F, Keys.Insert);
                Assert.Equal(new[] { "Textrun 0", "Textrun 1" }, UI.Kids(F, S0 + "Node 0 - Paragraph"));
                UI.Shows(F, S0 + "Node 0 - Paragraph/Textrun 1", "Textrun type\t\t:  Standart");
            }
        }

        [Fact]
        public void DocStartShowsDocumentFromMemory()
        {
            // The document is written with BinaryFormatter to DSO\document.dso under the working
            // folder; with NewDocFlag set before Show, the form is expected to show this document,
            // labelled "Document from memory".
            Document D = Document.ReadDOCX(Path.Combine("data", "sample.docx"));
            Directory.CreateDirectory("DSO");
            using (FileStream FS = new FileStream(@"DSO\document.dso", FileMode.Create))
                new BinaryFormatter().Serialize(FS, D);
            using (Form1 F = new Form1())
            {
                F.NewDocFlag = true;
                F.Show();
                Assert.Equal("Document - Document from memory", UI.Get<TreeView>(F, "TreeView1").Nodes[0].Text);
                Assert.Equal(D.DocumentText, F.Doc.DocumentText);
                Assert.Contains("Inside the text box", F.Doc.Textboxes[0].SectionText);
                // A name without a folder comes back in the message as given.
                UI.Call(F, "LoadFile", "any.rtf");
                Assert.Equal("Cannot read the file any.rtf", UI.Text(F, "TextRTB"));
            }
        }

        [Fact]
        public void OpenRtfShowsTheTree()
        {
            using (Form1 F = UI.Open("sample.rtf"))
            {
                // The RTF sample gives a shorter first section, with the table at Node 5.
                Assert.Equal(new[] { "Headers & Footers", "Node 0 - Paragraph", "Node 1 - Paragraph", "Node 2 - Paragraph", "Node 3 - Paragraph",
                    "Node 4 - Paragraph", "Node 5 - Table", "Node 6 - Paragraph", "Node 7 - Paragraph", "Node 8 - Paragraph" }, UI.Kids(F, "Main document/Section 0"));
                Assert.Equal(new[] { "Header - Odd page", "Footer - Odd page" }, UI.Kids(F, S0 + "Headers & Footers"));
                UI.Shows(F, S0 + "Node 0 - Paragraph", "Paragraph style name\t:  heading 1");
                UI.Shows(F, S0 + "Node 1 - Paragraph/Textrun 1", "Font\t\t\t:  Times New Roman", "Font size\t\t\t:  14", "Text color\t\t\t:  FFFF0000");
                UI.Shows(F, S0 + "Node 1 - Paragraph/Textrun 2", "<Footnote text>\r\n\u0002 Footnote text.\r\n");
                UI.Shows(F, S0 + "Node 3 - Paragraph/Textrun 1", "Has Comment with index\t:  0");
                UI.Shows(F, "Comments/Comment 0", "Author name\t:  Ann Reviewer");
                UI.Shows(F, S0 + "Node 5 - Table/Row 1/Cell 1", "Width\t\t:  4680  Dxa");
                UI.Shows(F, S0 + "Node 6 - Paragraph/Image 1", "Width\t\t:  30.00");
                // The bitmap is 4 by 2 pixels while the pane reports a width of 30.00, so pixel
                // size and displayed width are checked separately.
                Assert.Equal(new System.Drawing.Size(4, 2), UI.Get<PictureBox>(F, "PictBox").Image.Size);
                UI.Shows(F, "Main document/Section 1", "Page orientation\t\t:  Landscape");
                UI.Shows(F, "", "Created\t\t\t:  4 Mar 2025, 9:15");
            }
        }

        [Fact]
        public void OpenDocShowsTheTree()
        {
            using (Form1 F = UI.Open("sample.doc"))
            {
                Assert.Equal(new[] { "Main document", "Footnotes", "Endnotes", "Comments", "Textboxes", "Header Textboxes (empty)" },
                             UI.Kids(F, "").Select(K => K.Replace("Document - data/sample.doc", "")));
                // Section 1 of the .doc sample holds its headers and footers and two paragraphs.
                Assert.Equal(new[] { "Headers & Footers", "Node 0 - Paragraph", "Node 1 - Paragraph" }, UI.Kids(F, "Main document/Section 1"));
                UI.Shows(F, S0 + "Node 1 - Paragraph", "Spacing after paragraph\t:  240");
                UI.Shows(F, S0 + "Node 1 - Paragraph/Textrun 1", "Font size\t\t\t:  14", "Text color\t\t\t:  FFFF0000");
                UI.Shows(F, S0 + "Node 1 - Paragraph/Textrun 2", "Has Footnote with index\t:  0");
                UI.Shows(F, S0 + "Node 6 - Paragraph/Form Field 1", "Item 2\t\t\t:  Gamma");
                // The .doc sample is expected to give 4679 Dxa here, one less than the .docx
                // sample's 4680.
                UI.Shows(F, S0 + "Node 8 - Table/Row 1/Cell 0", "Width\t\t:  4679  Dxa");
                UI.Shows(F, S0 + "Node 9 - Paragraph/Image 1", "Width\t\t:  60.00");
                UI.Shows(F, "Comments/Comment 0", "Author name\t:  Ann Reviewer");
                UI.Shows(F, "Main document/Section 1", "Page orientation\t\t:  Landscape");
                Assert.Equal("Inside the text box\r\n", ((BasicSection)UI.Node(F, "Textboxes/Textbox 0").Tag).SectionText);
                UI.Shows(F, "", "Zoom\t\t\t:  120");
            }
        }

        // Deletes a paragraph, a table row, a footnote with its reference, headers, footers and a field, inserts a run in .docx, shades a
        // run, saves in the format of the filter under an upper-case name, reopens: the tree stands as before, the shading with it. .rtf and .doc hold no text boxes, and .doc
        // holds form fields and images as their text, so they are deleted too before saving in those formats.
        [Theory]
        [InlineData(1, "docx")]
        [InlineData(2, "doc")]
        [InlineData(3, "rtf")]
        public void SaveKeepsTheEditedTree(int Filter, string Ext)
        {
            // The file goes to the temp folder and is overwritten on each run.
            string FN = Path.Combine(Path.GetTempPath(), "SAVED." + Ext.ToUpper());
            // These image and form field nodes are deleted only for .doc (filter 2).
            string[] Doc = { S0 + "Node 9 - Paragraph/Image 1", S0 + "Node 4 - Paragraph/Form Field 1",
                S0 + "Node 5 - Paragraph/Form Field 1", S0 + "Node 6 - Paragraph/Form Field 1" };
            using (Form1 F = UI.Open("sample.docx"))
            {
                // Order matters: paragraph Node 0 goes first, the footnote reference run goes
                // before Footnote 0, and the odd-page header goes before its whole group.
                foreach (string N in new[] { S0 + "Node 0 - Paragraph", S0 + "Node 8 - Table/Row 0", S0 + "Node 1 - Paragraph/Textrun 2", "Footnotes/Footnote 0",
                    S0 + "Headers & Footers/Header - Odd page", S0 + "Headers & Footers", S0 + "Node 7 - Paragraph/Field 1" }
                    .Concat(Filter == 2 ? Doc : new string[0]).Concat(Filter == 1 ? new string[0] : new[] { "Textboxes/Textbox 0" }))
                {
                    UI.Delete(F, N);
                }
                UI.Select(F, S0 + "Node 1 - Paragraph");
                if (Filter == 1) UI.Key(F, Keys.Insert);
                ((Textrun)UI.Node(F, S0 + "Node 1 - Paragraph/Textrun 0").Tag).Style.BackColor = System.Drawing.Color.FromArgb(255, 255, 0);
                // Labels are captured with their digits stripped, so renumbering after the reload
                // doesn't count; properties are compared only for .docx.
                string Before = UI.Tree(F, Filter == 1);
                UI.Call(F, "SaveFile", FN, Filter);
                Assert.Equal("Document is saved.", UI.Get<ToolStripStatusLabel>(F, "StripStatusLabel1").Text);
                UI.Call(F, "LoadFile", FN);
                Assert.Equal(Before, UI.Tree(F, Filter == 1));
                // After the reload, the old Node 1 has become Node 0 because the first paragraph
                // was deleted.
                UI.Shows(F, S0 + "Node 0 - Paragraph/Textrun 1", "Italic\t\t\t:  TRUE", "Back color\t\t:  0");
                // The shading is checked for .docx and .rtf only, not for .doc.
                if (Filter != 2) UI.Shows(F, S0 + "Node 0 - Paragraph/Textrun 0", "Back color\t\t:  FFFFFF00");
            }
        }
    }
}
