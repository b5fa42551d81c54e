/*
 * Holds the state for one deserialization pass: the input stream, a map from reference ids to
 * objects already read, objects queued for callbacks after deserialization, the last type id read
 * with its domain hash code, and the nesting and comma state used when values are rendered as
 * text. reset clears the reference map and the callback list and drops the stream, so the stream
 * must be set again before the instance is reused. readTypeId must run before typeId,
 * domainHashCode or the dump report anything meaningful.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
	using XsDataInputStream = IBM.Ws.Caching.Serializer.XsDataInputStream;
	using ByteArray = IBM.Ws.Caching.Utils.ByteArray;

    /// <summary>
	/// Provide the context data used during deserilization of object.
	/// 
	/// An instance of this class could be "hard-linked" and specified at the time
	/// of construction, and then be created for each deserialization process.
	/// Or has application to recycle and cache any used instance of InputContext
	/// to reduce unnecessary memory allocation and object collection.
	/// </summary>
	internal class InputContext
	{
	  private XsDataInputStream _ins;
	  protected Dictionary<int, object> referencedObjects = new Dictionary<int, object>();
	  //XDFCallback will be called after deserialize
          protected List<object> objectsWithDeserializationCallbacks;
	  private int _typeId;
	  private int? _domainHashCode;
	  private int nestingLevel;
	  private bool writeComma;
	  protected bool indentNestedLevelsFormatting;

	  public XsDataInputStream InputStream
	  {
		  get
		  {
			  return _ins;
		  }
		  set
		  {
			  _ins = value;
		  }
	  }

	  public InputContext()
	  {
	  }

	  public InputContext(XsDataInputStream inputStream)
	  {
		this._ins = inputStream;
	  }
	  public void reset()
	  {
		referencedObjects.Clear();
		if (objectsWithDeserializationCallbacks != null)
		{
			objectsWithDeserializationCallbacks.Clear();
		}

		_ins = null;
	  }


	  public void addReferencedObject(int refId, object obj)
	  {
		  // This is an indexer assignment, so a repeated refId replaces the earlier object instead
		  // of throwing.
		  referencedObjects[refId] = obj;
	  }

	  public virtual object getReferencedObject<TValue>(int refId)
	  {
		  // Clearing the lowest bit makes ids 6 and 7 both look up key 6, so objects are found
		  // only if they were stored under the even id. A missing key throws from the dictionary.
		  return referencedObjects[refId & ~1]; // Strip the open/close bit
	  }

	  public static int? readTypeInHashCode(int typeId, XsDataInputStream inputStream)
	  {
   	  // Type ids below 70 carry no domain hash code. From 70 upward, one more varint follows. For
   	  // example, 24 returns null and reads nothing more, while 70 reads the next varint.
   	  if(typeId < USER_TYPE_VALUE)
   	  {
   	  	return null; 	  	
   	  }
   	  else
   	  {
   	  	return inputStream.readVarintAsInt();
   	  }
	  }

	  public void readTypeId()
	  {
 		  // This uses the same layout as readTypeInHashCode, but keeps both values in fields for
 		  // the typeId and domainHashCode properties and for the dump.
 		  _typeId = _ins.readVarintAsInt();
	   if(typeId < USER_TYPE_VALUE)
   	  {
   	  	_domainHashCode = null; 	  	
   	  }
   	  else
   	  {
   	  	_domainHashCode = _ins.readVarintAsInt();

   	  }
	 }

	public int typeId
	{
		get
		{
			return _typeId;
		}
	}

	public int? domainHashCode
	{
		get
		{
			return _domainHashCode;
		}
	}

	public void addObjectWithDeserializationCallback(object obj)
	{
		// The list is created lazily, so getObjectsWithDeserializationCallbacks returns null until
		// the first object is added.
		if (objectsWithDeserializationCallbacks == null)
		{
			objectsWithDeserializationCallbacks = new List<object>();
		}

		objectsWithDeserializationCallbacks.Add(obj);
	}

	public List<object> getObjectsWithDeserializationCallbacks()
	{
		return objectsWithDeserializationCallbacks;
	}

	public void incrementLevel()
	{
	  nestingLevel++;
	  // Entering a level resets the comma flag, so the first element at the new level is not
	  // preceded by ", ".
	  writeComma = false;
	}

	public void decrementLevel()
	{
	  nestingLevel--;
	}

	public void indent(StringBuilder builder)
	{
	  // With indentation on, level n writes n-1 indents and the outermost level writes none. With
	  // it off, every call after the first since incrementLevel writes ", " to separate sibling
	  // values.
	  if (indentNestedLevelsFormatting)
	  {
	 	for (int i = 1; i < nestingLevel; i++)
	 	{
			builder.Append(INDENT);
	 	}
	  }
	  else
	  {
	 	if (writeComma)
	 	{
			builder.Append(", ");
	 	}
	 	writeComma = true;
	  }
	}

	public virtual void beginObject(StringBuilder builder)
	{
	  builder.Append("{").Append(EOL());
	}

	public void endObject(StringBuilder builder)
	{
	  if (indentNestedLevelsFormatting)
	  {
		indent(builder);
	  }
	  builder.Append("}").Append(EOL());
	}

	/// <summary>
	/// Line breaks appear only in indented mode, so compact output stays on one line.
	/// </summary>
	public virtual string EOL()
	{
		if (indentNestedLevelsFormatting)
			return EOL_CHAR;
		else
			return EMPTY;
	}

   public string getFFDCDumpData()
   {
      StringBuilder buf = new StringBuilder();
      if (_ins != null)
         {
	     // The dump includes the whole input buffer, the type key and the current read position,
	     // so the position can be matched against the buffer bytes.
	     buf.Append(SerializerFactory.INPUT_BUFFER_TAG + ByteArray.ToString(_ins.toByteArray())).Append(NEWLINE);
             buf.Append("Type: ").Append(SerializerFactory.createXDFDescriptorKey(typeId, domainHashCode).ToString());
	     buf.Append("; Position: ").Append(_ins.position()).Append(NEWLINE);
         }
      else
         {
	  buf.Append("InputStream is null");
         }
      // Each reference id is listed with the runtime type name of its object, or is noted as null.
      if (referencedObjects != null && referencedObjects.Count > 0)
      {
	     buf.Append("Referenced Objects ");
             foreach (int key in referencedObjects.Keys)
             {
     	     object obj = referencedObjects[key];
     	     if(obj != null)
                buf.Append("   ").Append(key).Append(" instance of ").Append(obj.GetType().Name);
             else
                buf.Append("   ").Append(key).Append(" is null ");
            }
     }
     return buf.ToString();
    }
    private static int USER_TYPE_VALUE = 70;
    public static int NULL_VALUE = 0;
    private static String INDENT = "  ";
    private static String EOL_CHAR = "\n";
    private static String EMPTY = "";
    private static String NEWLINE = XDFDiagnosticModule.NEWLINE;
  }
}
