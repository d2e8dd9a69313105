using System.IO;
using System.Windows.Forms;
using Docs.Word;
using Xunit;

namespace Doc_Tree_Viewer.Tests
{
    public class SaveTests
    {
        const string S0 = "Main document/Section 0/";

        // Deletes a paragraph, a table row and a footnote with its reference, inserts a run in .docx, saves
        // in the format of the filter, reopens, and answers the tree before saving and after reopening
        static void EditSaveReopen(string Name, int Filter, out string Before, out string After)
        {
            string FN = Path.Combine(Path.GetTempPath(), "saved" + Path.GetExtension(Name));
            using (Form1 F = UI.Open("sample.docx"))
            {
                foreach (string N in new[] { S0 + "Node 0 - Paragraph", S0 + "Node 8 - Table/Row 0", S0 + "Node 1 - Paragraph/Textrun 2", "Footnotes/Footnote 0" })
                {
                    UI.Select(F, N);
                    UI.Key(F, Keys.Delete);
                }
                UI.Select(F, S0 + "Node 1 - Paragraph");
                if (Filter == 1) UI.Key(F, Keys.Insert);
                Before = UI.Tree(F, Filter == 1);
                UI.Call(F, "SaveFile", FN, Filter);
                Assert.Equal("Document is saved.", UI.Get<ToolStripStatusLabel>(F, "StripStatusLabel1").Text);
                UI.Call(F, "LoadFile", FN);
                After = UI.Tree(F, Filter == 1);
                if (Filter != 1) Assert.Contains("Italic\t\t\t:  TRUE", UI.Select(F, S0 + "Node 0 - Paragraph/Textrun 1"));
            }
        }

        [Fact]
        public void SaveDocxKeepsTheEditedTree()
        {
            string Before, After;
            EditSaveReopen("saved.docx", 1, out Before, out After);
            Assert.Equal(Before, After);
        }

        [Fact]
        public void SaveRtfKeepsTheEditedTree()
        {
            string Before, After;
            EditSaveReopen("saved.rtf", 3, out Before, out After);
            Assert.Equal(Before, After);
        }

        [Fact]
        public void BackColorIsTheRunsAndSurvivesSave()
        {
            string FN = Path.Combine(Path.GetTempPath(), "shaded.docx");
            using (Form1 F = UI.Open("sample.docx"))
            {
                ((Textrun)UI.Node(F, S0 + "Node 0 - Paragraph/Textrun 0").Tag).Style.BackColor = System.Drawing.Color.Yellow;
                UI.Call(F, "SaveFile", FN, 1);
                UI.Call(F, "LoadFile", FN);
                Assert.Contains("Back color\t\t:  FFFFFF00", UI.Select(F, S0 + "Node 0 - Paragraph/Textrun 0"));
                Assert.Contains("Back color\t\t:  0", UI.Select(F, S0 + "Node 1 - Paragraph/Textrun 0"));
            }
        }
    }
}
