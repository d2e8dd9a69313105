// Replacement of the Docs.Word document component, which can't be had: the .doc (Word 97) writer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using OpenMcdf;
using Run = System.Collections.Generic.KeyValuePair<int, byte[]>;

namespace Docs.Word
{
    public partial class Document
    {
        public void WriteDOC(string FN)
        {
            new DocWriter { Doc = this }.Write(FN);
        }
    }

    // Images, form fields and text boxes are written as their text
    class DocWriter
    {
        internal Document Doc;
        StringBuilder Text = new StringBuilder();
        // Runs of character and paragraph properties, each with the CP that ends it
        List<Run> Chp = new List<Run>(), Pap = new List<Run>();
        List<string> Fonts = new List<string> { "Times New Roman" }, Authors = new List<string>();
        // Field characters with their FLD
        List<Run> Fld = new List<Run>();
        List<int> FtnRef = new List<int>(), EdnRef = new List<int>(), AtnRef = new List<int>(), Ftn = new List<int>(), Edn = new List<int>(), Atn = new List<int>();
        HashSet<int> ParaStyles;
        MemoryStream W = new MemoryStream(), T = new MemoryStream();
        byte[] Fib = new byte[0x800];

        static byte[] Bytes(params object[] V)
        {
            MemoryStream M = new MemoryStream();
            foreach (object O in V)
            {
                byte[] B = O == null ? new byte[0] : O is byte[] ? (byte[])O : O is int ? BitConverter.GetBytes((int)O) : O is short ? BitConverter.GetBytes((short)O)
                    : O is ushort ? BitConverter.GetBytes((ushort)O) : new[] { (byte)O };
                M.Write(B, 0, B.Length);
            }
            return M.ToArray();
        }

        // The bytes of V where C holds, else none
        static byte[] If(bool C, params object[] V)
        {
            return C ? Bytes(V) : null;
        }

        static byte[] Xst(string S)
        {
            return Bytes((short)S.Length, Encoding.Unicode.GetBytes(S));
        }

        void Put(int Index, byte[] Data)
        {
            Array.Copy(Bytes((int)T.Length, Data.Length), 0, Fib, 0x9A + Index * 8, 8);
            T.Write(Data, 0, Data.Length);
        }

        void Add(string S, byte[] Sprms)
        {
            if (S == "") return;
            Text.Append(S);
            Chp.Add(new Run(Text.Length, Bytes(Sprms)));
        }

        void Mark(char C, int Istd = 0, byte[] Sprms = null)
        {
            Add(C.ToString(), null);
            Pap.Add(new Run(Text.Length, Bytes((short)Istd, Sprms)));
        }

