/*
 * Declares GetHashCode and Equals, the members that hash-based lookups use to compare keys.
 */
using System;


namespace IBM.Ws.Caching.Xio
{
    internal interface Key
    {
        int GetHashCode();
        bool Equals(Object o);
    }
}
