/*
 * Runs the converter's Main against a temporary folder holding a 4-bit PNG, an 8-bit PNG, an
 * upper-case copy of the 4-bit one and a non-image named bad.png. It then checks that only
 * four.png is rewritten as 32-bit ARGB, and that the run reports the bad file and still prints
 * DONE.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;

namespace _4bitImageConverter.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void MainRewritesLowerCaseLowDepthPngsAs32BitArgbAndGoesOnPastBadFiles()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            // Every relative path below resolves inside the new folder.
            Directory.SetCurrentDirectory(folder);
            Color red = Color.FromArgb(255, 200, 30, 60);
            using (Bitmap four = new Bitmap(4, 2, PixelFormat.Format4bppIndexed))
            {
                ColorPalette palette = four.Palette;
                palette.Entries[1] = red;
                four.Palette = palette;
                BitmapData data = four.LockBits(new Rectangle(0, 0, 4, 2), ImageLockMode.WriteOnly, four.PixelFormat);
                // Each byte holds two 4-bit pixels, high nibble first, so 0x01 gives pixel (0,0)
                // index 0 and pixel (1,0) index 1.
                Marshal.WriteByte(data.Scan0, 0x01); // pixel (1, 0) takes palette entry 1
                four.UnlockBits(data);
                four.Save("four.png", ImageFormat.Png);
            }
            using (Bitmap eight = new Bitmap(4, 2, PixelFormat.Format8bppIndexed))
            {
                eight.Save("eight.png", ImageFormat.Png);
            }
            // Byte snapshots let the later asserts prove these files were left untouched.
            byte[] eightBefore = File.ReadAllBytes("eight.png");
            File.Copy("four.png", "FOUR.PNG");
            byte[] upperBefore = File.ReadAllBytes("FOUR.PNG");
            File.WriteAllText("bad.png", "not an image");
            StringWriter output = new StringWriter();
            // One empty line is supplied, so a console line read returns instead of waiting.
            Console.SetIn(new StringReader(Environment.NewLine));
            Console.SetOut(output);

            // Main is static and non-public, so it is reached by reflection; passing true makes a
            // missing type fail the test.
            Type.GetType("_4bitImageConverter.Program, 4bitImageConverter", true)
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] });

            using (Bitmap after = new Bitmap("four.png"))
            {
                Assert.Equal(PixelFormat.Format32bppArgb, after.PixelFormat);
                Assert.Equal(new Size(4, 2), after.Size);
                // Colors are compared through ToArgb because Color equality also compares names.
                Assert.Equal(red.ToArgb(), after.GetPixel(1, 0).ToArgb());
            }
            Assert.Equal(upperBefore, File.ReadAllBytes("FOUR.PNG"));
            Assert.Equal(eightBefore, File.ReadAllBytes("eight.png"));
            Assert.Contains("bad.png" + Environment.NewLine + "EXCEPTION:", output.ToString());
            Assert.EndsWith("DONE", output.ToString().TrimEnd());
            Directory.Delete(folder, true);
        }
    }
}
