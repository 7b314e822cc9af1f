/*
 * Parses "major.minor" text into two integers. The constructor is private, so instances come only
 * from the static properties, which build a new object from a constant on each access.
 */
using System;

namespace Qualavo.Mobile.Api.Versioning
{
    public class QualavoMobileApiVersion
    {

        private QualavoMobileApiVersion(string version)
        {
            try
            {
                // Parts after the second are ignored, so "6.0.1" gives 6 and 0.
                var versions = version.Split(".");
                MajorVersion = int.Parse(versions[0]);
                MinorVersion = int.Parse(versions[1]);
            }
            catch (Exception ex)
            {

                // A null string, a missing minor part or non-numeric text all end up here, with
                // the original error kept as the inner exception.
                throw new ArgumentException("version must be in format [number].[number]", nameof(version), ex);
            }
        }

        public int MajorVersion { get; private set; }

        public int MinorVersion { get; private set; }

        public const string AppVersion4_0 = "4.0";
        public const string AppVersion5_0 = "5.0";
        public const string AppVersion6_0 = "6.0";

        public static QualavoMobileApiVersion DefaultMobileApiVersion => new(AppVersion5_0);

        public static QualavoMobileApiVersion MobileAppVersion => new(AppVersion6_0);

        /// <summary>
        /// Prints the parsed numbers, so "05.00" would print "5.0".
        /// </summary>
        public override string ToString() => $"{MajorVersion}.{MinorVersion}";
    }
}
