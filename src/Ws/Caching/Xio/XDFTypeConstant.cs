/*
 * The members are fixed numeric codes. Casting a wire code gives the member with that number, and
 * casting a member to int gives the code, as Constants does for TypeUInt64 and
 * TypeNullableUInt64Array. Codes between the listed ones, such as 5 or 17, have no member, so
 * Enum.IsDefined is false for them.
 */
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// XDF wire type codes of the built-in types (the TypeId codes of xdf.proto). Several .NET
    /// types share a code, e.g. the nullable and plain millisecond DateTime.
    /// </summary>
    internal enum XDFTypeConstant
    {
        TypeVarLenString = 1, TypeInt32 = 2, TypeInt64 = 3, TypeInt16 = 4, TypeChar = 7, TypeInt8 = 8,
        TypeBoolean = 9, TypeDouble = 10, TypeFloat = 11, TypeOldMiliSecondDateTime = 12,
        /// <summary>
        /// Members that share a number are one enum value, so comparisons cannot tell them apart,
        /// and ToString of 12 may give either name.
        /// </summary>
        TypeOldNullableMiliSecondDateTime = 12, TypeOldPsMicroSecondsDateTime = 13, TypeBigInt = 14,
        TypeDecimal = 15, TypeGregorianCalendar = 16, TypeInt8Array = 19, TypeInt32Array = 20,
        TypeCharArray = 21, TypeBooleanArray = 22, TypeDoubleArray = 23, TypeFloatArray = 24,
        TypeInt16Array = 25, TypeInt64Array = 26, TypeDecimalArray = 28, TypeVarLenStringArray = 29,
        TypeUInt32 = 33, TypeUInt64 = 34, TypeUInt16 = 35, TypeUInt8 = 36, TypeUInt16Array = 37,
        TypeUInt32Array = 38, TypeUInt64Array = 39, TypeUInt8Array = 40, TypeList = 43,
        TypeArrayList = 44, TypeStack = 45, TypeArrayListInterface = 46, TypeLinkedList = 47,
        TypeDictionary = 48, TypeXDFDescriptorKey = 49, TypeXDFClassDefKey = 50,
        TypeOldUsMicroSecondsDateTime = 51, TypeOldNsMicroSecondsDateTime = 52,
        TypeNullableDecimal = 53, TypeNullableInt32 = 54, TypeNullableInt64 = 55, TypeNullableInt16 = 56,
        TypeNullableUInt32 = 57, TypeNullableUInt64 = 58, TypeNullableUInt16 = 59, TypeNullableInt8 = 60,
        TypeNullableUInt8 = 61, TypeNullableDouble = 62, TypeNullableFloat = 63, TypeNullableChar = 64,
        TypeNullableBoolean = 65, TypeNullableBigInt = 66, TypeHashtable = 67, THashSet = 68,
        /// <summary>
        /// The nullable array codes run from 135 to 148, and TypeBigIntArray takes 149 right after
        /// them.
        /// </summary>
        TypeNullableDecimalArray = 135, TypeNullableInt32Array = 136, TypeNullableInt64Array = 137,
        TypeNullableInt16Array = 138, TypeNullableUInt32Array = 139, TypeNullableUInt64Array = 140,
        TypeNullableUInt16Array = 141, TypeNullableInt8Array = 142, TypeNullableUInt8Array = 143,
        TypeNullableDoubleArray = 144, TypeNullableFloatArray = 145, TypeNullableCharArray = 146,
        TypeNullableBooleanArray = 147, TypeNullableBigIntArray = 148, TypeBigIntArray = 149,
        TypeListInterface = 151, TypeDictionaryInterface = 152, TypeObject = 153,
        /// <summary>
        /// Code 159 likewise names both the plain and the nullable millisecond DateTime. Codes 160
        /// to 162 each have a single member.
        /// </summary>
        TypeMiliSecondDateTime = 159, TypeNullableMiliSecondDateTime = 159, TypeUsMicroSecondsDateTime = 160,
        TypeNsMicroSecondsDateTime = 161, TypePsMicroSecondsDateTime = 162,
    }
}
