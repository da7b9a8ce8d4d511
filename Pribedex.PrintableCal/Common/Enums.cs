using System.ComponentModel;

namespace Pribedex.PrintableCal.Common
{
    /// <summary>
    /// How a generated worksheet is pasted onto a slide.
    /// </summary>
    public enum PasteFormatType
    {
        [Description("Image")]
        Image = 0,
        [Description("Embedded Object")]
        Object = 1,
        [Description("Rich Text")]
        RichText = 2,
        [Description("Web Text")]
        WebText = 3
    }

    public enum LegendType
    {
        [Description("By Calendar")]
        ByDataSource = 0,
        [Description("By Category")]
        ByCategory = 1
    }

    public enum MiniCalendarFlow
    {
        [Description("Horizontal")]
        HorizontalFlow = 0,
        [Description("Vertical")]
        VerticalFlow = 1
    }

    /// <summary>
    /// The Office host the shared panes run in.
    /// </summary>
    public enum AddInType
    {
        PowerPoint = 0
    }
}
