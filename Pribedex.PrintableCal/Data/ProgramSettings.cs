using System;
using System.Collections.Generic;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Data.Utilities;
using ProtoBuf;

namespace Pribedex.PrintableCal.Data
{
    /// <summary>
    /// Everything the add-in remembers between sessions, saved with protobuf to
    /// FileUtils.SettingsDataFile. Members whose default is not zero are marked IsRequired, so a
    /// saved false or zero is written and read back instead of the default.
    /// </summary>
    [ProtoContract]
    public class ProgramSettings
    {
        [ProtoMember(1, IsRequired = true)]
        public bool ShowExampleCarousel { get; set; } = true;
        [ProtoMember(2)]
        public long NagLastShown { get; set; }
        [ProtoMember(3)]
        public string SubscriptionCode { get; set; } = "";
        [ProtoMember(4)]
        public bool SuppressNag { get; set; }
        [ProtoMember(5)]
        public string DefaultTemplateTitle { get; set; } = "";
        [ProtoMember(6)]
        public List<TemplateSettings> TemplateSettings { get; set; } = new List<TemplateSettings>();
        [ProtoMember(7)]
        public List<RecentCalendarsForTemplate> RecentCalendars { get; set; } = new List<RecentCalendarsForTemplate>();
        [ProtoMember(8)]
        public List<string> RecentTemplateTitles { get; set; } = new List<string>();
        [ProtoMember(9)]
        public string DefaultTheme { get; set; } = "";
        [ProtoMember(10)]
        public bool TargetCurrent { get; set; }
        [ProtoMember(11)]
        public PasteFormatType PasteFormatType { get; set; } = PasteFormatType.Image;
        [ProtoMember(12, IsRequired = true)]
        public string InsertDateFormat { get; set; } = "Long";
        [ProtoMember(13)]
        public LegendSettings LegendSettings { get; set; } = new LegendSettings();
        [ProtoMember(14)]
        public MiniCalendarSettings MiniCalendarSettings { get; set; } = new MiniCalendarSettings();
        [ProtoMember(15)]
        public List<CategoryData> Categories { get; set; } = new List<CategoryData>();
        [ProtoMember(16)]
        public string ProxyAddress { get; set; } = "";
        [ProtoMember(17, IsRequired = true)]
        public string UpdateAddress { get; set; } = "https://calendar-tool.example/updates/powerpoint/version.txt";
        [ProtoMember(18, IsRequired = true)]
        public string LicenseServerAddress { get; set; } = "https://calendar-tool.example/licensing/activate";

        /// <summary>
        /// Overwrites the settings file, as ThisAddIn.SaveSettings does.
        /// </summary>
        public void Save()
        {
            DataUtils.SaveData(this, FileUtils.SettingsDataFile);
        }

        /// <summary>
        /// The saved settings, or the defaults when there is no file or it cannot be read.
        /// </summary>
        public static ProgramSettings Load()
        {
            return DataUtils.LoadData<ProgramSettings>(FileUtils.SettingsDataFile);
        }
    }

    /// <summary>
    /// A label and its value as bytes (DataUtils.ObjectToByteArray); used for template and
    /// calendar source options.
    /// </summary>
    [ProtoContract]
    public class ExtendedOption
    {
        [ProtoMember(1)]
        public string Label { get; set; }
        [ProtoMember(2)]
        public byte[] Value { get; set; }
    }

    /// <summary>
    /// The saved options of one template style.
    /// </summary>
    [ProtoContract]
    public class TemplateSettings
    {
        [ProtoMember(1)]
        public string Style { get; set; }
        [ProtoMember(2)]
        public List<ExtendedOption> ExtendedOptions { get; set; } = new List<ExtendedOption>();
        [ProtoMember(3)]
        public OutputOptions OutputOptions { get; set; }
    }

    [ProtoContract]
    public class OutputOptions
    {
    }

    /// <summary>
    /// The calendars that were selected the last time a template was generated.
    /// </summary>
    [ProtoContract]
    public class RecentCalendarsForTemplate
    {
        [ProtoMember(1)]
        public string TemplateTitle { get; set; }
        [ProtoMember(2)]
        public List<string> CalendarIds { get; set; } = new List<string>();
    }

    [ProtoContract]
    public class LegendSettings
    {
        [ProtoMember(1)]
        public LegendType LegendType { get; set; }
        [ProtoMember(2, IsRequired = true)]
        public int MaxColumns { get; set; } = 1;
        [ProtoMember(3, IsRequired = true)]
        public int ForegroundColorARGB { get; set; } = System.Drawing.Color.Black.ToArgb();
        [ProtoMember(4, IsRequired = true)]
        public int BackgroundColorARGB { get; set; } = System.Drawing.Color.White.ToArgb();
        [ProtoMember(5, IsRequired = true)]
        public int BorderColorARGB { get; set; } = System.Drawing.Color.Gray.ToArgb();
    }

    [ProtoContract]
    public class MiniCalendarSettings
    {
        [ProtoMember(1, IsRequired = true)]
        public long FirstMonthTicks { get; set; } = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).Ticks;
        [ProtoMember(2, IsRequired = true)]
        public int NumberOfColumns { get; set; } = 1;
        [ProtoMember(3, IsRequired = true)]
        public int NumberOfRows { get; set; } = 1;
        [ProtoMember(4, IsRequired = true)]
        public double FontSize { get; set; } = 10;
        [ProtoMember(5)]
        public MiniCalendarFlow Flow { get; set; }
    }

    /// <summary>
    /// A user-defined category, checked when it is shown in a category legend.
    /// </summary>
    [ProtoContract]
    public class CategoryData
    {
        [ProtoMember(1)]
        public string Name { get; set; }
        [ProtoMember(2)]
        public AppearanceData Appearance { get; set; }
        [ProtoMember(3)]
        public bool Checked { get; set; }
    }
}
