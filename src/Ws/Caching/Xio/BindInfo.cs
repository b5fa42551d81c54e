
/*
 * Declares bind details: a Remotable target, a short version and a name-generation flag.
 */
namespace IBM.Ws.Caching.Xio
{
	internal interface BindInfo
	{
		Remotable getRemotable();
		short getVersion();
		bool isGenerateName();
	}
}
