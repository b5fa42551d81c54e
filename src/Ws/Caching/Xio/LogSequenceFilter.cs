
/*
 * Declares a predicate that decides whether a LogElement is accepted.
 */
namespace IBM.Ws.Caching.Xio
{
	internal interface LogSequenceFilter
	{
		bool accept(LogElement logElement);
	}
}
