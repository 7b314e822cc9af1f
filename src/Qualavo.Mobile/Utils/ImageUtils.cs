/*
 * Reads the EXIF orientation tag from an image stream and redraws an image upright on a new
 * bitmap. GetExifOrientation falls back to TopLeft when the tag is absent or reading it throws.
 * RotateImage handles only the 180, 90 and 270 degree cases and otherwise copies the image
 * unrotated.
 */
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;
using Qualavo.Mobile.Utils.Enums;

namespace Qualavo.Mobile.Utils;

public class ImageUtils {
    public IImage RotateImage(IImage image, ExifOrientation orientation) {
        var width = image.Width;
        var height = image.Height;
        var rotation = 0f;
        var isTransposed = false;
        switch (orientation) {
            case ExifOrientation.BottomRight:
                rotation = 180f;
                break;
            case ExifOrientation.RightTop:
                rotation = 90f;
                isTransposed = true;
                break;
            case ExifOrientation.LeftBottom:
                rotation = 270f;
                isTransposed = true;
                break;
            default:
                break;
        }
        // For 90 and 270 degrees the output swaps sides, e.g. a 400x300 source gives a 300x400
        // bitmap.
        var exportContext = new PlatformBitmapExportContext((int)(isTransposed ? height : width), (int)(isTransposed ? width : height), 1f, 72, true, true);
        var canvas = exportContext.Canvas;
        canvas.SaveState();
        // Rotating about the canvas centre and drawing the image centred on the origin keeps the
        // rotated result inside the bitmap.
        canvas.Translate(exportContext.Width / 2, exportContext.Height / 2);
        canvas.Rotate(rotation);
        canvas.DrawImage(image, -width / 2, -height / 2, width, height);
        canvas.RestoreState();
        return exportContext.Image;
    }

    public ExifOrientation GetExifOrientation(Stream stream) {
        try {
            var reader = new ExifLib.ExifReader(stream, true);
            if (reader.GetTagValue(ExifLib.ExifTags.Orientation, out ushort orientation))
                return (ExifOrientation)orientation;
        }
        catch {
            // ignored
        }

        return ExifOrientation.TopLeft;
    }
}
