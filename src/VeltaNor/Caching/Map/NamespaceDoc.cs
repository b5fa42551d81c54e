using IBM.VeltaNor.Caching.Map;
using System.Runtime.CompilerServices;

namespace IBM.VeltaNor.Caching.Map
{
  /// <summary>
  /// This type is being used to supply the default class level documentation for this assembly.
  /// </summary>
  [CompilerGeneratedAttribute]
  internal class NamespaceDoc
  {
  };
}
