using System.Collections.Generic;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Data.Utilities;
using ProtoBuf;

namespace Pribedex.PrintableCal.Data
{
    /// <summary>
    /// The saved calendars, kept in FileUtils.CalendarsDataFile; ThisAddIn.AddIns turns each one
    /// back into a source of its SourceType.
    /// </summary>
    [ProtoContract]
    public class Calendars
    {
        [ProtoMember(1)]
        public List<CalendarData> Data { get; set; } = new List<CalendarData>();

        public void Save()
        {
            DataUtils.SaveData(this, FileUtils.CalendarsDataFile);
        }

        /// <summary>
        /// The saved calendars, or none when there is no file or it cannot be read.
        /// </summary>
        public static Calendars Load()
        {
            return DataUtils.LoadData<Calendars>(FileUtils.CalendarsDataFile);
        }
    }

    [ProtoContract]
    public class CalendarData
    {
        [ProtoMember(1)]
        public string SourceType { get; set; }
        [ProtoMember(2)]
        public string CalendarId { get; set; }
        [ProtoMember(3)]
        public string CalendarName { get; set; }
        [ProtoMember(4)]
        public string DataLocation { get; set; }
        [ProtoMember(5)]
        public bool Selected { get; set; }
        [ProtoMember(6)]
        public AppearanceData Appearance { get; set; }
        [ProtoMember(7)]
        public string Prefix { get; set; } = "";
        [ProtoMember(8)]
        public List<ExtendedOption> ExtendedOptions { get; set; } = new List<ExtendedOption>();
    }
}
