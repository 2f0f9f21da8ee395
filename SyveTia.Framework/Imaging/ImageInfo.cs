using System.Drawing;

namespace SyveTia.Imaging
{
    /// <summary>
    /// The size of an image file, in pixels.
    /// </summary>
    public class ImageInfo
    {
        public ImageInfo(string path)
        {
            using (Image image = Image.FromFile(path))
            {
                Width = image.Width;
                Height = image.Height;
            }
        }

        public int Width { get; }

        public int Height { get; }
    }
}
