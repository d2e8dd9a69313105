// Replacement of the Docs.Word document component, which can't be had: the document model.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Docs.Word
{
    public enum NodeType { Paragraph, Table }
    public enum TextrunType { Standart, LineBreak, PageBreak, Hyperlink, FormField, Field, Image, EmbeddedObject }
    public enum FormFieldType { TextBox, CheckBox, DropDown }
    public enum LineSpacingType { MultipleLines, Exactly, AtLeast }
    public enum WidthType { Auto, Dxa, Pct }

    [Serializable]
    public partial class Document
    {
        public SectionList Sections = new SectionList();
        public BasicSectionList Footnotes = new BasicSectionList(), Endnotes = new BasicSectionList(),
            Comments = new BasicSectionList(), Textboxes = new BasicSectionList(), HeaderTextboxes = new BasicSectionList();
        public StyleSheet StyleSheet = new StyleSheet();
        public DocProperties Properties = new DocProperties();
        public string DocumentText { get { return string.Concat(Sections.Select(S => S.SectionText)); } }
    }

    [Serializable] public class SectionList : List<Section> { }
    [Serializable] public class BasicSectionList : List<BasicSection> { }
    [Serializable] public class ParagraphList : List<Paragraph> { }
    [Serializable] public class RowList : List<Row> { }
    [Serializable] public class CellList : List<Cell> { }
    [Serializable] public class TabStops : List<TabStop> { }
    [Serializable]
    public class NodeList : List<Node>
    {
        public ParagraphList GetParagraphs()
        {
            ParagraphList PL = new ParagraphList();
            PL.AddRange(this.OfType<Paragraph>());
            return PL;
        }
        internal string Text { get { return string.Concat(this.Select(N => N.NodeText + "\r\n")); } }
    }
    [Serializable]
    public class TextrunList : List<Textrun>
    {
        public string Text { get { return string.Concat(this.Select(R => R.Text)); } }
    }

    [Serializable]
    public class BasicSection
    {
        public NodeList Nodes = new NodeList();
        public CommentProperties CommentProperties;
        public string SectionText { get { return Nodes.Text; } }
    }
    [Serializable]
    public class CommentProperties
    {
        public string AuthorName = "", Initials = "";
        public DateTime DateTime;
    }
    [Serializable]
    public class Section : BasicSection
    {
        public HeadersFooters Headers = new HeadersFooters(), Footers = new HeadersFooters();
        public SectionStyle Style = new SectionStyle();
        public bool HasHeadersOrFooters
        {
            get { return new[] { Headers, Footers }.Any(H => H.OddPage.Nodes.Count + H.EvenPage.Nodes.Count + H.FirstPage.Nodes.Count > 0); }
        }
    }
    [Serializable]
    public class HeadersFooters
    {
        public BasicSection OddPage = new BasicSection(), EvenPage = new BasicSection(), FirstPage = new BasicSection();
        public bool DifferentEvenOdd, DifferentFirstPage;
    }

    [Serializable]
    public abstract class Node
    {
        public abstract NodeType Type { get; }
        internal abstract string NodeText { get; }
    }
    [Serializable]
    public class Paragraph : Node
    {
        public TextrunList Textruns = new TextrunList();
        public ParagraphStyle Style = new ParagraphStyle();
        public override NodeType Type { get { return NodeType.Paragraph; } }
        internal override string NodeText { get { return Text; } }
        public string Text { get { return Textruns.Text; } }
        public bool Has_Images { get { return Has(TextrunType.Image); } }
        public bool Has_EmbeddedObjects { get { return Has(TextrunType.EmbeddedObject); } }
        public bool Has_FormFields { get { return Has(TextrunType.FormField); } }
        public bool Has_Hyperlinks { get { return Has(TextrunType.Hyperlink); } }
        public bool Has_RevisedText { get { return Textruns.Any(R => R.Style.isRevisionDeleted || R.Style.isRevisionInserted); } }
        bool Has(TextrunType T) { return Textruns.Any(R => R.Type == T); }
    }
    [Serializable]
    public class Table : Node
    {
        public RowList Rows = new RowList();
        public TableStyle Style = new TableStyle();
        public int Depth = 1;
        public override NodeType Type { get { return NodeType.Table; } }
        internal override string NodeText { get { return TableText; } }
        public string TableText { get { return string.Concat(Rows.Select(R => R.RowText + "\r\n")); } }
    }
    [Serializable]
    public class Row
    {
        public CellList Cells = new CellList();
        public RowStyle Style = new RowStyle();
        public string RowText { get { return string.Join("\t", Cells.Select(C => C.CellText)); } }
    }
    [Serializable]
    public class Cell
    {
        public NodeList Nodes = new NodeList();
        public CellStyle Style = new CellStyle();
        public string CellText { get { return string.Join(" ", Nodes.Select(N => N.NodeText)); } }
    }

    [Serializable]
    public class Textrun
    {
        public TextrunType Type;
        public string Text;
        public TextStyle Style = new TextStyle();
        public References References = new References();
        public Fields Fields = new Fields();
        public Textrun(string Text) { this.Text = Text; }
    }
    [Serializable]
    public class References
    {
        public bool HasFootnote, HasEndnote, HasComment, IsFootnote, IsEndnote, IsComment;
        public int Index;
    }
    [Serializable]
    public class Fields
    {
        public Hyperlink Hyperlink;
        public FormField FormField;
        public CommonField Field;
        public Image Image;
        public EmbeddedObject EmbeddedObject;
    }
    [Serializable]
    public class Hyperlink
    {
        public string Link = "", Type = "External";
        public TextrunList Textruns = new TextrunList();
    }
    [Serializable]
    public class CommonField
    {
        public string Type = "", Instruction = "";
        public TextrunList Textruns = new TextrunList();
    }
    [Serializable]
    public class FormField
    {
        public FormFieldType Type;
        public string Name = "", Label = "", HelpText = "", StatusText = "";
        public bool Recalculate, Protected;
        public TextrunList Textruns = new TextrunList();
        public FF_TextBox TextBox = new FF_TextBox();
        public FF_CheckBox CheckBox = new FF_CheckBox();
        public FF_DropDown DropDown = new FF_DropDown();
    }
    [Serializable]
    public class FF_TextBox
    {
        public int MaxLength;
        public string DefaultText = "", Type = "Regular";
    }
    [Serializable]
    public class FF_CheckBox
    {
        public bool Checked, DefaultState, AutoSize;
        public int Size;
    }
    [Serializable]
    public class FF_DropDown
    {
        public int CurrentItemIndex, DefaultItemIndex;
        public List<string> DropList = new List<string>();
    }
    [Serializable]
    public class Image
    {
        public Bitmap Bitmap;
        public System.Drawing.Imaging.Metafile Metafile;
        public float Width, Height;
        public string ImageType = "";
    }
    [Serializable]
    public class EmbeddedObject
    {
        public Image Image;
        public string ObjectClass = "", ObjectType = "Embed";
    }

    [Serializable]
    public class StyleSheet
    {
        internal List<string> Names = new List<string>();
        public Style this[int Index]
        {
            get { return new Style { StyleName = Index >= 0 && Index < Names.Count ? Names[Index] ?? "" : "" }; }
        }
    }
    [Serializable]
    public class Style
    {
        public string StyleName = "";
    }

    [Serializable]
    public class TimeDate
    {
        public int Year, Month, Day, Hours, Mins;
        internal static TimeDate From(DateTime? D)
        {
            if (D == null || D.Value.Year < 1901) return new TimeDate();
            DateTime T = D.Value;
            return new TimeDate { Year = T.Year - 1900, Month = T.Month, Day = T.Day, Hours = T.Hour, Mins = T.Minute };
        }
        // A DTTM packs the minutes, hours, day, month and year since 1900 in bits
        internal static TimeDate Dttm(int V)
        {
            return new TimeDate { Mins = V & 63, Hours = (V >> 6) & 31, Day = (V >> 11) & 31, Month = (V >> 16) & 15, Year = (V >> 20) & 511 };
        }
        internal int Dttm()
        {
            return Mins | Hours << 6 | Day << 11 | Month << 16 | Year << 20;
        }
        internal DateTime? Time()
        {
            if (Year == 0 || Month == 0 || Day == 0) return null;
            return new DateTime(Year + 1900, Month, Day, Hours, Mins, 0, DateTimeKind.Utc);
        }
    }
    [Serializable]
    public class DocumentStatus
    {
        public bool CommentsLocked, DifferentHeaders, isMailMergeMainDocument, isMailMergeLabelDocument, MirrorMargins,
            ProtectionEnabled, ShowRevisionMarkup, VirusLoadSafe, Word97Compatibility;
    }
    [Serializable]
    public class NotesProperties
    {
        public string FootnotesNumbering = "None", FootnotesNumberFormat = "None", FootnotesPlacement = "None",
            EndnotesNumbering = "None", EndnotesNumberFormat = "None", EndnotesPlacement = "None";
        public int FootnotesStartValue, EndnotesStartValue;
    }
    [Serializable]
    public class DocProperties
    {
        public DocumentStatus DocStatus = new DocumentStatus();
        public int DocumentType, Revision, DefTabStopInterval, DefaultTableStyle = 4095, OutlineLevels, SpaceBeforeHyphenate,
            CountOfPages, CountOfPagesWithSubdocs, CountOfParagraphs, CountOfParsWithSubdocs, CountOfLines, CountOfLinesWithSubdocs,
            CountOfWords, CountOfWordsWithSubdocs, CountOfChars, CountOfCharsWithSubdocs, TimeEdited, Zoom;
        public bool ANSI_Encoding;
        public string ApplicationVersion = "", ViewMode = "None", ZoomType = "None";
        public TimeDate TimeCreated = new TimeDate(), TimeRevised = new TimeDate(), TimeLastPrinted = new TimeDate();
        public NotesProperties Notes = new NotesProperties();
    }

    [Serializable]
    public class Border
    {
        public bool Exists;
        public string Style = "None";
        public float Width;
        public Color Color;
    }
    [Serializable]
    public class Borders
    {
        public Border Top = new Border(), Bottom = new Border(), Left = new Border(), Right = new Border(), Between = new Border();
        public bool HasBorders { get { return Top.Exists || Bottom.Exists || Left.Exists || Right.Exists; } }
    }
    [Serializable]
    public class Shading
    {
        public bool HasShading;
        public string Style = "None";
        public Color ForeColor, BackColor;
    }

    [Serializable]
    public class SectionStyle
    {
        public PageSettings PageSettings = new PageSettings();
        public Columns Columns = new Columns();
        public LineNumbering LineNumbering = new LineNumbering();
        public NoteStyle FootnoteStyle = new NoteStyle(), EndnoteStyle = new NoteStyle();
        public int PaperSource, PaperSourceFP;
        public bool TitlePage, Protected;
        public string TextFlow = "None", SectionBreak = "None";
    }
    [Serializable]
    public class PageSettings
    {
        public string Orientation = "Portrait", PageLayout = "None", Alignment = "None";
        public int PageHeight, PageWidth;
        public PageMargins Margins = new PageMargins();
        public PageNumbering Numbering = new PageNumbering();
        public Borders Borders = new Borders();
        public PageBordersStyle BordersStyle = new PageBordersStyle();
    }
    [Serializable]
    public class PageMargins
    {
        public int Top, Bottom, Left, Right, Gutter, Header, Footer;
    }
    [Serializable]
    public class PageNumbering
    {
        public string NumbersFormat = "None";
        public int NumbersStart;
        public bool NumberRestart;
    }
    [Serializable]
    public class PageBordersStyle
    {
        public string ApplyTo = "None";
    }
    [Serializable]
    public class Columns
    {
        public int ColumnsCount = 1, Spacing_if_Equal;
        public bool EvenlySpaced = true, LinesBetween;
        public int[] Widths = new int[0], Spacings = new int[0];
    }
    [Serializable]
    public class LineNumbering
    {
        public string NumberingMode = "None";
        public int StartValue, NumberDistance, TextDistance;
    }
    [Serializable]
    public class NoteStyle
    {
        public string Numbering = "None", NumbersStyle = "None", Positioning = "None";
        public int NumbersOffset;
    }

    [Serializable]
    public class ParagraphStyle
    {
        public Borders Borders = new Borders();
        public Indents Indents = new Indents();
        public Spacings Spacings = new Spacings();
        public ListStyle List = new ListStyle();
        public TabStops TabStops = new TabStops();
        public Shading Shading = new Shading();
        public bool isInTable, AutoHyphenation, KeepOnSinglePage, KeepFollowingPar, NoLineNumbers, PageBreakBefore, RightToLeft, WidowControl;
        public int TableLevel, StyleIndex, OutlineLevel;
        public string Alignment = "Left";
    }
    [Serializable]
    public class Indents
    {
        public int Left, Right, FirstLine;
    }
    [Serializable]
    public class Spacings
    {
        public LineSpace LineSpacing = new LineSpace();
        public int SpacingBefore, SpacingAfter;
        public bool AutoSpacingBefore, AutoSpacingAfter, ContextualSpacing;
    }
    [Serializable]
    public class LineSpace
    {
        public LineSpacingType Type;
        public float Spacing = 1;
    }
    [Serializable]
    public class ListStyle
    {
        public bool isInList;
        public int Level;
        public ListLevelStyle Style = new ListLevelStyle();
    }
    [Serializable]
    public class ListLevelStyle
    {
        public bool isBulleted;
        public string NumberStyle = "None", FollowingChar = "None";
        public int StartAt;
    }
    [Serializable]
    public class TabStop
    {
        public int Position;
        public string Alignment = "Left", Leader = "None";
    }

    [Serializable]
    public class TextStyle
    {
        public int StyleIndex, ExtraSpace, HorizintalScale = 100, KerningThreshold, Language, VerticalPosition;
        public FontStyle FontStyle = new FontStyle();
        public bool isRevisionDeleted, isRevisionInserted, RightToLeft;
        public string FontName = "";
        public float FontSize;
        public Color TextColor, HighlightColor, BackColor;
        public Border Borders = new Border();
    }
    [Serializable]
    public class FontStyle
    {
        public string TextEffect = "None", UnderlineStyle = "None";
        public bool Bold, Italic, Underlined, AllCaps, SmallCaps, StrikeThrough, DoubleStrike, Emboss, Hidden, Imprint,
            Outlined, Shadow, Subscript, Superscript, WebHidden;
        public Color UnderlineColor;
    }

    [Serializable]
    public class TableWidth
    {
        public int Width;
        public WidthType Type;
    }
    [Serializable]
    public class TableStyle
    {
        public string Alignment = "Left";
        public bool AutoFit = true, AvoidPageBreak, RightToLeft;
        public TableWidth PreferWidth = new TableWidth();
    }
    [Serializable]
    public class RowStyle
    {
        public int Height, Width;
        public TableWidth WidthBefore = new TableWidth(), WidthAfter = new TableWidth();
        public bool isHeader, CannotSplit;
        public Borders Borders = new Borders();
    }
    [Serializable]
    public class CellStyle
    {
        public bool isEmpty;
        public TableWidth Width = new TableWidth();
        public int PosX;
        public Shading Shading = new Shading();
        public Borders Borders = new Borders();
    }
}
