/*
 * Rewrites each PNG in the working directory whose pixel format is below 8 bits per pixel as a
 * 32-bit ARGB PNG, in place. Such images are copied by drawing them onto a new bitmap. An error on
 * one file is printed and the loop moves on.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace _4bitImageConverter
{
    class Program
    {
        static void Main(string[] args)
        {
            string[] files = Directory.GetFiles(".");

            foreach (string file in files)
            {
                Console.WriteLine(file);
                if (file.EndsWith(".png"))
                {
                    try
                    {
                        Bitmap newImage = null;
                        using (Image image = Image.FromFile(file))
                        {
                            Console.WriteLine("Format: {0}", Image.GetPixelFormatSize(image.PixelFormat));
                            // Images with 8 or more bits per pixel are skipped, and continue still
                            // disposes the loaded image.
                            if (Image.GetPixelFormatSize(image.PixelFormat) >= 8) continue;
                            Console.WriteLine("This image is less than 8bpp. Fixing this issue.");
                            using (Bitmap bitmap = new Bitmap(image))
                            {
                                newImage = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);

                                using (Graphics gr = Graphics.FromImage(newImage))
                                {
                                    gr.DrawImage(bitmap, new Point(0, 0));
                                }
                            }
                        }
                        // The save happens only here, after the source is disposed, because
                        // Image.FromFile keeps the file open and writing to the same path sooner
                        // would fail.
                        if (newImage != null)
                        {
                            using (newImage)
                            {
                                newImage.Save(file, ImageFormat.Png);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        Console.WriteLine("EXCEPTION: {0}", exc);
                    }
                }
            }
            Console.WriteLine("DONE");
            // Waits for Enter before the console closes.
            Console.ReadLine();
        }
    }
}
