/*
 * Json.NET ISO converter using a fixed pattern with no offset, which parses such strings as local
 * time.
 */
using System.Globalization;
using Newtonsoft.Json.Converters;

namespace Qualavo.GuardTours.Contract.JsonConverters;

public class NoTimeZoneDateTimeConverter : IsoDateTimeConverter
{
    public NoTimeZoneDateTimeConverter()
    {
        // FFFFFFF omits trailing zero fraction digits, so half a second writes as .5, not
        // .5000000.
        DateTimeFormat = "yyyy-MM-dd HH:mm:ss.FFFFFFF";
        DateTimeStyles = DateTimeStyles.AssumeLocal;
    }
}
