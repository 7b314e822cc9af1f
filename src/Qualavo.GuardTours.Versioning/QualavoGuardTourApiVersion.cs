/*
 * Holds the supported API version strings and turns a "major.minor" string into integer parts; the
 * static properties build the default (3.0) and latest (4.0) versions through the private
 * constructor.
 */
using System;
using System.Collections.Generic;

namespace Qualavo.GuardTours.Versioning
{
    public class QualavoGuardTourApiVersion
    {
        public const string ApiVersion1_1 = "1.1";
        public const string ApiVersion2_0 = "2.0";
        public const bool ApiVersion2_0_Deprecated = false;
        public const string ApiVersion3_0 = "3.0";
        public const string ApiVersion4_0 = "4.0";

        public static readonly IReadOnlyList<string> ApiVersions = new string[] { ApiVersion1_1, ApiVersion2_0, ApiVersion3_0, ApiVersion4_0 };



        private QualavoGuardTourApiVersion(string version)
        {
            try
            {
                // Only the first two dot-separated parts are read, so "3.0" gives 3 and 0. A null,
                // single-part or non-numeric string fails and is rethrown as ArgumentException
                // with the cause inside.
                var versionParts = version.Split(".");

                MajorVersion = int.Parse(versionParts[0]);
                MinorVersion = int.Parse(versionParts[1]);
            }
            catch(Exception ex)
            {
                throw new ArgumentException("version must be in format [number].[number]", nameof(version), ex);
            }
            

        }

        /// <summary>
        /// Rebuilt from the parsed integers, so any leading zeros in the source string are lost.
        /// </summary>
        public override string ToString()
        {
            return $"{MajorVersion}.{MinorVersion}";
        }

        public int MajorVersion{ get; private set; }

        public int MinorVersion { get; private set;}


        /// <summary>
        /// Each read builds a fresh instance.
        /// </summary>
        public static QualavoGuardTourApiVersion DefaultGuardTourApiVersion { get => new QualavoGuardTourApiVersion(ApiVersion3_0); }

        public static QualavoGuardTourApiVersion LatestApiVersion => new QualavoGuardTourApiVersion(ApiVersion4_0);

    }
}
