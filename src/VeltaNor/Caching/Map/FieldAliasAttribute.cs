using System;

namespace IBM.VeltaNor.Caching.Map
{
  /// <summary>
  /// This attribute is used to map a .NET field or property name to a Java field or
  /// bean getter/setter name. This can be used to allow the use of different names for the 
  /// same field on the .NET and Java sides. If not used then the gets and sets to the grid
  /// will be made with the original field name.
  /// </summary>
  [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
  public class FieldAliasAttribute : Attribute
  {
    private string _alias;

    /// <summary>
    /// AttributeUsage limits this attribute to fields, once per field. The alias is stored without
    /// any check and can be replaced later through the setter.
    /// </summary>
    public FieldAliasAttribute(string value)
    {
      _alias = value;
    }

    public string Alias
    {
      get { return _alias; }
      set { _alias = value; }
    }

  }
}
