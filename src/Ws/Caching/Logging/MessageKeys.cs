/*
 * Renders collections and dictionaries as text for logging, and looks up localized message text by
 * key. Modify joins non-null items, or key:value pairs, with a separator, trimming the trailing
 * one. It returns an empty string for a null collection. Messages looks up the text in the current
 * UI culture, falls back to the key, and formats it with arguments. A bad format returns the
 * unformatted text instead of throwing.
 */
using System;
using System.Resources;
using System.Threading;

namespace IBM.Ws.Caching.Logging
{
    /// <summary>
    /// Extension methods named ToString. For a call written as x.ToString() with no arguments, C#
    /// binds to the instance object.ToString first, so that form reaches these methods only as
    /// Modify.ToString(x) or with a separator argument.
    /// </summary>
    internal static class Modify
    {
        internal const string DEFAULT_SEPARATOR = ",";
        /// <summary>
        /// Starting capacity for each StringBuilder, so most outputs need no regrowth.
        /// </summary>
        internal const int INITIAL_SIZE = 4096;

        /// <summary>
        /// Each one-argument overload forwards to the matching two-argument overload with a comma.
        /// </summary>
        internal static string ToString(this System.Collections.IDictionary dictionary)
        {
            return ToString(dictionary, DEFAULT_SEPARATOR);
        }

        internal static string ToString<TKey, TValue>(this System.Collections.Generic.IDictionary<TKey, TValue> dictionary)
        {
            return ToString(dictionary, DEFAULT_SEPARATOR);
        }

        internal static string ToString(this System.Collections.IEnumerable collection)
        {
            return ToString(collection, DEFAULT_SEPARATOR);
        }

        internal static string ToString<T>(this System.Collections.Generic.IEnumerable<T> collection)
        {
            return ToString(collection, DEFAULT_SEPARATOR);
        }

        /// <summary>
        /// Pairs whose key or value is null are skipped entirely. For {a→1, b→null, c→3} the result
        /// is "a:1,c:3".
        /// </summary>
        internal static string ToString(this System.Collections.IDictionary dictionary, string separator)
        {
            System.Text.StringBuilder buffer = null;
            if (dictionary != null)
            {
                separator = CheckForNullSeparator(separator);
                buffer = new System.Text.StringBuilder(INITIAL_SIZE);
                foreach (System.Collections.DictionaryEntry entry in dictionary)
                {
                    if (entry.Key != null && entry.Value != null)
                    {
                        buffer.Append(entry.Key.ToString());
                        buffer.Append(":");
                        buffer.Append(entry.Value.ToString());
                        buffer.Append(separator);
                    }
                }
                // remove the extra separator before returning.
                if (buffer.Length > 0)
                {
                    // Only reached if something was appended, so this always trims exactly one
                    // trailing separator: "a:1,c:3," becomes "a:1,c:3".
                    buffer.Length -= separator.Length;
                }
            }
            else
            {
                // A null dictionary yields "" rather than throwing, and the same holds for the
                // three other overloads.
                buffer = new System.Text.StringBuilder(System.String.Empty);
            }
            return buffer.ToString();
        }

        internal static string ToString(this System.Collections.IEnumerable collection, string separator)
        {
            System.Text.StringBuilder buffer = null;
            if (collection != null)
            {
                // A null or empty separator becomes "," here, so the trimming below always removes
                // at least one character.
                separator = CheckForNullSeparator(separator);
                buffer = new System.Text.StringBuilder(INITIAL_SIZE);
                foreach (Object entry in collection)
                {
                    if (entry != null)
                    {
                        buffer.Append(entry.ToString());
                        buffer.Append(separator);
                    }
                }
                // remove the extra separator before returning.
                if (buffer.Length > 0)
                {
                    buffer.Length -= separator.Length;
                }
            }
            else
            {
                buffer = new System.Text.StringBuilder(System.String.Empty);
            }
            return buffer.ToString();
        }

