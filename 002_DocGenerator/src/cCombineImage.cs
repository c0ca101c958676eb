using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace DocGenerator
{
    class cCombineImage
    {
        /// <summary>
        /// /Combine2Image draws the cursor image onto the screenshot at x,y and saves the result
        /// as PNG in output
        /// </summary>
        public void Combine2Image(string image, string cursor, string output, int x, int y)
        {
            // Both files are released before returning, so the caller can delete them.
            using (Bitmap bmpImage = new Bitmap(image))
            using (Bitmap bmpCursor = new Bitmap(cursor))
            using (Graphics objGraphics = Graphics.FromImage(bmpImage))
            {
                objGraphics.DrawImage(bmpCursor, x, y, bmpCursor.Width, bmpCursor.Height);
                bmpImage.Save(output, ImageFormat.Png);
            }
        }
    }
}
