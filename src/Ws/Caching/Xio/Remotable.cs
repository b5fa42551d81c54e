
namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Special local representation of an object that sits remote.
	/// </summary>
	internal interface Remotable
	{
		/// <summary>
		/// Reports whether the remote object no longer exists.
		/// </summary>
		bool _non_existent();

		/// <summary>
		/// Equivalence means both references point to the same remote object.
		/// </summary>
		bool isEquivalent( Remotable remotable );
	}
}