        internal static string ToString<TKey, TValue>(this System.Collections.Generic.IDictionary<TKey, TValue> dictionary, string separator)
        {
            System.Text.StringBuilder buffer = null;
            if (dictionary != null)
            {
                separator = CheckForNullSeparator(separator);
                buffer = new System.Text.StringBuilder(INITIAL_SIZE);
                foreach (System.Collections.Generic.KeyValuePair<TKey, TValue> entry in dictionary)
                {
                    if (entry.Key != null && entry.Value != null)
                    {
                        buffer.Append(entry.Key.ToString());
                        buffer.Append(":");
                        buffer.Append(entry.Value.ToString());
                        buffer.Append(separator);
                    }
                }
                // remove the extra separator before returning.
                if (buffer.Length > 0)
                {
                    buffer.Length -= separator.Length;
                }
            }
            else
            {
                buffer = new System.Text.StringBuilder(System.String.Empty);
            }
            return buffer.ToString();
        }

        internal static string ToString<T>(this System.Collections.Generic.IEnumerable<T> collection, string separator)
        {
            System.Text.StringBuilder buffer = null;
            if (collection != null)
            {
                separator = CheckForNullSeparator(separator);
                buffer = new System.Text.StringBuilder(INITIAL_SIZE);
                foreach (T entry in collection)
                {
                    // Boxing lets the null check work for an unconstrained T; value types are
                    // never null, and an empty Nullable boxes to null and is skipped.
                    Object entry2 = entry;
                    if (entry2 != null)
                    {
                        buffer.Append(entry2.ToString());
                        buffer.Append(separator);
                    }
                }
                // remove the extra separator before returning.
                if (buffer.Length > 0)
                {
                    buffer.Length -= separator.Length;
                }
            }
            else
            {
                buffer = new System.Text.StringBuilder(System.String.Empty);
            }
            return buffer.ToString();
        }

        #region Private Methods
        /// <summary>
        /// Used by all four joining overloads. It returns the argument unchanged unless it is null
        /// or "".
        /// </summary>
        private static string CheckForNullSeparator(string separator)
        {
            if (string.IsNullOrEmpty(separator))
            {
                separator = DEFAULT_SEPARATOR;
            }
            return separator;
        }
        #endregion
    }

    /// <summary>
    /// Methods named getMsg can be called with any key. Only a null key gives "", and a key with no
    /// resource comes back as the text itself.
    /// </summary>
    internal class Messages
    {
        /// <summary>
        /// Resources are loaded from the executing assembly under this base name.
        /// </summary>
        private static readonly ResourceManager
            resourceManager = new ResourceManager
                ("IBM.Ws.Caching.Logging.msg.ClientMessages", System.Reflection.Assembly.GetExecutingAssembly());

        private static string GetMsgFromKey(string key)
        {
            if (key == null)
                return string.Empty;

            // CurrentUICulture is read on every call, so each thread gets text for its own UI
            // culture. ResourceManager falls back to the neutral resources when the culture has no
            // entry.
            System.Globalization.CultureInfo ci = Thread.CurrentThread.CurrentUICulture;
            string msg = resourceManager.GetString(key, ci);
            // A missing resource returns the key, so callers always get non-null text.
            if (msg == null)
            {
                msg = key;
            }
            return msg;
        }

        public static string getMsg(string key)
        {
            return GetMsgFromKey(key);
        }

        public static string getMsg(string key, Object arg)
        {
            string msg = GetMsgFromKey(key);

            try
            {
                // string.Format throws FormatException when the text has a placeholder index
                // beyond the arguments, such as "{1}" with one argument.
                return string.Format(msg, arg);
            }
            catch (System.Exception)
            {
                // On a formatting failure the raw text, placeholders included, is returned
                // instead.
                return msg;
            }
        }

        public static string getMsg(string key, params Object[] args)
        {
            string msg = GetMsgFromKey(key);

            try
            {
                return string.Format(msg, args);
            }
            catch (System.Exception)
            {
                return msg;
            }
        }
    }
}
