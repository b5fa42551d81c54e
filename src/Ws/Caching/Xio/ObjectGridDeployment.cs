/*
 * Declares a grid's deployment as its configuration and name, plus IMapSet entries that are added,
 * fetched or removed by map set name.
 */
using System.Collections.Generic;


namespace IBM.Ws.Caching.Xio
{
	internal interface ObjectGridDeployment
	{
		ObjectGridConfiguration getObjectGridConfiguration();

		string getObjectGridName();

		void addMapSet(IMapSet mapSet);

		IMapSet getMapSet(string mapSetName);

		ICollection<IMapSet> getMapSets();

		IMapSet removeMapSet(string mapSetName);
	}
}
