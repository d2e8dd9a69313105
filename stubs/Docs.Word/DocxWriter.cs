// Replacement of the Docs.Word document component, which can't be had: the .docx writer.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Ap = DocumentFormat.OpenXml.ExtendedProperties;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Docs.Word
{
    public partial class Document
    {
        public void WriteDOCX(string FN)
        {
            using (WordprocessingDocument P = WordprocessingDocument.Create(FN, WordprocessingDocumentType.Document))
                new DocxWriter { Doc = this, Pkg = P }.Write();
        }

        // Every paragraph of the document, in cells and notes too
        internal IEnumerable<Paragraph> AllParagraphs()
        {
            IEnumerable<BasicSection> Parts = Sections.SelectMany(S => new[] { S, S.Headers.OddPage, S.Headers.EvenPage,
                S.Headers.FirstPage, S.Footers.OddPage, S.Footers.EvenPage, S.Footers.FirstPage });
            return Parts.Concat(Footnotes).Concat(Endnotes).Concat(Comments).Concat(Textboxes).Concat(HeaderTextboxes)
                .SelectMany(B => Paragraphs(B.Nodes));
        }

        static IEnumerable<Paragraph> Paragraphs(NodeList L)
        {
            return L.SelectMany(N => N is Paragraph ? new[] { (Paragraph)N }
                : ((Table)N).Rows.SelectMany(R => R.Cells).SelectMany(C => Paragraphs(C.Nodes)));
        }
    }

    class DocxWriter
    {
        const string Ns = " xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\" xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\""
            + " xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\" xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\""
            + " xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\" xmlns:v=\"urn:schemas-microsoft-com:vml\"";
        internal Document Doc;
        internal WordprocessingDocument Pkg;
        OpenXmlPart Part;
        HashSet<int> ParaStyles;
        int Pictures;
        bool HeaderBoxes;

        internal void Write()
        {
            MainDocumentPart M = Pkg.AddMainDocumentPart();
            ParaStyles = new HashSet<int>(Doc.AllParagraphs().Select(P => P.Style.StyleIndex));
            M.AddNewPart<StyleDefinitionsPart>().Styles = new W.Styles(Doc.StyleSheet.Names.Select((N, I) =>
                new W.Style(new W.StyleName { Val = N }) { StyleId = "S" + I, Type = ParaStyles.Contains(I) || I == 0 ? W.StyleValues.Paragraph : W.StyleValues.Character }));
            if (Doc.Footnotes.Count > 0) Notes(M.AddNewPart<FootnotesPart>(), Doc.Footnotes, new W.Footnotes(), I => new W.Footnote { Id = I + 1 });
            if (Doc.Endnotes.Count > 0) Notes(M.AddNewPart<EndnotesPart>(), Doc.Endnotes, new W.Endnotes(), I => new W.Endnote { Id = I + 1 });
            if (Doc.Comments.Count > 0) Notes(M.AddNewPart<WordprocessingCommentsPart>(), Doc.Comments, new W.Comments(), I =>
            {
                CommentProperties CP = Doc.Comments[I].CommentProperties ?? new CommentProperties();
                return new W.Comment { Id = I.ToString(), Author = CP.AuthorName, Initials = CP.Initials, Date = CP.DateTime };
            });

            DocProperties Pr = Doc.Properties;
            W.Settings St = new W.Settings();
            if (Pr.Zoom != 0) St.Append(new W.Zoom { Percent = Pr.Zoom.ToString() });
            if (Pr.DefTabStopInterval != 0) St.Append(new W.DefaultTabStop { Val = (short)Pr.DefTabStopInterval });
            if (Doc.Sections.Any(S => S.Headers.DifferentEvenOdd)) St.Append(new W.EvenAndOddHeaders());
            M.AddNewPart<DocumentSettingsPart>().Settings = St;
            Pkg.PackageProperties.Revision = Pr.Revision.ToString();
            Pkg.PackageProperties.Created = Pr.TimeCreated.Time();
            Pkg.PackageProperties.Modified = Pr.TimeRevised.Time();
            Pkg.PackageProperties.LastPrinted = Pr.TimeLastPrinted.Time();
            Pkg.AddExtendedFilePropertiesPart().Properties = new Ap.Properties
            {
                ApplicationVersion = new Ap.ApplicationVersion(Pr.ApplicationVersion), Pages = new Ap.Pages(Pr.CountOfPages.ToString()),
                Words = new Ap.Words(Pr.CountOfWords.ToString()), Characters = new Ap.Characters(Pr.CountOfChars.ToString()),
                Lines = new Ap.Lines(Pr.CountOfLines.ToString()), Paragraphs = new Ap.Paragraphs(Pr.CountOfParagraphs.ToString()),
                TotalTime = new Ap.TotalTime(Pr.TimeEdited.ToString())
            };

            Part = M;
            W.Body Body = new W.Body();
            M.Document = new W.Document(Body);
            for (int i = 0; i < Doc.Sections.Count; i++)
            {
                Section S = Doc.Sections[i];
                Blocks(Body, S.Nodes);
                W.SectionProperties SP = SectPr(S);
                if (i == Doc.Sections.Count - 1)
                {
                    // The model keeps no anchors of text boxes: they go after the last paragraph of the body
                    Boxes(Body, Doc.Textboxes);
                    Body.Append(SP);
                }
                else
                {
                    if (!(Body.LastChild is W.Paragraph)) Body.Append(new W.Paragraph());
                    ((W.Paragraph)Body.LastChild).GetFirstChild<W.ParagraphProperties>().SectionProperties = SP;
                }
            }
        }

        void Notes(OpenXmlPart P, BasicSectionList L, OpenXmlPartRootElement Root, Func<int, OpenXmlCompositeElement> Note)
        {
            Part = P;
            for (int i = 0; i < L.Count; i++)
            {
                OpenXmlCompositeElement N = Note(i);
                Blocks(N, L[i].Nodes);
                Root.Append(N);
            }
            Root.Save(P.GetStream(FileMode.Create));
        }

        W.SectionProperties SectPr(Section S)
        {
            W.SectionProperties SP = new W.SectionProperties();
            foreach (string Kind in new[] { "default", "even", "first" })
                foreach (bool Header in new[] { true, false })
                {
                    HeadersFooters HF = Header ? S.Headers : S.Footers;
                    BasicSection B = Kind == "even" ? HF.EvenPage : Kind == "first" ? HF.FirstPage : HF.OddPage;
                    if (B.Nodes.Count == 0) continue;
                    OpenXmlPart P = Header ? (OpenXmlPart)Part.AddNewPart<HeaderPart>() : Part.AddNewPart<FooterPart>();
                    OpenXmlPartRootElement Root = Header ? (OpenXmlPartRootElement)new W.Header() : new W.Footer();
                    Part = P;
                    Blocks(Root, B.Nodes);
                    // Header text boxes go into the first header or footer written
                    if (!HeaderBoxes) Boxes(Root, Doc.HeaderTextboxes);
                    HeaderBoxes = true;
                    Part = Pkg.MainDocumentPart;
                    Root.Save(P.GetStream(FileMode.Create));
                    string Id = Part.GetIdOfPart(P);
                    W.HeaderFooterValues T = new W.HeaderFooterValues(Kind);
                    SP.Append(Header ? (OpenXmlElement)new W.HeaderReference { Type = T, Id = Id } : new W.FooterReference { Type = T, Id = Id });
                }
            PageSettings PS = S.Style.PageSettings;
            PageMargins PM = PS.Margins;
            SP.Append(new W.PageSize { Width = (uint)PS.PageWidth, Height = (uint)PS.PageHeight,
                Orient = new W.PageOrientationValues(PS.Orientation.ToLower()) });
            SP.Append(new W.PageMargin { Top = PM.Top, Bottom = PM.Bottom, Left = (uint)PM.Left, Right = (uint)PM.Right,
                Gutter = (uint)PM.Gutter, Header = (uint)PM.Header, Footer = (uint)PM.Footer });
            if (S.Headers.DifferentFirstPage) SP.Append(new W.TitlePage());
            return SP;
        }

        void Blocks(OpenXmlElement Parent, NodeList L)
        {
            foreach (Node N in L)
                if (N is Paragraph) Parent.Append(Par((Paragraph)N));
                else Parent.Append(Tbl((Table)N));
        }

        W.Table Tbl(Table T)
        {
            W.Table WT = new W.Table(new W.TableProperties { TableWidth = Width<W.TableWidth>(T.Style.PreferWidth) });
            WT.Append(new W.TableGrid(Enumerable.Range(0, T.Rows.Select(R => R.Cells.Count).DefaultIfEmpty(0).Max()).Select(I => new W.GridColumn())));
            foreach (Row R in T.Rows)
            {
                W.TableRow WR = new W.TableRow();
                if (R.Style.Height != 0) WR.Append(new W.TableRowProperties(new W.TableRowHeight { Val = (uint)R.Style.Height }));
                WT.Append(WR);
                foreach (Cell C in R.Cells)
                {
                    W.TableCell WC = new W.TableCell(new W.TableCellProperties { TableCellWidth = Width<W.TableCellWidth>(C.Style.Width) });
                    Blocks(WC, C.Nodes);
                    if (!(WC.LastChild is W.Paragraph)) WC.Append(new W.Paragraph());
                    WR.Append(WC);
                }
            }
            return WT;
        }

        static T Width<T>(TableWidth TW) where T : W.TableWidthType, new()
        {
            return new T { Width = TW.Width.ToString(), Type = new W.TableWidthUnitValues(TW.Type.ToString().ToLower()) };
        }

        W.Paragraph Par(Paragraph P)
        {
            ParagraphStyle PS = P.Style;
            W.ParagraphProperties PP = new W.ParagraphProperties
            {
                ParagraphStyleId = new W.ParagraphStyleId { Val = "S" + PS.StyleIndex },
                Justification = new W.Justification { Val = new W.JustificationValues(PS.Alignment.ToLower()) },
                Indentation = new W.Indentation { Left = PS.Indents.Left.ToString(), Right = PS.Indents.Right.ToString() },
                SpacingBetweenLines = new W.SpacingBetweenLines { Before = PS.Spacings.SpacingBefore.ToString(), After = PS.Spacings.SpacingAfter.ToString() }
            };
            if (PS.Indents.FirstLine < 0) PP.Indentation.Hanging = (-PS.Indents.FirstLine).ToString();
            else PP.Indentation.FirstLine = PS.Indents.FirstLine.ToString();
            LineSpace LS = PS.Spacings.LineSpacing;
            PP.SpacingBetweenLines.Line = ((int)Math.Round(LS.Spacing * (LS.Type == LineSpacingType.MultipleLines ? 240 : 20))).ToString();
            PP.SpacingBetweenLines.LineRule = LS.Type == LineSpacingType.Exactly ? W.LineSpacingRuleValues.Exact : LS.Type == LineSpacingType.AtLeast ? W.LineSpacingRuleValues.AtLeast : W.LineSpacingRuleValues.Auto;
            if (PS.List.isInList) PP.NumberingProperties = new W.NumberingProperties(new W.NumberingLevelReference { Val = PS.List.Level }, new W.NumberingId { Val = 0 });
            if (PS.TabStops.Count > 0)
                PP.Tabs = new W.Tabs(PS.TabStops.Select(T => new W.TabStop { Position = T.Position,
                    Val = new W.TabStopValues(T.Alignment.ToLower()), Leader = new W.TabStopLeaderCharValues(T.Leader.ToLower()) }));
            W.Paragraph WP = new W.Paragraph(PP);
            Runs(WP, P.Textruns);
            return WP;
        }

        void Runs(OpenXmlElement Parent, TextrunList L)
        {
            foreach (Textrun R in L)
            {
                Fields F = R.Fields;
                if (R.Type == TextrunType.Hyperlink)
                {
                    W.Hyperlink H = new W.Hyperlink();
                    if (F.Hyperlink.Link.StartsWith("#")) H.Anchor = F.Hyperlink.Link.Substring(1);
                    else H.Id = Part.AddHyperlinkRelationship(new Uri(F.Hyperlink.Link, UriKind.RelativeOrAbsolute), true).Id;
                    Runs(H, F.Hyperlink.Textruns);
                    Parent.Append(H);
                }
                else if (R.Type == TextrunType.Field) Field(Parent, F.Field.Instruction, F.Field.Textruns, null, R.Style);
                else if (R.Type == TextrunType.FormField)
                    Field(Parent, Build.FormKinds[(int)F.FormField.Type], F.FormField.Textruns, FFData(F.FormField), R.Style);
                else if (R.Type == TextrunType.Image || R.Type == TextrunType.EmbeddedObject)
                {
                    Image IM = R.Type == TextrunType.Image ? F.Image : F.EmbeddedObject.Image;
                    if (IM != null) Parent.Append(new W.Run(RPr(R.Style), Picture(IM)));
                }
                else
                {
                    W.Run WR = new W.Run(RPr(R.Style));
                    References Rf = R.References;
                    if (Rf.HasFootnote) WR.Append(new W.FootnoteReference { Id = Rf.Index + 1 });
                    else if (Rf.HasEndnote) WR.Append(new W.EndnoteReference { Id = Rf.Index + 1 });
                    else if (Rf.HasComment) WR.Append(new W.CommentReference { Id = Rf.Index.ToString() });
                    else if (Rf.IsFootnote) WR.Append(new W.FootnoteReferenceMark());
                    else if (Rf.IsEndnote) WR.Append(new W.EndnoteReferenceMark());
                    else if (Rf.IsComment) WR.Append(new W.AnnotationReferenceMark());
                    else Text(WR, R.Text);
                    Parent.Append(WR);
                }
            }
        }

        // Text with tabs and breaks; other control characters have no place in XML
        static void Text(W.Run WR, string S)
        {
            string Buf = "";
            foreach (char C in S + "\0")
            {
                if (C >= ' ') { Buf += C; continue; }
                if (Buf != "" || S == "") WR.Append(new W.Text(Buf) { Space = SpaceProcessingModeValues.Preserve });
                Buf = "";
                if (C == '\t') WR.Append(new W.TabChar());
                if (C == '\v' || C == '\n') WR.Append(new W.Break());
                if (C == '\f') WR.Append(new W.Break { Type = W.BreakValues.Page });
            }
        }

        void Field(OpenXmlElement Parent, string Code, TextrunList Result, W.FormFieldData FD, TextStyle TS)
        {
            Parent.Append(new W.Run(RPr(TS), new W.FieldChar { FieldCharType = W.FieldCharValues.Begin, FormFieldData = FD }));
            Parent.Append(new W.Run(RPr(TS), new W.FieldCode(" " + Code + " ") { Space = SpaceProcessingModeValues.Preserve }));
            Parent.Append(new W.Run(RPr(TS), new W.FieldChar { FieldCharType = W.FieldCharValues.Separate }));
            Runs(Parent, Result);
            Parent.Append(new W.Run(RPr(TS), new W.FieldChar { FieldCharType = W.FieldCharValues.End }));
        }

        static W.FormFieldData FFData(FormField FF)
        {
            W.FormFieldData D = new W.FormFieldData(new W.FormFieldName { Val = FF.Name }, new W.Enabled(), new W.CalculateOnExit { Val = FF.Recalculate });
            if (FF.HelpText != "") D.Append(new W.HelpText { Type = W.InfoTextValues.Text, Val = FF.HelpText });
            if (FF.StatusText != "") D.Append(new W.StatusText { Type = W.InfoTextValues.Text, Val = FF.StatusText });
            if (FF.Type == FormFieldType.TextBox)
                D.Append(new W.TextInput(new W.TextBoxFormFieldType { Val = new W.TextBoxFormFieldValues(FF.TextBox.Type.ToLower()) },
                    new W.DefaultTextBoxFormFieldString { Val = FF.TextBox.DefaultText }, new W.MaxLength { Val = (short)FF.TextBox.MaxLength }));
            if (FF.Type == FormFieldType.CheckBox)
                D.Append(new W.CheckBox(FF.CheckBox.AutoSize ? (OpenXmlElement)new W.AutomaticallySizeFormField() : new W.FormFieldSize { Val = FF.CheckBox.Size.ToString() },
                    new W.DefaultCheckBoxFormFieldState { Val = FF.CheckBox.DefaultState }, new W.Checked { Val = FF.CheckBox.Checked }));
            if (FF.Type == FormFieldType.DropDown)
            {
                FF_DropDown DD = FF.DropDown;
                D.Append(new W.DropDownListFormField(new OpenXmlElement[] { new W.DropDownListSelection { Val = DD.CurrentItemIndex },
                    new W.DefaultDropDownListItemIndex { Val = DD.DefaultItemIndex } }.Concat(DD.DropList.Select(I => new W.ListEntryFormField { Val = I }))));
            }
            return D;
        }

        W.Drawing Picture(Image IM)
        {
            ImagePart IP = Part.AddNewPart<ImagePart>("image/png", null);
            using (Stream S = IP.GetStream(FileMode.Create))
                (IM.Bitmap ?? new Bitmap(IM.Metafile)).Save(S, System.Drawing.Imaging.ImageFormat.Png);
            Pictures++;
            return new W.Drawing(string.Format("<w:drawing" + Ns + "><wp:inline><wp:extent cx=\"{0}\" cy=\"{1}\"/><wp:docPr id=\"{2}\" name=\"Picture {2}\"/>"
                + "<a:graphic><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"><pic:pic><pic:nvPicPr><pic:cNvPr id=\"{2}\" name=\"\"/><pic:cNvPicPr/></pic:nvPicPr>"
                + "<pic:blipFill><a:blip r:embed=\"{3}\"/><a:stretch><a:fillRect/></a:stretch></pic:blipFill><pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"{0}\" cy=\"{1}\"/></a:xfrm>"
                + "<a:prstGeom prst=\"rect\"/></pic:spPr></pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing>",
                (long)(IM.Width * 12700), (long)(IM.Height * 12700), Pictures, Part.GetIdOfPart(IP)));
        }

        void Boxes(OpenXmlElement Parent, BasicSectionList L)
        {
            foreach (BasicSection B in L)
            {
                W.Picture P = new W.Picture("<w:pict" + Ns + "><v:shape style=\"width:150pt;height:40pt\"><v:textbox/></v:shape></w:pict>");
                W.TextBoxContent TC = new W.TextBoxContent();
                Blocks(TC, B.Nodes);
                P.Descendants<DocumentFormat.OpenXml.Vml.TextBox>().First().Append(TC);
                if (!(Parent.LastChild is W.Paragraph)) Parent.Append(new W.Paragraph());
                Parent.LastChild.Append(new W.Run(P));
            }
        }

        W.RunProperties RPr(TextStyle TS)
        {
            FontStyle FS = TS.FontStyle;
            W.RunProperties P = new W.RunProperties();
            if (!ParaStyles.Contains(TS.StyleIndex) && TS.StyleIndex != 0) P.RunStyle = new W.RunStyle { Val = "S" + TS.StyleIndex };
            if (TS.FontName != "") P.RunFonts = new W.RunFonts { Ascii = TS.FontName, HighAnsi = TS.FontName };
            if (FS.Bold) P.Bold = new W.Bold();
            if (FS.Italic) P.Italic = new W.Italic();
            if (FS.AllCaps) P.Caps = new W.Caps();
            if (FS.SmallCaps) P.SmallCaps = new W.SmallCaps();
            if (FS.StrikeThrough) P.Strike = new W.Strike();
            if (FS.Hidden) P.Vanish = new W.Vanish();
            if (!TS.TextColor.IsEmpty) P.Color = new W.Color { Val = Hex(TS.TextColor) };
            if (TS.FontSize != 0) P.FontSize = new W.FontSize { Val = ((int)Math.Round(TS.FontSize * 2)).ToString() };
            if (TS.HighlightColor.IsNamedColor) P.Highlight = new W.Highlight { Val = new W.HighlightColorValues(char.ToLower(TS.HighlightColor.Name[0]) + TS.HighlightColor.Name.Substring(1)) };
            if (FS.Underlined) P.Underline = new W.Underline { Val = new W.UnderlineValues(char.ToLower(FS.UnderlineStyle[0]) + FS.UnderlineStyle.Substring(1)) };
            if (FS.Underlined && !FS.UnderlineColor.IsEmpty) P.Underline.Color = Hex(FS.UnderlineColor);
            if (!TS.BackColor.IsEmpty) P.Shading = new W.Shading { Val = W.ShadingPatternValues.Clear, Fill = Hex(TS.BackColor) };
            if (FS.Subscript || FS.Superscript) P.VerticalTextAlignment = new W.VerticalTextAlignment { Val = FS.Subscript ? W.VerticalPositionValues.Subscript : W.VerticalPositionValues.Superscript };
            return P;
        }

        static string Hex(Color C)
        {
            return (C.ToArgb() & 0xFFFFFF).ToString("X6");
        }
    }
}
