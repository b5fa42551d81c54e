using System;
using System.Threading;

namespace IBM.Ws.Caching.Utils
{
/**
 * This class is an alternative to the CountDownLatch class in the java.util.concurrent
 * package.  
 */
  class CountDownLatch
  {
    
/** current count */
private int currentCount;
    /**
     * Constructs a CountDownLatch with the specified count.
     *
     * @param count the count used to determine when threads waiting on this object will awake.
     */
    internal CountDownLatch( int count) {
	// The count only goes down; nothing resets it.
	this.currentCount = count;
}
    /**
     * See the java.util.concurrent.CountDownLatch.await javadoc
     */
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        internal void await() {
	// Returns at once when the count has reached zero; a single Wait means any pulse ends the
	// wait.
	if(0 < this.currentCount ) {
		Monitor.Wait(this);
	}
}
    /**
     * See the java.util.concurrent.CountDownLatch.await javadoc
     */
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        internal bool await( int timeout) 
	{
	    if (0 < this.currentCount) 
        {
                    // Timeout is in milliseconds; the result tells whether the count reached zero.
                    Monitor.Wait(this, timeout);                    
	    }
	    return 0 == this.currentCount;
}
    /**
     * See the java.util.concurrent.CountDownLatch.countDown javadoc
     */
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        internal void countDown() 
     {
	this.currentCount--;
	// Further countDown calls take the count below zero and pulse again.
	if ( 0 >= this.currentCount) {
            Monitor.PulseAll(this);
	}
}
    /**
     * See the java.util.concurrent.CountDownLatch.getCount javadoc
     */
[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        internal int getCount() {
	return this.currentCount;
}
}

}
