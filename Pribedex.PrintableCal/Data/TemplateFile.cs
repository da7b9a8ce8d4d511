using System.IO;

namespace Pribedex.PrintableCal.Data
{
    /// <summary>
    /// A template workbook in the templates folder. Its file name is "Style.xlsx" or
    /// "Style - Title.xlsx"; Type is the style of the template that fills it.
    /// </summary>
    public class TemplateFile
    {
        public TemplateFile(string path)
        {
            Path = path;
            Title = System.IO.Path.GetFileNameWithoutExtension(path);
            var separator = Title.IndexOf(" - ");
            Type = separator > 0 ? Title.Substring(0, separator) : Title;
        }

        public string Path { get; }
        public string Title { get; }
        public string Type { get; }

        /// <summary>
        /// Writes a copy of the template workbook to path, for the template to fill.
        /// </summary>
        public void CreateWorkbook(string path)
        {
            File.Copy(Path, path, true);
        }
    }
}
