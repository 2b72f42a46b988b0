// The resource class that Visual Studio generates from Resources.resx: the images ZalvoVex's
// callers take by name.
using System.Drawing;
using System.Resources;

namespace ZalvoVex.Properties
{
    internal static class Resources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("ZalvoVex.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap pdf32 => (Bitmap)resourceManager.GetObject("pdf32");
    }
}
