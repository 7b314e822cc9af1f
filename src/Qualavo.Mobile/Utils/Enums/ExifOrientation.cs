/*
 * EXIF orientation tag values, numbered exactly as the standard defines them.
 */
namespace Qualavo.Mobile.Utils.Enums
{
    public enum ExifOrientation
    {
        /// <summary>
        /// Numbering starts at 1, so the default value 0 names no member.
        /// </summary>
        TopLeft = 1,
        TopRight = 2,
        BottomRight = 3,
        BottomLeft = 4,
        LeftTop = 5,
        RightTop = 6,
        RightBottom = 7,
        LeftBottom = 8,
    }
}
