// Stand-in for SRSLib's FITS image reader (SRSLib is an outside plate-solving library that no
// package registry serves). It reads a FITS primary image: header cards, and 8, 16 or 32-bit
// integer or 32/64-bit float pixels with BZERO/BSCALE. It does not display the image.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace SRSLib
{
    /// <summary>
    /// ReadFITS reads 80-byte header cards until END, seeks to the next 2880-byte block, then reads
    /// NAXIS1 x NAXIS2 big-endian pixels and stores each as BZERO + BSCALE x raw, row after row.
    /// The pictureBox and display arguments are not used. A file that ends before an END card, or
    /// before all its pixels, throws InvalidDataException.
    /// </summary>
    public class ImageLib
    {
        public struct ImageType
        {
            /// <summary>
            /// Width and height (NAXIS1, NAXIS2).
            /// </summary>
            public int N1;
            public int N2;
            public int XBinning;
            public int YBinning;

            /// <summary>
            /// Pixel values, row after row, as N1 * N2 values.
            /// </summary>
            public double[] Pixels;

            /// <summary>
            /// Header keywords and their values, quotes removed.
            /// </summary>
            public Dictionary<string, string> Header;
        }

        public static void ReadFITS(string file, ref ImageType image, ref PictureBox pictureBox, bool display)
        {
            using (var stream = File.OpenRead(file))
            {
                var header = ReadHeader(stream);
                if (!header.ContainsKey("SIMPLE") || !header.ContainsKey("NAXIS1") || !header.ContainsKey("NAXIS2"))
                {
                    throw new InvalidDataException(file + " is not a FITS image");
                }
                image.Header = header;
                image.N1 = HeaderInt(header, "NAXIS1", 0);
                image.N2 = HeaderInt(header, "NAXIS2", 0);
                image.XBinning = HeaderInt(header, "XBINNING", 1);
                image.YBinning = HeaderInt(header, "YBINNING", 1);
                image.Pixels = ReadPixels(stream, header, image.N1 * image.N2);
            }
        }

        private static Dictionary<string, string> ReadHeader(Stream stream)
        {
            var header = new Dictionary<string, string>();
            var card = new byte[80];
            int cardsRead = 0;
            while (true)
            {
                if (stream.Read(card, 0, 80) != 80)
                {
                    throw new InvalidDataException("FITS header has no END card");
                }
                cardsRead++;
                var text = Encoding.ASCII.GetString(card);
                var key = text.Substring(0, 8).Trim();
                if (key == "END")
                {
                    break;
                }
                if (text.Length > 9 && text[8] == '=')
                {
                    var value = text.Substring(10);
                    if (value.TrimStart().StartsWith("'"))
                    {
                        value = value.Trim().Split('\'')[1].Trim();
                    }
                    else
                    {
                        value = value.Split('/')[0].Trim();
                    }
                    header[key] = value;
                }
                else if (cardsRead == 1)
                {
                    break;
                }
            }
            // The data start at the next 2880-byte block.
            stream.Seek((cardsRead * 80 + 2879) / 2880 * 2880, SeekOrigin.Begin);
            return header;
        }

        private static int HeaderInt(Dictionary<string, string> header, string key, int defaultValue)
        {
            string value;
            return header.TryGetValue(key, out value) ? (int)double.Parse(value, CultureInfo.InvariantCulture) : defaultValue;
        }

        private static double[] ReadPixels(Stream stream, Dictionary<string, string> header, int count)
        {
            int bitpix = HeaderInt(header, "BITPIX", 16);
            string text;
            double bzero = header.TryGetValue("BZERO", out text) ? double.Parse(text, CultureInfo.InvariantCulture) : 0.0;
            double bscale = header.TryGetValue("BSCALE", out text) ? double.Parse(text, CultureInfo.InvariantCulture) : 1.0;
            int size = Math.Abs(bitpix) / 8;
            var data = new byte[count * size];
            int read = 0;
            while (read < data.Length)
            {
                int n = stream.Read(data, read, data.Length - read);
                if (n <= 0)
                {
                    throw new InvalidDataException("FITS data are shorter than NAXIS1 x NAXIS2");
                }
                read += n;
            }

            var pixels = new double[count];
            var value = new byte[size];
            for (int i = 0; i < count; i++)
            {
                // FITS is big-endian.
                Array.Copy(data, i * size, value, 0, size);
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(value);
                }
                double raw;
                switch (bitpix)
                {
                    case 8: raw = value[0]; break;
                    case 16: raw = BitConverter.ToInt16(value, 0); break;
                    case 32: raw = BitConverter.ToInt32(value, 0); break;
                    case -32: raw = BitConverter.ToSingle(value, 0); break;
                    case -64: raw = BitConverter.ToDouble(value, 0); break;
                    default: throw new InvalidDataException("Unsupported BITPIX " + bitpix);
                }
                pixels[i] = bzero + bscale * raw;
            }
            return pixels;
        }
    }
}
