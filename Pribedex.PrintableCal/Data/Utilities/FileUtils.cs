using System;
using System.IO;

namespace Pribedex.PrintableCal.Data.Utilities
{
    /// <summary>
    /// Where the add-in keeps its files: settings and calendars in the user's roaming folder,
    /// plug-ins and templates beside the add-in's own assembly.
    /// </summary>
    public static class FileUtils
    {
        public static string RoamingDataPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PrintableCal");
        public static string SettingsDataFile => Path.Combine(RoamingDataPath, "PowerPointSettings.dat");
        public static string CalendarsDataFile => Path.Combine(RoamingDataPath, "Calendars.dat");
        public static string ProgramPath => Path.GetDirectoryName(typeof(FileUtils).Assembly.Location);
        public static string AddinPath => Path.Combine(ProgramPath, "AddIns");
        public static string TemplatesPath => Path.Combine(ProgramPath, "Templates");
    }
}
