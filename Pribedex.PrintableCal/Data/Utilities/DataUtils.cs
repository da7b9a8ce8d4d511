using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Interfaces;

namespace Pribedex.PrintableCal.Data.Utilities
{
    public static class DataUtils
    {
        public static IAppearance ConvertToAppearance(AppearanceData data)
        {
            return new Appearance(data);
        }

        /// <summary>
        /// Counterpart of ObjectToByteArray; the value's type must be serializable.
        /// </summary>
        public static object ByteArrayToObject(byte[] bytes)
        {
            using (var stream = new MemoryStream(bytes))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }

        public static byte[] ObjectToByteArray(object value)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// The template workbooks in the templates folder, by title.
        /// </summary>
        public static List<TemplateFile> GetTemplateFiles()
        {
            if (!Directory.Exists(FileUtils.TemplatesPath))
            {
                return new List<TemplateFile>();
            }
            return Directory.GetFiles(FileUtils.TemplatesPath, "*.xlsx").Select(path => new TemplateFile(path)).OrderBy(file => file.Title).ToList();
        }
    }
}
