// Replacement of the Docs.Word document component, which can't be had: the .doc (Word 97-2003) reader.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using OpenMcdf;
using Sprm = System.Collections.Generic.KeyValuePair<int, int>;

namespace Docs.Word
{
    public partial class Document
    {
        public static Document ReadDOC(string FN)
        {
            try
            {
                return new DocReader().Read(FN);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    class DocReader : StoryBuilder
    {
        // A run of properties from an FKP: the file offsets it covers, its style and sprms
        class Prop
        {
            public int Start, End, Istd;
            public byte[] Sprms;
            public TextStyle Style;
        }
        // A field being read: its instruction, result runs and form field data
        class Fld
        {
            public StringBuilder Code = new StringBuilder();
            public TextrunList Result = new TextrunList(), Keep;
            public bool InResult;
            public int Data = -1;
            public TextStyle Style;
        }

        byte[] W, T, D;
        int Lw, Fc0;
        StringBuilder Text = new StringBuilder();
        List<int> FcOf = new List<int>();
        List<Prop> Chp = new List<Prop>(), Pap = new List<Prop>();
        List<string> Fonts = new List<string>();
        Stack<Fld> Fields = new Stack<Fld>();
        Section Sec;
        HashSet<int> SectionEnds;
        Dictionary<int, int> FtnRefs, EdnRefs, AtnRefs;

        // Operand sizes of sprms by their spra, 0 for variable
        static readonly int[] Sizes = { 1, 1, 2, 4, 2, 2, 0, 3 };
        static int U16(byte[] B, int O) { return BitConverter.ToUInt16(B, O); }
        static int I32(byte[] B, int O) { return BitConverter.ToInt32(B, O); }
        int Fc(int I) { return I32(W, Fc0 + I * 8); }
        int Lcb(int I) { return I32(W, Fc0 + I * 8 + 4); }
        int Ccp(int I) { return I32(W, Lw + 12 + I * 4); }

        static byte[] Stream(RootStorage R, string Name)
        {
            using (CfbStream S = R.OpenStream(Name))
            {
                MemoryStream M = new MemoryStream();
                S.CopyTo(M);
                return M.ToArray();
            }
        }

        // The CPs of a PLC in the table stream and the offsets of its data of Size bytes each
        int[] Plc(int I, int Size, out int[] Data)
        {
            int N = Lcb(I) == 0 ? 0 : (Lcb(I) - 4) / (4 + Size), O = Fc(I);
            Data = Enumerable.Range(0, N).Select(K => O + (N + 1) * 4 + K * Size).ToArray();
            return Enumerable.Range(0, N == 0 ? 0 : N + 1).Select(K => I32(T, O + K * 4)).ToArray();
        }

        // Each sprm of a grpprl with the offset of its operand
        static IEnumerable<Sprm> Sprms(byte[] G)
        {
            for (int i = 0; i + 2 <= G.Length;)
            {
                int Op = U16(G, i), Size = Sizes[Op >> 13];
                i += 2;
                if (Size == 0) Size = Op == 0xD608 || Op == 0xD606 ? U16(G, i) + 1 : G[i] + 1;
                if (i + Size > G.Length) yield break;
                yield return new Sprm(Op, i);
                i += Size;
            }
        }

        static string Xst(byte[] B, ref int O)
        {
            int N = U16(B, O);
            O += 2 + N * 2;
            return Encoding.Unicode.GetString(B, O - N * 2, N * 2);
        }

        internal Document Read(string FN)
        {
            using (RootStorage R = RootStorage.OpenRead(FN))
            {
                W = Stream(R, "WordDocument");
                T = Stream(R, (U16(W, 0xA) & 0x200) != 0 ? "1Table" : "0Table");
                CfbStream S;
                D = R.TryOpenStream("Data", out S) ? Stream(R, "Data") : new byte[0];
            }
            Lw = 34 + U16(W, 32) * 2 + 2;
            Fc0 = Lw + U16(W, Lw - 2) * 4 + 2;

            // Piece table: the text with the file offset of each character
            int C = Fc(33);
            while (T[C] == 1) C += 3 + U16(T, C + 1);
            int N = (I32(T, C + 1) - 4) / 12;
            for (int k = 0; k < N; k++)
            {
                int Cp = I32(T, C + 5 + k * 4), Len = I32(T, C + 9 + k * 4) - Cp, F = I32(T, C + 5 + (N + 1) * 4 + k * 8 + 2);
                bool Comp = (F & 0x40000000) != 0;
                F &= 0x3FFFFFFF;
                if (Comp) F /= 2;
                Text.Append(Comp ? Encoding.GetEncoding(1252).GetString(W, F, Len) : Encoding.Unicode.GetString(W, F, Len * 2));
                for (int j = 0; j < Len; j++) FcOf.Add(F + j * (Comp ? 1 : 2));
            }
            int[] Dat;
            foreach (bool Chars in new[] { true, false })
                foreach (int P in Plc(Chars ? 12 : 13, 4, out Dat).Length > 0 ? Dat : new int[0])
                {
                    int Pg = (I32(T, P) & 0x3FFFFF) * 512, Cnt = W[Pg + 511];
                    for (int k = 0; k < Cnt; k++)
                    {
                        Prop X = new Prop { Start = I32(W, Pg + k * 4), End = I32(W, Pg + k * 4 + 4), Sprms = new byte[0] };
                        int B = W[Pg + (Cnt + 1) * 4 + k * (Chars ? 1 : 13)] * 2;
                        if (Chars && B > 0) X.Sprms = W.Skip(Pg + B + 1).Take(W[Pg + B]).ToArray();
                        if (!Chars)
                        {
                            int Len = W[Pg + B] == 0 ? W[Pg + B + 1] * 2 : W[Pg + B] * 2 - 1, O = Pg + B + (W[Pg + B] == 0 ? 2 : 1);
                            X.Istd = U16(W, O);
                            X.Sprms = W.Skip(O + 2).Take(Len - 2).ToArray();
                        }
                        (Chars ? Chp : Pap).Add(X);
                    }
                }

            // Fonts and style names
            int Fo = Fc(15) + 4;
            for (int k = 0; k < (Lcb(15) > 0 ? U16(T, Fc(15)) : 0); k++)
            {
                Fonts.Add(Encoding.Unicode.GetString(T, Fo + 40, T[Fo] - 39).Split('\0')[0]);
                Fo += T[Fo] + 1;
            }
            int So = Fc(1), Cstd = U16(T, So + 2), BaseSize = U16(T, So + 4);
            So += 2 + U16(T, So);
            for (int k = 0; k < Cstd; k++)
            {
                int Cb = U16(T, So), O = So + 2 + BaseSize;
                Doc.StyleSheet.Names.Add(Cb == 0 ? "" : Xst(T, ref O));
                So += 2 + Cb;
            }

            // Document properties from the DOP
            DocProperties Pr = Doc.Properties;
            int Dop = Fc(31);
            Pr.ApplicationVersion = U16(W, 2).ToString();
            Pr.DefTabStopInterval = U16(T, Dop + 10);
            Pr.TimeCreated = TimeDate.Dttm(I32(T, Dop + 0x14));
            Pr.TimeRevised = TimeDate.Dttm(I32(T, Dop + 0x18));
            Pr.TimeLastPrinted = TimeDate.Dttm(I32(T, Dop + 0x1C));
            Pr.Revision = U16(T, Dop + 0x20);
            Pr.TimeEdited = I32(T, Dop + 0x22);
            Pr.CountOfWords = I32(T, Dop + 0x26);
            Pr.CountOfChars = I32(T, Dop + 0x2A);
            Pr.CountOfPages = U16(T, Dop + 0x2E);
            Pr.CountOfParagraphs = I32(T, Dop + 0x30);
            Pr.CountOfLines = I32(T, Dop + 0x3C);
            Pr.Zoom = Lcb(31) > 84 ? (U16(T, Dop + 82) >> 3) & 0x1FF : 0;
            bool Facing = (T[Dop] & 1) != 0;

            // Stories, in the order of the text: main, footnotes, headers, macros, comments, endnotes, text boxes
            int[] Start = new int[8];
            for (int k = 1; k < 8; k++) Start[k] = Start[k - 1] + Ccp(k - 1);
            FtnRefs = Refs(2);
            EdnRefs = Refs(46);
            AtnRefs = Refs(4);
            int[] Sed = Plc(6, 12, out Dat);
            SectionEnds = new HashSet<int>(Sed.Skip(1));
            Sec = new Section();
            Cur = new Story { Nodes = Sec.Nodes };
            int[] Hdd = Plc(11, 0, out Dat);
            for (int s = 0; s < Sed.Length - 1; s++)
            {
                int Sepx = I32(T, Fc(6) + Sed.Length * 4 + s * 12 + 2);
                SectionProps(Sepx >= 0 && Sepx < W.Length ? W.Skip(Sepx + 2).Take(U16(W, Sepx)).ToArray() : new byte[0]);
                Doc.Sections.Add(Sec);
                Sec.Headers.DifferentEvenOdd = Sec.Footers.DifferentEvenOdd = Facing;
                // Headers of the section: even, odd, even footer, odd footer, first, first footer
                for (int h = 0; h < 6 && Hdd.Length > 7 + s * 6 + h; h++)
                {
                    HeadersFooters HF = h == 0 || h == 1 || h == 4 ? Sec.Headers : Sec.Footers;
                    if ((h == 0 || h == 2) && !Facing || h >= 4 && !HF.DifferentFirstPage) continue;
                    BasicSection B = h >= 4 ? HF.FirstPage : h % 2 == 0 ? HF.EvenPage : HF.OddPage;
                    Into(B.Nodes, 0, Start[2] + Hdd[6 + s * 6 + h], Start[2] + Hdd[7 + s * 6 + h] - 1);
                }
                Chars(Sed[s], Math.Min(Sed[s + 1], Start[1]));
                if (s < Sed.Length - 2) Sec = new Section();
                Cur.Nodes = Sec.Nodes;
            }
            Notes(3, Start[1], Doc.Footnotes, 1);
            Notes(5, Start[4], Doc.Comments, 3);
            Notes(47, Start[5], Doc.Endnotes, 2);
            Notes(56, Start[6], Doc.Textboxes, 0);
            Notes(58, Start[7], Doc.HeaderTextboxes, 0);
            return Doc;
        }

        Dictionary<int, int> Refs(int I)
        {
            int[] Dat;
            int[] Cps = Plc(I, I == 4 ? 30 : 2, out Dat);
            return Enumerable.Range(0, Math.Max(0, Cps.Length - 1)).ToDictionary(K => Cps[K], K => K);
        }

        // The notes, comments or text boxes of a story, split by the CPs of their PLC
        void Notes(int I, int Start, BasicSectionList L, int Kind)
        {
            int[] Dat, Cps = Plc(I, I == 56 || I == 58 ? 22 : 0, out Dat);
            int[] AtnDat;
            Plc(4, 30, out AtnDat);
            for (int k = 0; k + 1 < Cps.Length - (Kind == 0 ? 0 : 1); k++)
            {
                int End = Start + Cps[k + 1] - (Kind == 0 ? 1 : 0);
                if (Kind == 0 && End <= Start + Cps[k]) continue;
                BasicSection B = new BasicSection();
                if (Kind == 3 && k < AtnDat.Length)
                {
                    int O = AtnDat[k], Own = Fc(36), Ib = U16(T, O + 20);
                    B.CommentProperties = new CommentProperties { Initials = Encoding.Unicode.GetString(T, O + 2, U16(T, O) * 2) };
                    for (int j = 0; Own < Fc(36) + Lcb(36); j++)
                    {
                        string A = Xst(T, ref Own);
                        if (j == Ib) B.CommentProperties.AuthorName = A;
                    }
                    if (Lcb(112) >= (k + 1) * 18) B.CommentProperties.DateTime = TimeDate.Dttm(I32(T, Fc(112) + k * 18)).Time() ?? new DateTime();
                }
                L.Add(B);
                Into(B.Nodes, Kind, Start + Cps[k], End);
            }
        }

        void Into(NodeList Nodes, int Kind, int From, int To)
        {
            Story Keep = Cur;
            Cur = new Story { Nodes = Nodes, Kind = Kind };
            Chars(From, To);
            Cur = Keep;
        }

        static Prop Find(List<Prop> L, int Fc)
        {
            return L.FirstOrDefault(P => Fc >= P.Start && Fc < P.End) ?? new Prop { Sprms = new byte[0] };
        }

        void SectionProps(byte[] G)
        {
            PageSettings PS = Sec.Style.PageSettings;
            foreach (Sprm S in Sprms(G))
            {
                int V = G.Length - S.Value >= 2 ? (short)U16(G, S.Value) : G[S.Value];
                switch (S.Key)
                {
                    case 0xB01F: PS.PageWidth = V; break;
                    case 0xB020: PS.PageHeight = V; break;
                    case 0x301D: if (G[S.Value] == 2) PS.Orientation = "Landscape"; break;
                    case 0xB021: PS.Margins.Left = V; break;
                    case 0xB022: PS.Margins.Right = V; break;
                    case 0x9023: PS.Margins.Top = V; break;
                    case 0x9024: PS.Margins.Bottom = V; break;
                    case 0xB025: PS.Margins.Gutter = V; break;
                    case 0xB017: PS.Margins.Header = V; break;
                    case 0xB018: PS.Margins.Footer = V; break;
                    case 0x300A: Sec.Headers.DifferentFirstPage = Sec.Footers.DifferentFirstPage = G[S.Value] != 0; break;
                }
            }
        }

        TextStyle Style(Prop P)
        {
            if (P.Style != null) return P.Style;
            TextStyle TS = P.Style = new TextStyle();
            FontStyle FS = TS.FontStyle;
            byte[] G = P.Sprms;
            foreach (Sprm S in Sprms(G))
            {
                int V = G[S.Value], V2 = G.Length - S.Value >= 2 ? U16(G, S.Value) : V;
                bool On = V == 1 || V == 0x81;
                switch (S.Key)
                {
                    case 0x0835: FS.Bold = On; break;
                    case 0x0836: FS.Italic = On; break;
                    case 0x0837: FS.StrikeThrough = On; break;
                    case 0x083B: FS.AllCaps = On; break;
                    case 0x083C: FS.Hidden = On; break;
                    case 0x2A3E: FS.Underlined = V != 0; if (V != 0) FS.UnderlineStyle = "Single"; break;
                    case 0x4A43: TS.FontSize = V2 / 2f; break;
                    case 0x4A4F: if (V2 < Fonts.Count) TS.FontName = Fonts[V2]; break;
                    case 0x4A30: TS.StyleIndex = V2; break;
                    case 0x2A48: FS.Superscript = V == 1; FS.Subscript = V == 2; break;
                    case 0x6870: if (G[S.Value + 3] == 0) TS.TextColor = Color.FromArgb(G[S.Value], G[S.Value + 1], G[S.Value + 2]); break;
                    case 0xCA71: if (G[S.Value + 8] == 0) TS.BackColor = Color.FromArgb(G[S.Value + 5], G[S.Value + 6], G[S.Value + 7]); break;
                }
            }
            return TS;
        }

        static void ParStyle(ParagraphStyle PS, byte[] G)
        {
            foreach (Sprm S in Sprms(G))
            {
                int V = G.Length - S.Value >= 2 ? (short)U16(G, S.Value) : G[S.Value];
                switch (S.Key)
                {
                    case 0x2403: case 0x2461: if (G[S.Value] < 4) PS.Alignment = new[] { "Left", "Center", "Right", "Both" }[G[S.Value]]; break;
                    case 0x840F: case 0x845E: PS.Indents.Left = V; break;
                    case 0x840E: case 0x845D: PS.Indents.Right = V; break;
                    case 0x8411: case 0x8460: PS.Indents.FirstLine = V; break;
                    case 0xA413: PS.Spacings.SpacingBefore = V; break;
                    case 0xA414: PS.Spacings.SpacingAfter = V; break;
                    case 0x6412:
                        LineSpace LS = PS.Spacings.LineSpacing;
                        LS.Type = U16(G, S.Value + 2) != 0 ? LineSpacingType.MultipleLines : V < 0 ? LineSpacingType.Exactly : LineSpacingType.AtLeast;
                        LS.Spacing = Math.Abs(V) / (LS.Type == LineSpacingType.MultipleLines ? 240f : 20f);
                        break;
                }
            }
        }

        static int Op(Prop P, int Op, int Def)
        {
            foreach (Sprm S in Sprms(P.Sprms))
                if (S.Key == Op) return Sizes[Op >> 13] == 4 ? I32(P.Sprms, S.Value) : Sizes[Op >> 13] == 2 ? (short)U16(P.Sprms, S.Value) : P.Sprms[S.Value];
            return Def;
        }

        // Reads the characters From..To of the text into the current story
        void Chars(int From, int To)
        {
            Prop Last = null;
            for (int Cp = From; Cp < To && Cp < Text.Length; Cp++)
            {
                char Ch = Text[Cp];
                Prop P = Find(Chp, FcOf[Cp]);
                Fld F = Fields.Count > 0 ? Fields.Peek() : null;
                if (Ch == 0x13)
                {
                    Fields.Push(new Fld { Keep = Target, Style = Style(P) });
                    Target = new TextrunList();
                }
                else if (Ch == 0x14 && F != null)
                {
                    F.InResult = true;
                    Target = F.Result;
                }
                else if (Ch == 0x15 && F != null)
                {
                    Fields.Pop();
                    Target = F.Keep;
                    FormField FF = F.Data >= 0 && F.Data + 72 < D.Length ? FormData(F.Data) : new FormField();
                    Add(Build.Field(F.Code.ToString(), F.Result, FF, F.Style));
                }
                else if (F != null && !F.InResult)
                {
                    if (Ch == 1 && F.Code.ToString().Contains("FORM")) F.Data = Op(P, 0x6A03, -1);
                    if (Ch >= ' ') F.Code.Append(Ch);
                }
                else if (Ch == 0x0D || Ch == 0x07 || Ch == 0x0C && SectionEnds.Contains(Cp + 1))
                {
                    Prop PP = Find(Pap, FcOf[Cp]);
                    int Itap = Op(PP, 0x6649, 0), L = Itap > 0 ? Itap : Op(PP, 0x2416, 0) != 0 ? 1 : 0;
                    if (Op(PP, 0x2417, 0) != 0 || Op(PP, 0x244C, 0) != 0)
                    {
                        List<int> X = null;
                        foreach (Sprm S in Sprms(PP.Sprms).Where(S => S.Key == 0xD608))
                            X = Enumerable.Range(1, PP.Sprms[S.Value + 2]).Select(I => (short)U16(PP.Sprms, S.Value + 3 + I * 2) - (short)U16(PP.Sprms, S.Value + 3)).ToList();
                        Cur.Par = null;
                        EndRow(L, Math.Abs(Op(PP, 0x9407, 0)), X);
                    }
                    else
                    {
                        ParStyle(EndPar(PP.Istd, L).Style, PP.Sprms);
                        if (Ch == 0x07 || Op(PP, 0x244B, 0) != 0) EndCell(L);
                    }
                }
                else if (Ch == 0x0B || Ch == 0x0C) Add(new Textrun(Ch == 0x0B ? "\v" : "\f") { Type = Ch == 0x0B ? TextrunType.LineBreak : TextrunType.PageBreak, Style = Style(P) });
                else if (Ch == 0x02 || Ch == 0x05)
                {
                    Textrun R = Add(new Textrun(Ch.ToString()) { Style = Style(P) });
                    References Rf = R.References;
                    int I;
                    if (Cur.Kind == 0 && Ch == 2 && FtnRefs.TryGetValue(Cp, out I)) { Rf.HasFootnote = true; Rf.Index = I; }
                    if (Cur.Kind == 0 && Ch == 2 && EdnRefs.TryGetValue(Cp, out I)) { Rf.HasEndnote = true; Rf.Index = I; }
                    if (Cur.Kind == 0 && Ch == 5 && AtnRefs.TryGetValue(Cp, out I)) { Rf.HasComment = true; Rf.Index = I; }
                    Rf.IsFootnote = Cur.Kind == 1;
                    Rf.IsEndnote = Cur.Kind == 2;
                    Rf.IsComment = Cur.Kind == 3;
                }
                else if (Ch == 0x01)
                {
                    int Loc = Op(P, 0x6A03, -1);
                    Image IM = Loc >= 0 && Op(P, 0x0806, 0) == 0 ? Picture(Loc) : null;
                    if (IM != null) Add(new Textrun("\u0001") { Type = TextrunType.Image, Style = Style(P) }).Fields.Image = IM;
                }
                else if (Ch >= ' ' || Ch == '\t')
                {
                    if (LastRun != null && P == Last) LastRun.Text += Ch;
                    else LastRun = Add(new Textrun(Ch.ToString()) { Style = Style(P) });
                    Last = P;
                    continue;
                }
                LastRun = null;
                if (Ch == 0x0C && SectionEnds.Contains(Cp + 1)) Container(0);
            }
            if (Cur.Par != null) EndPar(0, 0);
        }

        // Form field data in the Data stream: after a 68-byte header, the FFData
        FormField FormData(int O)
        {
            FormField FF = new FormField();
            O += U16(D, O + 4) + 4;
            int Bits = U16(D, O);
            FF.Recalculate = (Bits & 0x4000) != 0;
            FF.Protected = (Bits & 0x200) != 0;
            FF.TextBox.MaxLength = U16(D, O + 2);
            FF.CheckBox.Size = U16(D, O + 4);
            FF.CheckBox.AutoSize = (Bits & 0x400) == 0;
            O += 6;
            FF.Name = Xst(D, ref O);
            O += 2;
            int Type = Bits & 3, Res = (Bits >> 2) & 31, Def = 0;
            if (Type == 0)
            {
                FF.TextBox.DefaultText = Xst(D, ref O);
                O += 2;
            }
            else
            {
                Def = U16(D, O);
                O += 2;
            }
            Build.Choice(FF, Res, Def);
            string[] X = new string[5];
            for (int k = 0; k < 5; k++)
            {
                X[k] = Xst(D, ref O);
                O += 2;
            }
            FF.HelpText = X[1];
            FF.StatusText = X[2];
            if (Type == 2)
            {
                int N = U16(D, O + 2);
                O += 6;
                for (int k = 0; k < N; k++) FF.DropDown.DropList.Add(Xst(D, ref O));
            }
            return FF;
        }

        // A picture in the Data stream: a PICF, then the OfficeArt records that hold the BLIP
        Image Picture(int O)
        {
            int End = O + I32(D, O), Head = U16(D, O + 4);
            Image IM = Blip(O + Head + (U16(D, O + 6) == 0x66 ? D[O + Head] + 1 : 0), End);
            if (IM == null) return null;
            IM.Width = (short)U16(D, O + 28) * U16(D, O + 32) / 20000f;
            IM.Height = (short)U16(D, O + 30) * U16(D, O + 34) / 20000f;
            return IM;
        }

        Image Blip(int O, int End)
        {
            for (; O + 8 <= End; O += 8 + I32(D, O + 4))
            {
                int Ver = U16(D, O) & 15, Inst = U16(D, O) >> 4, Type = U16(D, O + 2);
                Image IM = null;
                if (Type == 0xF007) IM = Blip(O + 44 + D[O + 41], O + 8 + I32(D, O + 4));
                else if (Ver == 15) IM = Blip(O + 8, O + 8 + I32(D, O + 4));
                else if (Type >= 0xF01A && Type <= 0xF029)
                {
                    // The second instance of each BLIP type holds two UIDs
                    int Uids = (Inst & 1) != 0 ? 32 : 16, Data = O + 8 + Uids, Len = I32(D, O + 4) - Uids;
                    string Kind = Type == 0xF01A ? "emf" : Type == 0xF01B ? "wmf" : Type == 0xF01D || Type == 0xF02A ? "jpeg" : Type == 0xF01F ? "bmp" : "png";
                    byte[] B;
                    if (Type <= 0xF01C)
                    {
                        MemoryStream M = new MemoryStream();
                        if (D[Data + 32] == 0) new DeflateStream(new MemoryStream(D, Data + 36, Len - 36), CompressionMode.Decompress).CopyTo(M);
                        else M.Write(D, Data + 34, Len - 34);
                        B = M.ToArray();
                    }
                    else B = D.Skip(Data + 1).Take(Len - 1).ToArray();
                    IM = Build.Image(B, Kind);
                }
                if (IM != null) return IM;
            }
            return null;
        }
    }
}
