// Stand-in for ExifLib's ExifReader: reads a photo's EXIF tags through the served MetadataExtractor package.
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;

namespace ExifLib;

public enum ExifTags : ushort
{
    Orientation = 0x0112
}

public class ExifReader : IDisposable
{
    readonly Stream _stream;
    readonly bool _leaveOpen;
    readonly ExifIfd0Directory? _ifd0;

    public ExifReader(Stream stream, bool leaveOpen)
    {
        _stream = stream;
        _leaveOpen = leaveOpen;
        // Without EXIF data, every GetTagValue returns false here, whereas ExifLib's own
        // constructor throws.
        _ifd0 = ImageMetadataReader.ReadMetadata(stream).OfType<ExifIfd0Directory>().FirstOrDefault();
    }

    public bool GetTagValue<T>(ExifTags tag, out T result)
    {
        var value = _ifd0?.GetObject((int)tag);
        result = value == null ? default! : (T)Convert.ChangeType(value, typeof(T));
        return value != null;
    }

    public void Dispose()
    {
        if (!_leaveOpen)
            _stream.Dispose();
    }
}
