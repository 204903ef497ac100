// Replaces the sharpPDF library: the same document/page/table calls, written out through iTextSharp.
using System;
using System.Collections.Generic;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using sharpPDF.Enumerators;

namespace sharpPDF.Enumerators
{
    /// <summary>
    /// Only the fonts, colours and alignments listed here exist, far fewer than sharpPDF offers.
    /// </summary>
    public enum predefinedFont { csHelveticaBold, csHelveticaOblique }
    public enum predefinedColor { Black, Blue, Navy }
    public enum predefinedAlignment { Left, Center }
}

namespace sharpPDF
{
    public class pdfColor
    {
        internal readonly BaseColor color;

        public pdfColor(predefinedColor c)
        {
            color = c == predefinedColor.Blue ? new BaseColor(0, 0, 255) : c == predefinedColor.Navy ? new BaseColor(0, 0, 128) : new BaseColor(0, 0, 0);
        }
    }

    public class pdfDocument
    {
        readonly string _title, _author;
        readonly List<pdfPage> _pages = new List<pdfPage>();

        /// <summary>
        /// openBookmark is ignored here; sharpPDF uses it to open the reader with its bookmark pane
        /// shown.
        /// </summary>
        public pdfDocument(string title, string author, bool openBookmark)
        {
            _title = title;
            _author = author;
        }

        public pdfPage addPage()
        {
            pdfPage page = new pdfPage();
            _pages.Add(page);
            return page;
        }