        internal void Write(string FN)
        {
            ParaStyles = new HashSet<int>(Doc.AllParagraphs().Select(P => P.Style.StyleIndex));
            List<int> Sed = new List<int> { 0 };
            List<byte[]> Sepx = new List<byte[]>();
            foreach (Section S in Doc.Sections)
            {
                Blocks(S.Nodes, 0);
                if (!(S.Nodes.LastOrDefault() is Paragraph)) Mark('\r');
                if (S != Doc.Sections.Last()) Text[Text.Length - 1] = '\f';
                Sed.Add(Text.Length);
                PageSettings PS = S.Style.PageSettings;
                PageMargins M = PS.Margins;
                Sepx.Add(Bytes((ushort)0xB01F, (short)PS.PageWidth, (ushort)0xB020, (short)PS.PageHeight, (ushort)0x301D, (byte)(PS.Orientation == "Landscape" ? 2 : 1),
                    (ushort)0xB021, (short)M.Left, (ushort)0xB022, (short)M.Right, (ushort)0x9023, (short)M.Top, (ushort)0x9024, (short)M.Bottom,
                    (ushort)0xB025, (short)M.Gutter, (ushort)0xB017, (short)M.Header, (ushort)0xB018, (short)M.Footer, (ushort)0x300A, (byte)(S.Headers.DifferentFirstPage ? 1 : 0)));
            }
            int[] Ccp = new int[8];
            Ccp[0] = Text.Length;
            Ccp[1] = Notes(Ftn.Select(I => Doc.Footnotes[I]), 3);
            List<int> Hdd = new List<int>(new int[7]);
            int H0 = Text.Length;
            foreach (Section S in Doc.Sections)
                foreach (BasicSection B in new[] { S.Headers.EvenPage, S.Headers.OddPage, S.Footers.EvenPage, S.Footers.OddPage, S.Headers.FirstPage, S.Footers.FirstPage })
                {
                    Blocks(B.Nodes, 0);
                    if (B.Nodes.Count > 0) Mark('\r');
                    Hdd.Add(Text.Length - H0);
                }
            if (Text.Length > H0) Mark('\r');
            Ccp[2] = Text.Length - H0;
            Hdd.Add(Ccp[2] + 1);
            Ccp[4] = Notes(Atn.Select(I => Doc.Comments[I]), 5);
            Ccp[5] = Notes(Edn.Select(I => Doc.Endnotes[I]), 47);
            if (Text.Length > Ccp[0]) Mark('\r');

            // WordDocument: the FIB, the text, the FKPs and the section properties
            W.Write(Fib, 0, Fib.Length);
            byte[] Txt = Encoding.Unicode.GetBytes(Text.ToString());
            W.Write(Txt, 0, Txt.Length);
            Put(12, Fkps(Chp, false));
            Put(13, Fkps(Pap, true));
            MemoryStream Sed2 = new MemoryStream();
            foreach (int Cp in Sed) Sed2.Write(BitConverter.GetBytes(Cp), 0, 4);
            foreach (byte[] X in Sepx)
            {
                Sed2.Write(Bytes((short)0, (int)W.Length, (short)0, -1), 0, 12);
                byte[] B = Bytes((short)X.Length, X);
                W.Write(B, 0, B.Length);
            }
            Put(6, Sed2.ToArray());
            if (Ccp[2] > 0) Put(11, Plc(Hdd, null));
            if (Ftn.Count > 0) Put(2, Plc(FtnRef.Concat(new[] { Ccp[0] }), FtnRef.SelectMany(C => Bytes((short)1)).ToArray()));
            if (Edn.Count > 0) Put(46, Plc(EdnRef.Concat(new[] { Ccp[0] }), EdnRef.SelectMany(C => Bytes((short)1)).ToArray()));
            int At = 0;
            for (int k = 0; k < 6; k++)
            {
                Flds(new[] { 16, 18, 17, 0, 19, 48 }[k], At, Ccp[k]);
                At += Ccp[k];
            }
            MemoryStream Ar = new MemoryStream();
            foreach (int Cp in AtnRef.Concat(new[] { Ccp[0] })) Ar.Write(BitConverter.GetBytes(Cp), 0, 4);
            for (int k = 0; k < Atn.Count; k++)
            {
                CommentProperties CP = Doc.Comments[Atn[k]].CommentProperties ?? new CommentProperties();
                Authors.Add(CP.AuthorName);
                Ar.Write(Bytes(Xst(new string(CP.Initials.Take(9).ToArray())).Concat(new byte[20]).Take(20).ToArray(), (short)k, 0, -1), 0, 30);
            }
            if (Atn.Count > 0) Put(4, Ar.ToArray());
            if (Atn.Count > 0) Put(36, Authors.SelectMany(Xst).ToArray());

            // Style names and fonts
            MemoryStream St = new MemoryStream();
            List<string> Names = Doc.StyleSheet.Names;
            St.Write(Bytes((short)18, (short)Names.Count, (short)10, (short)1, (ushort)0x5B, (short)15, new byte[8]), 0, 20);
            for (int i = 0; i < Names.Count; i++)
            {
                bool Para = i == 0 || ParaStyles.Contains(i);
                byte[] Std = string.IsNullOrEmpty(Names[i]) ? new byte[0] : Bytes((short)(i == 0 ? 0 : 0xFFE), (short)((Para ? 1 : 2) | 0xFFF0),
                    (short)((Para ? 2 : 1) | i << 4), 0, Xst(Names[i]), (short)0, If(Para, (short)2, (short)i), (short)0);
                St.Write(Bytes((short)Std.Length, Std), 0, Std.Length + 2);
            }
            Put(1, St.ToArray());
            Put(15, Bytes((short)Fonts.Count, (short)0, Fonts.SelectMany(F => Bytes((byte)(39 + F.Length * 2 + 2), (byte)0x26, (short)400, new byte[36],
                Encoding.Unicode.GetBytes(F + "\0"))).ToArray()));
            byte[] Dop = new byte[500];
            Dop[0] = (byte)(Doc.Sections.Any(S => S.Headers.DifferentEvenOdd) ? 1 : 0);
            Dop[10] = 0xD0;
            Dop[11] = 2;
            Put(31, Dop);
            Put(33, Bytes((byte)2, 16, 0, Text.Length, (short)0, 0x800, (short)0));

            Array.Copy(Bytes((ushort)0xA5EC, (ushort)0xC1, (short)0, (ushort)0x409, (short)0, (ushort)0x1200, (ushort)0xBF), Fib, 14);
            Array.Copy(Bytes((short)14, new byte[28], (short)22, (int)W.Length, 0, 0, Ccp.SelectMany(BitConverter.GetBytes).ToArray()), 0, Fib, 0x20, 0x2C + 32);
            Array.Copy(BitConverter.GetBytes((short)93), 0, Fib, 0x98, 2);
            W.Position = 0;
            W.Write(Fib, 0, Fib.Length);
            using (RootStorage R = RootStorage.Create(FN))
                foreach (KeyValuePair<string, MemoryStream> S in new Dictionary<string, MemoryStream> { { "WordDocument", W }, { "1Table", T } })
                    using (CfbStream C = R.CreateStream(S.Key))
                        C.Write(S.Value.ToArray(), 0, (int)S.Value.Length);
        }

