/*
 * Contract for checking enum values and looking them up by number or name; the generic form
 * redeclares lookup by number to return T.
 */
namespace Google.ProtocolBuffers
{
    public interface IEnumLiteMap
    {
        bool IsValidValue(IEnumLite value);

        IEnumLite FindValueByNumber(int number);

        IEnumLite FindValueByName(string name);
    }

    public interface IEnumLiteMap<T> : IEnumLiteMap where T : IEnumLite
    {
        new T FindValueByNumber(int number);
    }
}
