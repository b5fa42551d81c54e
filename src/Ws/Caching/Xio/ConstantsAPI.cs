/*
 * Defines the API version constants and XsVersion, a three-part version number. XsVersion can be
 * built from numbers or parsed from text, and it can be printed, ordered, hashed and compared for
 * equality. OBJECTGRID_BOOTSTRAP_API_VERSION_VALUE is derived from CURRENT_VERSION, so it reads
 * "v7.0.0". When parsing, any part that is missing or not a number falls back to the default 4.0.0
 * for that position.
 */
using System;

namespace IBM.Ws.Caching.Xio
{
    internal class ConstantsAPI
    {
        public static XsVersion CURRENT_VERSION = new XsVersion(7, 0, 0);
        /// <summary>
        /// Static fields are initialized in textual order, so CURRENT_VERSION must stay above this
        /// line, or ToString would be called on null.
        /// </summary>
        public static string OBJECTGRID_BOOTSTRAP_API_VERSION_VALUE = CURRENT_VERSION.ToString();
        /// <summary>
        /// -- Later versions of the Client/Server will continue to support this API version in addition to newer versions.
        /// </summary>
        public static string EXTREME_SCALE_VERSION = "8.6.0.0";

        /// <summary>
        /// Orders versions by major, then minor, then fix. Two instances are equal when all three
        /// parts match, which keeps Equals consistent with CompareTo returning 0.
        /// </summary>
        internal class XsVersion : IComparable<XsVersion>
        {
            private int majorVersion;
            private int minorVersion;
            private int fixVersion;

            public XsVersion(int majorVersion, int minorVersion, int fixVersion)
            {
                this.majorVersion = majorVersion;
                this.minorVersion = minorVersion;
                this.fixVersion = fixVersion;
            }

            /// <summary>
            /// Example: "v8.6 beta" loses its leading v and everything from the first space, splits
            /// into "8" and "6", and becomes 8.6.0. An empty string gives one empty part, which
            /// fails to parse, so the result is 4.0.0. Only FormatException is caught, so a part
            /// too large for int still throws.
            /// </summary>
            public XsVersion(string version)
            {
                this.majorVersion = 4;
                this.minorVersion = 0;
                this.fixVersion = 0;
                if (version.StartsWith("v"))
                {
                    version = version.Substring(1);
                }
                int i = version.IndexOf(' ');
                if (i >= 0)
                {
                    version = version.Substring(0, i);
                }
                char[] c = { '.' };
                string[] parts = version.Split(c);
                if (parts.Length == 0)
                {
                    return;
                }
                try
                {
                    this.majorVersion = int.Parse(parts[0]);
                }
                catch (FormatException)
                {
                    this.majorVersion = 4;
                }
                if (parts.Length == 1)
                {
                    return;
                }
                try
                {
                    this.minorVersion = int.Parse(parts[1]);
                }
                catch (FormatException)
                {
                    this.minorVersion = 0;
                }
                if (parts.Length == 2)
                {
                    return;
                }
                try
                {
                    this.fixVersion = int.Parse(parts[2]);
                }
                catch (FormatException)
                {
                    this.fixVersion = 0;
                }
            }

            /// <summary>
            /// Always prefixes "v", which the string constructor strips, so the output parses back
            /// to the same version.
            /// </summary>
            public override string ToString()
            {
                return "v" + majorVersion + "." + minorVersion + "." + fixVersion;
            }

            /// <summary>
            /// Returns the difference of the first part that differs; for example, 8.6.0 against
            /// 7.9.9 gives 1. Callers should use only the sign. A null argument throws because its
            /// fields are read.
            /// </summary>
            public int CompareTo(XsVersion version)
            {
                if (this.majorVersion != version.majorVersion)
                {
                    return this.majorVersion - version.majorVersion;
                }
                if (this.minorVersion != version.minorVersion)
                {
                    return this.minorVersion - version.minorVersion;
                }
                if (this.fixVersion != version.fixVersion)
                {
                    return this.fixVersion - version.fixVersion;
                }
                return 0;
            }

            /// <summary>
            /// Combines the same three parts that Equals compares, so equal versions hash alike.
            /// Example: 7.0.0 gives 31*(31*(31+7)) = 36518.
            /// </summary>
            public override int GetHashCode()
            {
                int result = 1;
                result = 31 * result + majorVersion;
                result = 31 * result + minorVersion;
                result = 31 * result + fixVersion;
                return result;
            }

            /// <summary>
            /// No == operator is defined, so this line is a reference check and the part-by-part
            /// test follows it.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (this == obj)
                {
                    return true;
                }
                if (obj == null)
                {
                    return false;
                }
                XsVersion other = obj as XsVersion;
                if (other == null)
                {
                    return false;
                }
                return this.majorVersion == other.majorVersion
                    && this.minorVersion == other.minorVersion
                    && this.fixVersion == other.fixVersion;
            }
        }
    }
}