        // Writes every page, A4 in points with the origin bottom left, to the file.
        public void createPDF(string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                Document doc = new Document(PageSize.A4);
                PdfWriter writer = PdfWriter.GetInstance(doc, fs);
                doc.AddTitle(_title);
                doc.AddAuthor(_author);
                doc.Open();
                foreach (pdfPage page in _pages)
                {
                    doc.NewPage();
                    writer.PageEmpty = false;
                    foreach (Action<PdfContentByte> draw in page._elements)
                        draw(writer.DirectContent);
                }
                doc.Close();
            }
        }
    }

    public class pdfPage
    {
        internal readonly List<Action<PdfContentByte>> _elements = new List<Action<PdfContentByte>>();

        internal static BaseFont Font(predefinedFont f)
        {
            return BaseFont.CreateFont(f == predefinedFont.csHelveticaBold ? BaseFont.HELVETICA_BOLD : BaseFont.HELVETICA_OBLIQUE, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
        }

        internal static void Text(PdfContentByte cb, string text, float x, float y, predefinedFont font, int size, pdfColor color, int align)
        {
            cb.BeginText();
            cb.SetFontAndSize(Font(font), size);
            cb.SetColorFill(color.color);
            cb.ShowTextAligned(align, text, x, y, 0);
            cb.EndText();
        }

        // (x, y) is the start of the baseline.
        public void addText(string text, int x, int y, predefinedFont font, int size, pdfColor color)
        {
            _elements.Add(cb => Text(cb, text, x, y, font, size, color, Element.ALIGN_LEFT));
        }

        // The rectangle between the corners (x, y) and (x1, y1); no outline when borderWidth is 0.
        public void drawRectangle(int x, int y, int x1, int y1, pdfColor strokeColor, pdfColor fillColor, int borderWidth)
        {
            _elements.Add(cb =>
            {
                cb.SetColorFill(fillColor.color);
                cb.SetColorStroke(strokeColor.color);
                cb.SetLineWidth(borderWidth);
                cb.Rectangle(Math.Min(x, x1), Math.Min(y, y1), Math.Abs(x1 - x), Math.Abs(y1 - y));
                if (borderWidth > 0)
                    cb.FillStroke();
                else
                    cb.Fill();
            });
        }

        // (x, y) is the table's top left corner.
        public void addTable(pdfTable table, int x, int y)
        {
            _elements.Add(cb => table.Draw(cb, x, y));
        }
    }

    public class pdfTableColumn
    {
        internal readonly string _text;
        internal readonly predefinedAlignment _align;
        internal readonly int _width;

        public pdfTableColumn(string text, predefinedAlignment align, int width)
        {
            _text = text ?? string.Empty;
            _align = align;
            _width = width;
        }
    }

    public class pdfTableHeader
    {
        internal readonly List<pdfTableColumn> _columns = new List<pdfTableColumn>();

        public void addColumn(pdfTableColumn column)
        {
            _columns.Add(column);
        }
    }

    public class pdfTableRowStyle
    {
        internal readonly predefinedFont _font;
        internal readonly int _size;
        internal readonly pdfColor _fontColor, _bgColor;

        public pdfTableRowStyle(predefinedFont font, int fontSize, pdfColor fontColor, pdfColor bgColor)
        {
            _font = font;
            _size = fontSize;
            _fontColor = fontColor;
            _bgColor = bgColor;
        }
    }

    // A body row: one empty cell under each column.
    public class pdfTableRow { }

    public class pdfTable
    {
        const int padding = 5;

        public int borderSize = 1;
        public pdfColor borderColor = new pdfColor(predefinedColor.Black);
        public pdfTableHeader tableHeader = new pdfTableHeader();
        public pdfTableRowStyle tableHeaderStyle;
        readonly List<pdfTableRow> _rows = new List<pdfTableRow>();

        public pdfTableRow createRow()
        {
            return new pdfTableRow();
        }

        public void addRow(pdfTableRow row)
        {
            _rows.Add(row);
        }

        // The header cells are filled with the style's background and their text wrapped to the column
        // width; the rows below are as high as one line of the header.
        internal void Draw(PdfContentByte cb, float x, float top)
        {
            BaseFont font = pdfPage.Font(tableHeaderStyle._font);
            int size = tableHeaderStyle._size;
            float line = size + 2;
            List<List<string>> texts = new List<List<string>>();
            int most = 1;
            foreach (pdfTableColumn c in tableHeader._columns)
            {
                texts.Add(Wrap(c._text, font, size, c._width - 2 * padding));
                most = Math.Max(most, texts[texts.Count - 1].Count);
            }
            float height = most * line + 2 * padding;
            float left = x;
            for (int i = 0; i < tableHeader._columns.Count; i++)
            {
                pdfTableColumn c = tableHeader._columns[i];
                cb.SetColorFill(tableHeaderStyle._bgColor.color);
                cb.Rectangle(left, top - height, c._width, height);
                cb.Fill();
                float tx = c._align == predefinedAlignment.Center ? left + c._width / 2f : left + padding;
                int align = c._align == predefinedAlignment.Center ? Element.ALIGN_CENTER : Element.ALIGN_LEFT;
                for (int l = 0; l < texts[i].Count; l++)
                    pdfPage.Text(cb, texts[i][l], tx, top - padding - size - l * line, tableHeaderStyle._font, size, tableHeaderStyle._fontColor, align);
                Border(cb, left, top - height, c._width, height);
                for (int r = 0; r < _rows.Count; r++)
                    Border(cb, left, top - height - (r + 1) * (line + 2 * padding), c._width, line + 2 * padding);
                left += c._width;
            }
        }

        void Border(PdfContentByte cb, float x, float y, float w, float h)
        {
            if (borderSize <= 0)
                return;
            cb.SetColorStroke(borderColor.color);
            cb.SetLineWidth(borderSize);
            cb.Rectangle(x, y, w, h);
            cb.Stroke();
        }

        static List<string> Wrap(string text, BaseFont font, int size, float width)
        {
            List<string> lines = new List<string>();
            string current = string.Empty;
            foreach (string word in text.Split(' '))
            {
                string next = current.Length == 0 ? word : current + " " + word;
                if (current.Length > 0 && font.GetWidthPoint(next, size) > width)
                {
                    lines.Add(current);
                    next = word;
                }
                current = next;
            }
            lines.Add(current);
            return lines;
        }
    }
}
