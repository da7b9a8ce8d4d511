/*
 * Draws legend bitmaps, and sizes and paints mini-calendar day cells. Legend lays out its entries
 * in one pass: it measures the widest name with the given graphics to fix a single cell width,
 * sizes the bitmap from the column and row counts, then draws each swatch and name. The two
 * subclasses only choose the entries. The bitmap belongs to the legend and is freed by Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Infragistics.Win;
using Pribedex.PrintableCal.Interfaces;

namespace Pribedex.PrintableCal.UI
{
    /// <summary>
    /// A picture of named colour swatches, filled row by row in up to maxColumns columns, at the
    /// resolution of the given graphics.
    /// </summary>
    public abstract class Legend : IDisposable
    {
        protected Legend(IEnumerable<(string Name, IAppearance Appearance)> entries, Graphics graphics, int maxColumns, Color foreColor, Color backColor, Color borderColor)
        {
            var list = entries.ToList();
            var font = SystemFonts.DefaultFont;
            // Columns are at least 1 and no more than the number of entries; rows round up. Five
            // entries with maxColumns 3 give 3 columns and (5 + 2) / 3 = 2 rows, while no entries
            // give 1 column and 0 rows, a bitmap only pad high.
            int pad = 4, swatch = font.Height, columns = Math.Max(1, Math.Min(maxColumns, list.Count)), rows = (list.Count + columns - 1) / columns;
            // Every cell is as wide as the widest name, plus 1 to cover the fraction cut by the
            // int cast, plus the swatch and two paddings; DefaultIfEmpty keeps Max from throwing
            // when there are no entries.
            int width = list.Select(entry => (int)graphics.MeasureString(entry.Name, font).Width + 1).DefaultIfEmpty(0).Max() + swatch + 2 * pad;
            var bitmap = new Bitmap(columns * width + pad, rows * (swatch + pad) + pad);
            bitmap.SetResolution(graphics.DpiX, graphics.DpiY);
            using (var g = Graphics.FromImage(bitmap))
            using (var text = new SolidBrush(foreColor))
            using (var border = new Pen(borderColor))
            {
                g.Clear(backColor);
                // Width - 1 and Height - 1 keep the outline's right and bottom edges inside the
                // bitmap.
                g.DrawRectangle(border, 0, 0, bitmap.Width - 1, bitmap.Height - 1);
                for (int i = 0; i < list.Count; i++)
                {
                    // Entries fill each row before the next: with 3 columns, entry 4 lands in
                    // column 1 of row 1.
                    int x = pad + i % columns * width, y = pad + i / columns * (swatch + pad);
                    using (var fill = new SolidBrush(list[i].Appearance.BackColor))
                    {
                        g.FillRectangle(fill, x, y, swatch, swatch);
                    }
                    g.DrawRectangle(border, x, y, swatch, swatch);
                    g.DrawString(list[i].Name, font, text, x + swatch + pad, y);
                }
            }
            Image = bitmap;
        }

        public Image Image { get; }

        public void Dispose() => Image.Dispose();
    }

    public class CalendarLegend : Legend
    {
        public CalendarLegend(ICalendarCollection collection, Graphics graphics, int maxColumns, Color foreColor, Color backColor, Color borderColor)
            : base(collection.Where(source => source.IsSelected).Select(source => (source.CalendarName, source.ItemAppearance)), graphics, maxColumns, foreColor, backColor, borderColor)
        {
        }
    }

    public class CategoryLegend : Legend
    {
        public CategoryLegend(List<ICategory> categories, Graphics graphics, int maxColumns, Color foreColor, Color backColor, Color borderColor)
            : base(categories.Select(category => (category.Name, category.Appearance)), graphics, maxColumns, foreColor, backColor, borderColor)
        {
        }
    }

    /// <summary>
    /// Square cells large enough for two digits in the mini calendar's font, with a margin of half
    /// the font size, so the days stand apart.
    /// </summary>
    public class CreationFilterMiniMonth : IUIElementCreationFilter
    {
        private readonly float _fontSize;

        public CreationFilterMiniMonth(float fontSize)
        {
            _fontSize = fontSize;
        }

        public Size GetCellSize(Graphics graphics, Size defaultSize)
        {
            using (var font = new Font(FontFamily.GenericSansSerif, _fontSize))
            {
                var text = graphics.MeasureString("88", font);
                // Half the font size is added as the margin; for a 10-point font, a "88" measured
                // 18 wide and 16 high gives a side of 23.
                var side = (int)(Math.Max(text.Width, text.Height) + _fontSize / 2);
                return new Size(side, side);
            }
        }
    }

    /// <summary>
    /// Day numbers centred, in the mini calendar's font.
    /// </summary>
    public class DrawFilterMiniMonth : IUIElementDrawFilter
    {
        private readonly float _fontSize;

        public DrawFilterMiniMonth(float fontSize)
        {
            _fontSize = fontSize;
        }

        public bool DrawDay(Graphics graphics, Rectangle cell, DateTime date)
        {
            using (var font = new Font(FontFamily.GenericSansSerif, _fontSize))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                graphics.DrawString(date.Day.ToString(), font, Brushes.Black, cell, format);
            }
            return true;
        }
    }
}
