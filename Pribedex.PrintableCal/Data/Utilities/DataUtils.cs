using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Pribedex.PrintableCal.Common;
using Pribedex.PrintableCal.Interfaces;
using ProtoBuf;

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
        /// Writes data to path with protobuf, replacing the file.
        /// </summary>
        public static void SaveData<T>(T data, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var fs = File.Create(path))
            {
                Serializer.Serialize(fs, data);
            }
        }

        /// <summary>
        /// The data saved at path, or a new T when there is no file or it cannot be read.
        /// </summary>
        public static T LoadData<T>(string path) where T : new()
        {
            try
            {
                if (File.Exists(path))
                {
                    using (var fs = File.OpenRead(path))
                    {
                        return Serializer.Deserialize<T>(fs);
                    }
                }
            }
            catch
            {
                // unreadable: start again from a new one
            }
            return new T();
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
