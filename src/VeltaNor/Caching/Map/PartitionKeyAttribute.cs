using System;

namespace IBM.VeltaNor.Caching.Map
{
  /// <summary>
  /// This attribute marks a field or property as being used to calculate the partition key.
  /// It is used in conjunction with the FieldAliasAttribute.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
  public class PartitionKeyAttribute : Attribute
  {
    /// <summary>
    /// This is empty when the attribute decorates a field, where the field itself is the key part.
    /// A class-level attribute names the member to use.
    /// </summary>
    private string _attributeName;

    /// <summary>
    /// -1 means no order was given. Both constructors start there, so the declared reflection order
    /// applies until Order is set.
    /// </summary>
    private short _order;

    /// <summary>
    /// This constructor is for when this is used to decorate a property or field.
    /// </summary>
    public PartitionKeyAttribute()
	{
      _attributeName = "";
      _order = -1;
	}

    /// <summary>
    /// This constructor is for when this is used to decorate a class or struct.
    /// </summary>
    /// <param name="attributeName">the name of the field or property to use in the hashing algorithm to determine the partition</param>
    public PartitionKeyAttribute(string attributeName)
    {
      _attributeName = attributeName;
      _order = -1;
    }

    /// <summary>
    /// The name of the field or property making up all or part of the partition key.
    /// </summary>
    public string AttributeName
    {
      get { return _attributeName; }
    }

    /// <summary>
    /// Gets or sets the order, where applicable, in which the field or property was
    /// declared in the class. This is used to determine the decendent order to be used
    /// in the hashing algorithm. If no order is given, then the hashing algorithm will
    /// use the declared order of the fields or properties found using reflection.
    /// </summary>
    public short Order
    {
      get { return _order; }
      set { _order = value; }
    }
  }
}
