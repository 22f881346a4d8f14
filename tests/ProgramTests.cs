/*
 * Tests call imagecv's non-public static Main through reflection, capture what it writes to the
 * console, and check the title.grp it leaves in the working directory. The constructor moves each
 * test into its own new temporary directory first, so files from one test never reach another.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using Xunit;

namespace imagecv.Tests
{
    // Main changes the working directory's title.grp: each test gets a fresh one.
    public class ProgramTests
    {
        public ProgramTests()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            Directory.SetCurrentDirectory(dir);
        }

        static string Run(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            // Main is looked up as a non-public static method of imagecv.Program in the imagecv
            // assembly and gets every argument inside one string array.
            Type.GetType("imagecv.Program, imagecv")
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { args });
            Console.SetOut(console);
            return output.ToString();
        }

        [Fact]
        public void ConvertsPictureReplacingTitleGrp()
        {
            using (Bitmap img = new Bitmap(2, 2))
            {
                img.SetPixel(0, 0, Color.White);
                img.SetPixel(1, 0, Color.FromArgb(255, 0, 0));
                img.SetPixel(0, 1, Color.FromArgb(0, 255, 0));
                img.SetPixel(1, 1, Color.FromArgb(15, 7, 15));    // low bits dropped: 1, 1, 1
                img.Save("picture.png", ImageFormat.Png);
            }
            File.WriteAllBytes("title.grp", new byte[16]);

            Assert.Equal("", Run("picture.png"));
            // Pixels are read row by row and each becomes a little-endian 16-bit value with 5, 6
            // and 5 bits of red, green and blue. Red gives 0xF800, stored as 00 F8, and (15, 7,
            // 15) gives 1, 1, 1, or 0x0821, stored as 21 08. The 16-byte file ends up 8 bytes
            // long, so it is replaced rather than patched.
            Assert.Equal(new byte[] { 0xFF, 0xFF, 0x00, 0xF8, 0xE0, 0x07, 0x21, 0x08 }, File.ReadAllBytes("title.grp"));
        }

        [Fact]
        public void PrintsUsageWithoutArgument()
        {
            Assert.Equal("imagecv 画像ファイル名\n" + Environment.NewLine, Run());
            Assert.False(File.Exists("title.grp"));
        }

        [Fact]
        public void PrintsOnlyMessageForMissingFile()
        {
            // The expected text comes from Bitmap's own exception for the same path, so the test
            // does not depend on that message's wording.
            string message = Assert.ThrowsAny<Exception>(() => new Bitmap("missing.png")).Message;

            Assert.Equal(message + Environment.NewLine, Run("missing.png"));
            Assert.False(File.Exists("title.grp"));
        }
    }
}
