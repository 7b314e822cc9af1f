// Stand-in for the Android members of Microsoft.Maui.Graphics that the app's photo handling calls: PlatformImage
// (decode, downsize, encode) and PlatformBitmapExportContext with its canvas (draw an image turned and moved).
// On net10.0 the served package's own PlatformImage cannot downsize or draw, so this one does the work with
// SkiaSharp, as Android does with its Skia-backed Bitmap. (006 points the name PlatformImage at
// Qualavo.Stubs.Maui.Graphics.PlatformImage.)
using Microsoft.Maui.Graphics;
using SkiaSharp;
using IImage = Microsoft.Maui.Graphics.IImage;
using ResizeMode = Microsoft.Maui.Graphics.ResizeMode;

namespace Qualavo.Stubs.Maui.Graphics
{
    public class PlatformImage(SKBitmap bitmap) : IImage
    {
        internal static readonly SKSamplingOptions Sampling = new(SKCubicResampler.Mitchell);

        internal SKBitmap Bitmap { get; } = bitmap;

        public float Width => Bitmap.Width;
        public float Height => Bitmap.Height;

        public static IImage FromStream(Stream stream, ImageFormat format = ImageFormat.Png) =>
            new PlatformImage(SKBitmap.Decode(stream) ?? throw new InvalidDataException("The stream holds no image that can be decoded."));

        public IImage Downsize(float maxWidthOrHeight, bool disposeOriginal = false) => Downsize(maxWidthOrHeight, maxWidthOrHeight, disposeOriginal);

        public IImage Downsize(float maxWidth, float maxHeight, bool disposeOriginal = false)
        {
            var factor = Math.Min(maxWidth / Width, maxHeight / Height);
            if (factor >= 1)
                return this;
            return Resize(Width * factor, Height * factor, ResizeMode.Stretch, disposeOriginal);
        }

        /// <summary>A new image of the given size: Fit pads the whole image in (transparent), Bleed fills it and crops, Stretch distorts.</summary>
        public IImage Resize(float width, float height, ResizeMode resizeMode = ResizeMode.Fit, bool disposeOriginal = false)
        {
            var target = SKRect.Create((int)Math.Round(width), (int)Math.Round(height));
            var scale = resizeMode switch
            {
                ResizeMode.Fit => Math.Min(target.Width / Width, target.Height / Height),
                ResizeMode.Bleed => Math.Max(target.Width / Width, target.Height / Height),
                _ => 0
            };
            var placed = scale == 0 ? target : SKRect.Create(target.MidX - Width * scale / 2, target.MidY - Height * scale / 2, Width * scale, Height * scale);
            var resized = new SKBitmap((int)target.Width, (int)target.Height);
            resized.Erase(SKColors.Transparent);
            using (var canvas = new SKCanvas(resized))
            using (var image = SKImage.FromBitmap(Bitmap))
                canvas.DrawImage(image, placed, Sampling);
            if (disposeOriginal)
                Dispose();
            return new PlatformImage(resized);
        }

        /// <summary>Encodes as JPEG or PNG, the formats Android's Bitmap.Compress takes here.</summary>
        public void Save(Stream stream, ImageFormat format = ImageFormat.Png, float quality = 1)
        {
            var encoding = format switch
            {
                ImageFormat.Jpeg => SKEncodedImageFormat.Jpeg,
                ImageFormat.Png => SKEncodedImageFormat.Png,
                _ => throw new NotSupportedException($"Saving as {format} is not supported.")
            };
            if (!Bitmap.Encode(stream, encoding, Math.Clamp((int)(quality * 100), 1, 100)))
                throw new InvalidOperationException($"The image could not be encoded as {format}.");
        }

        public Task SaveAsync(Stream stream, ImageFormat format = ImageFormat.Png, float quality = 1) => Task.Run(() => Save(stream, format, quality));

        public IImage ToPlatformImage() => this;

        public void Draw(ICanvas canvas, RectF dirtyRect) => canvas.DrawImage(this, dirtyRect.X, dirtyRect.Y, dirtyRect.Width, dirtyRect.Height);

        public void Dispose() => Bitmap.Dispose();
    }
}

namespace Microsoft.Maui.Graphics.Platform
{
    using StandInImage = Qualavo.Stubs.Maui.Graphics.PlatformImage;

    /// <summary>A bitmap of the given size to draw on through <see cref="Canvas"/>; <see cref="Image"/> is the result.</summary>
    public class PlatformBitmapExportContext
    {
        readonly SKBitmap _bitmap;

        public PlatformBitmapExportContext(int width, int height, float displayScale = 1, int dpi = 72, bool disposeBitmap = true, bool transparent = true)
        {
            Width = width;
            Height = height;
            _bitmap = new SKBitmap(width, height);
            _bitmap.Erase(transparent ? SKColors.Transparent : SKColors.White);
            Canvas = new PlatformCanvas(new SKCanvas(_bitmap), displayScale);
        }

        public int Width { get; }
        public int Height { get; }
        public PlatformCanvas Canvas { get; }
        public IImage Image => new StandInImage(_bitmap);
    }

    /// <summary>The canvas of a <see cref="PlatformBitmapExportContext"/>: draws images through the current transform.</summary>
    public class PlatformCanvas
    {
        readonly SKCanvas _canvas;

        internal PlatformCanvas(SKCanvas canvas, float displayScale)
        {
            _canvas = canvas;
            _canvas.Scale(displayScale);
        }

        public void SaveState() => _canvas.Save();

        public bool RestoreState()
        {
            if (_canvas.SaveCount <= 1)
                return false;
            _canvas.Restore();
            return true;
        }

        public void Translate(float tx, float ty) => _canvas.Translate(tx, ty);

        public void Rotate(float degrees) => _canvas.RotateDegrees(degrees);

        public void DrawImage(IImage image, float x, float y, float width, float height)
        {
            var source = image as StandInImage ?? (StandInImage)StandInImage.FromStream(image.AsStream());
            using var placed = SKImage.FromBitmap(source.Bitmap);
            _canvas.DrawImage(placed, SKRect.Create(x, y, width, height), StandInImage.Sampling);
            _canvas.Flush();
        }
    }
}
