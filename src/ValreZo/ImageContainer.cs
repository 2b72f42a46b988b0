/*
 * Holds one Image, set by the constructor, in a reference wrapper.
 */
using System.Drawing;
using Image = System.Drawing.Image;

namespace ValreZo
{
    public class ImageContainer
    {
        public Image Image { get; private set; }
        public ImageContainer(Image image)
        {
            Image = image;
        }
    }
}
