
/*
 * Declares get and set pairs for an attribute name and a target map name.
 */
namespace IBM.Ws.Caching.Xio
{
	internal interface Association
	{
        string getAttributeName();
		void setAttributeName(string attributeName);

		string getTargetMapName();
		void setTargetMapName(string mapName);
	}
	
}
