/*
 * Reads a Word or RTF file, or a serialized document, into a Docs.Word Document and shows it as a
 * tree whose nodes carry model objects in their Tag: sections, headers, notes, paragraphs, runs,
 * fields, tables, rows and cells. LoadFile builds the tree through AddNode and the Process
 * methods. AfterSelect reads the selected node's Tag, writes its text, hex codes and property
 * lines through the shared Txt buffer and the Draw helpers, then copies them to PropsRTB and may
 * filter them. DeleteNode and InsertNode change the model and the tree together, so SaveFile
 * writes the edited Doc. AfterSelect relies on LoadFile having set Doc and SS first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using Docs.Word;
using System.IO;

namespace Doc_Tree_Viewer
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Static, so every Form1 shares it; Form1_Load sets it to true.
        /// </summary>
        internal static bool isTrial;
        /// <summary>
        /// The document being viewed and edited. LoadFile replaces it, every tree node's Tag points
        /// into it, and SaveFile writes it.
        /// </summary>
        internal Document Doc;
        /// <summary>
        /// Style sheet of Doc, taken in LoadFile. The Paragraph and Textrun views index it by style
        /// index to print the style name.
        /// </summary>
        internal StyleSheet SS;
        /// <summary>
        /// Property text for the selected node. AfterSelect gives it a new StringBuilder on each
        /// call and the Append and Draw helpers write into it, so those helpers are only meaningful
        /// while AfterSelect runs.
        /// </summary>
        internal StringBuilder Txt;
        /// <summary>
        /// Set by a "/doc" argument; the next LoadFile reads DSO\document.dso.
        /// </summary>
        internal bool NewDocFlag;
        /// <summary>
        /// Set by ErrorMessage when DeleteNode refuses a removal. DeleteNode clears it before and
        /// after, and keeps the tree node while it is true.
        /// </summary>
        internal bool EF;
        /// <summary>
        /// Path from the first command-line argument, or "/doc". It starts empty, so with no
        /// argument File.Exists fails in Form1_Load and nothing is loaded.
        /// </summary>
        internal string FN = "";

        /// <summary>
        /// Initializes a new instance of the Form1 class.
        /// </summary>
        public Form1()
        {
            // GetCommandLineArgs puts the program path at index 0, so the user's first argument is
            // at index 1.
            string[] CommandLine = Environment.GetCommandLineArgs();
            if (CommandLine.Length > 1)
            {
                if (CommandLine[1] != "")
                {
                    FN = CommandLine[1];
                    // "/doc" is stored in FN as well; while NewDocFlag is set, LoadFile ignores
                    // the path and reads the serialized document instead.
                    if (CommandLine[1] == "/doc")
                    {
                        NewDocFlag = true;
                    }
                }                
            }

            InitializeComponent();
            // Double buffering reduces repaint flicker on the form surface; the tree itself is a
            // BufferedTreeView.
            this.DoubleBuffered = true;
        }
        
        private void Form1_Load(object sender, EventArgs e)
        {
            // The title suffix and the extra About item are added on every launch, at load time
            // rather than in the designer.
            this.Text += " - Trial Version";
            isTrial = true;
            ToolStripItemCollection T = aboutToolStripMenuItem2.DropDownItems;
            T.Add("Trial Limitations");
            // Insert(0, T[1]) places the item just added at index 1 at the head of the drop-down,
            // and the Click handler is then wired to whatever sits at T[0].
            T.Insert(0, T[1]);
            T[0].Click += new EventHandler(aboutToolStripMenuItem4_Click);

            // Loads an existing file FN, or the "/doc" document.
            if (File.Exists(FN) || NewDocFlag)
            {
                LoadFile(FN);                
            }
        }
        // Add node to TreeView
        TreeNode AddNode(TreeNode ParentTN, string Description, object Obj, int ImgIndex)
        {
            // The Tag carries the model object so later handlers can reach it from the node.
            // ImgIndex picks from imageList1, whose keys run from 0 (document) to 11 (cell). The
            // same index is used for the selected state so the icon does not change when the node
            // is selected.
            TreeNode NewTN = new TreeNode();
            NewTN.Tag = Obj;
            NewTN.Text = Description;
            NewTN.ImageIndex = ImgIndex;
            NewTN.SelectedImageIndex = ImgIndex;
            // A null parent gives a detached node; LoadFile adds the root to TreeView1 itself.
            if (ParentTN != null)
            {
                ParentTN.Nodes.Add(NewTN);
            }
            return NewTN;
        }
        // Process BasicSections
        TreeNode AddBasicSection(TreeNode ParentTN, string Description, object Obj, string NodeDescr)
        {
            // The list node always uses image 1; if Obj is not a BasicSectionList it gets no
            // children and no "(empty)" suffix.
            TreeNode TempTN = AddNode(ParentTN, Description, Obj, 1);
            if (Obj is BasicSectionList)
            {
                BasicSectionList BSL = (BasicSectionList)Obj;
                if (BSL.Count != 0)
                {
                    for (int i = 0; i < BSL.Count; i++)
                    {
                        // Children are named by position. For example, NodeDescr "Footnote" and a
                        // list of two give "Footnote 0" and "Footnote 1", each filled with its own
                        // paragraphs and tables.
                        TreeNode TempTN2 = AddNode(TempTN, NodeDescr + " " + i,
                                                   BSL[i], 2);
                        ProcessNodeList(TempTN2, BSL[i].Nodes);
                    }
                }
                else
                {
                    // An empty list still gets a node, labelled for example "Footnotes (empty)".
                    // DeleteNode adds the same suffix when the last entry is removed.
                    TempTN.Text += " (empty)";
                }
            }
            return TempTN;
        }
        // Process document nodes
        void ProcessNodeList(TreeNode ParentTN, NodeList NL)
        {
            // Only paragraphs and tables get nodes and other node types are passed over. j still
            // counts them, so a "Node j" label keeps the node's position in the list.
            for (int j = 0; j < NL.Count; j++)
            {
                if (NL[j].Type == NodeType.Paragraph)
                {
                    ProcessParagraph(ParentTN, (Paragraph)NL[j], j);
                }
                if (NL[j].Type == NodeType.Table)
                {
                    ProcessTable(ParentTN, (Table)NL[j], j);
                }
            }
        }
        // Process HF
        void ProcessHeaders(TreeNode ParentTN, string Description, BasicSection HF)
        {
            // A header or footer with no nodes gets no tree node, so Headers & Footers lists only
            // the parts that hold something.
            if (HF.Nodes.Count != 0)
            {
                TreeNode TempTN = AddNode(ParentTN, Description, HF, 2);
                ProcessNodeList(TempTN, HF.Nodes);
            }
        }
        // Process Tables
        void ProcessTable(TreeNode ParentTN, Table T, int j)
        {
            // Tables recurse: each cell's node list goes back through ProcessNodeList, so a table
            // inside a cell becomes a child of that cell's node.
            TreeNode TableTN = AddNode(ParentTN, "Node " + j + " - Table", T, 9);
            RowList RL = T.Rows;
            for (int i = 0; i < RL.Count; i++)
            {
                TreeNode TempTN = AddNode(TableTN, "Row " + i, RL[i], 10);
                CellList CL = RL[i].Cells;
                for (int k = 0; k < CL.Count; k++)
                {
                    TreeNode TempTN2 = AddNode(TempTN, "Cell " + k, CL[k], 11);
                    ProcessNodeList(TempTN2, CL[k].Nodes);
                }
            }
        }
        // Process Paragraphs
        void ProcessParagraph(TreeNode ParentTN, Paragraph P, int j)
        {
            // Node
            TreeNode TempTN = AddNode(ParentTN, "Node " + j + " - Paragraph", P, 3);
            // Textruns
            for (int i = 0; i < P.Textruns.Count; i++)
            {
                // Fields is read once per run, and the switch decides which object becomes the
                // Tag. Hyperlink, form-field, field, image and object nodes carry the Fields
                // member, not the Textrun. A run type with no case here gets no node.
                Textrun R = P.Textruns[i];
                Fields F = R.Fields;
                switch (R.Type)
                {
                    case TextrunType.Standart:
                        AddNode(TempTN, "Textrun " + i, R, 4);
                        break;
                    case TextrunType.LineBreak:
                        AddNode(TempTN, "Line Break " + i, R, 4);
                        break;
                    case TextrunType.PageBreak:
                        AddNode(TempTN, "Line Break " + i, R, 4);
                        break;
                    case TextrunType.Hyperlink:
                        AddNode(TempTN, "Hyperlink " + i, F.Hyperlink, 5);
                        break;
                    case TextrunType.FormField:
                        AddNode(TempTN, "Form Field " + i, F.FormField, 6);
                        break;
                    case TextrunType.Field:
                        AddNode(TempTN, "Field " + i, F.Field, 6);
                        break;
                    case TextrunType.Image:
                        AddNode(TempTN, "Image " + i, F.Image, 7);
                        break;
                    case TextrunType.EmbeddedObject:
                        AddNode(TempTN, "Object " + i, F.EmbeddedObject, 8);
                        break;
                }
            }
        }
        // Load document
        void LoadFile(string FN)
        {
            // The tree is cleared before the read. A failed read therefore leaves it empty, and
            // saveFileToolStripMenuItem_Click then refuses to save.
            TreeView1.Nodes.Clear();
            string FileName = "";
            StripStatusLabel1.Text = "Loading document...";
            // Refresh repaints the status strip now, because the read that follows runs on the UI
            // thread and blocks painting.
            statusStrip1.Refresh();
            if (!NewDocFlag)
            {
                // Doc is cleared so that a name matching no format reaches the Doc == null message
                // instead of showing the previous document.
                Doc = null;
                // Builds FileName from the characters after the last one with code 92, scanning
                // back from the end. If there is no such character, FileName is the whole path.
                for (int k = FN.Length - 1; k >= 0; k--)
                {
                    if (FN[k] == 92) break;
                    FileName = FN[k] + FileName;
                }
                // ".docx" is tested before ".doc" because ".doc" is contained in every ".docx"
                // name. The tests ignore case and match anywhere in the path. A name
                // matching none leaves Doc null and ends in the message below.
                if (FN.ToLower().Contains(".docx")) Doc = Document.ReadDOCX(FN);
                else
                {
                    if (FN.ToLower().Contains(".doc")) Doc = Document.ReadDOC(FN);
                    else
                    {
                        if (FN.ToLower().Contains(".rtf")) Doc = Document.ReadRTF(FN);
                    }
                }
            }
            else
            {
                // Reads a serialized Document from this fixed relative path into Doc. NewDocFlag
                // is then cleared, so the next load goes to disk.
                Tools.Read_ObjFromFile<Document>(@"DSO\document.dso", ref Doc);
                NewDocFlag = false;
                FileName = "Document from memory";
            }
            // Reached when no reader matched or a reader returned null. The method returns before
            // BeginUpdate, so no EndUpdate is owed.
            if (Doc == null)
            {
                TextRTB.Text = "Cannot read the file " + FN;
                StripStatusLabel1.Text = TextRTB.Text;
                return;
            }

            // BeginUpdate and EndUpdate bracket the whole build, so the tree repaints once rather
            // than once for every added node.
            TreeView1.BeginUpdate();
            TreeNode MainNode = AddNode(null, "Document - " + FileName, Doc, 0);
            TreeView1.Nodes.Add(MainNode);
            TextRTB.Text = "File " + FN + " was successfully readed";

            // Main Document
            TreeNode TempTN1 = AddNode(MainNode, "Main document", Doc.Sections, 1);
            // The Main document node carries Doc.Sections as its Tag; DeleteNode casts that Tag to
            // SectionList when a section is removed.
            for (int i = 0; i < Doc.Sections.Count; i++)
            {
                Section S = Doc.Sections[i];
                // Section
                TreeNode TempTN2 = AddNode(TempTN1, "Section " + i, S, 2);
                // Headers and footers
                if (S.HasHeadersOrFooters)
                {
                    // The Headers & Footers node carries the Section itself as its Tag.
                    // AfterSelect tells it apart from the section node by its text, and DeleteNode
                    // by its parent's Tag also being a Section.
                    TreeNode TempTN3 = AddNode(TempTN2, "Headers & Footers", S, 1);
                    ProcessHeaders(TempTN3, "Header - Odd page", S.Headers.OddPage);
                    ProcessHeaders(TempTN3, "Header - Even page", S.Headers.EvenPage);
                    ProcessHeaders(TempTN3, "Header - First page", S.Headers.FirstPage);
                    ProcessHeaders(TempTN3, "Footer - Odd page", S.Footers.OddPage);
                    ProcessHeaders(TempTN3, "Footer - Even page", S.Footers.EvenPage);
                    ProcessHeaders(TempTN3, "Footer - First page", S.Footers.FirstPage);
                }
                // Main text
                ProcessNodeList(TempTN2, S.Nodes);
            }

            // Notes
            AddBasicSection(MainNode, "Footnotes", Doc.Footnotes, "Footnote");
            AddBasicSection(MainNode, "Endnotes", Doc.Endnotes, "Endnote");
            AddBasicSection(MainNode, "Comments", Doc.Comments, "Comment");
            AddBasicSection(MainNode, "Textboxes", Doc.Textboxes, "Textbox");
            AddBasicSection(MainNode, "Header Textboxes", Doc.HeaderTextboxes, "Header Textbox");
            // SS must be set before any node is selected, because the Paragraph and Textrun views
            // index it.
            SS = Doc.StyleSheet;
            StripStatusLabel1.Text = "Document is loaded.";
            TreeView1.EndUpdate();

            // If an image view was showing, the text layout is restored: the three text boxes and
            // labels come back and PropsRTB returns to 450 by 260 at y 240.
            if (PictBox.Visible)
            {
                TextRTB.Visible = true;
                CharsRTB.Visible = true;
                HideNullProps.Visible = true;
                label1.Visible = true;
                label2.Visible = true;
                label3.Visible = true;
                PropsRTB.SetBounds(PropsRTB.Location.X, 240, 450, 260);
                PictBox.Visible = false;
                PropsRTB.Text = "";
                CharsRTB.Text = "";
            }
        }
        // Save document
        void SaveFile(string FN, int Format)
        {
            // Format is the 1-based FilterIndex of the save dialog, whose filters are listed in
            // the order DOCX, DOC, RTF, matching cases 1 to 3.
            StripStatusLabel1.Text = "Saving document...";
            statusStrip1.Refresh();
            switch (Format)
            {
                case 1:
                    Doc.WriteDOCX(FN);
                    break;
                case 2:
                    Doc.WriteDOC(FN);
                    break;
                case 3:
                    Doc.WriteRTF(FN);
                    break;
            }
            StripStatusLabel1.Text = "Document is saved.";
        }
        // Add new line to buffer
        void AppendLine(string EntireString)
        {
            // Every property line ends in "\r\n". The hide filter in AfterSelect depends on the
            // text having one property per line.
            Txt.Append(EntireString + "\r\n");
        }
        // Make hex string from textrun buffer
        string GetCharsText(string Text)
        {
            // Writes each UTF-16 code unit as upper-case hex: two digits below 0x100, four from
            // 0x100 up, each followed by a space. For example, "A" gives "41 " and U+03B1 gives
            // "03B1 ".
            string S = "";
            for (int i = 0; i < Text.Length; i++)
            {
                ushort ii = Text[i];
                if (ii < 0x10) S += "0" + Convert.ToString(ii, 16).ToUpper();
                else
                {
                    if (ii < 0x100) S += Convert.ToString(ii, 16).ToUpper();
                    else
                    {
                        // Values from 0x100 to 0xFFF have three hex digits, so a leading 0 pads
                        // them to four.
                        if (ii < 0x1000)
                            S += "0" + Convert.ToString(ii, 16).ToUpper();
                        else S += Convert.ToString(ii, 16).ToUpper();
                    }
                }
                S += " ";
                // (i + 1) % 16 breaks the line after characters 16, 32 and so on; AfterSelect
                // later trims the trailing space and break.
                if ((i + 1) % 16 == 0)
                    S += "\r\n";
            }
            return S;
        }
        // Draw border info
        void DrawBorderInfo(Border Br, string BrName)
        {
            // BrName is written without a line break so the value lands on the same line. A
            // missing border prints "None", which the hide filter removes.
            Txt.Append(BrName);
            if (!Br.Exists)
            {
                AppendLine("None"); return;
            }
            AppendLine(Br.Style + ",  Width - " + Br.Width + ",  Color - " + GetColorHex(Br.Color));
        }
        // Draw shading info
        void DrawShadingInfo(Shading Sh, int TabsCount)
        {
            // TabsCount picks one or two tabs so the label lines up with the lines around it; any
            // other value writes the values with no label.
            if (TabsCount == 1)
                Txt.Append("Shading Properties\t:  ");
            if (TabsCount == 2)
                Txt.Append("Shading Properties\t\t:  ");
            AppendLine(Sh.Style + ",  ForeColor - " + GetColorHex(Sh.ForeColor) + ",  BackColor - " + GetColorHex(Sh.BackColor));
        }
        // Draw TAB-stops info
        void DrawTabstopInfo(TabStops TS, int Index)
        {
            // Tab-stops are numbered from 1 in the output, so index 0 is shown as "Tab-stop 1".
            TabStop TempTS = TS[Index];
            AppendLine("Tab-stop " + (Index + 1) +
                       "\t\t:  Position - " + TempTS.Position + ",  Alignment - " +
                       TempTS.Alignment + ",  Leader - " + TempTS.Leader);
        }
        // Draw count
        void DrawCountWS(string S, int Count, int CountWS)
        {
            // Prints the plain count, then the with-subdocs count in parentheses; 12 and 15 give
            // "12\t(15)". The line ends in ")", so the hide filter never removes it.
            Txt.Append(S + " (with subdocs)\t:  " + Count + "\t(" + CountWS + ")\r\n");
        }
        // Draw Time and Date
        string DrawTimeDate(TimeDate TD)
        {
            // The stored year is counted from 1900 and Month from 1, hence Months[TD.Month - 1]. A
            // Year of 0 is shown as "Never".
            string[] Months = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
            if (TD.Year == 0) return "Never";
            return TD.Day + " " + Months[TD.Month - 1] + " " + (TD.Year + 1900) + ", " +
                            TD.Hours + ":" + TD.Mins;
        }
        // Add reference properties
        void AddRefProps(string RefType, BasicSectionList BSL, int RefIndex)
        {
            // Besides writing the property line, this puts the referenced note's text in TextRTB
            // in place of the run text. RefIndex must be a valid index into BSL.
            AppendLine("Has " + RefType + " with index\t:  " + RefIndex);
            TextRTB.Text = "<" + RefType + " text>\r\n" + BSL[RefIndex].SectionText;
        }

        // Convert color to HTML
        string GetColorHex(System.Drawing.Color Col)
        {
            // Named colors print their name. Other colors print their upper-case Name padded on
            // the left with zeros to six characters, so "ff00" becomes "00FF00"; "0" is returned
            // unchanged.
            if (Col.IsNamedColor)
            {
                return Col.Name;
            }
            else
            {
                string S = Col.Name.ToUpper();
                if (S == "0") return S;
                else return S.PadLeft(6, '0');
            }
        }
        // Convert boolz
        string GetBS(bool V)
        {
            // True is written as "TRUE" so it stands out. False stays "False", which is exactly
            // what the hide filter's ":  False" test matches.
            if (V) return V.ToString().ToUpper();
            else return V.ToString();
        }

        /// <summary>
        /// Rebuilds the right-hand panes for the selected node. Each Tag type has its own
        /// independent if block that writes TextRTB, CharsRTB, the status line and Txt. The common
        /// tail then trims CharsRTB, moves Txt into PropsRTB and, if HideNullProps is checked,
        /// filters the lines.
        /// </summary>
        void AfterSelect()
        {
            TreeNode N = TreeView1.SelectedNode;
            Txt = new StringBuilder();
            // With nothing selected, the panes keep their previous contents.
            if (N == null) return;

            // Moving from an image view to a node that is not an image restores the text layout.
            // An Image node keeps the picture layout, which its own block sets up again.
            if (PictBox.Visible & !(N.Tag is Image))
            {
                TextRTB.Visible = true;
                CharsRTB.Visible = true;
                HideNullProps.Visible = true;
                label1.Visible = true;
                label2.Visible = true;
                label3.Visible = true;
                PropsRTB.SetBounds(PropsRTB.Location.X, 240, 450, 260);
                PictBox.Visible = false;
            }

            // Cleared first so that node types with no hex text do not keep the previous node's
            // codes.
            CharsRTB.Text = "";
            // The node label starts the status line; the MakeStatusLine calls below append an
            // excerpt to it.
            StripStatusLabel1.Text = N.Text;
            
            // Document
            if (N.Tag is Document)
            {
                // The Document view puts only a placeholder in TextRTB; an excerpt of the full
                // text goes to the status line.
                Document D = (Document)N.Tag;
                DocProperties P = D.Properties;
                DocumentStatus DS = P.DocStatus;

                TextRTB.Text = "<Document>";
                MakeStatusLine(D.DocumentText);

                AppendLine("=====  DOCUMENT PROPERTIES  =================");
                AppendLine("Page width\t\t:  " + P.DocumentType);
                AppendLine("Page orientation\t\t:  " + P.ANSI_Encoding);
                AppendLine("Application version\t\t:  " + P.ApplicationVersion);
                AppendLine("Revision\t\t\t:  " + P.Revision);
                AppendLine("Default tab-stop interval\t:  " + P.DefTabStopInterval);
                // The default table style line is left out when the value is 4095.
                if (P.DefaultTableStyle != 4095)
                    AppendLine("Default table style\t\t:  " + P.DefaultTableStyle);
                AppendLine("Outline levels\t\t:  " + P.OutlineLevels);
                AppendLine("Space before hyphenate\t:  " + P.SpaceBeforeHyphenate);

                AppendLine("=====  STATISTICS  =============================");
                DrawCountWS("Count of pages", P.CountOfPages, P.CountOfPagesWithSubdocs);
                DrawCountWS("Count of pars", P.CountOfParagraphs, P.CountOfParsWithSubdocs);
                DrawCountWS("Count of lines", P.CountOfLines, P.CountOfLinesWithSubdocs);
                DrawCountWS("Count of words", P.CountOfWords, P.CountOfWordsWithSubdocs);
                DrawCountWS("Count of chars", P.CountOfChars, P.CountOfCharsWithSubdocs);

                AppendLine("=====  TIME  ===================================");
                AppendLine("Created\t\t\t:  " + DrawTimeDate(P.TimeCreated));
                AppendLine("Last saved\t\t:  " + DrawTimeDate(P.TimeRevised));
                AppendLine("Last printed\t\t:  " + DrawTimeDate(P.TimeLastPrinted));
                AppendLine("Total time edited, min\t:  " + P.TimeEdited);

                AppendLine("=====  VIEW  ===================================");
                AppendLine("View mode\t\t:  " + P.ViewMode);
                AppendLine("Zoom\t\t\t:  " + P.Zoom);
                AppendLine("Zoom type\t\t:  " + P.ZoomType);

                AppendLine("=====  FOOTNOTES  ============================");
                AppendLine("Footnotes numbering mode\t:  " + P.Notes.FootnotesNumbering);
                AppendLine("Footnotes number style\t:  " + P.Notes.FootnotesNumberFormat);
                AppendLine("Footnotes positioning\t:  " + P.Notes.FootnotesPlacement);
                AppendLine("Footnotes start value\t:  " + P.Notes.FootnotesStartValue);
                AppendLine("=====  ENDNOTES  =============================");
                AppendLine("Endnotes numbering mode\t:  " + P.Notes.EndnotesNumbering);
                AppendLine("Endnotes number style\t:  " + P.Notes.EndnotesNumberFormat);
                AppendLine("Endnotes positioning\t:  " + P.Notes.EndnotesPlacement);
                AppendLine("Endnotes start value\t:  " + P.Notes.EndnotesStartValue);

                AppendLine("=====  OTHER  ================================");
                AppendLine("Comments editing is locked\t\t:  " + GetBS(DS.CommentsLocked));
                AppendLine("Different headers for even & odd pages\t:  " + GetBS(DS.DifferentHeaders));
                AppendLine("Is mail merge main document\t\t:  " + GetBS(DS.isMailMergeMainDocument));
                AppendLine("Is mail merge label document\t\t:  " + GetBS(DS.isMailMergeLabelDocument));
                AppendLine("Mirror margings\t\t\t:  " + GetBS(DS.MirrorMargins));
                AppendLine("Protection from editing is enabled\t:  " + GetBS(DS.ProtectionEnabled));
                AppendLine("Show revision markup\t\t:  " + GetBS(DS.ShowRevisionMarkup));
                AppendLine("Disable macos\t\t\t:  " + GetBS(DS.VirusLoadSafe));
                AppendLine("Word 97 compatibilty\t\t:  " + GetBS(DS.Word97Compatibility));
            }

            // Section and headers
            if (N.Tag is Section)
            { 
                // The same Tag serves both the section node and its Headers & Footers node, so
                // these style objects are read in both cases but only the section view uses them.
                Section S = (Section)N.Tag;
                SectionStyle SS = S.Style;
                PageSettings PS = SS.PageSettings;
                Borders PB = PS.Borders;
                Columns C = SS.Columns;
                LineNumbering LN = SS.LineNumbering;
                PageMargins PM = PS.Margins;
                
                // Headers and Footers
                if (N.Text == "Headers & Footers")
                {
                    // Each flag is true when that header or footer part holds any nodes.
                    AppendLine("Has header for odd pages\t:  " + GetBS(S.Headers.OddPage.Nodes.Count != 0));
                    AppendLine("Has header for even pages\t:  " + GetBS(S.Headers.EvenPage.Nodes.Count != 0));
                    AppendLine("Has header for first page\t:  " + GetBS(S.Headers.FirstPage.Nodes.Count != 0));
                    AppendLine("Has footer for odd pages\t:  " + GetBS(S.Footers.OddPage.Nodes.Count != 0));
                    AppendLine("Has footer for even pages\t:  " + GetBS(S.Footers.EvenPage.Nodes.Count != 0));
                    AppendLine("Has footer for first page\t:  " + GetBS(S.Footers.FirstPage.Nodes.Count != 0));
                    AppendLine("Different for even/odd pages\t:  " + GetBS(S.Headers.DifferentEvenOdd));
                    AppendLine("Different header for first page\t:  " + GetBS(S.Headers.DifferentFirstPage));

                    // This branch writes PropsRTB and returns by itself, skipping the common tail,
                    // so the hide filter never applies to it.
                    PropsRTB.Text = Txt.ToString();
                    TextRTB.Text = "<Headers and footers of this section>";
                    return;
                }
                
                TextRTB.Text = "<Section>";
                MakeStatusLine(S.SectionText);

                AppendLine("=====  PAGE SETTINGS  ========================");
                AppendLine("Page orientation\t\t:  " + PS.Orientation);
                AppendLine("Page layout\t\t:  " + PS.PageLayout);
                AppendLine("Alignment\t\t\t:  " + PS.Alignment);
                AppendLine("Page height\t\t:  " + PS.PageHeight);
                AppendLine("Page width\t\t:  " + PS.PageWidth);
                
                AppendLine("=====  MARGINS  ==============================");
                AppendLine("Top margin\t\t:  " + PM.Top);
                AppendLine("Bottom margin\t\t:  " + PM.Bottom);
                AppendLine("Left margin\t\t:  " + PM.Left);
                AppendLine("Right margin\t\t:  " + PM.Right);
                AppendLine("Gutter margin\t\t:  " + PM.Gutter);
                AppendLine("Header distance from top\t:  " + PM.Header);
                AppendLine("Footer distance from bottom\t:  " + PM.Footer);

                AppendLine("=====  PAGE & LINE  NUMBERING  ================");
                AppendLine("Page numbering format\t:  " + PS.Numbering.NumbersFormat);
                AppendLine("Page numbers start value\t:  " + PS.Numbering.NumbersStart);
                AppendLine("Page numbers restart\t:  " + PS.Numbering.NumberRestart);
                AppendLine("Line numbering mode\t:  " + LN.NumberingMode);
                AppendLine("Line numbers start value\t:  " + LN.StartValue);
                AppendLine("Line numbers distance\t:  " + LN.NumberDistance);
                AppendLine("Space betw. numbers & text\t:  " + LN.TextDistance);

                // Borders
                AppendLine("=====  BORDERS  ==============================");
                AppendLine("Has borders\t\t:  " + PB.HasBorders);
                // Border details are listed only when HasBorders is true.
                if (PB.HasBorders)
                {
                    AppendLine("Border style\t\t:  " + PS.BordersStyle.ApplyTo);
                    DrawBorderInfo(PB.Top, "Top border\t\t:  ");
                    DrawBorderInfo(PB.Bottom, "Bottom border\t\t:  ");
                    DrawBorderInfo(PB.Left, "Left border\t\t:  ");
                    DrawBorderInfo(PB.Right, "Right border\t\t:  ");
                }

                // Columns
                AppendLine("=====  COLUMNS  ==============================");
                AppendLine("Columns count\t\t:  " + C.ColumnsCount);
                // Column details appear only for more than one column. Evenly spaced columns
                // report one spacing; otherwise every width and every spacing is listed in order,
                // separated by three spaces.
                if (C.ColumnsCount > 1)
                {
                    AppendLine("Evenly spaced\t\t:  " + C.EvenlySpaced);
                    if (C.EvenlySpaced)
                    {
                        AppendLine("Columns width\t\t:  Auto");
                        AppendLine("Spacing between colimns\t:  " + C.Spacing_if_Equal);
                    }
                    else
                    {
                        Txt.Append("Columns widths\t\t:  ");
                        for (int j = 0; j < C.Widths.Length; j++)
                            Txt.Append(C.Widths[j] + "   ");
                        Txt.Append("\r\n");
                        Txt.Append("Spacings between colimns\t:  ");
                        for (int j = 0; j < C.Spacings.Length; j++)
                            Txt.Append(C.Spacings[j] + "   ");
                        Txt.Append("\r\n");
                    }
                    AppendLine("Lines between colimns\t:  " + C.LinesBetween);
                }

                // Footnotes
                AppendLine("=====  FOOTNOTES  ============================");
                AppendLine("Footnotes numbering mode\t:  " + SS.FootnoteStyle.Numbering);
                AppendLine("Footnotes number style\t:  " + SS.FootnoteStyle.NumbersStyle);
                AppendLine("Footnotes positioning\t:  " + SS.FootnoteStyle.Positioning);
                AppendLine("Footnotes numbers offset\t:  " + SS.FootnoteStyle.NumbersOffset);
                // Endnotes
                AppendLine("=====  ENDNOTES  =============================");
                AppendLine("Endnotes numbering mode\t:  " + SS.EndnoteStyle.Numbering);
                AppendLine("Endnotes number style\t:  " + SS.EndnoteStyle.NumbersStyle);
                AppendLine("Endnotes positioning\t:  " + SS.EndnoteStyle.Positioning);
                AppendLine("Endnotes numbers offset\t:  " + SS.EndnoteStyle.NumbersOffset);

                // Other
                AppendLine("=====  OTHER  ================================");
                AppendLine("Paper source\t\t:  " + SS.PaperSource);
                AppendLine("First page paper source\t:  " + SS.PaperSourceFP);
                AppendLine("Different title page\t\t:  " + SS.TitlePage);
                AppendLine("Text flow\t\t\t:  " + SS.TextFlow);
                AppendLine("Kind of section break\t:  " + SS.SectionBreak);
                AppendLine("Protection from edit\t\t:  " + SS.Protected);
            }

            // Paragraph
            if (N.Tag is Paragraph)
            {
                Paragraph P = (Paragraph)N.Tag;
                ParagraphStyle PS = P.Style;
                Borders PB = PS.Borders;
                Indents I = PS.Indents;
                Spacings Sp = PS.Spacings;
                LineSpace LS = Sp.LineSpacing;
                ListStyle LS2 = PS.List;
                TabStops TS = PS.TabStops;

                TextRTB.Text = P.Text;
                CharsRTB.Text = GetCharsText(P.Text);
                MakeStatusLine(P.Text);

                // The table lines appear only for paragraphs that sit inside a table.
                if (PS.isInTable)
                {
                    AppendLine("Paragraph is in table\t:  " + PS.isInTable);
                    AppendLine("Paragraph table level\t:  " + PS.TableLevel);
                }
                if (P.Has_Images) AppendLine("Paragraph has images\t:  True");
                if (P.Has_EmbeddedObjects) AppendLine("Paragraph has objects\t:  True");
                if (P.Has_FormFields) AppendLine("Paragraph has form-fields\t:  True");
                if (P.Has_Hyperlinks) AppendLine("Paragraph has hyperlinks\t:  True");
                if (P.Has_RevisedText) AppendLine("Paragraph has revised text\t:  True");
                AppendLine("Paragraph style index\t:  " + PS.StyleIndex);
                // SS is indexed by the paragraph's style index, and the name line is skipped when
                // the style has no name.
                if (SS[PS.StyleIndex].StyleName != "")
                    AppendLine("Paragraph style name\t:  " + SS[PS.StyleIndex].StyleName);

                AppendLine("=====  INDENTS  ==============================");
                AppendLine("Alignment\t\t\t:  " + PS.Alignment);
                AppendLine("Left indent\t\t:  " + I.Left);
                AppendLine("Right indent\t\t:  " + I.Right);
                AppendLine("First line indent\t\t:  " + I.FirstLine);

                AppendLine("=====  SPACINGS  =============================");
                // The label is written without a line break, and the matching LineSpacingType case
                // below completes the line.
                Txt.Append("Line spacing\t\t:  ");
                if (LS.Type == LineSpacingType.Exactly)
                    AppendLine("Exactly " + LS.Spacing + " pts");
                if (LS.Type == LineSpacingType.AtLeast)
                    AppendLine("At least " + LS.Spacing + " pts");
                if (LS.Type == LineSpacingType.MultipleLines)
                    AppendLine("Exactly " + LS.Spacing + " lines");
                AppendLine("Spacing before paragraph\t:  " + Sp.SpacingBefore);
                AppendLine("Spacing after paragraph\t:  " + Sp.SpacingAfter);
                AppendLine("Auto-spacing before\t\t:  " + Sp.AutoSpacingBefore);
                AppendLine("Auto-spacing after\t\t:  " + Sp.AutoSpacingAfter);
                AppendLine("Contextual spacing\t\t:  " + Sp.ContextualSpacing);

                AppendLine("=====  BORDERS  =============================");
                AppendLine("Has borders\t\t:  " + PB.HasBorders);
                if (PB.HasBorders)
                {
                    DrawBorderInfo(PB.Top, "Top border\t\t:  ");
                    DrawBorderInfo(PB.Bottom, "Bottom border\t\t:  ");
                    DrawBorderInfo(PB.Left, "Left border\t\t:  ");
                    DrawBorderInfo(PB.Right, "Right border\t\t:  ");
                }
                // The between-paragraphs border is checked on its own, outside the HasBorders
                // test, so it can be listed even when the four outer borders are not.
                if (PS.Borders.Between.Exists)
                    AppendLine("Border between paragraphs\t:  " + PS.Borders.Between.Style);
                
                AppendLine("=====  TAB-STOPS  ===========================");
                // An empty tab-stop list prints "None", which the hide filter removes along with
                // its header.
                if (TS.Count == 0) AppendLine("Tab-stops\t\t\t:  None");
                else
                {
                    for (int i = 0; i < TS.Count; i++)
                    {
                        DrawTabstopInfo(TS, i);
                    }
                }

                AppendLine("=====  LIST PROPERTIES  =====================");
                AppendLine("Paragraph is in list\t\t:  " + LS2.isInList);
                if (LS2.isInList)
                {
                    AppendLine("List level\t\t\t:  " + LS2.Level);
                    AppendLine("Bulleted list\t\t:  " + LS2.Style.isBulleted);
                    AppendLine("Numbering style\t\t:  " + LS2.Style.NumberStyle);
                    AppendLine("Numbering start at\t\t:  " + LS2.Style.StartAt);
                    AppendLine("Following char\t\t:  " + LS2.Style.FollowingChar);
                }

                AppendLine("=====  OTHER  ===============================");
                AppendLine("Outline level\t\t:  " + PS.OutlineLevel);
                // Shading details are printed only when HasShading is true, with a two-tab label.
                AppendLine("Has shading\t\t:  " + PS.Shading.HasShading);
                if (PS.Shading.HasShading) DrawShadingInfo(PS.Shading, 2);
                AppendLine("Auto-hyphenation\t\t:  " + PS.AutoHyphenation);
                AppendLine("Keep paragraph intact\t:  " + PS.KeepOnSinglePage);
                AppendLine("Keep with next paragraph\t:  " + PS.KeepFollowingPar);
                AppendLine("No line numbers\t\t:  " + PS.NoLineNumbers);
                AppendLine("Page-break before this par\t:  " + PS.PageBreakBefore);
                AppendLine("Right-to-left layout\t\t:  " + PS.RightToLeft);
                AppendLine("Widow control enabled\t:  " + PS.WidowControl);
            }

            // Textrun
            if (N.Tag is Textrun)
            {
                Textrun R = (Textrun)N.Tag;
                TextStyle TS = R.Style;
                Fields F = R.Fields;
                References Ref = R.References;
                FontStyle FS = TS.FontStyle;

                TextRTB.Text = R.Text;
                CharsRTB.Text = GetCharsText(R.Text);
                MakeStatusLine(R.Text);

                // Only standard and break runs carry the Textrun itself as their Tag, so only
                // those reach this block.
                AppendLine("Textrun type\t\t:  " + R.Type);
                AppendLine("Style index\t\t:  " + TS.StyleIndex);
                // Style name lookup works as for paragraphs: SS is indexed by the run's style
                // index, and an unnamed style is skipped.
                if (SS[TS.StyleIndex].StyleName != "")
                    AppendLine("Style name\t\t:  " + SS[TS.StyleIndex].StyleName);

                // A run can point to a footnote, endnote or comment through Ref.Index. Each match
                // also replaces TextRTB with the note's text, so when several match, the last one
                // is what is shown.
                if (Ref.HasFootnote)
                    AddRefProps("Footnote", Doc.Footnotes, Ref.Index);
                if (Ref.HasEndnote)
                    AddRefProps("Endnote", Doc.Endnotes, Ref.Index);
                if (Ref.HasComment)
                    AddRefProps("Comment", Doc.Comments, Ref.Index);

                if (Ref.IsFootnote) AppendLine("Is footnote mark\t\t:  " + true);
                if (Ref.IsEndnote) AppendLine("Is endnote mark\t\t:  " + true);
                if (Ref.IsComment) AppendLine("Is comment mark\t\t:  " + true);

                if (TS.isRevisionDeleted) AppendLine("Deleted revision mark text\t:  " + true);
                if (TS.isRevisionInserted) AppendLine("Inserted revision mark text\t:  " + true);


                AppendLine("=====  FONT and COLOR  ================");
                AppendLine("Font\t\t\t:  " + TS.FontName);
                AppendLine("Font size\t\t\t:  " + TS.FontSize);
                AppendLine("Text color\t\t\t:  " + GetColorHex(TS.TextColor));
                AppendLine("Back color\t\t:  " + GetColorHex(TS.BackColor));
                AppendLine("Highlight color\t\t:  " + GetColorHex(TS.HighlightColor));
                AppendLine("Text effect\t\t:  " + FS.TextEffect);

                AppendLine("=====  FONT STYLE  ====================");
                AppendLine("Bold\t\t\t:  " + GetBS(FS.Bold));
                AppendLine("Italic\t\t\t:  " + GetBS(FS.Italic));
                AppendLine("Underlined\t\t:  " + GetBS(FS.Underlined));
                if (FS.Underlined)
                {
                    AppendLine("Underlined style\t\t:  " + FS.UnderlineStyle);
                    AppendLine("Underline color\t\t:  " + GetColorHex(FS.UnderlineColor));                
                }
                AppendLine("All capitals\t\t:  " + GetBS(FS.AllCaps));
                AppendLine("Small capitals\t\t:  " + GetBS(FS.SmallCaps));
                AppendLine("Strikethrough\t\t:  " + GetBS(FS.StrikeThrough));
                AppendLine("Double-strike\t\t:  " + GetBS(FS.DoubleStrike));
                AppendLine("Emboss\t\t\t:  " + GetBS(FS.Emboss));
                AppendLine("Hidden\t\t\t:  " + GetBS(FS.Hidden));
                AppendLine("Imprint\t\t\t:  " + GetBS(FS.Imprint));
                AppendLine("Outlined\t\t\t:  " + GetBS(FS.Outlined));
                AppendLine("Shadowed\t\t:  " + GetBS(FS.Shadow));
                AppendLine("Sub-script\t\t\t:  " + GetBS(FS.Subscript));
                AppendLine("Super-scrips\t\t:  " + GetBS(FS.Superscript));
                AppendLine("Hidden in web-mode\t:  " + GetBS(FS.WebHidden));

                AppendLine("=====  OTHER   ========================");
                // The label is written first; DrawBorderInfo gets an empty name so its output
                // follows on the same line.
                Txt.Append("Borders\t\t\t:  ");
                if (!TS.Borders.Exists) AppendLine("None");
                else DrawBorderInfo(TS.Borders, "");
                AppendLine("Extra space\t\t:  " + TS.ExtraSpace);
                AppendLine("Horizintal scale\t\t:  " + TS.HorizintalScale);
                AppendLine("Kerning threshold\t\t:  " + TS.KerningThreshold);
                AppendLine("Language ID\t\t:  " + TS.Language);
                AppendLine("Right-to-left\t\t:  " + TS.RightToLeft);
                AppendLine("Vertical position\t\t:  " + TS.VerticalPosition);
            }

            // Table
            if (N.Tag is Table)
            {
                Table T = (Table)N.Tag;
                TableStyle TS = T.Style;

                // The table text follows a "<Table>" header and a blank line; rows below do the
                // same with "<Row>".
                TextRTB.Text = "<Table>\r\n\r\n" + T.TableText;
                MakeStatusLine(T.TableText);

                AppendLine("Table depth\t:  " + T.Depth);
                AppendLine("Table alignment\t:  " + TS.Alignment);
                AppendLine("Auto fit\t\t:  " + TS.AutoFit);
                // Preferred width shows its value and unit unless the type is Auto.
                if (TS.PreferWidth.Type != WidthType.Auto)
                    AppendLine("Preferred width\t:  " + TS.PreferWidth.Width + " " + TS.PreferWidth.Type);
                else AppendLine("Preferred width\t:  Auto");
                AppendLine("Avoid page break\t:  " + TS.AvoidPageBreak);
                AppendLine("Right-to-left layout\t:  " + TS.RightToLeft);
            }
            if (N.Tag is Row)
            {
                Row R = (Row)N.Tag;
                Docs.Word.RowStyle RS = R.Style;

                TextRTB.Text = "<Row>\r\n\r\n" + R.RowText;
                MakeStatusLine(R.RowText);

                AppendLine("Row height\t:  " + RS.Height);
                // The width is printed divided by 20 as a float, so a stored 9000 prints as 450.
                AppendLine("Total width of row\t:  " + (RS.Width / 20f));
                if (RS.WidthBefore.Type != WidthType.Auto)
                    AppendLine("Leading indent\t:  " + RS.WidthBefore.Width + " " + RS.WidthBefore.Type);
                else AppendLine("Leading indent\t:  Auto");
                if (RS.WidthAfter.Type != WidthType.Auto)
                    AppendLine("Trailing indent\t:  " + RS.WidthAfter.Width + " " + RS.WidthAfter.Type);
                else AppendLine("Trailing indent\t:  Auto\r\n");
                
                AppendLine("It is a header row\t:  " + RS.isHeader);
                AppendLine("Avoid page breaks\t:  " + RS.CannotSplit);

                AppendLine("=====  BORDERS  =======================");
                // Row and cell borders are always listed, and missing ones show as "None".
                DrawBorderInfo(RS.Borders.Top, "Top border\t:  ");
                DrawBorderInfo(RS.Borders.Bottom, "Bottom border\t:  ");
                DrawBorderInfo(RS.Borders.Left, "Left border\t:  ");
                DrawBorderInfo(RS.Borders.Right, "Right border\t:  ");
            }
            if (N.Tag is Cell)
            {
                Cell C = (Cell)N.Tag;
                CellStyle CS = C.Style;

                // The cell's text pane is built from its paragraphs, one per line.
                TextRTB.Text = "";
                MakeStatusLine(C.CellText);
                ParagraphList PL = C.Nodes.GetParagraphs();
                for (int i = 0; i < PL.Count; i++)
                {
                    TextRTB.Text += PL[i].Text + "\r\n";
                }

                AppendLine("Cell is empty\t:  " + CS.isEmpty);
                AppendLine("Width\t\t:  " + CS.Width.Width + "  " + CS.Width.Type);
                AppendLine("Position\t\t:  " + CS.PosX);
                AppendLine("Has shading\t:  " + CS.Shading.HasShading);
                // Cell shading uses the one-tab label.
                if (CS.Shading.HasShading) DrawShadingInfo(CS.Shading, 1);

                AppendLine("=====  BORDERS  =======================");
                DrawBorderInfo(CS.Borders.Top, "Top border\t:  ");
                DrawBorderInfo(CS.Borders.Bottom, "Bottom border\t:  ");
                DrawBorderInfo(CS.Borders.Left, "Left border\t:  ");
                DrawBorderInfo(CS.Borders.Right, "Right border\t:  ");
            }

            // Image
            if (N.Tag is Image)
            {
                // An image switches to the picture layout. The text panes and labels hide,
                // PropsRTB shrinks to a 50-pixel strip at y 450, and PictBox takes the area above
                // it.
                TextRTB.Visible = false;
                CharsRTB.Visible = false;
                HideNullProps.Visible = false;
                label1.Visible = false;
                label2.Visible = false;
                label3.Visible = false;
                PropsRTB.SetBounds(PropsRTB.Location.X, 450, 450, 50);
                PictBox.Visible = true;

                Image IM = (Image)N.Tag;
                PictBox.Image = IM.Bitmap;

                // A null Bitmap falls back to the Metafile.
                if (IM.Bitmap == null) PictBox.Image = IM.Metafile;
                System.Drawing.Size S1 = PictBox.Image.Size;
                System.Drawing.Size S2 = PictBox.Size;
                System.Drawing.Size S3 = PictBox.Size;                
                // Fits the image into the box while keeping its aspect ratio: M is the larger of
                // the height and width ratios. A 900 by 600 image in the 450 by 400 box gives M1
                // 1.5, M2 2 and M 2, so it is redrawn at 450 by 300. An image that already fits
                // gives M of at most 1, S3 stays equal to the box size, and the picture is centred
                // at its own size.
                float M1 = (float)S1.Height / S2.Height;
                float M2 = (float)S1.Width / S2.Width;
                float M = (M1 > M2) ? M1 : M2;
                if (M > 1f)
                    S3 = new System.Drawing.Size((int)(S1.Width / M), (int)(S1.Height / M));
                if (!S3.Equals(S2))
                    PictBox.Image = new System.Drawing.Bitmap(PictBox.Image, S3);
                PictBox.SizeMode = PictureBoxSizeMode.CenterImage;

                // F2 prints width and height with two decimals.
                AppendLine("Width\t\t:  " + IM.Width.ToString("F2"));
                AppendLine("Height\t\t:  " + IM.Height.ToString("F2"));
                AppendLine("Image type\t:  " + IM.ImageType);
            }

            // Form Field
            if (N.Tag is FormField)
            {
                FormField FF = (FormField)N.Tag;
                // A form field shows the combined text of its textruns.
                TextRTB.Text = FF.Textruns.Text;
                MakeStatusLine(FF.Textruns.Text);
                AppendLine("Type of form field\t\t:  " + FF.Type);
                AppendLine("Name of form field\t\t:  " + FF.Name);
                // Label, help and status texts are shown only when they are neither null nor
                // empty.
                if (FF.Label != null)
                {
                    if (FF.Label != "") AppendLine("Label of form field\t\t:  " + FF.Label);
                }
                if (FF.HelpText != null)
                {
                    if (FF.HelpText != "") AppendLine("Help text\t\t\t:  " + FF.HelpText);
                }
                if (FF.StatusText != null)
                {
                    if (FF.StatusText != "") AppendLine("Status bar text\t\t:  " + FF.StatusText);
                }
                AppendLine("Recalculate after edit\t:  " + FF.Recalculate);
                AppendLine("Is this form field is protected\t:  " + FF.Protected);

                // Checkbox and drop-down fields replace the text pane with their first textrun's
                // text, so their Textruns must hold at least one item.
                switch (FF.Type)
                {
                    case FormFieldType.TextBox:
                        AppendLine("==== TEXT BOX ===========================");
                        AppendLine("Maximal length of text\t:  " + FF.TextBox.MaxLength);
                        AppendLine("Default text\t\t:  " + FF.TextBox.DefaultText);
                        AppendLine("Type of input data\t\t:  " + FF.TextBox.Type);
                        break;
                    case FormFieldType.CheckBox:
                        TextRTB.Text = FF.Textruns[0].Text;
                        FF_CheckBox CB = FF.CheckBox;
                        AppendLine("==== CHECK BOX ==========================");
                        AppendLine("Current state\t\t:  " + CB.Checked);
                        AppendLine("Default state\t\t:  " + CB.DefaultState);
                        if (CB.AutoSize) AppendLine("Size of check-box\t\t:  Auto");
                        else AppendLine("Size of check-box\t\t:  " + CB.Size + " half-points");
                        break;
                    case FormFieldType.DropDown:
                        TextRTB.Text = FF.Textruns[0].Text;
                        FF_DropDown DD = FF.DropDown;
                        AppendLine("==== DROP-DOWN LIST ====================");
                        AppendLine("Current item index\t\t:  " + DD.CurrentItemIndex);
                        AppendLine("Default item index\t\t:  " + DD.DefaultItemIndex);
                        // Each drop-down entry gets its own line, numbered from 0.
                        for (int i = 0; i < DD.DropList.Count; i++)
                            AppendLine("Item " + i + "\t\t\t:  " + DD.DropList[i]);
                        break;
                }
            }

            // Field
            if (N.Tag is CommonField)
            {
                CommonField CF = (CommonField)N.Tag;
                TextRTB.Text = CF.Textruns.Text;
                MakeStatusLine(CF.Textruns.Text);
                AppendLine("Field type\t\t:  " + CF.Type);
                AppendLine("Field content\t:  \"" + CF.Instruction + "\"");
            }

            // Hyperlink
            if (N.Tag is Hyperlink)
            {
                Hyperlink HL = (Hyperlink)N.Tag;
                TextRTB.Text = HL.Link + "\r\n\r\n" + HL.Textruns.Text;
                // The status excerpt shows the link target, not the displayed text.
                MakeStatusLine(HL.Link);
                AppendLine("Hypelink type\t:  " + HL.Type);
            }

            // Object
            if (N.Tag is EmbeddedObject)
            {
                EmbeddedObject EO = (EmbeddedObject)N.Tag;
                TextRTB.Text = "<Embedded Object>";
                MakeStatusLine("<Embedded Object>");
                // An object with an image shows its bitmap in PictBox without the scaling used for
                // Image nodes, and hides only TextRTB.
                if (EO.Image != null)
                {
                    TextRTB.Visible = false;
                    PictBox.Visible = true;
                    PictBox.Image = EO.Image.Bitmap;
                    // The status line then carries both the "<Embedded Object>" excerpt and the
                    // image type.
                    MakeStatusLine(EO.Image.ImageType.ToString());
                }

                if (EO.ObjectClass != null)
                    AppendLine("Object class\t:  " + EO.ObjectClass);
                AppendLine("Height\t\t:  " + EO.ObjectType);
            }

            // Note, comment
            if (N.Tag is BasicSection & !(N.Tag is Section))
            {
                // Covers notes, comments, textboxes and header or footer parts; Section is
                // excluded because it has its own block above. CommentProperties are printed only
                // when present.
                BasicSection BSS = (BasicSection)N.Tag;
                TextRTB.Text = BSS.SectionText;
                MakeStatusLine(BSS.SectionText);
                CommentProperties CP = BSS.CommentProperties;
                if (CP != null)
                {
                    AppendLine("Author name\t:  " + CP.AuthorName);
                    AppendLine("Initials\t\t:  " + CP.Initials);
                    AppendLine("Date & Time\t:  " + CP.DateTime);
                }
            }
            
            // Section list
            if (N.Tag is SectionList)
            {
                // The Main document node shows the text of all sections run together.
                TextRTB.Text = "";
                SectionList SL = (SectionList)N.Tag;
                for (int i = 0; i < SL.Count; i++)
                {
                    TextRTB.Text += SL[i].SectionText;
                }
            }
            
            // Other
            if (N.Tag is BasicSectionList)
            {
                // Note and comment lists show only their label in angle brackets.
                TextRTB.Text = "<" + N.Text + ">";
            }

            // Trim removes the trailing space and line break left by GetCharsText.
            CharsRTB.Text = CharsRTB.Text.Trim();
            PropsRTB.Text = Txt.ToString();
            if (HideNullProps.Checked)
            {
                // PropsRTB.Text is read back rather than Txt. A RichTextBox on Windows returns its
                // line breaks as a bare "\n", Mono's as they were set, so "\r\n" is folded to "\n".
                // Splitting on '\n' then leaves no stray '\r' at the line ends, and the EndsWith
                // tests below can match exactly.
                string[] Lines = PropsRTB.Text.Replace("\r\n", "\n").Split('\n');                
                // Blanks every line whose value is exactly False, None, 0 or Undefined. ":  0"
                // needs the colon and two spaces directly before the 0, so values such as ":  10"
                // or ":  20" survive.
                for (int i = 0; i < Lines.Length; i++)
                {
                    if (Lines[i].EndsWith(":  False") | Lines[i].EndsWith(":  None") | Lines[i].EndsWith(":  0") | Lines[i].EndsWith(":  Undefined"))
                    {
                        Lines[i] = "";
                    }
                }
                List<string> SL = new List<string>(Lines);
                // Blank lines, including those just cleared, are dropped before the headers are
                // checked.
                SL.RemoveAll(delegate(string item) { return (item == ""); });
                // A "=====" header followed directly by another header, or left as the last line,
                // has lost all its lines and is blanked. For example, with TAB-STOPS followed only
                // by "Tab-stops :  None", the None line goes, TAB-STOPS then sits right before
                // LIST PROPERTIES, and it is removed too.
                for (int i = 0; i < SL.Count; i++)
                {
                    if (i == SL.Count - 1)
                    {
                        if (SL[i].Contains("=====")) SL[i] = "";
                    }
                    else
                    {
                        if (SL[i].Contains("=====") & SL[i + 1].Contains("=====")) SL[i] = "";
                    }
                }
                // The remaining lines are written back one per line with "\r\n", skipping the
                // headers blanked above.
                PropsRTB.Text = "";
                for (int i = 0; i < SL.Count; i++)
                    if (SL[i] != "") PropsRTB.Text += SL[i] + "\r\n";                
            }
        }

        // Select node of TreeView
        private void TV_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Every selection change rebuilds the panes, including the one a right-click makes in
            // TreeView1_MouseUp.
            AfterSelect();
        }
        // Load file
        private void openFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A successful pick goes straight to LoadFile, where a test on the path picks the
            // reader. A path containing none of .docx, .doc or .rtf ends in the cannot-read
            // message.
            OpenFileDialog OpenFD = new OpenFileDialog();
            OpenFD.Filter = "All supported files (*.doc, *.docx, *.rtf, *.html)|*.docx; *.doc; *.rtf; *.html; *.htm|" +
                            "MS Word 2007+ files (*.docx)|*.docx|MS Word 1997-2003 files (*.doc)|*.doc|Rich Text Format files (*.rtf)|*.rtf|HTML files (*.html, *.htm)|*.html; *.htm|All Files (*.*)|*.*";
            // FilterIndex is 1-based, so 1 selects the first filter, "All supported files".
            OpenFD.FilterIndex = 1;
            OpenFD.RestoreDirectory = true;
            if (OpenFD.ShowDialog() == DialogResult.OK)
            {
                LoadFile(OpenFD.FileName);
            }
        }
        // Save file
        private void saveFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // An empty tree means either no document was loaded or the last load failed.
            if (TreeView1.Nodes.Count == 0)
            {
                MessageBox.Show("There's no document to save.", "Error"); return;
            }
            SaveFileDialog SaveFD = new SaveFileDialog();
            SaveFD.DefaultExt = "docx";
            SaveFD.InitialDirectory = "";
            SaveFD.Filter = "MS Word 2007+ (*.docx)|*.docx|MS Word 1997-2003 (*.doc)|*.doc|Rich Text Format (*.rtf)|*.rtf";
            if (SaveFD.ShowDialog() == DialogResult.OK)
            {
                // FilterIndex picks the writer in SaveFile, and the chosen file name is passed as
                // it is.
                SaveFile(SaveFD.FileName, SaveFD.FilterIndex);
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Environment.Exit ends the process at once with code 0, rather than closing the form
            // in the usual way.
            Environment.Exit(0);
        }

        private void aboutToolStripMenuItem3_Click(object sender, EventArgs e)
        {
            // The about box is shown modally.
            AboutBox1 AB = new AboutBox1();
            AB.ShowDialog();
        }

        private void aboutToolStripMenuItem4_Click(object sender, EventArgs e)
        {
            MessageBox.Show(
"Trial version of Document Tree Viewer is powered by a trial version of the component " +
"that comes along in a package. It has next restrictions:\r\n" +
"1. The informational message about using a trial version of component is inserted in the beginning of processed document.\r\n" +
"2. Different symbols are intentionally placed in text at random locations to limit potentional commercial use of this software." +
            "", "About restrictions of the trial version of Document Tree Viewer");
        }

        private void TreeView1_NodeMouseHover(object sender, TreeNodeMouseHoverEventArgs e)
        {
            // Hover gives a preview in the status bar: the node label plus an excerpt picked by
            // Tag type, as AfterSelect does, without touching the panes.
            StripStatusLabel1.Text = e.Node.Text;
            
            object Tg = e.Node.Tag;
            
            // Document
            if (Tg is Document)
                MakeStatusLine(((Document)Tg).DocumentText);

            // Section
            if (Tg is Section)
                MakeStatusLine(((Section)Tg).SectionText);

            // Base section
            if (Tg is BasicSection & !(Tg is Section))
                MakeStatusLine(((BasicSection)Tg).SectionText);

            // Paragraph
            if (Tg is Paragraph)
                MakeStatusLine(((Paragraph)Tg).Text);

            // Textrun
            if (Tg is Textrun)
                MakeStatusLine(((Textrun)Tg).Text);

            // Hyperlink
            if (Tg is Hyperlink)
                MakeStatusLine(((Hyperlink)Tg).Link);

            // Formfield
            if (Tg is FormField)
                MakeStatusLine(((FormField)Tg).Textruns.Text);

            // Image
            if (Tg is Image)
                MakeStatusLine(((Image)Tg).ImageType.ToString());

            // Object
            if (Tg is EmbeddedObject)
                MakeStatusLine(((EmbeddedObject)Tg).ObjectType.ToString());

            // Table
            if (Tg is Table)
                MakeStatusLine(((Table)Tg).TableText);

            // Row
            if (Tg is Row)
                MakeStatusLine(((Row)Tg).RowText);

            // Cell
            if (Tg is Cell)
                MakeStatusLine(((Cell)Tg).CellText);
        }
        // Reduce and change staus
        void MakeStatusLine(string S)
        {
            // Appends to the current status text: the result of Tools.Trim on the string with 100,
            // with "\r\n" pairs removed so it stays on one line, quoted after " - ".
            StripStatusLabel1.Text += " - \"" + Tools.Trim(S, 100).Replace("\r\n", "") + "\"";
        }
        private void HideNullProps_CheckedChanged(object sender, EventArgs e)
        {
            // Re-runs AfterSelect so the filter takes effect on the current node at once.
            AfterSelect();
        }

        void ErrorMessage(string Msg)
        {
            // Setting EF tells DeleteNode the model was left unchanged, so the tree node must
            // stay.
            MessageBox.Show(Msg, "Error");
            EF = true;
        }

        /// <summary>
        /// Removes the selected node from the model, then from the tree. Level 0 and level 1 nodes,
        /// the document and its top lists, are never deleted. The node's Tag and its parent's Tag
        /// decide how the object is removed; a refusal shows a message and keeps the node.
        /// </summary>
        void DeleteNode()
        {
            TreeNode N = TreeView1.SelectedNode;
            if (N != null && N.Level > 1)
            {
                EF = false;
                TreeNode P = N.Parent;
                // Section
                if (N.Tag is Section)
                {
                    // A document keeps at least one section. Headers & Footers empties its parts.
                    if (P.Tag is Section) foreach (TreeNode C in N.Nodes) ((BasicSection)C.Tag).Nodes.Clear();
                    else if (((SectionList)P.Tag).Count > 1)
                    {
                        ((SectionList)P.Tag).Remove((Section)N.Tag);
                    }
                    else ErrorMessage("There must be at least one section in a document.");
                }
                // Paragraph
                if (N.Tag is Paragraph)
                {
                    // A paragraph or table is removed from the node list of whichever container
                    // its parent node holds.
                    Paragraph PP = (Paragraph)N.Tag;
                    if (P.Tag is Section) ((Section)P.Tag).Nodes.Remove(PP);
                    if (P.Tag is BasicSection) ((BasicSection)P.Tag).Nodes.Remove(PP);
                    if (P.Tag is Cell) ((Cell)P.Tag).Nodes.Remove(PP);
                }
                // Table
                if (N.Tag is Table)
                {
                    Table PP = (Table)N.Tag;
                    if (P.Tag is Section) ((Section)P.Tag).Nodes.Remove(PP);
                    if (P.Tag is BasicSection) ((BasicSection)P.Tag).Nodes.Remove(PP);
                    if (P.Tag is Cell) ((Cell)P.Tag).Nodes.Remove(PP);
                }
                // Any run of a paragraph
                if (P.Tag is Paragraph)
                {
                    // Any child of a paragraph node, whether a run or a field object, is removed
                    // by its position N.Index. This relies on the children having been added in
                    // Textruns order, one per run. The last remaining run is kept.
                    if (((Paragraph)P.Tag).Textruns.Count > 1)
                    {
                        ((Paragraph)P.Tag).Textruns.RemoveAt(N.Index);                        
                    }
                    else ErrorMessage("There must be at least one textrun in a paragraph.");
                }
                // Row
                if (N.Tag is Row)
                {
                    // A table keeps at least one row, just as a row keeps at least one cell below.
                    if (((Table)P.Tag).Rows.Count > 1)
                    {
                        ((Table)P.Tag).Rows.Remove((Row)N.Tag);
                    }
                    else ErrorMessage("There must be at least one row in a table.");
                }
                // Cell
                if (N.Tag is Cell)
                {
                    if (((Row)P.Tag).Cells.Count > 1)
                    {
                        ((Row)P.Tag).Cells.Remove((Cell)N.Tag);
                    }
                    else ErrorMessage("There must be at least one cell in a row.");
                }
                // BasicSection
                if (N.Tag is BasicSection & !(N.Tag is Section))
                {
                    // A header or footer is emptied
                    if (P.Tag is Section) ((BasicSection)N.Tag).Nodes.Clear();
                    else ((BasicSectionList)P.Tag).Remove((BasicSection)N.Tag);
                    // When the last entry of a note or comment list is removed, its node gets the
                    // same " (empty)" suffix that LoadFile uses.
                    if (P.Tag is BasicSectionList && ((BasicSectionList)P.Tag).Count == 0)
                    {
                        P.Text += " (empty)";
                    }
                }
                // And remove node from TreeView
                if (!EF)
                {
                    N.Parent.Nodes.Remove(N);
                }
                // Cleared so the next delete starts fresh.
                EF = false;
            }
        }

        /// <summary>
        /// Only a selected paragraph accepts an insert: a new empty Textrun is added both as a
        /// child node and to Textruns. The label uses the count before the add, which is the new
        /// run's index, so three runs give "Textrun 3".
        /// </summary>
        void InsertNode()
        {
            TreeNode N = TreeView1.SelectedNode;
            if (N != null && N.Tag is Paragraph)
            {
                Paragraph P = (Paragraph)N.Tag;
                P.Textruns.Add((Textrun)AddNode(N, "Textrun " + P.Textruns.Count, new Textrun(""), 0).Tag);
            }
        }

        private void deleteThisNodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteNode();
        }
        private void insertNewNodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InsertNode();
        }

        private void TreeView1_MouseUp(object sender, MouseEventArgs e)
        {
            BufferedTreeView TV = TreeView1;
            if (e.Button == MouseButtons.Right)
            {
                // A right-click selects the node under the pointer, which raises AfterSelect, so
                // the panes show what the menu will act on.
                TV.SelectedNode = TV.GetNodeAt(e.X, e.Y);                
                TreeNode N = TV.SelectedNode;
                if (N != null)
                {
                    // The menu appears only at the levels where DeleteNode acts, above level 1.
                    if (N.Level > 1)
                    {
                        contextMenuStrip1.Show(TV, e.Location);
                    }
                }
            }
        }

        private void TreeView1_KeyDown(object sender, KeyEventArgs e)
        {
            // The Delete and Insert keys call the same methods as the context-menu items.
            if (e.KeyCode == Keys.Delete) DeleteNode();
            if (e.KeyCode == Keys.Insert) InsertNode();
        }
    }
}
