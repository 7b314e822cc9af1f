// Stand-in for the Android members of Microsoft.Maui.Graphics that the app's photo handling calls: PlatformImage
// (decode, downsize, encode) and PlatformBitmapExportContext with its canvas (draw an image turned and moved).
// On net10.0 the served package's own PlatformImage cannot downsize or draw, so this one does the work with the
// served SixLabors.ImageSharp. (006 points the name PlatformImage at Qualavo.Stubs.Maui.Graphics.PlatformImage.)
using System.Numerics;
using Microsoft.Maui.Graphics;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats;
using SixLabors.ImageSharp.Formats.Bmp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.Formats.Jpeg;
using SixLabors.ImageSharp.Formats.Png;
using SixLabors.ImageSharp.Formats.Tiff;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using ImageSharpResizeMode = SixLabors.ImageSharp.Processing.ResizeMode;
using IImage = Microsoft.Maui.Graphics.IImage;
using ResizeMode = Microsoft.Maui.Graphics.ResizeMode;

namespace Qualavo.Stubs.Maui.Graphics
{
    public class PlatformImage(Image<Rgba32> bitmap) : IImage
    {
        internal Image<Rgba32> Bitmap { get; } = bitmap;

        public float Width => Bitmap.Width;
        public float Height => Bitmap.Height;

        public static IImage FromStream(Stream stream, ImageFormat format = ImageFormat.Png) => new PlatformImage(Image.Load<Rgba32>(stream));

        public IImage Downsize(float maxWidthOrHeight, bool disposeOriginal = false) => Downsize(maxWidthOrHeight, maxWidthOrHeight, disposeOriginal);

        public IImage Downsize(float maxWidth, float maxHeight, bool disposeOriginal = false)
        {
            var factor = Math.Min(maxWidth / Width, maxHeight / Height);
            if (factor >= 1)
                return this;
            return Resize(Width * factor, Height * factor, ResizeMode.Stretch, disposeOriginal);
        }

        public IImage Resize(float width, float height, ResizeMode resizeMode = ResizeMode.Fit, bool disposeOriginal = false)
        {
            var mode = resizeMode switch
            {
                ResizeMode.Fit => ImageSharpResizeMode.Pad,
                ResizeMode.Bleed => ImageSharpResizeMode.Crop,
                _ => ImageSharpResizeMode.Stretch
            };
            var resized = Bitmap.Clone(c => c.Resize(new ResizeOptions { Size = new SixLabors.ImageSharp.Size((int)Math.Round(width), (int)Math.Round(height)), Mode = mode }));
            if (disposeOriginal)
                Dispose();
            return new PlatformImage(resized);
        }

        public void Save(Stream stream, ImageFormat format = ImageFormat.Png, float quality = 1) => Bitmap.Save(stream, Encoder(format, quality));

        public Task SaveAsync(Stream stream, ImageFormat format = ImageFormat.Png, float quality = 1) => Bitmap.SaveAsync(stream, Encoder(format, quality));

        public IImage ToPlatformImage() => this;

        public void Draw(ICanvas canvas, RectF dirtyRect) => canvas.DrawImage(this, dirtyRect.X, dirtyRect.Y, dirtyRect.Width, dirtyRect.Height);

        public void Dispose() => Bitmap.Dispose();

        static IImageEncoder Encoder(ImageFormat format, float quality) => format switch
        {
            ImageFormat.Jpeg => new JpegEncoder { Quality = Math.Clamp((int)(quality * 100), 1, 100) },
            ImageFormat.Gif => new GifEncoder(),
            ImageFormat.Tiff => new TiffEncoder(),
            ImageFormat.Bmp => new BmpEncoder(),
            _ => new PngEncoder()
        };
    }
}

namespace Microsoft.Maui.Graphics.Platform
{
    using StandInImage = Qualavo.Stubs.Maui.Graphics.PlatformImage;

    /// <summary>A bitmap of the given size to draw on through <see cref="Canvas"/>; <see cref="Image"/> is the result.</summary>
    public class PlatformBitmapExportContext
    {
        readonly Image<Rgba32> _bitmap;

        public PlatformBitmapExportContext(int width, int height, float displayScale = 1, int dpi = 72, bool disposeBitmap = true, bool transparent = true)
        {
            Width = width;
            Height = height;
            _bitmap = new Image<Rgba32>(width, height, transparent ? SixLabors.ImageSharp.Color.Transparent : SixLabors.ImageSharp.Color.White);
            Canvas = new PlatformCanvas(_bitmap, displayScale);
        }

        public int Width { get; }
        public int Height { get; }
        public PlatformCanvas Canvas { get; }
        public IImage Image => new StandInImage(_bitmap);
    }

    /// <summary>The canvas of a <see cref="PlatformBitmapExportContext"/>: draws images through the current transform.</summary>
    public class PlatformCanvas
    {
        readonly Image<Rgba32> _bitmap;
        readonly Stack<Matrix3x2> _saved = new();
        Matrix3x2 _transform;

        internal PlatformCanvas(Image<Rgba32> bitmap, float displayScale)
        {
            _bitmap = bitmap;
            _transform = Matrix3x2.CreateScale(displayScale);
        }

        public void SaveState() => _saved.Push(_transform);

        public bool RestoreState()
        {
            if (!_saved.TryPop(out var transform))
                return false;
            _transform = transform;
            return true;
        }

        public void Translate(float tx, float ty) => _transform = Matrix3x2.CreateTranslation(tx, ty) * _transform;

        public void Rotate(float degrees) => _transform = Matrix3x2.CreateRotation(degrees * MathF.PI / 180f) * _transform;

        public void DrawImage(IImage image, float x, float y, float width, float height)
        {
            var source = image as StandInImage ?? (StandInImage)StandInImage.FromStream(image.AsStream());
            var toBitmap = Matrix3x2.CreateScale(width / source.Width, height / source.Height) * Matrix3x2.CreateTranslation(x, y) * _transform;
            using var placed = source.Bitmap.Clone(c => c.Transform(
                new Rectangle(0, 0, source.Bitmap.Width, source.Bitmap.Height), toBitmap, _bitmap.Size(), KnownResamplers.Bicubic));
            _bitmap.Mutate(c => c.DrawImage(placed, 1f));
        }
    }
}
