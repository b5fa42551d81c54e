/*
 * Holds one constant regex option, fixed to RegexOptions.Compiled, for shared use.
 */
namespace Google.ProtocolBuffers
{
    internal static class SilverlightCompatibility
    {
        internal const System.Text.RegularExpressions.RegexOptions CompiledRegexWhereAvailable =
            System.Text.RegularExpressions.RegexOptions.Compiled;
    }
}
