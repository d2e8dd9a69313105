// Replacement of the Docs.Word document component, which can't be had: what the readers share.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace Docs.Word
{
    static class Build
    {
        internal static readonly string[] FormKinds = { "FORMTEXT", "FORMCHECKBOX", "FORMDROPDOWN" };

        // The run of a field from its instruction and result runs; FF holds the form field data
        internal static Textrun Field(string Code, TextrunList Result, FormField FF, TextStyle TS)
        {
            Code = Code.Trim();
            string Kind = Code.Split(' ')[0].ToUpperInvariant();
            Textrun R = new Textrun(Result.Text) { Style = Result.Count > 0 ? Result[0].Style : TS };
            if (Kind == "HYPERLINK")
            {
                R.Type = TextrunType.Hyperlink;
                string[] Parts = Code.Split('"');
                R.Fields.Hyperlink = new Hyperlink { Link = Parts.Length > 1 ? Parts[1] : Code.Substring(9).Trim(), Textruns = Result };
            }
            else if (FormKinds.Contains(Kind))
            {
                FF.Type = (FormFieldType)Array.IndexOf(FormKinds, Kind);
                if (Result.Count == 0)
                {
                    string Item = FF.DropDown.CurrentItemIndex < FF.DropDown.DropList.Count ? FF.DropDown.DropList[FF.DropDown.CurrentItemIndex] : "";
                    Result.Add(new Textrun(Item) { Style = TS });
                }
                FF.Textruns = Result;
                R.Text = Result.Text;
                R.Type = TextrunType.FormField;
                R.Fields.FormField = FF;
            }
            else
            {
                R.Type = TextrunType.Field;
                R.Fields.Field = new CommonField { Type = Kind, Instruction = Code, Textruns = Result };
            }
            return R;
        }

        // The state of a check box or drop-down from its result and default, where a result of 25 is none
        internal static void Choice(FormField FF, int Res, int Def)
        {
            FF.CheckBox.DefaultState = Def != 0;
            FF.CheckBox.Checked = Res == 25 ? Def != 0 : Res != 0;
            FF.DropDown.DefaultItemIndex = Def;
            FF.DropDown.CurrentItemIndex = Res == 25 ? Def : Res;
        }

        // Image from the bytes of a picture; Type is its format (png, jpeg, emf, wmf, ...)
        internal static Image Image(byte[] Data, string Type)
        {
            Image IM = new Image { ImageType = Type };
            try
            {
                if (Type == "emf" || Type == "wmf") IM.Metafile = new System.Drawing.Imaging.Metafile(new MemoryStream(Data));
                else IM.Bitmap = new Bitmap(new MemoryStream(Data));
                System.Drawing.Image I = (System.Drawing.Image)IM.Bitmap ?? IM.Metafile;
                IM.Width = I.Width * 72f / I.HorizontalResolution;
                IM.Height = I.Height * 72f / I.VerticalResolution;
            }
            catch (Exception)
            {
            }
            return IM;
        }
    }

    // Builds the stories of a reader from runs, paragraphs that end at a table level, and ends of cells and rows
    class StoryBuilder
    {
        protected class TableCtx
        {
            public Table T;
            public Row Row;
            public Cell Cell;
        }
        // Where paragraphs go: the body, a header, a note or a text box, with its open tables
        protected class Story
        {
            public NodeList Nodes;
            public int Kind;
            public List<TableCtx> Tables = new List<TableCtx>();
            public Paragraph Par;
        }

        protected Document Doc = new Document();
        protected Story Cur;
        protected TextrunList Target;
        protected Textrun LastRun;

        // Adds a run to the open paragraph, or to the field result being read
        protected Textrun Add(Textrun R)
        {
            if (Target == null && Cur.Par == null) Cur.Par = new Paragraph();
            (Target ?? Cur.Par.Textruns).Add(R);
            LastRun = null;
            return R;
        }

        protected Paragraph EndPar(int StyleIndex, int Level)
        {
            Paragraph PG = Cur.Par ?? new Paragraph();
            PG.Style.StyleIndex = StyleIndex;
            PG.Style.TableLevel = Level;
            PG.Style.isInTable = Level > 0;
            Container(Level).Add(PG);
            Cur.Par = null;
            LastRun = null;
            return PG;
        }

        // The nodes of the story, or of the open cell of the table at that level, opening tables as needed
        protected NodeList Container(int L)
        {
            List<TableCtx> T = Cur.Tables;
            if (T.Count > L) T.RemoveRange(L, T.Count - L);
            while (T.Count < L)
            {
                TableCtx X = new TableCtx { T = new Table { Depth = T.Count + 1 } };
                (T.Count == 0 ? Cur.Nodes : Cell(T[T.Count - 1]).Nodes).Add(X.T);
                T.Add(X);
            }
            return L == 0 ? Cur.Nodes : Cell(T[L - 1]).Nodes;
        }

        static Cell Cell(TableCtx X)
        {
            if (X.Row == null) X.T.Rows.Add(X.Row = new Row());
            if (X.Cell == null) X.Row.Cells.Add(X.Cell = new Cell());
            return X.Cell;
        }

        protected void EndCell(int L)
        {
            if (Cur.Tables.Count >= L && L > 0) Cur.Tables[L - 1].Cell = null;
        }

        // Ends the row of the table at level L; CellX holds the right edges of its cells
        protected void EndRow(int L, int Height, List<int> CellX)
        {
            if (Cur.Tables.Count < L || L < 1 || Cur.Tables[L - 1].Row == null) return;
            TableCtx X = Cur.Tables[L - 1];
            for (int i = 0; CellX != null && i < X.Row.Cells.Count && i < CellX.Count; i++)
                X.Row.Cells[i].Style.Width = new TableWidth { Width = CellX[i] - (i > 0 ? CellX[i - 1] : 0), Type = WidthType.Dxa };
            X.Row.Style.Height = Height;
            X.Row = null;
            X.Cell = null;
        }
    }
}
