// Stands in for the Infragistics month view and Infragistics.Win types the mini calendar uses; months
// are drawn for real, settings that only shape a live control (border, alignment...) are just kept.
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace Infragistics.Win
{
    public enum UIElementBorderStyle { Default, None }

    public enum DefaultableBoolean { Default, True, False }

    public enum HAlign { Default, Left, Center, Right }

    public class FontData
    {
        public float SizeInPoints { get; set; }
    }

    public class Appearance
    {
        public FontData FontData { get; } = new FontData();
        public HAlign TextHAlign { get; set; }
    }

    public interface IUIElementCreationFilter
    {
        /// <summary>
        /// The size of one cell (a day, a day name, a caption's height), given the control's own.
        /// </summary>
        Size GetCellSize(Graphics graphics, Size defaultSize);
    }

    public interface IUIElementDrawFilter
    {
        /// <summary>
        /// Asked before each day is drawn in its cell; true means the filter drew it.
        /// </summary>
        bool DrawDay(Graphics graphics, Rectangle cell, DateTime date);
    }
}

namespace Infragistics.Win.UltraWinSchedule
{
    public enum ResizeMode { Default, NoRestrictions }

    public enum DayOfWeekDisplayStyle { Default, ShortUniqueString }

    public enum DayOfWeekCaptionStyle { Default, Centered }

    public enum MonthOrientation { Horizontal, Vertical }

    /// <summary>
    /// MonthDimensions months from FirstMonth on; Horizontal fills each row first.
    /// </summary>
    public class UltraMonthViewMulti : Control
    {
        public UltraMonthViewMulti()
        {
            BackColor = Color.White;
        }

        public IUIElementDrawFilter DrawFilter { get; set; }
        public IUIElementCreationFilter CreationFilter { get; set; }
        public bool AllowWeekSelection { get; set; }
        public UIElementBorderStyle BorderStyle { get; set; }
        public ContentAlignment CalendarAlign { get; set; }
        public ResizeMode ResizeMode { get; set; }
        public Size MonthDimensions { get; set; } = new Size(1, 1);
        public DayOfWeekDisplayStyle DayOfWeekDisplayStyle { get; set; }
        public DayOfWeekCaptionStyle DayOfWeekCaptionStyle { get; set; }
        public DefaultableBoolean MonthScrollButtonsVisible { get; set; }
        public bool TrailingDaysVisible { get; set; } = true;
        /// <summary>
        /// When set, Appearance.FontData.SizeInPoints replaces the control font's size.
        /// </summary>
        public bool OverrideFontSettings { get; set; }
        public Appearance Appearance { get; } = new Appearance();
        public MonthOrientation MonthOrientation { get; set; }
        public Month FirstMonth { get; set; } = new Month(DateTime.Today);

        /// <summary>
        /// Months are 7 cells wide and 8 high (caption, day names, six weeks), half a cell apart.
        /// </summary>
        public Size GetControlSize(int columns, int rows)
        {
            var cell = GetCellSize();
            return new Size((columns - 1) * (cell.Width * 15 / 2) + 7 * cell.Width, (rows - 1) * (cell.Height * 17 / 2) + 8 * cell.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            var cell = GetCellSize();
            var format = CultureInfo.CurrentCulture.DateTimeFormat;
            var names = format.AbbreviatedDayNames;
            if (DayOfWeekDisplayStyle == DayOfWeekDisplayStyle.ShortUniqueString)
            {
                // the shortest start of each name that no other name shares: Su M Tu W Th F Sa
                names = names.Select(name => name.Substring(0, Enumerable.Range(1, name.Length).First(length => length == name.Length || names.Count(other => other.StartsWith(name.Substring(0, length))) == 1))).ToArray();
            }
            int first = (int)format.FirstDayOfWeek, across = MonthDimensions.Width, down = MonthDimensions.Height;
            using (var font = CreateFont())
            using (var brush = new SolidBrush(ForeColor))
            {
                for (int i = 0; i < across * down; i++)
                {
                    var horizontal = MonthOrientation == MonthOrientation.Horizontal;
                    int x = (horizontal ? i % across : i / down) * (cell.Width * 15 / 2), y = (horizontal ? i / across : i % down) * (cell.Height * 17 / 2);
                    var month = FirstMonth.FirstDay.AddMonths(i);
                    var start = month.AddDays(-7 - ((int)month.DayOfWeek - first + 7) % 7);
                    Draw(g, font, brush, new Rectangle(x, y, cell.Width * 7, cell.Height), month.ToString("MMMM yyyy"));
                    // a row of day names, then six weeks
                    for (int n = 0; n < 49; n++)
                    {
                        var rect = new Rectangle(x + n % 7 * cell.Width, y + (1 + n / 7) * cell.Height, cell.Width, cell.Height);
                        var date = start.AddDays(n);
                        if (n < 7)
                        {
                            Draw(g, font, brush, rect, names[(first + n) % 7]);
                        }
                        else if ((date.Month == month.Month || TrailingDaysVisible) && DrawFilter?.DrawDay(g, rect, date) != true)
                        {
                            Draw(g, font, date.Month == month.Month ? brush : SystemBrushes.GrayText, rect, date.Day.ToString());
                        }
                    }
                }
            }
        }

        private static void Draw(Graphics g, Font font, Brush brush, Rectangle rect, string text)
        {
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.DrawString(text, font, brush, rect, format);
            }
        }

        private Font CreateFont() => new Font(Font.FontFamily, OverrideFontSettings && Appearance.FontData.SizeInPoints > 0 ? Appearance.FontData.SizeInPoints : Font.SizeInPoints);

        private Size GetCellSize()
        {
            using (var bitmap = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(bitmap))
            using (var font = CreateFont())
            {
                var size = new Size((int)g.MeasureString("88", font).Width + 6, font.Height + 4);
                return CreationFilter?.GetCellSize(g, size) ?? size;
            }
        }
    }
}