        // Writes the notes or comments referenced in the order of their references; answers the length of their story
        int Notes(IEnumerable<BasicSection> L, int Index)
        {
            int Start = Text.Length;
            List<int> Cps = new List<int>();
            foreach (BasicSection B in L)
            {
                Cps.Add(Text.Length - Start);
                Blocks(B.Nodes, 0);
            }
            if (Cps.Count == 0) return 0;
            Cps.Add(Text.Length - Start);
            Mark('\r');
            Cps.Add(Text.Length - Start);
            Put(Index, Plc(Cps, null));
            return Text.Length - Start;
        }

        static byte[] Plc(IEnumerable<int> Cps, byte[] Data)
        {
            return Bytes(Cps.SelectMany(BitConverter.GetBytes).ToArray(), Data);
        }

        void Blocks(NodeList L, int Level, char Last = '\r', byte[] LastSprms = null)
        {
            for (int i = 0; i < L.Count; i++)
            {
                bool End = i == L.Count - 1;
                if (L[i] is Paragraph)
                {
                    Runs(((Paragraph)L[i]).Textruns);
                    Mark(End ? Last : '\r', ((Paragraph)L[i]).Style.StyleIndex, Bytes(If(Level > 0, (ushort)0x2416, (byte)1, (ushort)0x6649, Level), End ? LastSprms : null));
                }
                else Table((Table)L[i], Level + 1);
            }
        }

        void Table(Table T, int Level)
        {
            byte[] Inner = If(Level > 1, (ushort)0x244B, (byte)1);
            foreach (Row R in T.Rows)
            {
                foreach (Cell C in R.Cells)
                {
                    Blocks(C.Nodes, Level, Level == 1 ? '\a' : '\r', Inner);
                    if (!(C.Nodes.LastOrDefault() is Paragraph)) Mark(Level == 1 ? '\a' : '\r', 0, Bytes((ushort)0x2416, (byte)1, (ushort)0x6649, Level, Inner));
                }
                int X = 0;
                // The cell edges, and the TC80s where they fit in an FKP page
                byte[] Def = Bytes((byte)R.Cells.Count, (short)0, R.Cells.SelectMany(C => BitConverter.GetBytes((short)(X += C.Style.Width.Type == WidthType.Dxa ? C.Style.Width.Width : 9360 / R.Cells.Count))).ToArray(),
                    new byte[R.Cells.Count < 21 ? R.Cells.Count * 20 : 0]);
                Mark(Level == 1 ? '\a' : '\r', 0, Bytes((ushort)0x2416, (byte)1, (ushort)0x6649, Level, (short)(Level == 1 ? 0x2417 : 0x244C), (byte)1,
                    (ushort)0x9407, (short)R.Style.Height, (ushort)0xD608, (short)(Def.Length + 1), Def));
            }
        }

