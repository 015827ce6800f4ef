/*
 * The converter writes the decoded bitmap to a temp file named after a hash of its text. Later
 * calls with the same text reuse that file instead of decoding again. Any failure is logged and
 * yields null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using log4net;

namespace ESIImport
{
    /// <summary>
    /// Turns an ESI image (the hex text of a bitmap file, as in ImageData16x14) into a PNG file in the
    /// temp folder and gives its path, which an Image binds to. The same text gives the same file.
    /// </summary>
    public class StringToPngFilePathConverter : IValueConverter
    {
        private static readonly ILog _logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Shared by all instances; files written here stay and are reused while they exist.
        /// </summary>
        private static readonly string ImageFolder = Path.Combine(Path.GetTempPath(), "ESIImport", "Images");

        /// <summary>
        /// Empty or undecodable text gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var hexText = (value as string)?.Trim();
            if (string.IsNullOrEmpty(hexText))
                return null;

            try
            {
                var path = Path.Combine(ImageFolder, GetFileName(hexText));
                // Only a missing file is decoded and written; an existing one is returned as it
                // is.
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(ImageFolder);
                    using (var bitmapStream = new MemoryStream(HexToBytes(hexText)))
                    using (var pngStream = File.Create(path))
                    {
                        // OnLoad reads the whole image before the memory stream is disposed; only
                        // the first frame goes into the PNG.
                        var frame = BitmapDecoder.Create(bitmapStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
                        var encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(frame);
                        encoder.Save(pngStream);
                    }
                }
                return path;
            }
            catch (Exception e)
            {
                // Bad hex (FormatException), an undecodable image or a file error all end here, so
                // the bound Image shows nothing.
                _logger.Error(e);
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static string GetFileName(string hexText)
        {
            // The name is the SHA-1 of the trimmed text as 40 uppercase hex digits, so equal texts
            // map to one file.
            using (var sha1 = SHA1.Create())
                return BitConverter.ToString(sha1.ComputeHash(Encoding.ASCII.GetBytes(hexText))).Replace("-", "") + ".png";
        }

        private static byte[] HexToBytes(string hexText)
        {
            // Two characters make one byte, and a trailing odd character is dropped; for example 5
            // characters give 2 bytes.
            var bytes = new byte[hexText.Length / 2];
            for (var i = 0; i < bytes.Length; i++)
                bytes[i] = System.Convert.ToByte(hexText.Substring(i * 2, 2), 16);
            return bytes;
        }
    }
}
