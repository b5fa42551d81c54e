/*
 * Declares how an attribute is described, with its name, its kind from the AttributeType enum, an
 * EmbeddedType and a collection flag.
 */
using System;


namespace IBM.Ws.Caching.Xio
{
	internal interface Attribute
	{
        string getAttributeName();

		void setAttributeName(string attributeName);

		/// <summary>
		/// The getter returns a nullable value while the setter takes a non-nullable one, so
		/// callers must handle a null result.
		/// </summary>
		Nullable<AttributeType> getAttributeType();

		void setAttributeType(AttributeType attributeType);

		EmbeddedType getEmbeddedType();

		void setEmbeddedType(EmbeddedType embeddedType);

		bool isCollection();

		void setCollection(bool isCollection);
	}
	
	internal enum AttributeType
	{
		BOOLEAN,
		BYTE,
		BYTES,
		INT16,
		INT32,
		INT64,
		BIGINT,
		FLOAT,
		DOUBLE,
		BIGDECIMAL,
		CHAR,
		DATE,
		TIME,
		DATETIME,
		TIMESTAMP,
		EMBEDDED,
		STRING,
		ENUM,
		OBJECT
	}
}
