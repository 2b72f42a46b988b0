/*
 * Stand-in for CommunityToolkit.Maui, which NuGet does not serve here: only the members the client calls
 * (Toast, FileSaver, DrawingView, PopupEventArgs, the colour helpers, UseMauiCommunityToolkit), doing
 * their work on plain MAUI. Toasts are kept in the order shown (there is no screen); FileSaver
 * writes to the app's data folder; DrawingView keeps the lines drawn on it and makes their PNG image.
 */
using Microsoft.Maui.Graphics;
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        public static Microsoft.Maui.Hosting.MauiAppBuilder UseMauiCommunityToolkit(this Microsoft.Maui.Hosting.MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration { Short, Long }

    public interface IToast
    {
        Task Show(CancellationToken token = default);
    }

    public class PopupEventArgs : EventArgs
    {
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast : IToast
    {
        /// <summary>The toasts shown, last one last (there is no screen to show them on).</summary>
        public static readonly List<string> Shown = new();
        string text = "";

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) => new Toast { text = message };

        public Task Show(CancellationToken token = default)
        {
            lock (Shown) Shown.Add(text);
            return Task.CompletedTask;
        }
    }
}

namespace CommunityToolkit.Maui.Views
{
    using CommunityToolkit.Maui.Core.Views;

    public class DrawingView : View
    {
        public float LineWidth { get; set; }
        public Color LineColor { get; set; } = Colors.Black;
        public bool IsMultiLineModeEnabled { get; set; }
        public bool ShouldClearOnFinish { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<IDrawingLine> Lines { get; } = new();

        public void Clear() => Lines.Clear();

        /// <summary>The lines as an image; null when nothing is drawn.</summary>
        public static Task<Stream?> GetImageStream(ImageLineOptions options) => Task.FromResult(options.Draw());
    }
}

namespace CommunityToolkit.Maui.Core.Views
{
    public interface IDrawingLine
    {
        System.Collections.ObjectModel.ObservableCollection<PointF> Points { get; }
    }

    public class ImageLineOptions
    {
        IEnumerable<IDrawingLine> lines = [];
        Size canvasSize;
        Paint? background;

        public static ImageLineOptions FullCanvas(IEnumerable<IDrawingLine> lines, Size desiredSize, Paint? background, Size canvasSize) =>
            new() { lines = lines, canvasSize = canvasSize, background = background };

        /// <summary>
        /// The lines drawn on a canvas of canvasSize, as a PNG (one byte per pixel, grey): background white,
        /// each point of a line a dark pixel; null when there is no line.
        /// </summary>
        internal Stream? Draw()
        {
            if (!lines.Any(l => l.Points.Count > 0))
                return null;
            int width = Math.Max(1, (int)canvasSize.Width), height = Math.Max(1, (int)canvasSize.Height);
            byte[] pixels = new byte[height * (width + 1)];
            for (int y = 0; y < height; y++)
                for (int x = 0; x <= width; x++)
                    pixels[y * (width + 1) + x] = (byte)(x == 0 ? 0 : 255);
            foreach (var line in lines)
                foreach (var p in line.Points)
                    if (p.X >= 0 && p.X < width && p.Y >= 0 && p.Y < height)
                        pixels[(int)p.Y * (width + 1) + (int)p.X + 1] = 0;
            var png = new MemoryStream();
            png.Write([137, 80, 78, 71, 13, 10, 26, 10]);
            var header = new MemoryStream();
            header.Write(BigEndian(width)); header.Write(BigEndian(height)); header.Write([8, 0, 0, 0, 0]);
            chunk(png, "IHDR", header.ToArray());
            var data = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(data, System.IO.Compression.CompressionLevel.Optimal, true))
                z.Write(pixels);
            chunk(png, "IDAT", data.ToArray());
            chunk(png, "IEND", []);
            png.Position = 0;
            return png;
        }

        static byte[] BigEndian(int value) => [(byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value];

        static uint crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }

        static void chunk(Stream png, string type, byte[] data)
        {
            byte[] typeAndData = [.. System.Text.Encoding.ASCII.GetBytes(type), .. data];
            png.Write(BigEndian(data.Length));
            png.Write(typeAndData);
            png.Write(BigEndian((int)crc32(typeAndData)));
        }
    }
}

namespace CommunityToolkit.Maui.Storage
{
    public record FileSaverResult(string? FilePath, Exception? Exception);

    public interface IFileSaver
    {
        Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken token = default);
    }

    /// <summary>Saves into the app's data folder (there is no folder picker without a screen).</summary>
    public class FileSaver : IFileSaver
    {
        public static IFileSaver Default { get; } = new FileSaver();

        public async Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken token = default)
        {
            try
            {
                string path = Path.Combine(FileSystem.Current.AppDataDirectory, Path.GetFileName(fileName));
                using (var file = File.Create(path))
                    await stream.CopyToAsync(file, token);
                return new FileSaverResult(path, null);
            }
            catch (Exception ex)
            {
                return new FileSaverResult(null, ex);
            }
        }
    }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    public static class ColorConversionExtensions
    {
        public static Color WithRed(this Color color, double red) => new((float)red, color.Green, color.Blue, color.Alpha);
        public static Color WithGreen(this Color color, double green) => new(color.Red, (float)green, color.Blue, color.Alpha);
        public static Color WithBlue(this Color color, double blue) => new(color.Red, color.Green, (float)blue, color.Alpha);
    }
}
