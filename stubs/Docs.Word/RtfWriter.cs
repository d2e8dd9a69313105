// Replacement of the Docs.Word document component, which can't be had: the .rtf writer.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;

namespace Docs.Word
{
    public partial class Document
    {
        public void WriteRTF(string FN)
        {
            File.WriteAllText(FN, new RtfWriter { Doc = this }.Write(), Encoding.ASCII);
        }
    }

    class RtfWriter
    {
        internal Document Doc;
        StringBuilder O = new StringBuilder();
        List<string> Fonts = new List<string>();
        List<Color> Colors = new List<Color> { Color.Empty };
        HashSet<int> ParaStyles;

        internal string Write()
        {
            ParaStyles = new HashSet<int>(Doc.AllParagraphs().Select(P => P.Style.StyleIndex));
            foreach (Section S in Doc.Sections)
            {
                PageSettings PS = S.Style.PageSettings;
                PageMargins M = PS.Margins;
                O.Append(S == Doc.Sections[0] ? "\\sectd" : "\\sect\\sectd").Append(Words("pgwsxn", PS.PageWidth, "pghsxn", PS.PageHeight, "marglsxn", M.Left,
                    "margrsxn", M.Right, "margtsxn", M.Top, "margbsxn", M.Bottom, "guttersxn", M.Gutter, "headery", M.Header, "footery", M.Footer));
                if (PS.Orientation == "Landscape") O.Append("\\lndscpsxn");
                if (S.Headers.DifferentFirstPage) O.Append("\\titlepg");
                foreach (string Kind in new[] { "header", "footer" })
                {
                    HeadersFooters HF = Kind == "header" ? S.Headers : S.Footers;
                    Part(Kind, HF.OddPage);
                    Part(Kind + "l", HF.EvenPage);
                    Part(Kind + "f", HF.FirstPage);
                }
                Blocks(S.Nodes, 0);
            }

            DocProperties Pr = Doc.Properties;
            StringBuilder H = new StringBuilder("{\\rtf1\\ansi\\ansicpg1252\\deff0\\uc1{\\fonttbl");
            for (int i = 0; i < Fonts.Count; i++) H.Append("{\\f" + i + " " + Esc(Fonts[i]) + ";}");
            H.Append("}{\\colortbl;");
            foreach (Color C in Colors.Skip(1)) H.Append("\\red" + C.R + "\\green" + C.G + "\\blue" + C.B + ";");
            H.Append("}{\\stylesheet");
            for (int i = 0; i < Doc.StyleSheet.Names.Count; i++)
                if (!string.IsNullOrEmpty(Doc.StyleSheet.Names[i]))
                    H.Append(ParaStyles.Contains(i) || i == 0 ? "{\\s" + i : "{\\*\\cs" + i).Append(" " + Esc(Doc.StyleSheet.Names[i]) + ";}");
            H.Append("}{\\info{\\version" + Pr.Revision + "}" + Time("creatim", Pr.TimeCreated) + Time("revtim", Pr.TimeRevised) + Time("printim", Pr.TimeLastPrinted));
            H.Append("{\\nofpages" + Pr.CountOfPages + "}{\\nofwords" + Pr.CountOfWords + "}{\\nofchars" + Pr.CountOfChars + "}{\\edmins" + Pr.TimeEdited + "}}");
            H.Append(Words("deftab", Pr.DefTabStopInterval, "viewscale", Pr.Zoom));
            if (Doc.Sections.Any(S => S.Headers.DifferentEvenOdd)) H.Append("\\facingp");
            return H.Append(O).Append("}").ToString();
        }

        static string Words(params object[] NamesAndValues)
        {
            string S = "";
            for (int i = 0; i < NamesAndValues.Length; i += 2)
                if ((int)NamesAndValues[i + 1] != 0) S += "\\" + NamesAndValues[i] + NamesAndValues[i + 1];
            return S;
        }

        static string Time(string Name, TimeDate T)
        {
            return T.Year == 0 ? "" : "{\\" + Name + Words("yr", T.Year + 1900, "mo", T.Month, "dy", T.Day, "hr", T.Hours, "min", T.Mins) + "}";
        }

        void Part(string Kind, BasicSection B)
        {
            if (B.Nodes.Count == 0) return;
            O.Append("{\\" + Kind + " ");
            Blocks(B.Nodes, 0);
            O.Append("}");
        }

