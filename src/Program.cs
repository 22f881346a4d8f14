/*
 * Converts the image file named by the first argument into raw 16-bit RGB565 pixels written to
 * title.grp in the working directory. Pixels go row by row, left to right, each packed into one
 * ushort that BinaryWriter writes little-endian, with no header. Any exception is caught and only
 * its message printed.
 */
using System;
using System.IO;
using System.Drawing;

namespace imagecv
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("imagecv 画像ファイル名\n");
                return;
            }

            try
            {
                int width, height;
                Bitmap img = new Bitmap(args[0]);
                width = img.Width;
                height = img.Height;

                // FileMode.Create overwrites an existing title.grp.
                BinaryWriter fp = new BinaryWriter(new FileStream("title.grp", FileMode.Create));

                for (int h = 0; h < height; ++h)
                {
                    for (int w = 0; w < width; ++w)
                    {
                        byte[] cc = new byte[3];
                        cc[0] = img.GetPixel(w, h).B;
                        cc[1] = img.GetPixel(w, h).G;
                        cc[2] = img.GetPixel(w, h).R;

                        cc[0] >>= 3;    // blue5
                        cc[1] >>= 2;    // green6
                        cc[2] >>= 3;    // red5

                        // Red takes bits 11-15, green bits 5-10 and blue bits 0-4, so white
                        // (255,255,255) becomes 31, 63 and 31, packed as 0xFFFF.
                        ushort ci = (ushort)(cc[2] << 11);
                        ci |= (ushort)(cc[1] << 5);
                        ci |= cc[0];

                        fp.Write(ci);
                    }
                }

                fp.Close();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

        }
    }
}
