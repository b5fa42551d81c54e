/*
 * Declares a named, exclusive-placement flagged set of zone names; because it is a HashSet, adding
 * a zone name already present leaves the set unchanged.
 */
using System.Collections.Generic;


namespace IBM.Ws.Caching.Xio
{
    internal interface IZoneRule
    {
        string getName();

        HashSet<string> getZones();

        void addZone(string zoneName);

        void setZones(HashSet<string> zones);

        bool isExclusivePlacement();

        void setExclusivePlacement(bool exclusivePlacement);
    }
}