        void Blocks(NodeList L, int Level, string LastEnd = "\\par")
        {
            for (int i = 0; i < L.Count; i++)
            {
                if (L[i] is Paragraph) Par((Paragraph)L[i], Level, i == L.Count - 1 ? LastEnd : "\\par");
                else Table((Table)L[i], Level + 1);
            }
        }

        void Table(Table T, int Level)
        {
            string End = Level == 1 ? "\\cell" : "\\nestcell";
            foreach (Row R in T.Rows)
            {
                string Def = "\\trowd" + Words("trrh", R.Style.Height);
                int X = 0;
                foreach (Cell C in R.Cells) Def += "\\cellx" + (X += C.Style.Width.Type == WidthType.Dxa ? C.Style.Width.Width : 9360 / R.Cells.Count);
                if (Level == 1) O.Append(Def);
                foreach (Cell C in R.Cells)
                {
                    Blocks(C.Nodes, Level, End);
                    if (!(C.Nodes.LastOrDefault() is Paragraph)) O.Append("\\pard\\intbl\\itap" + Level + End);
                }
                O.Append(Level == 1 ? "\\row" : "{\\*\\nesttableprops" + Def + "\\nestrow}{\\nonesttables\\par}");
            }
        }

        void Par(Paragraph P, int Level, string End)
        {
            O.Append("\\pard\\plain" + (Level > 0 ? "\\intbl\\itap" + Level : "") + "\\s" + P.Style.StyleIndex);
            O.Append(" ");
            Runs(P.Textruns);
            O.Append(End);
        }

        void Runs(TextrunList L)
        {
            foreach (Textrun R in L)
            {
                Fields F = R.Fields;
                References Rf = R.References;
                O.Append("{" + Chr(R.Style) + " ");
                if (R.Type == TextrunType.Hyperlink) Field("HYPERLINK \"" + F.Hyperlink.Link + "\"", F.Hyperlink.Textruns, "");
                else if (R.Type == TextrunType.Field) Field(F.Field.Instruction, F.Field.Textruns, "");
                else if (R.Type == TextrunType.FormField) Field(Build.FormKinds[(int)F.FormField.Type], F.FormField.Textruns, FormData(F.FormField));
                else if (R.Type == TextrunType.Image) Pict(F.Image);
                else if (R.Type == TextrunType.EmbeddedObject)
                {
                    O.Append("{\\object" + (F.EmbeddedObject.ObjectType == "Link" ? "\\objlink" : "\\objemb") + "{\\*\\objclass " + Esc(F.EmbeddedObject.ObjectClass) + "}{\\result ");
                    Pict(F.EmbeddedObject.Image);
                    O.Append("}}");
                }
                else if (Rf.HasFootnote || Rf.HasEndnote || Rf.IsFootnote || Rf.IsEndnote)
                {
                    O.Append("\\chftn");
                    BasicSectionList N = Rf.HasFootnote ? Doc.Footnotes : Doc.Endnotes;
                    if ((Rf.HasFootnote || Rf.HasEndnote) && Rf.Index < N.Count) Note(Rf.HasEndnote ? "{\\footnote\\ftnalt " : "{\\footnote ", N[Rf.Index]);
                }
                else if (Rf.HasComment || Rf.IsComment)
                {
                    CommentProperties CP = Rf.HasComment && Rf.Index < Doc.Comments.Count ? Doc.Comments[Rf.Index].CommentProperties : null;
                    if (CP != null) O.Append("{\\*\\atnid " + Esc(CP.Initials) + "}{\\*\\atnauthor " + Esc(CP.AuthorName) + "}");
                    O.Append("\\chatn");
                    if (CP != null) Note("{\\*\\annotation{\\*\\atndate " + TimeDate.From(CP.DateTime).Dttm() + "}", Doc.Comments[Rf.Index]);
                }
                else O.Append(Esc(R.Text));
                O.Append("}");
            }
        }

        void Note(string Start, BasicSection B)
        {
            O.Append(Start);
            Blocks(B.Nodes, 0);
            O.Append("}");
        }

        void Field(string Code, TextrunList Result, string Data)
        {
            O.Append("{\\field{\\*\\fldinst " + Esc(Code) + Data + "}{\\fldrslt ");
            Runs(Result);
            O.Append("}}");
        }

