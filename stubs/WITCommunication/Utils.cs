// Stands in for the WITCommunication library's utilities (no registry serves that library).
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace WITCommunication.Utils
{
    public static class LanguageManager
    {
        /// <summary>
        /// The program's texts are their Chinese keys, the only language held here, so the key is
        /// the result.
        /// </summary>
        public static string GetResult(string key, string module, string moduleName)
        {
            return key;
        }
    }

    public static class XmlHepler
    {
        /// <summary>
        /// Throws when the file is missing or unreadable.
        /// </summary>
        public static T ReadXML<T>(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        public static void SaveXML(string path, object obj)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (var stream = File.Create(path))
            {
                new XmlSerializer(obj.GetType()).Serialize(stream, obj);
            }
        }
    }

    public static class ByteArrayConvert
    {
        /// <summary>
        /// "A0 B1 C2" gives A0 B1 C2. A token that is not hex throws FormatException.
        /// </summary>
        public static byte[] hexStringToByteArray(string hex)
        {
            return hex.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(token => Convert.ToByte(token, 16)).ToArray();
        }

        /// <summary>
        /// Upper case, one space between bytes.
        /// </summary>
        public static string byteArrayToHexString(byte[] data)
        {
            return string.Join(" ", data.Select(b => b.ToString("X2")));
        }
    }

    public static class WITProtocolUtils
    {
        /// <summary>
        /// The low byte of the sum of all bytes.
        /// </summary>
        public static byte ToSUM(byte[] data)
        {
            int sum = 0;
            foreach (byte b in data)
            {
                sum += b;
            }
            return (byte)sum;
        }
    }
}
