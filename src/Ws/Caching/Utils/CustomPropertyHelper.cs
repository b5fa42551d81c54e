/*
 * Trims the keys and values of custom properties, rejecting blank keys, and hands a property
 * dictionary to ReadOnlyDictionary.
 */
using System;
using System.Collections.Generic;
using Google.ProtocolBuffers.Collections;

namespace IBM.Ws.Caching.Utils {
  internal sealed class CustomPropertyHelper {
    private static readonly IBM.Ws.Caching.Logging.ClientLogger logger = IBM.Ws.Caching.Logging.ClientLogger.GetClientLogger("Client.Utils", "CustomPropertyHelper");

    /// <summary>
    /// A null or empty input returns null rather than an empty dictionary.
    /// </summary>
    public static IDictionary<String, String> getValidatedProperties(IDictionary<String, String> customProps) {
      if (null == customProps || 0 == customProps.Count) {
        return null;
      }
      IDictionary<String, String> result = new Dictionary<String, String>();
      foreach (KeyValuePair<String, String> e in customProps ) { 
        logger.Debug(() => { return "Converting '{0}'='{1}'"; }, e.Key, e.Value);
        // Keys are trimmed before storing, so " a" and "a " collapse to "a", and the one
        // enumerated later overwrites the earlier. A key that trims to nothing throws
        // ArgumentException.
        String key = e.Key.Trim();
        if (0 == key.Length) {
          throw new ArgumentException("Invalid custom property, empty key.");
        }
        // Null values are stored as null; other values are trimmed.
        if (e.Value == null) {
          result[key] = e.Value;
        } else {
          result[key] = e.Value.Trim();
        }
      }
      return result;
    }

    public static IDictionary<String, String> getReadOnlyProperties(IDictionary<String, String> customProps) {
      // A null input yields a new empty Dictionary instead.
      if (null == customProps) {
        return new Dictionary<String, String>(0);
      }
      return new ReadOnlyDictionary<String, String>(customProps);
    }
  }
}
