/*
 * A fixed 20-by-20 MAUI image that shows a trash icon read from a resource embedded in its own
 * assembly.
 */
using Microsoft.Maui.Controls;

namespace ZalvoVex.PlatformMaui.Views
{
    public class TrashImage : Image
    {
        public TrashImage()
        {
            WidthRequest = 20;
            HeightRequest = 20;
            Aspect = Aspect.AspectFit;
            // The stream is opened by a callback when the image loads, not here in the
            // constructor.
            Source = ImageSource.FromStream(() =>
                typeof(TrashImage).Assembly.GetManifestResourceStream(
                    "ZalvoVex.PlatformMaui.Views.Resources.trashwhite.png"));
        }
    }
}
