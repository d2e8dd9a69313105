// Replacement of the Docs.Word document component, which can't be had: the .docx reader.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Docs.Word
{
    public partial class Document
    {
        public static Document ReadDOCX(string FN)
        {
            try
            {
                using (WordprocessingDocument P = WordprocessingDocument.Open(FN, false))
                    return new DocxReader { Pkg = P }.Read();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    class DocxReader
    {
        // Complex field being read: its form field data, instruction and result runs
        class FieldState
        {
            public W.FormFieldData Data;
            public string Code = "";
            public TextrunList Result = new TextrunList(), Target;
            public TextStyle Style;
            public bool InResult;
            public int Nest;
        }

        internal WordprocessingDocument Pkg;
        Document Doc = new Document();
        OpenXmlPart Part;
        BasicSectionList Boxes;
        FieldState Fld;
        bool EvenOdd;
        int DefParaStyle, DefRunStyle;
        Dictionary<string, int> Styles = new Dictionary<string, int>(), FootIds = new Dictionary<string, int>(),
            EndIds = new Dictionary<string, int>(), CommentIds = new Dictionary<string, int>();

        internal Document Read()
        {
            MainDocumentPart M = Pkg.MainDocumentPart;
            if (M.StyleDefinitionsPart != null)
                foreach (W.Style S in M.StyleDefinitionsPart.Styles.Elements<W.Style>())
                {
                    int I = Doc.StyleSheet.Names.Count;
                    Styles[S.StyleId ?? ""] = I;
                    Doc.StyleSheet.Names.Add(S.StyleName?.Val?.Value ?? S.StyleId);
                    if (S.Default?.Value == true && S.Type?.InnerText == "paragraph") DefParaStyle = I;
                    if (S.Default?.Value == true && S.Type?.InnerText == "character") DefRunStyle = I;
                }
            Boxes = Doc.Textboxes;
            if (M.FootnotesPart != null) ReadNotes(M.FootnotesPart, M.FootnotesPart.Footnotes, Doc.Footnotes, FootIds);
            if (M.EndnotesPart != null) ReadNotes(M.EndnotesPart, M.EndnotesPart.Endnotes, Doc.Endnotes, EndIds);
            if (M.WordprocessingCommentsPart != null)
            {
                Part = M.WordprocessingCommentsPart;
                foreach (W.Comment C in M.WordprocessingCommentsPart.Comments.Elements<W.Comment>())
                {
                    CommentIds[C.Id ?? ""] = Doc.Comments.Count;
                    BasicSection B = new BasicSection();
                    B.CommentProperties = new CommentProperties { AuthorName = C.Author ?? "", Initials = C.Initials ?? "" };
                    if (C.Date != null) B.CommentProperties.DateTime = C.Date.Value;
                    Doc.Comments.Add(B);
                    ReadBlocks(C, B.Nodes, 0);
                }
            }

            DocProperties Pr = Doc.Properties;
            W.Settings St = M.DocumentSettingsPart?.Settings;
            if (St != null)
            {
                EvenOdd = On(St.GetFirstChild<W.EvenAndOddHeaders>());
                Pr.Zoom = Int(St.GetFirstChild<W.Zoom>()?.Percent?.Value.TrimEnd('%'));
                Pr.DefTabStopInterval = Int(St.GetFirstChild<W.DefaultTabStop>()?.Val);
            }
            int.TryParse(Pkg.PackageProperties.Revision, out Pr.Revision);
            Pr.TimeCreated = TimeDate.From(Pkg.PackageProperties.Created);
            Pr.TimeRevised = TimeDate.From(Pkg.PackageProperties.Modified);
            Pr.TimeLastPrinted = TimeDate.From(Pkg.PackageProperties.LastPrinted);
            DocumentFormat.OpenXml.ExtendedProperties.Properties App = Pkg.ExtendedFilePropertiesPart?.Properties;
            if (App != null)
            {
                Pr.ApplicationVersion = App.ApplicationVersion?.Text ?? "";
                Pr.CountOfPages = Int(App.Pages?.Text);
                Pr.CountOfWords = Int(App.Words?.Text);
                Pr.CountOfChars = Int(App.Characters?.Text);
                Pr.CountOfLines = Int(App.Lines?.Text);
                Pr.CountOfParagraphs = Int(App.Paragraphs?.Text);
                Pr.TimeEdited = Int(App.TotalTime?.Text);
            }

            // A paragraph holding a sectPr ends its section; the body's own sectPr is the last one
            Part = M;
            Section S2 = new Section();
            foreach (OpenXmlElement E in M.Document.Body.ChildElements)
            {
                ReadBlock(E, S2.Nodes, 0);
                W.SectionProperties SP = (E as W.Paragraph)?.ParagraphProperties?.SectionProperties;
                if (SP == null) continue;
                ReadSection(S2, SP);
                S2 = new Section();
            }
            ReadSection(S2, M.Document.Body.GetFirstChild<W.SectionProperties>());
            return Doc;
        }

        void ReadNotes(OpenXmlPart P, OpenXmlElement Root, BasicSectionList L, Dictionary<string, int> Ids)
        {
            Part = P;
            foreach (W.FootnoteEndnoteType N in Root.Elements<W.FootnoteEndnoteType>())
            {
                // The separator notes are no notes of the text
                if (N.Type != null && N.Type.InnerText != "normal") continue;
                Ids[N.Id?.InnerText ?? ""] = L.Count;
                BasicSection B = new BasicSection();
                L.Add(B);
                ReadBlocks(N, B.Nodes, 0);
            }
        }

        void ReadSection(Section S, W.SectionProperties SP)
        {
            Doc.Sections.Add(S);
            if (SP == null) return;
            PageSettings PS = S.Style.PageSettings;
            W.PageSize Sz = SP.GetFirstChild<W.PageSize>();
            if (Sz != null)
            {
                PS.PageWidth = Int(Sz.Width);
                PS.PageHeight = Int(Sz.Height);
                if (Sz.Orient?.InnerText == "landscape") PS.Orientation = "Landscape";
            }
            W.PageMargin M = SP.GetFirstChild<W.PageMargin>();
            if (M != null)
            {
                PageMargins PM = PS.Margins;
                PM.Top = Int(M.Top);
                PM.Bottom = Int(M.Bottom);
                PM.Left = Int(M.Left);
                PM.Right = Int(M.Right);
                PM.Gutter = Int(M.Gutter);
                PM.Header = Int(M.Header);
                PM.Footer = Int(M.Footer);
            }
            S.Headers.DifferentFirstPage = S.Footers.DifferentFirstPage = On(SP.GetFirstChild<W.TitlePage>());
            S.Headers.DifferentEvenOdd = S.Footers.DifferentEvenOdd = EvenOdd;
            Boxes = Doc.HeaderTextboxes;
            foreach (W.HeaderFooterReferenceType R in SP.Elements<W.HeaderFooterReferenceType>())
            {
                HeadersFooters HF = R is W.HeaderReference ? S.Headers : S.Footers;
                string T = R.Type?.InnerText;
                BasicSection B = T == "even" ? HF.EvenPage : T == "first" ? HF.FirstPage : HF.OddPage;
                Part = Pkg.MainDocumentPart.GetPartById(R.Id);
                ReadBlocks(Part.RootElement, B.Nodes, 0);
            }
            Part = Pkg.MainDocumentPart;
            Boxes = Doc.Textboxes;
        }

        void ReadBlocks(OpenXmlElement Parent, NodeList L, int Depth)
        {
            foreach (OpenXmlElement E in Parent.ChildElements) ReadBlock(E, L, Depth);
        }

        void ReadBlock(OpenXmlElement E, NodeList L, int Depth)
        {
            if (E is W.Paragraph) L.Add(ReadParagraph((W.Paragraph)E, Depth));
            else if (E is W.Table) L.Add(ReadTable((W.Table)E, Depth + 1));
            else if (E is W.SdtBlock || E is W.SdtContentBlock || E is W.CustomXmlBlock) ReadBlocks(E, L, Depth);
        }

        Table ReadTable(W.Table T, int Depth)
        {
            Table TB = new Table { Depth = Depth };
            TB.Style.PreferWidth = Width(T.GetFirstChild<W.TableProperties>()?.TableWidth);
            foreach (W.TableRow R in T.Elements<W.TableRow>())
            {
                Row RW = new Row();
                TB.Rows.Add(RW);
                RW.Style.Height = Int(R.TableRowProperties?.GetFirstChild<W.TableRowHeight>()?.Val);
                foreach (W.TableCell C in R.Elements<W.TableCell>())
                {
                    Cell CL = new Cell();
                    RW.Cells.Add(CL);
                    CL.Style.Width = Width(C.TableCellProperties?.TableCellWidth);
                    ReadBlocks(C, CL.Nodes, Depth);
                }
            }
            return TB;
        }

        Paragraph ReadParagraph(W.Paragraph WP, int Depth)
        {
            Paragraph P = new Paragraph();
            ParagraphStyle PS = P.Style;
            PS.isInTable = Depth > 0;
            PS.TableLevel = Depth;
            W.ParagraphProperties PP = WP.ParagraphProperties;
            PS.StyleIndex = StyleIndex(PP?.ParagraphStyleId?.Val, DefParaStyle);
            if (PP != null)
            {
                if (PP.Justification?.Val != null) PS.Alignment = Cap(PP.Justification.Val.InnerText);
                W.Indentation I = PP.Indentation;
                if (I != null)
                {
                    PS.Indents.Left = Int(I.Left ?? I.Start);
                    PS.Indents.Right = Int(I.Right ?? I.End);
                    PS.Indents.FirstLine = I.Hanging != null ? -Int(I.Hanging) : Int(I.FirstLine);
                }
                W.SpacingBetweenLines SB = PP.SpacingBetweenLines;
                if (SB != null)
                {
                    PS.Spacings.SpacingBefore = Int(SB.Before);
                    PS.Spacings.SpacingAfter = Int(SB.After);
                    if (SB.Line != null)
                    {
                        LineSpace LS = PS.Spacings.LineSpacing;
                        string Rule = SB.LineRule?.InnerText;
                        LS.Type = Rule == "exact" ? LineSpacingType.Exactly : Rule == "atLeast" ? LineSpacingType.AtLeast : LineSpacingType.MultipleLines;
                        LS.Spacing = Int(SB.Line) / (LS.Type == LineSpacingType.MultipleLines ? 240f : 20f);
                    }
                }
                if (PP.NumberingProperties != null)
                {
                    PS.List.isInList = true;
                    PS.List.Level = Int(PP.NumberingProperties.NumberingLevelReference?.Val);
                }
                if (PP.Tabs != null)
                    foreach (W.TabStop T in PP.Tabs.Elements<W.TabStop>())
                        PS.TabStops.Add(new TabStop { Position = Int(T.Position), Alignment = Cap(T.Val?.InnerText ?? "left"), Leader = Cap(T.Leader?.InnerText ?? "none") });
            }
            ReadInline(WP, P.Textruns);
            return P;
        }

        // Runs, hyperlinks and fields of a paragraph or hyperlink, in order
        void ReadInline(OpenXmlElement Parent, TextrunList L)
        {
            foreach (OpenXmlElement E in Parent.ChildElements)
            {
                if (E is W.Run) ReadRun((W.Run)E, L);
                else if (E is W.InsertedRun || E is W.DeletedRun || E is W.SdtRun || E is W.SdtContentRun || E is W.CustomXmlRun) ReadInline(E, L);
                else if (E is W.SimpleField)
                {
                    TextrunList Result = new TextrunList();
                    ReadInline(E, Result);
                    AddField(L, ((W.SimpleField)E).Instruction?.Value ?? "", Result, null, RunStyle(null));
                }
                else if (E is W.Hyperlink)
                {
                    W.Hyperlink WH = (W.Hyperlink)E;
                    Hyperlink H = new Hyperlink();
                    ReadInline(E, H.Textruns);
                    if (WH.Id != null) H.Link = Part.HyperlinkRelationships.First(R => R.Id == WH.Id).Uri.OriginalString;
                    else
                    {
                        H.Link = "#" + WH.Anchor;
                        H.Type = "Bookmark";
                    }
                    Textrun T = new Textrun(H.Textruns.Text) { Type = TextrunType.Hyperlink };
                    if (H.Textruns.Count > 0) T.Style = H.Textruns[0].Style;
                    T.Fields.Hyperlink = H;
                    Add(L, T);
                }
            }
        }

        void ReadRun(W.Run R, TextrunList L)
        {
            TextStyle TS = RunStyle(R.RunProperties);
            Textrun Cur = null;
            foreach (OpenXmlElement E0 in R.ChildElements)
            {
                OpenXmlElement E = E0 is AlternateContent ? E0.FirstChild?.FirstChild : E0;
                Textrun Special = null;
                if (E is W.Text || E is W.DeletedText || E is W.TabChar)
                {
                    if (Cur == null) Add(L, Cur = new Textrun("") { Style = TS });
                    Cur.Text += E is W.TabChar ? "\t" : E.InnerText;
                    continue;
                }
                if (E is W.FieldChar) FieldChar((W.FieldChar)E, L, TS);
                else if (E is W.FieldCode)
                {
                    if (Fld != null && !Fld.InResult && Fld.Nest == 0) Fld.Code += E.InnerText;
                }
                else if (E is W.Break)
                    Special = ((W.Break)E).Type?.InnerText == "page" ? new Textrun("\f") { Type = TextrunType.PageBreak } : new Textrun("\v") { Type = TextrunType.LineBreak };
                else if (E is W.CarriageReturn) Special = new Textrun("\v") { Type = TextrunType.LineBreak };
                else if (E is W.FootnoteReference) Special = Reference("\u0002", FootIds, ((W.FootnoteReference)E).Id, Rf => Rf.HasFootnote = true);
                else if (E is W.EndnoteReference) Special = Reference("\u0002", EndIds, ((W.EndnoteReference)E).Id, Rf => Rf.HasEndnote = true);
                else if (E is W.CommentReference) Special = Reference("\u0005", CommentIds, ((W.CommentReference)E).Id, Rf => Rf.HasComment = true);
                else if (E is W.FootnoteReferenceMark) Special = Reference("\u0002", null, null, Rf => Rf.IsFootnote = true);
                else if (E is W.EndnoteReferenceMark) Special = Reference("\u0002", null, null, Rf => Rf.IsEndnote = true);
                else if (E is W.AnnotationReferenceMark) Special = Reference("\u0005", null, null, Rf => Rf.IsComment = true);
                else if (E is W.Drawing || E is W.Picture || E is W.EmbeddedObject) Special = ReadObject(E);
                if (E is W.FieldChar || Special != null) Cur = null;
                if (Special == null) continue;
                Special.Style = TS;
                Add(L, Special);
            }
        }

        Textrun Reference(string Mark, Dictionary<string, int> Ids, OpenXmlSimpleType Id, Action<References> Set)
        {
            Textrun T = new Textrun(Mark);
            Set(T.References);
            if (Ids != null) Ids.TryGetValue(Id?.InnerText ?? "", out T.References.Index);
            return T;
        }

        // Adds a run to the paragraph, or to the result of the field being read
        void Add(TextrunList L, Textrun R)
        {
            if (Fld == null) L.Add(R);
            else if (Fld.InResult) Fld.Result.Add(R);
        }

        void FieldChar(W.FieldChar FC, TextrunList L, TextStyle TS)
        {
            string V = FC.FieldCharType?.InnerText;
            if (V == "begin")
            {
                if (Fld != null) Fld.Nest++;
                else Fld = new FieldState { Data = FC.FormFieldData, Style = TS, Target = L };
            }
            else if (Fld == null) return;
            else if (Fld.Nest > 0)
            {
                if (V == "end") Fld.Nest--;
            }
            else if (V == "separate") Fld.InResult = true;
            else
            {
                FieldState F = Fld;
                Fld = null;
                AddField(F.Target, F.Code, F.Result, F.Data, F.Style);
            }
        }

        void AddField(TextrunList L, string Code, TextrunList Result, W.FormFieldData FD, TextStyle TS)
        {
            Add(L, Build.Field(Code, Result, ReadFormField(FD), TS));
        }

        static FormField ReadFormField(W.FormFieldData FD)
        {
            FormField FF = new FormField();
            if (FD == null) return FF;
            FF.Name = FD.GetFirstChild<W.FormFieldName>()?.Val?.Value ?? "";
            FF.HelpText = FD.GetFirstChild<W.HelpText>()?.Val?.Value ?? "";
            FF.StatusText = FD.GetFirstChild<W.StatusText>()?.Val?.Value ?? "";
            FF.Recalculate = On(FD.GetFirstChild<W.CalculateOnExit>());
            W.TextInput TI = FD.GetFirstChild<W.TextInput>();
            if (TI != null)
            {
                FF.TextBox.DefaultText = TI.GetFirstChild<W.DefaultTextBoxFormFieldString>()?.Val?.Value ?? "";
                FF.TextBox.MaxLength = Int(TI.GetFirstChild<W.MaxLength>()?.Val);
                FF.TextBox.Type = Cap(TI.GetFirstChild<W.TextBoxFormFieldType>()?.Val?.InnerText ?? "regular");
            }
            W.CheckBox CB = FD.GetFirstChild<W.CheckBox>();
            if (CB != null)
            {
                FF.CheckBox.AutoSize = On(CB.GetFirstChild<W.AutomaticallySizeFormField>());
                FF.CheckBox.Size = Int(CB.GetFirstChild<W.FormFieldSize>()?.Val);
                FF.CheckBox.DefaultState = On(CB.GetFirstChild<W.DefaultCheckBoxFormFieldState>());
                W.Checked C = CB.GetFirstChild<W.Checked>();
                FF.CheckBox.Checked = C != null ? On(C) : FF.CheckBox.DefaultState;
            }
            W.DropDownListFormField DD = FD.GetFirstChild<W.DropDownListFormField>();
            if (DD != null)
            {
                FF.DropDown.DropList.AddRange(DD.Elements<W.ListEntryFormField>().Select(E => E.Val?.Value ?? ""));
                FF.DropDown.DefaultItemIndex = Int(DD.GetFirstChild<W.DefaultDropDownListItemIndex>()?.Val);
                FF.DropDown.CurrentItemIndex = DD.GetFirstChild<W.DropDownListSelection>() != null ? Int(DD.GetFirstChild<W.DropDownListSelection>().Val) : FF.DropDown.DefaultItemIndex;
            }
            return FF;
        }

        // A drawing, VML picture or OLE object: its text boxes go to Boxes; it gives an Image or EmbeddedObject run
        Textrun ReadObject(OpenXmlElement E)
        {
            bool Box = ReadBoxes(E);
            string Id = E.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().FirstOrDefault()?.Embed?.Value
                ?? E.Descendants<DocumentFormat.OpenXml.Vml.ImageData>().FirstOrDefault()?.RelationshipId?.Value;
            Image IM = Id == null ? null : ReadImage(Id);
            if (IM != null)
            {
                DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent X = E.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.Extent>().FirstOrDefault();
                if (X != null)
                {
                    IM.Width = X.Cx / 12700f;
                    IM.Height = X.Cy / 12700f;
                }
            }
            Textrun T;
            if (E is W.EmbeddedObject)
            {
                DocumentFormat.OpenXml.Vml.Office.OleObject O = E.Descendants<DocumentFormat.OpenXml.Vml.Office.OleObject>().FirstOrDefault();
                T = new Textrun("\u0001") { Type = TextrunType.EmbeddedObject };
                T.Fields.EmbeddedObject = new EmbeddedObject { Image = IM, ObjectClass = O?.ProgId?.Value ?? "", ObjectType = O?.Type?.InnerText ?? "Embed" };
                return T;
            }
            if (IM == null || Box) return null;
            T = new Textrun("\u0001") { Type = TextrunType.Image };
            T.Fields.Image = IM;
            return T;
        }

        bool ReadBoxes(OpenXmlElement E)
        {
            bool Found = false;
            foreach (OpenXmlElement X in E.ChildElements)
            {
                if (X is W.TextBoxContent)
                {
                    BasicSection B = new BasicSection();
                    Boxes.Add(B);
                    ReadBlocks(X, B.Nodes, 0);
                    Found = true;
                }
                else if (!(X is AlternateContentFallback)) Found |= ReadBoxes(X);
            }
            return Found;
        }

        Image ReadImage(string Id)
        {
            ImagePart IP = Part.GetPartById(Id) as ImagePart;
            if (IP == null) return null;
            MemoryStream MS = new MemoryStream();
            using (Stream S = IP.GetStream()) S.CopyTo(MS);
            return Build.Image(MS.ToArray(), IP.ContentType.Split('/').Last().Replace("x-", ""));
        }

        TextStyle RunStyle(W.RunProperties RP)
        {
            TextStyle TS = new TextStyle();
            TS.StyleIndex = StyleIndex(RP?.RunStyle?.Val, DefRunStyle);
            if (RP == null) return TS;
            FontStyle FS = TS.FontStyle;
            TS.FontName = RP.RunFonts?.Ascii?.Value ?? "";
            TS.FontSize = Int(RP.FontSize?.Val) / 2f;
            FS.Bold = On(RP.Bold);
            FS.Italic = On(RP.Italic);
            FS.StrikeThrough = On(RP.Strike);
            FS.AllCaps = On(RP.Caps);
            FS.SmallCaps = On(RP.SmallCaps);
            FS.Hidden = On(RP.Vanish);
            string U = RP.Underline?.Val?.InnerText;
            if (U != null && U != "none")
            {
                FS.Underlined = true;
                FS.UnderlineStyle = Cap(U);
                FS.UnderlineColor = Hex(RP.Underline.Color?.Value);
            }
            TS.TextColor = Hex(RP.Color?.Val?.Value);
            TS.BackColor = Hex(RP.Shading?.Fill?.Value);
            string H = RP.Highlight?.Val?.InnerText;
            if (H != null && H != "none") TS.HighlightColor = Color.FromName(Cap(H));
            string VA = RP.VerticalTextAlignment?.Val?.InnerText;
            FS.Subscript = VA == "subscript";
            FS.Superscript = VA == "superscript";
            return TS;
        }

        int StyleIndex(StringValue Id, int Def)
        {
            int I;
            return Id != null && Styles.TryGetValue(Id.Value, out I) ? I : Def;
        }

        static TableWidth Width(W.TableWidthType T)
        {
            TableWidth TW = new TableWidth();
            string Type = T?.Type?.InnerText;
            if (Type == "dxa" || Type == "pct")
            {
                TW.Type = Type == "dxa" ? WidthType.Dxa : WidthType.Pct;
                TW.Width = Int(T.Width?.Value.TrimEnd('%'));
            }
            return TW;
        }

        internal static bool On(W.OnOffType T)
        {
            return T != null && (T.Val == null || T.Val.Value);
        }

        internal static Color Hex(string S)
        {
            int V;
            if (S == null || !int.TryParse(S, System.Globalization.NumberStyles.HexNumber, null, out V)) return Color.Empty;
            return Color.FromArgb(V | unchecked((int)0xFF000000));
        }

        internal static string Cap(string S)
        {
            return S == null || S == "" ? "" : char.ToUpper(S[0]) + S.Substring(1);
        }

        static int Int(OpenXmlSimpleType V)
        {
            return Int(V?.InnerText);
        }

        internal static int Int(string S)
        {
            int I;
            int.TryParse(S, out I);
            return I;
        }
    }
}
