/*
 * Maps wire type IDs, runtime CLR types and stored type names to the serializer class and
 * serialization format of each built-in type. It does this through one static table, typeMapArray,
 * and three linear lookups over it, one per key. Every lookup returns the first matching row or
 * null, so the table's order decides which row a shared CLR type or name resolves to. Serializer
 * types are resolved by name once, when the class is first initialized, and callers get back the
 * table's own row instances. A second table, complexTypeMapArray, pairs two descriptor-key types
 * with keys built from their type constants.
 */
using com.ibm.ws.xs.xio.protobuf;
using System;
using System.Collections;
using System.Collections.Generic;
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Holds only static data and static lookups, so both tables are shared by every caller in the
    /// application domain rather than held per instance.
    /// </summary>
    internal class XDFType
    {
        /// <summary>
        /// One row of the built-in type table. It ties a numeric wire ID to a CLR type, a lookup
        /// name, the serializer class that handles it and, for some rows, a serialization format.
        /// Its fields are public and writable, and the lookups return the table's own instances, so
        /// a change made through a returned row is seen by every later lookup.
        /// </summary>
        public class typeMap
        {
            /// <summary>
            /// Numeric value cast from XDFTypeConstant and compared with == by getTypeMap(int).
            /// DateTimeSerializer, for example, writes TypeOldMiliSecondDateTime as a varint ahead
            /// of its payload.
            /// </summary>
            public int typeID;
            /// <summary>
            /// Matched by getTypeFromName. Plain rows use Type.FullName, e.g. "System.Int32".
            /// Nullable and generic rows use hand-written C#-style strings such as "System.Int32?"
            /// or "System.Collections.Generic.Dictionary&lt;object,object&gt;", which differ from
            /// what Type.FullName returns for those types, so a name lookup must pass these exact
            /// strings.
            /// </summary>
            public string typeName;
            /// <summary>
            /// Matched by getTypeMap(Type) through Type.Equals, which is an exact match: a derived
            /// type, or a List&lt;string&gt; in place of List&lt;object&gt;, finds no row. Several
            /// rows share one type, for example long for both TypeInt64 and TypeBigInt.
            /// </summary>
            public Type classType;
            /// <summary>
            /// Resolved with Type.GetType from a namespace-qualified name that carries no assembly,
            /// so it is found only in the calling assembly or the core library and is null
            /// otherwise. Many rows reuse one serializer. The nullable primitives share the
            /// serializers of their plain types, e.g. int and Nullable&lt;int&gt; both map to
            /// IntegerSerializer.
            /// </summary>
            public Type serializerType;
            /// <summary>
            /// Set only on the single-string, DateTime, list, map and set rows; every other row
            /// holds default(SerializationFormat). The two DateTime serializers are told apart
            /// here: DateTimeSerializer2 rows carry FORMAT_DATETIME_V2, DateTimeSerializer rows
            /// carry FORMAT_DATETIME.
            /// </summary>
            public SerializationFormat serializationFormat;
        }

        /// <summary>
        /// Row of complexTypeMapArray. It pairs a descriptor key with the CLR type and full name of
        /// a built-in key type. Unlike typeMap it names no serializer, and none of the lookups in
        /// this class search it.
        /// </summary>
        public class BuiltinComplexType
        {
            /// <summary>
            /// Built by SerializerFactory.createXDFDescriptorKey from the type's XDFTypeConstant
            /// value and a null second argument.
            /// </summary>
            public XDFDescriptorKey classKey;
            /// <summary>
            /// Resolved with Type.GetType from the type's own FullName. It is therefore the same
            /// type when that name is found in the calling assembly or the core library, and null
            /// otherwise.
            /// </summary>
            public Type classType;
            /// <summary>
            /// Type.FullName of the same type, the namespace-qualified class name.
            /// </summary>
            public string typeName;
        }

        /// <summary>
        /// Built once by the static initializer, in the order shown. Order is part of the behavior
        /// because all three lookups stop at the first match. So typeof(long) and "System.Int64"
        /// resolve to the TypeInt64 row with LongSerializer, never to TypeBigInt. long[] resolves
        /// to TypeInt64Array, DateTime by type or name to the TypeMiliSecondDateTime row with
        /// DateTimeSerializer2, and ArrayList to TypeArrayList. Rows behind such a match, including
        /// every Old DateTime row, can be found here, if at all, only by ID. Moving a row ahead of
        /// another changes how those types are serialized.
        /// </summary>
        public static typeMap[] typeMapArray = new typeMap[] {
            //Variable-length integer
            new typeMap() { typeID = (int)XDFTypeConstant.TypeInt8, typeName = typeof(SByte).FullName, classType = typeof(SByte), serializerType = Type.GetType("IBM.Ws.Caching.Xio.SByteSerializer")},  //typeID = 8  compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeUInt8, typeName = typeof(byte).FullName, classType = typeof(Byte), serializerType = Type.GetType("IBM.Ws.Caching.Xio.ByteSerializer")},                                      //typeID = 36
            new typeMap() { typeID = (int)XDFTypeConstant.TypeInt16, typeName = typeof(short).FullName, classType = typeof(short), serializerType = Type.GetType("IBM.Ws.Caching.Xio.ShortSerializer")},                              //typeID = 4  compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeUInt16, typeName = typeof(ushort).FullName, classType = typeof(ushort), serializerType = Type.GetType("IBM.Ws.Caching.Xio.UVarint16Serializer")},                        //typeID = 35
            new typeMap() { typeID = (int)XDFTypeConstant.TypeInt32, typeName = typeof(int).FullName, classType = typeof(int), serializerType = Type.GetType("IBM.Ws.Caching.Xio.IntegerSerializer")},                              //typeID = 2  compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeUInt32, typeName = typeof(uint).FullName, classType = typeof(uint), serializerType = Type.GetType("IBM.Ws.Caching.Xio.UVarint32Serializer")},                         //typeID = 33
            new typeMap() { typeID = (int)XDFTypeConstant.TypeInt64, typeName = typeof(long).FullName, classType = typeof(long), serializerType = Type.GetType("IBM.Ws.Caching.Xio.LongSerializer")},                              //typeID = 3  compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeUInt64, typeName = typeof(ulong).FullName, classType = typeof(ulong), serializerType = Type.GetType("IBM.Ws.Caching.Xio.UVarint64Serializer")},                        //typeID = 34
            
            new typeMap() { typeID = (int)XDFTypeConstant.TypeFloat, typeName = typeof(float).FullName, classType = typeof(float), serializerType = Type.GetType("IBM.Ws.Caching.Xio.FloatSerializer")},                             //typeID = 11 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeDouble, typeName = typeof(double).FullName, classType = typeof(double), serializerType = Type.GetType("IBM.Ws.Caching.Xio.DoubleSerializer")},                        //typeID = 10 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeDecimal, typeName = typeof(decimal).FullName, classType = typeof(decimal), serializerType = Type.GetType("IBM.Ws.Caching.Xio.DecimalSerializer")},                                     //typeID = 15 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeChar, typeName = typeof(char).FullName, classType = typeof(char), serializerType = Type.GetType("IBM.Ws.Caching.Xio.CharSerializer")},                          //typeID = 7 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeBoolean, typeName = typeof(bool).FullName, classType = typeof(bool), serializerType = Type.GetType("IBM.Ws.Caching.Xio.BooleanSerializer")},                      //typeID = 9 compatible with java
            
            new typeMap() { typeID = (int)XDFTypeConstant.TypeBigInt, typeName = typeof(long).FullName, classType = typeof(long), serializerType = Type.GetType("IBM.Ws.Caching.Xio.BigIntegerSerializer")},                        //typeID = 14 compatible with java

            // Null-able primitives
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableInt8, typeName = "System.SByte?", classType = typeof(Nullable<SByte>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.SByteSerializer")}, //typeID = 60 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableUInt8, typeName = "System.Byte?", classType = typeof(Nullable<Byte>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.ByteSerializer")},               //typeID = 61 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableInt16, typeName = "System.Int16?", classType = typeof(Nullable<short>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.ShortSerializer")},       //typeID = 56 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableUInt16, typeName = "System.UInt16?", classType = typeof(Nullable<ushort>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.UVarint16Serializer")}, //typeID = 59 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableInt32, typeName = "System.Int32?", classType = typeof(Nullable<int>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.IntegerSerializer")},             //typeID = 54 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableUInt32, typeName = "System.UInt32?", classType = typeof(Nullable<uint>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.UVarint32Serializer")},    //typeID = 57 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableInt64, typeName = "System.Int64?", classType = typeof(Nullable<long>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.LongSerializer")},             //typeID = 55 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableUInt64, typeName = "System.UInt64?", classType = typeof(Nullable<ulong>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.UVarint64Serializer")}, //typeID = 58 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableFloat, typeName = "System.Single?", classType = typeof(Nullable<float>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.FloatSerializer")},          //typeID = 63 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableDouble, typeName = "System.Double?", classType = typeof(Nullable<double>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.DoubleSerializer")},       //typeID = 62 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableDecimal, typeName = "System.Decimal?", classType = typeof(Nullable<decimal>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.DecimalSerializer")},  //typeID = 53 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableChar, typeName = "System.Char?", classType = typeof(Nullable<char>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.CharSerializer")},            //typeID = 64 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableBoolean, typeName = "System.Boolean?", classType = typeof(Nullable<bool>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.BooleanSerializer")},       //typeID = 65 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableBigInt, typeName = "System.Int64?", classType = typeof(Nullable<long>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.BigIntegerSerializer")},    //typeID = 66 compatible with java
                  
            // Primitive array
            new typeMap() { typeID = (int)XDFTypeConstant.TypeInt8Array, typeName = typeof(SByte[]).FullName, classType = typeof(SByte[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.SByteArraySerializer")},             //typeID = 19, compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeUInt8Array, typeName = typeof(byte[]).FullName, classType = typeof(Byte[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.ByteArraySerializer")},                  //typeID = 40, compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeInt16Array, typeName = typeof(short[]).FullName, classType = typeof(short[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.ShortArraySerializer")},             //typeID = 25, compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeUInt16Array, typeName = typeof(ushort[]).FullName, classType = typeof(ushort[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.UInt16ArraySerializer")},        //typeID = 37, compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeInt32Array, typeName = typeof(int[]).FullName, classType = typeof(int[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.IntegerArraySerializer")},             //typeID = 20, compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeUInt32Array, typeName = typeof(uint[]).FullName, classType = typeof(uint[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.UInt32ArraySerializer")},           //typeID = 38, compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeInt64Array, typeName = typeof(long[]).FullName, classType = typeof(long[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.LongArraySerializer")},             //typeID = 26, compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeUInt64Array, typeName = typeof(ulong[]).FullName, classType = typeof(ulong[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.UInt64ArraySerializer")},       //typeID = 39, compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeFloatArray, typeName = typeof(float[]).FullName, classType = typeof(float[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.FloatArraySerializer")},          //typeID = 24 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeDoubleArray, typeName = typeof(double[]).FullName, classType = typeof(double[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.DoubleArraySerializer")},       //typeID = 23 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeDecimalArray, typeName = typeof(decimal[]).FullName, classType = typeof(decimal[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.DecimalArraySerializer")},    //typeID = 28 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeCharArray, typeName = typeof(char[]).FullName, classType = typeof(char[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.CharArraySerializer")},            //typeID = 21 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeBooleanArray, typeName = typeof(bool[]).FullName, classType = typeof(bool[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.BooleanArraySerializer")},       //typeID = 22 compatible with java

            //Big integer array
            new typeMap() { typeID = (int)XDFTypeConstant.TypeBigIntArray, typeName = typeof(long[]).FullName, classType = typeof(long[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.BigIntegerArraySerializer")},        //typeID = 149, compatible with java

            // Null-able primitive array
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableInt8Array, typeName = "System.SByte?[]", classType = typeof(Nullable<SByte>[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.NullableSByteArraySerializer")}, //typeID = 142 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableUInt8Array, typeName = "System.Byte?[]", classType = typeof(Nullable<Byte>[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.NullableByteArraySerializer")},        //typeID = 143 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableInt16Array, typeName = "System.Int16?[]", classType = typeof(Nullable<short>[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.NullableInt16ArraySerializer")}, //typeID = 138 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableUInt16Array, typeName = "System.UInt16?[]", classType = typeof(Nullable<ushort>[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.NullableUInt16ArraySerializer")}, //typeID = 141 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableInt32Array, typeName = "System.Int32?[]", classType = typeof(Nullable<int>[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.NullableInt32ArraySerializer")},       //typeID = 136 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableUInt32Array, typeName = "System.UInt32?[]", classType = typeof(Nullable<uint>[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.NullableUInt32ArraySerializer")},   //typeID = 139 compatible with java 
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableInt64Array, typeName = "System.Int64?[]", classType = typeof(Nullable<long>[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.NullableInt64ArraySerializer")},       //typeID = 137 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableUInt64Array, typeName = "System.UInt64?[]", classType = typeof(Nullable<ulong>[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.NullableUInt64ArraySerializer")}, //typeID = 140 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableFloatArray, typeName = "System.Single?[]", classType = typeof(Nullable<float>[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.NullableFloatArraySerializer")},    //typeID = 145 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableDoubleArray, typeName = "System.Double?[]", classType = typeof(Nullable<double>[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.NullableDoubleArraySerializer")}, //typeID = 144 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableDecimalArray, typeName = "System.Decimal?[]", classType = typeof(Nullable<decimal>[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.NullableDecimalArraySerializer")},  //typeID = 135 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableCharArray, typeName = "System.Char?[]", classType = typeof(Nullable<char>[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.NullableCharArraySerializer")},        //typeID = 146 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableBooleanArray, typeName = "System.Boolean?[]", classType = typeof(Nullable<bool>[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.NullableBooleanArraySerializer")},    //typeID = 147 compatible with java
            
            //Null-able Big integer array
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableBigIntArray, typeName = "System.Int64?[]", classType = typeof(Nullable<long>[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.NullableBigIntegerArraySerializer")},        //typeID = 148 compatible with java

            // String
            new typeMap() { typeID = (int)XDFTypeConstant.TypeVarLenString, typeName = typeof(string).FullName, classType = typeof(string), serializerType = Type.GetType("IBM.Ws.Caching.Xio.StringSerializer"), serializationFormat = SerializationFormat.FORMAT_VARLEN_DATA},                  //typeID = 1 compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeVarLenStringArray, typeName = typeof(string[]).FullName, classType = typeof(string[]), serializerType = Type.GetType("IBM.Ws.Caching.Xio.StringArraySerializer")},         //typeID = 29 compatible with java

            // Object
            new typeMap() { typeID = (int)XDFTypeConstant.TypeObject, typeName = typeof(object).FullName, classType = typeof(Object), serializerType = Type.GetType("IBM.Ws.Caching.Xio.ObjectSerializer")},         //typeID = 153

             // DateTime
            new typeMap() { typeID = (int)XDFTypeConstant.TypeMiliSecondDateTime, typeName = typeof(DateTime).FullName, classType = typeof(DateTime), serializerType = Type.GetType("IBM.Ws.Caching.Xio.DateTimeSerializer2"), serializationFormat = SerializationFormat.FORMAT_DATETIME_V2},//typeID = 159
            new typeMap() { typeID = (int)XDFTypeConstant.TypeUsMicroSecondsDateTime, typeName = typeof(DateTime).FullName, classType = typeof(DateTime), serializerType = Type.GetType("IBM.Ws.Caching.Xio.DateTimeSerializer2"), serializationFormat = SerializationFormat.FORMAT_DATETIME_V2},//typeID = 160
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNsMicroSecondsDateTime, typeName = typeof(DateTime).FullName, classType = typeof(DateTime), serializerType = Type.GetType("IBM.Ws.Caching.Xio.DateTimeSerializer2"), serializationFormat = SerializationFormat.FORMAT_DATETIME_V2},//typeID = 161
            new typeMap() { typeID = (int)XDFTypeConstant.TypePsMicroSecondsDateTime, typeName = typeof(DateTime).FullName, classType = typeof(DateTime), serializerType = Type.GetType("IBM.Ws.Caching.Xio.DateTimeSerializer2"), serializationFormat = SerializationFormat.FORMAT_DATETIME_V2},//typeID = 162
            new typeMap() { typeID = (int)XDFTypeConstant.TypeNullableMiliSecondDateTime, typeName = "System.DateTime?", classType = typeof(Nullable<DateTime>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.DateTimeSerializer2"), serializationFormat = SerializationFormat.FORMAT_DATETIME_V2}, //typeID = 159
            new typeMap() { typeID = (int)XDFTypeConstant.TypeOldMiliSecondDateTime, typeName = typeof(DateTime).FullName, classType = typeof(DateTime), serializerType = Type.GetType("IBM.Ws.Caching.Xio.DateTimeSerializer"), serializationFormat = SerializationFormat.FORMAT_DATETIME},     //typeID = 12  compatible with java    
            new typeMap() { typeID = (int)XDFTypeConstant.TypeOldUsMicroSecondsDateTime, typeName = typeof(DateTime).FullName, classType = typeof(DateTime), serializerType = Type.GetType("IBM.Ws.Caching.Xio.DateTimeSerializer"), serializationFormat = SerializationFormat.FORMAT_DATETIME},  //typeID = 51  compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeOldNsMicroSecondsDateTime, typeName = typeof(DateTime).FullName, classType = typeof(DateTime), serializerType = Type.GetType("IBM.Ws.Caching.Xio.DateTimeSerializer"), serializationFormat = SerializationFormat.FORMAT_DATETIME},  //typeID = 52  compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeOldPsMicroSecondsDateTime, typeName = typeof(DateTime).FullName, classType = typeof(DateTime), serializerType = Type.GetType("IBM.Ws.Caching.Xio.DateTimeSerializer"), serializationFormat = SerializationFormat.FORMAT_DATETIME},  //typeID = 13  compatible with java
            new typeMap() { typeID = (int)XDFTypeConstant.TypeGregorianCalendar, typeName = Type.GetType("System.Globalization.GregorianCalendar").FullName, classType = Type.GetType("System.Globalization.GregorianCalendar"), serializerType = Type.GetType("IBM.Ws.Caching.Xio.CalendarSerializer")}, //typeID = 16 
            new typeMap() { typeID = (int)XDFTypeConstant.TypeOldNullableMiliSecondDateTime, typeName = "System.DateTime?", classType = typeof(Nullable<DateTime>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.DateTimeSerializer"), serializationFormat = SerializationFormat.FORMAT_DATETIME},     //typeID = 12  compatible with java    
 
            // List
            new typeMap() { typeID = (int)XDFTypeConstant.TypeList, typeName = "System.Collections.List", classType = typeof(List<Object>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.ListSerializer"), serializationFormat = SerializationFormat.FORMAT_LIST}, //typeID = 43 
            new typeMap() { typeID = (int)XDFTypeConstant.TypeStack, typeName = Type.GetType("System.Collections.Stack").FullName, classType = Type.GetType("System.Collections.Stack"), serializerType = Type.GetType("IBM.Ws.Caching.Xio.StackSerializer"), serializationFormat = SerializationFormat.FORMAT_LIST}, //typeID = 45 
            new typeMap() { typeID = (int)XDFTypeConstant.TypeArrayList, typeName = Type.GetType("System.Collections.ArrayList").FullName, classType = Type.GetType("System.Collections.ArrayList"), serializerType = Type.GetType("IBM.Ws.Caching.Xio.ArrayListSerializer"), serializationFormat = SerializationFormat.FORMAT_LIST}, //typeID = 44
            new typeMap() { typeID = (int)XDFTypeConstant.TypeArrayListInterface, typeName = Type.GetType("System.Collections.ArrayList").FullName, classType = Type.GetType("System.Collections.ArrayList"), serializerType = Type.GetType("IBM.Ws.Caching.Xio.ArrayListSerializer"), serializationFormat = SerializationFormat.FORMAT_LIST}, //typeID = 46 
            new typeMap() { typeID = (int)XDFTypeConstant.TypeListInterface, typeName = Type.GetType("System.Collections.IList"  ).FullName, classType = Type.GetType("System.Collections.IList")  , serializerType = Type.GetType("IBM.Ws.Caching.Xio.CheckTypeListInterfaceSerializer") , serializationFormat = SerializationFormat.FORMAT_LIST},  //typeID = 151

            // Map
            new typeMap() { typeID = (int)XDFTypeConstant.TypeDictionaryInterface, typeName = Type.GetType("System.Collections.IDictionary").FullName, classType = Type.GetType("System.Collections.IDictionary"), serializerType = Type.GetType("IBM.Ws.Caching.Xio.CheckCollectionTypeSerializer"), serializationFormat = SerializationFormat.FORMAT_MAP},//typeID = 152
            
            new typeMap() { typeID = (int)XDFTypeConstant.TypeDictionary,  typeName = "System.Collections.Generic.Dictionary<object,object>", classType = Type.GetType("System.Collections.Generic.Dictionary`2[System.Object,System.Object]"), serializerType = Type.GetType("IBM.Ws.Caching.Xio.DictionarySerializer"), serializationFormat = SerializationFormat.FORMAT_MAP}, //typeID = 48
            new typeMap() { typeID = (int)XDFTypeConstant.TypeHashtable, typeName = Type.GetType("System.Collections.Hashtable").FullName, classType = Type.GetType("System.Collections.Hashtable"), serializerType = Type.GetType("IBM.Ws.Caching.Xio.HashtableSerializer"), serializationFormat = SerializationFormat.FORMAT_MAP}, //typeID = 67

            // Set
            new typeMap() { typeID = (int)XDFTypeConstant.THashSet, typeName = "System.Collections.Generic.HashSet<object>", classType = typeof(HashSet<Object>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.HashSetSerializer"), serializationFormat = SerializationFormat.FORMAT_SET},              // typeID = 68 compatible with java

            new typeMap() { typeID = (int)XDFTypeConstant.TypeLinkedList, typeName = "System.Collections.Generic.LinkedList<Object>", classType = typeof(LinkedList<Object>), serializerType = Type.GetType("IBM.Ws.Caching.Xio.LinkedListSerializer"), serializationFormat = SerializationFormat.FORMAT_LIST}, // typeID = 47 compatible with java
        };

        /// <summary>
        /// Returns the first row whose typeID equals the given ID, or null when no row has it; an
        /// unknown ID raises no exception. For example,
        /// (int)XDFTypeConstant.TypeOldMiliSecondDateTime returns the legacy row whose
        /// serializerType is DateTimeSerializer, provided no earlier row carries the same ID. The
        /// type and name lookups cannot reach that row.
        /// </summary>
        public static typeMap getTypeMap(int typeID)
        {
            // Scans from index 0 on every call, so the cost grows with the table, and among rows
            // sharing an ID the first listed wins.
            for (int i = 0; i < typeMapArray.Length; i++)
            {
                // Plain integer comparison; an ID that no row carries falls through to the null
                // return.
                if (typeMapArray[i].typeID == typeID)
                {
                    // Hands back the shared row itself, not a copy.
                    return typeMapArray[i];
                }
            }
            // Null signals an unknown ID. Callers must check for it before reading serializerType
            // or any other field.
            return null;
        }

        /// <summary>
        /// Returns the first row whose classType is exactly the given runtime type, or null. No
        /// base type or interface is considered. List&lt;object&gt; finds the TypeList row with
        /// ListSerializer, but List&lt;string&gt; finds nothing, and an ArrayList does not match
        /// the IList row. A null argument yields null because Type.Equals(null) is false.
        /// </summary>
        public static typeMap getTypeMap(Type type)
        {
            // Walks the rows in order, and the first equal classType ends the search.
            // typeof(ulong), for example, stops at the TypeUInt64 row with UVarint64Serializer.
            for (int i = 0; i < typeMapArray.Length; i++)
            {
                // Exact type identity: int? and int are different types, so typeof(int?) matches
                // the TypeNullableInt32 row rather than TypeInt32, although both use
                // IntegerSerializer.
                if (typeMapArray[i].classType.Equals(type))
                {
                    // Returns the row instance held in the table.
                    return typeMapArray[i];
                }
            }
            // No built-in row for this type. Null is returned rather than a fallback such as the
            // TypeObject row, which only typeof(object) itself matches.
            return null;
        }

        /// <summary>
        /// Returns the first row whose typeName equals the given string, or null. The string Equals
        /// used here is ordinal and case-sensitive, so "system.int32" finds nothing while
        /// "System.Int32" finds TypeInt32. "System.Int64?" finds TypeNullableInt64 rather than
        /// TypeNullableBigInt. "System.Collections.List" finds TypeList, whose classType is
        /// List&lt;object&gt;.
        /// </summary>
        public static typeMap getTypeFromName(String typeName)
        {
            // Linear scan in table order; names shared by several rows, such as "System.DateTime",
            // resolve to the first of them.
            for (int i = 0; i < typeMapArray.Length; i++)
            {
                // Equals is called on the argument, so a null name throws instead of returning
                // null.
                if (typeName.Equals(typeMapArray[i].typeName))
                {
                    // Returns the shared row, as the other lookups do.
                    return typeMapArray[i];
                }
            }
            // No row carries this name.
            return null;
        }

        /// <summary>
        /// Second static table, holding the two built-in key types XDFClassDefinitionKey and
        /// XDFDescriptorKey. Each classKey comes from SerializerFactory.createXDFDescriptorKey,
        /// called during static initialization of this class after typeMapArray is built. That
        /// factory must therefore work before XDFType is first used. If it throws, the type
        /// initializer fails and every later use of XDFType raises TypeInitializationException.
        /// </summary>
        public static BuiltinComplexType[] complexTypeMapArray = {
            new BuiltinComplexType() { classKey = SerializerFactory.createXDFDescriptorKey((int)XDFTypeConstant.TypeXDFClassDefKey, null), typeName = typeof(XDFClassDefinitionKey).FullName, classType = Type.GetType(typeof(XDFClassDefinitionKey).FullName)},
            new BuiltinComplexType() { classKey = SerializerFactory.createXDFDescriptorKey((int)XDFTypeConstant.TypeXDFDescriptorKey, null), typeName = typeof(XDFDescriptorKey).FullName, classType = Type.GetType(typeof(XDFDescriptorKey).FullName)},
          };
    }
}
