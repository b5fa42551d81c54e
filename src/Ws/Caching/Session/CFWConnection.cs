/*
 * Internal class that declares no members; Session uses it as a return type.
 */
namespace IBM.Ws.Caching.Session
{

internal class CFWConnection
{
}
}
