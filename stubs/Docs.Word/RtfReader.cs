// Replacement of the Docs.Word document component, which can't be had: the .rtf reader.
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
        public static Document ReadRTF(string FN)
        {
            try
            {
                return new RtfReader().Read(File.ReadAllBytes(FN));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    // A control word, with its parameter where it has one
    class RtfWord
    {
        public string Name;
        public int? Param;
    }

    class RtfReader : StoryBuilder
    {
        // Character formatting of a group, copied into the groups inside it
        struct Chr
        {
            public bool B, I, Ul, Strike, Caps, Scaps, V, Sub, Super;
            public int Fs, Cf, Hl, Cb, Cs;
            public int? F;
        }
        // Paragraph formatting, reset by \pard
        struct Par
        {
            public int S, Itap;
            public bool InTbl;
        }
        Encoding Enc = Encoding.GetEncoding(1252);
        Dictionary<int, string> Fonts = new Dictionary<int, string>();
        List<Color> Colors = new List<Color>();
        Dictionary<int, List<int>> CellX = new Dictionary<int, List<int>>();
        Dictionary<int, int> RowH = new Dictionary<int, int>();
        Section Sec;
        Textrun PendingRef;
        Chr LastChr;
        int DefLevel = 1, PaperW, PaperH, ML, MR, MT, MB;
        bool Nested, FacingP;
        string AtnId = "", AtnAuthor = "";

        internal Document Read(byte[] D)
        {
            Sec = NewSection();
            Cur = new Story { Nodes = Sec.Nodes };
            Par P = Walk((List<object>)Tokenize(D)[0], new Chr(), new Par());
            if (Cur.Par != null) EndPar(P);
            foreach (Section S in Doc.Sections) S.Headers.DifferentEvenOdd = S.Footers.DifferentEvenOdd = FacingP;
            return Doc;
        }

        // Groups become lists of words, texts (StringBuilder) and groups; \bin data becomes byte[]
        List<object> Tokenize(byte[] D)
        {
            List<object> G = new List<object>();
            Stack<List<object>> Up = new Stack<List<object>>();
            int Uc = 1, Skip = 0;
            for (int i = 0; i < D.Length; i++)
            {
                char C = (char)D[i];
                string T;
                if (C == '{' || C == '}')
                {
                    Skip = 0;
                    if (C == '}' && Up.Count > 0) G = Up.Pop();
                    if (C == '}') continue;
                    List<object> N = new List<object>();
                    G.Add(N);
                    Up.Push(G);
                    G = N;
                    continue;
                }
                if (C == '\r' || C == '\n') continue;
                if (C != '\\') T = C < 128 ? C.ToString() : Enc.GetString(D, i, 1);
                else if (i + 1 < D.Length && char.IsLetter((char)D[i + 1]))
                {
                    int j = i + 1, k;
                    while (j < D.Length && char.IsLetter((char)D[j])) j++;
                    for (k = j; k < D.Length && (char.IsDigit((char)D[k]) || (k == j && D[k] == '-')); k++) { }
                    RtfWord W = new RtfWord { Name = Encoding.ASCII.GetString(D, i + 1, j - i - 1) };
                    if (k > j) W.Param = int.Parse(Encoding.ASCII.GetString(D, j, k - j));
                    i = k < D.Length && D[k] == ' ' ? k : k - 1;
                    if (W.Name == "bin")
                    {
                        G.Add(D.Skip(i + 1).Take(W.Param ?? 0).ToArray());
                        i += W.Param ?? 0;
                        continue;
                    }
                    if (W.Name == "uc") Uc = W.Param ?? 1;
                    if (W.Name == "ansicpg") Enc = Encoding.GetEncoding(W.Param ?? 1252);
                    if (W.Name != "u")
                    {
                        G.Add(W);
                        continue;
                    }
                    Add(G, ((char)(short)(W.Param ?? 0)).ToString());
                    Skip = Uc;
                    continue;
                }
                else
                {
                    char N = (char)D[++i];
                    if (N == '\'')
                    {
                        T = Enc.GetString(new[] { Convert.ToByte(Encoding.ASCII.GetString(D, i + 1, 2), 16) });
                        i += 2;
                    }
                    else if (N == '\\' || N == '{' || N == '}') T = N.ToString();
                    else if (N == '~') T = "\u00A0";
                    else if (N == '_') T = "\u2011";
                    else
                    {
                        G.Add(new RtfWord { Name = N == '\r' || N == '\n' ? "par" : N.ToString() });
                        continue;
                    }
                }
                // The characters after \u stand for it in readers without Unicode
                if (Skip > 0) Skip--;
                else Add(G, T);
            }
            return G;
        }

        static void Add(List<object> G, string T)
        {
            if (G.Count == 0 || !(G[G.Count - 1] is StringBuilder)) G.Add(new StringBuilder());
            ((StringBuilder)G[G.Count - 1]).Append(T);
        }

        // The destination of a group: its first word, after \*
        static string Dest(List<object> G, out bool Star)
        {
            RtfWord W = G.FirstOrDefault() as RtfWord;
            Star = W?.Name == "*";
            if (Star) W = G.Skip(1).FirstOrDefault() as RtfWord;
            return W?.Name ?? "";
        }

        // Text of a group, with its groups' but not their ignorable destinations' text
        static string Text(List<object> G)
        {
            bool Star;
            return G == null ? "" : string.Concat(G.Select(O => O is StringBuilder ? O.ToString()
                : O is List<object> && Dest((List<object>)O, out Star) != null && !Star ? Text((List<object>)O) : ""));
        }

        static int? Param(List<object> G, string Name)
        {
            return G.OfType<RtfWord>().FirstOrDefault(W => W.Name == Name)?.Param;
        }

        static List<object> Sub(List<object> G, string Name)
        {
            foreach (List<object> S in G.OfType<List<object>>())
            {
                if (Dest(S, out _) == Name) return S;
                List<object> X = Sub(S, Name);
                if (X != null) return X;
            }
            return null;
        }

        Section NewSection()
        {
            Section S = new Section();
            Doc.Sections.Add(S);
            SectionDefaults(S);
            return S;
        }

        void SectionDefaults(Section S)
        {
            PageSettings PS = S.Style.PageSettings;
            PS.PageWidth = PaperW;
            PS.PageHeight = PaperH;
            PS.Margins.Left = ML;
            PS.Margins.Right = MR;
            PS.Margins.Top = MT;
            PS.Margins.Bottom = MB;
        }

        Par Walk(List<object> G, Chr C, Par P)
        {
            foreach (object O in G)
            {
                if (O is StringBuilder) Run(O.ToString(), C, TextrunType.Standart);
                else if (O is List<object>) Group((List<object>)O, C, P);
                else if (O is RtfWord) Word((RtfWord)O, ref C, ref P);
            }
            return P;
        }

        void Group(List<object> G, Chr C, Par P)
        {
            bool Star;
            string D = Dest(G, out Star);
            switch (D)
            {
                case "fonttbl":
                    foreach (List<object> F in G.OfType<List<object>>())
                        Fonts[Param(F, "f") ?? 0] = string.Concat(F.OfType<StringBuilder>()).Trim().TrimEnd(';');
                    return;
                case "colortbl":
                    int[] RGB = new int[3];
                    bool Set = false;
                    foreach (object O in G)
                    {
                        RtfWord W = O as RtfWord;
                        int I = W == null ? -1 : Array.IndexOf(new[] { "red", "green", "blue" }, W.Name);
                        if (I >= 0) RGB[I] = W.Param ?? 0;
                        Set |= I >= 0;
                        if (O is StringBuilder)
                            foreach (char X in O.ToString().Where(X => X == ';'))
                            {
                                Colors.Add(Set ? Color.FromArgb(RGB[0], RGB[1], RGB[2]) : Color.Empty);
                                Set = false;
                            }
                    }
                    return;
                case "stylesheet":
                    foreach (List<object> S in G.OfType<List<object>>())
                    {
                        int N = Param(S, "s") ?? Param(S, "cs") ?? Param(S, "ts") ?? (Dest(S, out _) == "s" ? 0 : -1);
                        if (N < 0) continue;
                        while (Doc.StyleSheet.Names.Count <= N) Doc.StyleSheet.Names.Add("");
                        Doc.StyleSheet.Names[N] = string.Concat(S.OfType<StringBuilder>()).Trim().TrimEnd(';');
                    }
                    return;
                case "info":
                    DocProperties Pr = Doc.Properties;
                    foreach (List<object> S in G.OfType<List<object>>())
                    {
                        string N = Dest(S, out _);
                        int V = Param(S, N) ?? 0;
                        TimeDate T = new TimeDate { Year = Math.Max(0, (Param(S, "yr") ?? 1900) - 1900), Month = Param(S, "mo") ?? 0,
                            Day = Param(S, "dy") ?? 0, Hours = Param(S, "hr") ?? 0, Mins = Param(S, "min") ?? 0 };
                        if (N == "creatim") Pr.TimeCreated = T;
                        if (N == "revtim") Pr.TimeRevised = T;
                        if (N == "printim") Pr.TimeLastPrinted = T;
                        if (N == "version") Pr.Revision = V;
                        if (N == "nofpages") Pr.CountOfPages = V;
                        if (N == "nofwords") Pr.CountOfWords = V;
                        if (N == "nofchars") Pr.CountOfChars = V;
                        if (N == "edmins") Pr.TimeEdited = V;
                    }
                    return;
                case "header": case "headerl": case "headerr": case "headerf":
                case "footer": case "footerl": case "footerr": case "footerf":
                    HeadersFooters HF = D[0] == 'h' ? Sec.Headers : Sec.Footers;
                    Into(D.EndsWith("l") ? HF.EvenPage : D.EndsWith("f") ? HF.FirstPage : HF.OddPage, 0, G, C, P);
                    return;
                case "footnote":
                    bool End = G.OfType<RtfWord>().Any(W => W.Name == "ftnalt");
                    BasicSectionList L = End ? Doc.Endnotes : Doc.Footnotes;
                    if (PendingRef != null)
                    {
                        PendingRef.References.HasFootnote = !End;
                        PendingRef.References.HasEndnote = End;
                        PendingRef.References.Index = L.Count;
                    }
                    PendingRef = null;
                    L.Add(new BasicSection());
                    Into(L[L.Count - 1], End ? 2 : 1, G, C, P);
                    return;
                case "atnid": AtnId = Text(G).Trim(); return;
                case "atnauthor": AtnAuthor = Text(G).Trim(); return;
                case "annotation":
                    BasicSection B = new BasicSection { CommentProperties = new CommentProperties { AuthorName = AtnAuthor, Initials = AtnId } };
                    List<object> Dt = Sub(G, "atndate");
                    if (Dt != null) B.CommentProperties.DateTime = TimeDate.Dttm((int)long.Parse(Text(Dt).Trim())).Time() ?? new DateTime();
                    Doc.Comments.Add(B);
                    Into(B, 3, G, C, P);
                    return;
                case "field": Field(G, C, P); return;
                case "pict":
                    Textrun R = Run("\u0001", C, TextrunType.Image);
                    R.Fields.Image = Picture(G);
                    return;
                case "object":
                    TextrunList Keep = Target;
                    Target = new TextrunList();
                    List<object> Res = Sub(G, "result");
                    if (Res != null) Walk(Res, C, P);
                    Image IM = Target.FirstOrDefault(X => X.Type == TextrunType.Image)?.Fields.Image;
                    Target = Keep;
                    Run("\u0001", C, TextrunType.EmbeddedObject).Fields.EmbeddedObject = new EmbeddedObject { Image = IM,
                        ObjectClass = Text(Sub(G, "objclass")).Trim(), ObjectType = G.OfType<RtfWord>().Any(W => W.Name == "objlink") ? "Link" : "Embed" };
                    return;
                case "nesttableprops":
                    Nested = true;
                    Walk(G, C, P);
                    Nested = false;
                    return;
                case "nonshppict": case "shprslt": case "nonesttables": case "fldinst": return;
            }
            if (!Star || D == "shppict") Walk(G, C, P);
        }

        // Reads a group into a header or note
        void Into(BasicSection B, int Kind, List<object> G, Chr C, Par P)
        {
            Story Keep = Cur;
            TextrunList KeepTarget = Target;
            Cur = new Story { Nodes = B.Nodes, Kind = Kind };
            Target = null;
            LastRun = null;
            Par Q = Walk(G, C, P);
            if (Cur.Par != null) EndPar(Q);
            Cur = Keep;
            Target = KeepTarget;
            LastRun = null;
        }

        void Field(List<object> G, Chr C, Par P)
        {
            List<object> Inst = Sub(G, "fldinst") ?? new List<object>(), Rslt = Sub(G, "fldrslt"), FD = Sub(Inst, "fftype");
            FormField FF = new FormField();
            if (FD != null)
            {
                int Type = Param(FD, "fftype") ?? 0, Res = Param(FD, "ffres") ?? 25, Def = Param(FD, "ffdefres") ?? 0;
                FF.Name = Text(Sub(FD, "ffname"));
                FF.HelpText = Text(Sub(FD, "ffhelptext"));
                FF.StatusText = Text(Sub(FD, "ffstattext"));
                FF.Recalculate = FD.OfType<RtfWord>().Any(W => W.Name == "ffrecalc");
                FF.Protected = FD.OfType<RtfWord>().Any(W => W.Name == "ffprot");
                FF.TextBox.DefaultText = Text(Sub(FD, "ffdeftext"));
                FF.TextBox.MaxLength = Param(FD, "ffmaxlen") ?? 0;
                FF.CheckBox.AutoSize = (Param(FD, "ffsize") ?? 0) == 0;
                FF.CheckBox.Size = Param(FD, "ffhps") ?? 0;
                Build.Choice(FF, Res, Def);
                FF.DropDown.DropList.AddRange(FD.OfType<List<object>>().Where(X => Dest(X, out _) == "ffl").Select(Text));
            }
            TextrunList Keep = Target;
            Target = new TextrunList();
            LastRun = null;
            if (Rslt != null) Walk(Rslt, C, P);
            TextrunList Result = Target;
            Target = Keep;
            Add(Build.Field(Text(Inst), Result, FF, Style(C)));
        }

        Image Picture(List<object> G)
        {
            Func<string, bool> Has = N => G.OfType<RtfWord>().Any(W => W.Name == N);
            string Type = Has("jpegblip") ? "jpeg" : Has("emfblip") ? "emf" : Has("wmetafile") ? "wmf" : Has("dibitmap") ? "bmp" : "png";
            byte[] Data = G.OfType<byte[]>().FirstOrDefault();
            if (Data == null)
            {
                string Hex = new string(string.Concat(G.OfType<StringBuilder>()).Where(Uri.IsHexDigit).ToArray());
                Data = Enumerable.Range(0, Hex.Length / 2).Select(I => Convert.ToByte(Hex.Substring(I * 2, 2), 16)).ToArray();
            }
            Image IM = Build.Image(Data, Type);
            if (Param(G, "picwgoal") != null) IM.Width = Param(G, "picwgoal").Value / 20f * (Param(G, "picscalex") ?? 100) / 100;
            if (Param(G, "pichgoal") != null) IM.Height = Param(G, "pichgoal").Value / 20f * (Param(G, "picscaley") ?? 100) / 100;
            return IM;
        }

        TextStyle Style(Chr C)
        {
            TextStyle TS = new TextStyle { StyleIndex = C.Cs, FontSize = C.Fs / 2f, TextColor = Col(C.Cf), HighlightColor = Col(C.Hl), BackColor = Col(C.Cb) };
            string F;
            if (C.F != null && Fonts.TryGetValue(C.F.Value, out F)) TS.FontName = F;
            FontStyle FS = TS.FontStyle;
            FS.Bold = C.B;
            FS.Italic = C.I;
            FS.Underlined = C.Ul;
            if (C.Ul) FS.UnderlineStyle = "Single";
            FS.StrikeThrough = C.Strike;
            FS.AllCaps = C.Caps;
            FS.SmallCaps = C.Scaps;
            FS.Hidden = C.V;
            FS.Subscript = C.Sub;
            FS.Superscript = C.Super;
            return TS;
        }

        Color Col(int I)
        {
            return I > 0 && I < Colors.Count ? Colors[I] : Color.Empty;
        }

        // Adds a run to the paragraph, or to the field result being read; plain text joins the run before it
        Textrun Run(string T, Chr C, TextrunType Type)
        {
            if (Type == TextrunType.Standart && LastRun != null && LastChr.Equals(C))
            {
                LastRun.Text += T;
                return LastRun;
            }
            Textrun R = Add(new Textrun(T) { Type = Type, Style = Style(C) });
            if (Type == TextrunType.Standart) LastRun = R;
            LastChr = C;
            return R;
        }

        static int Level(Par P)
        {
            return P.Itap > 0 ? P.Itap : P.InTbl ? 1 : 0;
        }

        void EndPar(Par P)
        {
            EndPar(P.S, Level(P));
        }

        void EndRow(int L)
        {
            List<int> CX;
            int H;
            CellX.TryGetValue(L, out CX);
            RowH.TryGetValue(L, out H);
            EndRow(L, H, CX);
        }

        void Word(RtfWord W, ref Chr C, ref Par P)
        {
            int V = W.Param ?? 1;
            bool On = V != 0;
            PageSettings PS = Sec.Style.PageSettings;
            switch (W.Name)
            {
                case "plain": C = new Chr(); break;
                case "b": C.B = On; break;
                case "i": C.I = On; break;
                case "ul": C.Ul = On; break;
                case "ulnone": C.Ul = false; break;
                case "strike": C.Strike = On; break;
                case "caps": C.Caps = On; break;
                case "scaps": C.Scaps = On; break;
                case "v": C.V = On; break;
                case "sub": C.Sub = true; C.Super = false; break;
                case "super": C.Super = true; C.Sub = false; break;
                case "nosupersub": C.Sub = C.Super = false; break;
                case "f": C.F = V; break;
                case "fs": C.Fs = V; break;
                case "cf": C.Cf = V; break;
                case "highlight": C.Hl = V; break;
                case "cb": case "chcbpat": C.Cb = V; break;
                case "cs": C.Cs = V; break;
                case "pard": P = new Par(); break;
                case "s": P.S = V; break;
                case "intbl": P.InTbl = true; break;
                case "itap": P.Itap = V; break;
                case "par": EndPar(P); break;
                case "cell": EndPar(P); EndCell(1); break;
                case "nestcell": EndPar(P); EndCell(Level(P)); break;
                case "row": EndRow(1); break;
                case "nestrow": EndRow(DefLevel); break;
                case "trowd":
                    DefLevel = Nested ? Math.Max(2, Level(P)) : 1;
                    CellX[DefLevel] = new List<int>();
                    RowH[DefLevel] = 0;
                    break;
                case "cellx": CellX[DefLevel].Add(V); break;
                case "trrh": RowH[DefLevel] = V; break;
                case "tab": Run("\t", C, TextrunType.Standart); break;
                case "line": Run("\v", C, TextrunType.LineBreak); break;
                case "page": Run("\f", C, TextrunType.PageBreak); break;
                case "chftn":
                    Textrun R = Add(new Textrun("\u0002") { Style = Style(C) });
                    if (Cur.Kind == 0 || Cur.Kind == 3) PendingRef = R;
                    R.References.IsFootnote = Cur.Kind == 1;
                    R.References.IsEndnote = Cur.Kind == 2;
                    break;
                case "chatn":
                    Textrun A = Add(new Textrun("\u0005") { Style = Style(C) });
                    A.References.IsComment = Cur.Kind == 3;
                    A.References.HasComment = Cur.Kind != 3;
                    A.References.Index = Doc.Comments.Count;
                    break;
                case "sect":
                    if (Cur.Par != null) EndPar(P);
                    Container(0);
                    Sec = NewSection();
                    Cur.Nodes = Sec.Nodes;
                    break;
                case "sectd": SectionDefaults(Sec); PS.Orientation = "Portrait"; break;
                case "paperw": PS.PageWidth = PaperW = V; break;
                case "paperh": PS.PageHeight = PaperH = V; break;
                case "margl": PS.Margins.Left = ML = V; break;
                case "margr": PS.Margins.Right = MR = V; break;
                case "margt": PS.Margins.Top = MT = V; break;
                case "margb": PS.Margins.Bottom = MB = V; break;
                case "pgwsxn": PS.PageWidth = V; break;
                case "pghsxn": PS.PageHeight = V; break;
                case "marglsxn": PS.Margins.Left = V; break;
                case "margrsxn": PS.Margins.Right = V; break;
                case "margtsxn": PS.Margins.Top = V; break;
                case "margbsxn": PS.Margins.Bottom = V; break;
                case "guttersxn": PS.Margins.Gutter = V; break;
                case "headery": PS.Margins.Header = V; break;
                case "footery": PS.Margins.Footer = V; break;
                case "lndscpsxn": case "landscape": PS.Orientation = "Landscape"; break;
                case "titlepg": Sec.Headers.DifferentFirstPage = Sec.Footers.DifferentFirstPage = true; break;
                case "facingp": FacingP = true; break;
                case "deftab": Doc.Properties.DefTabStopInterval = V; break;
                case "viewscale": Doc.Properties.Zoom = V; break;
            }
        }
    }
}
