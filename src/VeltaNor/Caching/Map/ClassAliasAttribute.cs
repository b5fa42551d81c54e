using System;

namespace IBM.VeltaNor.Caching.Map
{
  /// <summary>
  /// This attribute is used to map a .NET class name to a Java class name. This can be used
  /// to allow the use of different names for the same class on the .NET and Java sides. If
  /// not used then the name of the .NET class (including namespace) will be used on the Java
  /// side to get the type name when process the binary stream.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  public class ClassAliasAttribute : Attribute
  {
    /// <summary>
    /// The .NET class name is the alias.
    /// </summary>
    private string _alias;

    /// <summary>
    /// Standard constructor
    /// </summary>
    /// <param name="value">the alias name</param>
    public ClassAliasAttribute(string value)
    {
      // AttributeUsage allows this only on classes, once each, and it is not inherited by
      // subclasses. The value is stored without any check, so a null or empty alias is kept as is.
      _alias = value;
    }

    /// <summary>
    /// The alias for this class.
    /// </summary>
    public string Alias
    {
      get { return _alias; }
      set { _alias = value; }
    }

  }

}