        void Runs(TextrunList L)
        {
            foreach (Textrun R in L)
            {
                Fields F = R.Fields;
                References Rf = R.References;
                byte[] S = Sprms(R.Style);
                if (R.Type == TextrunType.Hyperlink || R.Type == TextrunType.Field)
                {
                    string Code = R.Type == TextrunType.Field ? F.Field.Instruction : "HYPERLINK \"" + F.Hyperlink.Link + "\"";
                    int Flt = Array.IndexOf("REF,,,,,,,,,,TOC,,TITLE,,AUTHOR,,,,,,,,,NUMPAGES,,,,,DATE,TIME,PAGE".Split(','), Code.Split(' ')[0]);
                    FieldChar('\u0013', (byte)(Code.StartsWith("HYPERLINK") ? 88 : Flt + 3));
                    Add(" " + Code + " ", S);
                    FieldChar('\u0014', 0xFF);
                    Runs(R.Type == TextrunType.Field ? F.Field.Textruns : F.Hyperlink.Textruns);
                    FieldChar('\u0015', 0x80);
                }
                else if ((Rf.HasFootnote || Rf.HasEndnote || Rf.HasComment) && Rf.Index < (Rf.HasFootnote ? Doc.Footnotes : Rf.HasEndnote ? Doc.Endnotes : Doc.Comments).Count)
                {
                    (Rf.HasFootnote ? FtnRef : Rf.HasEndnote ? EdnRef : AtnRef).Add(Text.Length);
                    (Rf.HasFootnote ? Ftn : Rf.HasEndnote ? Edn : Atn).Add(Rf.Index);
                    Add(Rf.HasComment ? "\u0005" : "\u0002", Bytes(S, (ushort)0x0855, (byte)1));
                }
                else if (Rf.IsFootnote || Rf.IsEndnote || Rf.IsComment) Add(Rf.IsComment ? "\u0005" : "\u0002", Bytes(S, (ushort)0x0855, (byte)1));
                else Add(new string(R.Text.Where(C => C == '\v' || C == '\f' || C == '\t' || C >= ' ').ToArray()), S);
            }
        }

        void FieldChar(char C, byte Data)
        {
            Fld.Add(new Run(Text.Length, new[] { (byte)C, Data }));
            Add(C.ToString(), Bytes((ushort)0x0855, (byte)1));
        }

        // The PlcFld of the fields in a story
        void Flds(int Index, int From, int Length)
        {
            List<Run> L = Fld.Where(F => F.Key >= From && F.Key < From + Length).ToList();
            if (L.Count > 0) Put(Index, Plc(L.Select(F => F.Key - From).Concat(new[] { Length }), L.SelectMany(F => F.Value).ToArray()));
        }

        byte[] Sprms(TextStyle TS)
        {
            FontStyle FS = TS.FontStyle;
            if (TS.FontName != "" && !Fonts.Contains(TS.FontName)) Fonts.Add(TS.FontName);
            return Bytes(If(FS.Bold, (ushort)0x0835, (byte)1), If(FS.Italic, (ushort)0x0836, (byte)1), If(FS.Underlined, (ushort)0x2A3E, (byte)1),
                If(TS.FontSize > 0, (ushort)0x4A43, (short)(TS.FontSize * 2)), If(TS.FontName != "", (ushort)0x4A4F, (short)Fonts.IndexOf(TS.FontName)),
                If(TS.StyleIndex != 0 && !ParaStyles.Contains(TS.StyleIndex), (ushort)0x4A30, (short)TS.StyleIndex));
        }

        // FKP pages in the WordDocument stream for runs of properties; answers the PLC of their first FCs and page numbers
        byte[] Fkps(List<Run> Runs, bool Para)
        {
            while (W.Length % 512 != 0) W.WriteByte(0);
            List<int> Fcs = new List<int>(), Pns = new List<int>();
            int Start = 0;
            for (int i = 0; i < Runs.Count;)
            {
                byte[] Page = new byte[512];
                int N = 0, Top = 511;
                List<int> Ends = new List<int>();
                for (; i < Runs.Count; i++, N++)
                {
                    byte[] P = Runs[i].Value, X = !Para ? Bytes((byte)P.Length, P) : P.Length % 2 == 1 ? Bytes((byte)((P.Length + 1) / 2), P) : Bytes((byte)0, (byte)(P.Length / 2), P);
                    int At = (Top - X.Length) & ~1;
                    if (At < (N + 2) * 4 + (N + 1) * (Para ? 13 : 1)) break;
                    Array.Copy(X, 0, Page, At, X.Length);
                    Ends.Add(At);
                    Top = At;
                }
                Fcs.Add(0x800 + Start * 2);
                Pns.Add((int)(W.Length / 512));
                for (int k = 0; k <= N; k++) Array.Copy(BitConverter.GetBytes(0x800 + 2 * (k == 0 ? Start : Runs[i - N + k - 1].Key)), 0, Page, k * 4, 4);
                for (int k = 0; k < N; k++) Page[(N + 1) * 4 + k * (Para ? 13 : 1)] = (byte)(Ends[k] / 2);
                Page[511] = (byte)N;
                Start = Runs[i - 1].Key;
                W.Write(Page, 0, 512);
            }
            return Bytes(Fcs.Concat(new[] { 0x800 + 2 * Start }).SelectMany(BitConverter.GetBytes).ToArray(), Pns.SelectMany(BitConverter.GetBytes).ToArray());
        }
    }
}