        static string FormData(FormField FF)
        {
            string S = "{\\*\\formfield{\\fftype" + (int)FF.Type + (FF.Recalculate ? "\\ffrecalc" : "") + (FF.Protected ? "\\ffprot" : "");
            if (FF.Type == FormFieldType.TextBox) S += "\\ffmaxlen" + FF.TextBox.MaxLength + "{\\*\\ffdeftext " + Esc(FF.TextBox.DefaultText) + "}";
            if (FF.Type == FormFieldType.CheckBox)
                S += "\\ffres" + (FF.CheckBox.Checked ? 1 : 0) + "\\ffdefres" + (FF.CheckBox.DefaultState ? 1 : 0) + (FF.CheckBox.AutoSize ? "\\ffsize0" : "\\ffsize1\\ffhps" + FF.CheckBox.Size);
            if (FF.Type == FormFieldType.DropDown)
                S += "\\ffres" + FF.DropDown.CurrentItemIndex + "\\ffdefres" + FF.DropDown.DefaultItemIndex + string.Concat(FF.DropDown.DropList.Select(I => "{\\*\\ffl " + Esc(I) + "}"));
            return S + "{\\*\\ffname " + Esc(FF.Name) + "}" + (FF.HelpText != "" ? "{\\*\\ffhelptext " + Esc(FF.HelpText) + "}" : "")
                + (FF.StatusText != "" ? "{\\*\\ffstattext " + Esc(FF.StatusText) + "}" : "") + "}}";
        }

        void Pict(Image IM)
        {
            if (IM == null || IM.Bitmap == null && IM.Metafile == null) return;
            Bitmap B = IM.Bitmap ?? new Bitmap(IM.Metafile);
            MemoryStream MS = new MemoryStream();
            B.Save(MS, System.Drawing.Imaging.ImageFormat.Png);
            O.Append("{\\pict\\pngblip\\picw" + B.Width + "\\pich" + B.Height + "\\picwgoal" + (int)Math.Round(IM.Width * 20) + "\\pichgoal" + (int)Math.Round(IM.Height * 20) + " ");
            O.Append(string.Concat(MS.ToArray().Select(X => X.ToString("x2")))).Append("}");
        }

        string Chr(TextStyle TS)
        {
            FontStyle FS = TS.FontStyle;
            string S = "\\plain";
            if (TS.StyleIndex != 0 && !ParaStyles.Contains(TS.StyleIndex)) S += "\\cs" + TS.StyleIndex;
            if (TS.FontName != "")
            {
                if (!Fonts.Contains(TS.FontName)) Fonts.Add(TS.FontName);
                S += "\\f" + Fonts.IndexOf(TS.FontName);
            }
            S += Words("fs", (int)Math.Round(TS.FontSize * 2), "cf", ColorIndex(TS.TextColor), "highlight", ColorIndex(TS.HighlightColor), "chcbpat", ColorIndex(TS.BackColor));
            bool[] On = { FS.Bold, FS.Italic, FS.Underlined, FS.StrikeThrough, FS.AllCaps, FS.SmallCaps, FS.Hidden, FS.Subscript, FS.Superscript };
            return S + string.Concat("b i ul strike caps scaps v sub super".Split(' ').Where((W, I) => On[I]).Select(W => "\\" + W));
        }

        int ColorIndex(Color C)
        {
            if (C.IsEmpty) return 0;
            int I = Colors.FindIndex(X => !X.IsEmpty && X.ToArgb() == C.ToArgb());
            if (I < 0) Colors.Add(C);
            return I < 0 ? Colors.Count - 1 : I;
        }

        // Text as RTF: tabs and breaks as words, other control characters dropped, the rest as \u where not ASCII
        static string Esc(string T)
        {
            StringBuilder S = new StringBuilder();
            foreach (char C in T)
            {
                if (C == '\\' || C == '{' || C == '}') S.Append("\\" + C);
                else if (C == '\t') S.Append("\\tab ");
                else if (C == '\v' || C == '\n') S.Append("\\line ");
                else if (C == '\f') S.Append("\\page ");
                else if (C > 127) S.Append("\\u" + (short)C + "?");
                else if (C >= ' ') S.Append(C);
            }
            return S.ToString();
        }
    }
}
