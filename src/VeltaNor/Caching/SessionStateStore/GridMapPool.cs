using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using IBM.VeltaNor.Caching.Map;

using IBM.Ws.Caching.Logging;

namespace IBM.VeltaNor.Caching.SessionStateStore
{
	/// <summary> 
	/// This class maintains all of the available GridMaps to be used by SessionStateStore.
        /// These IBM.VeltaNor.Caching.Map.GridMapPessimisticTx(session state) maps have their 
        /// Time-To-Live (TTL) defined by the configuration of the cache instance used by this provider
        /// or server client Internet Services Manager (ISM).
	/// </summary> 

class GridMapPool
{
    private static readonly ClientLogger logger = ClientLogger.GetClientLogger("BralatoProvider.StateStore", "GridMapPool");

	/// <summary> 
	/// Construct the "free" GridMapObjs vector and use it to get a GridMapObjs for this
	/// class, then get the IBM.VeltaNor.Caching.Map.IGridMapPessimisticTx's for each of the
	/// GridMapObj instances. Store each of the IBM.VeltaNor.Caching.Map.IGridMapPessimisticTx.
	/// </summary> 
	/// <param name="grid"> 
	/// client-specific handle for the grid cache instance to be used by this provider
	/// </param>
	/// <param name="mapName"> 
	/// the name of the GridMap session maps
	/// </param>
	/// <param name="ttl"> 
	/// the Time-To-Live (TTL) for the GridMap session maps
	/// </param> 
    public GridMapPool(IGrid grid, String mapName, TimeSpan ttl)
	{
		this._grid = grid;
		// A null or empty name falls back to "ASPNET.SessionState", so every pool always has a
		// usable map name.
		if(mapName == null || mapName.Length == 0)
			this._mapName = "ASPNET.SessionState";
		else
			this._mapName = mapName;
        this._ttl = ttl;
		this._freeMapPool = new LinkedList<IGridMapPessimisticTx<Object,Object>>();
		this._busyMapPool = new LinkedList<IGridMapPessimisticTx<Object,Object>>();         
	}
		
	/// <summary> 
	/// Method to get the next available gridMapObj from the vector.
	/// if successful, move the gridMapObj from the free vector
	/// to the busy vector to preclude other client threads getting it
	/// </summary>  
	/// <returns>
	/// an available IBM.VeltaNor.Caching.Map.IGridMapPessimisticTx with the desired config settings
	/// </returns>
    [MethodImpl(MethodImplOptions.Synchronized)]
	public IGridMapPessimisticTx<Object, Object> GetAvailMap()
	{
		// Synchronized on this instance, so taking a map here and returning one in ReleaseMap
		// never interleave between threads.
		LinkedListNode<IGridMapPessimisticTx<Object,Object>> gridMapNode = null;
		IGridMapPessimisticTx<Object, Object> gridMap = null;

		if (logger.IsEntryEnabled)
		{
			logger.Entry("GetAvailMap: free map pool size {0} busy pool size {1}", this._freeMapPool.Count, this._busyMapPool.Count);
		}   

		// A released map is reused before the grid is asked for a new one; since ReleaseMap
		// appends at the end, the longest-idle map is handed out first.
		if (this._freeMapPool.Count > 0) 
		{
			gridMapNode = this._freeMapPool.First;
			this._freeMapPool.RemoveFirst();
			// The same node object moves between lists; RemoveFirst must detach it first, because
			// LinkedList rejects a node that still belongs to another list.
			this._busyMapPool.AddLast(gridMapNode);
			gridMap = gridMapNode.Value;
		} 
		else 
		{								
			if (logger.IsTraceEnabled) 
				logger.Trace("GetAvailMap: GetGridMapPessimisticTx('" + this._mapName + "')");
			try 
			{
				// Get the GridMapPessimisticTx from the grid cache instance
				// while retaining the property settings of the retrieved GridMap
				gridMap =  this._grid.GetGridMapPessimisticTx<Object, Object>(this._mapName);
                // TTL is set only when a map is first obtained; reused maps keep the value set
                // here. A zero TimeSpan means unspecified.
                gridMap.TimeToLive = this._ttl;
			}
			catch(Exception e) 
			{
                logger.FirstFail("GetAvailMap: GetGridMapPessimisticTx({0}) exception {1}", this._mapName, e.ToString());
				if (logger.IsExitEnabled)
				{
					logger.Exit("GetAvailMap: rethrow - free map pool size {0} busy pool size {1}", this._freeMapPool.Count, this._busyMapPool.Count);
				}    
				throw;
			} 
			finally 
			{
				// Runs after success or failure; only a non-null map is tracked as busy, so
				// ReleaseMap will later accept it.
				if (gridMap != null) 
				{
					if (logger.IsTraceEnabled) 
						logger.Trace("GetAvailMap: GetGridMapPessimisticTx('" + this._mapName + "') returns non-null map object");
						// add node to busy map pool
						this._busyMapPool.AddLast(gridMap);
				} 
				else 
				{   if (logger.IsTraceEnabled) 
						logger.Trace("GetAvailMap: GetGGetGridMapPessimisticTxrid('" + this._mapName + "') returns a NULL map object");
				}                    
			}  
		}
		if (logger.IsExitEnabled)
		{
			logger.Exit("GetAvailMap: free map pool size {0} busy pool size {1} map {2}", this._freeMapPool.Count, this._busyMapPool.Count, (gridMap == null) ? "null" : gridMap.GetHashCode().ToString());
		}
        // Can be null when the grid returns no map; such a map is not tracked in either pool.
        return gridMap;
	} // end of GetAvailMap        

	/// <summary>
	/// Moves the IBM.VeltaNor.Caching.Map.IGridMapPessimisticTx from the busy vector to the
	/// free vector for future reuse
	/// </summary>
	/// <param name="map">
	/// the session state IBM.VeltaNor.Caching.Map.IGridMapPessimisticTx that is being released
	/// </param>
    [MethodImpl(MethodImplOptions.Synchronized)]
	public void ReleaseMap(IGridMapPessimisticTx<Object,Object> map)
	{
        if (logger.IsEntryEnabled)
        {
            logger.Entry("ReleaseMap: free map pool size {0} busy pool size {1} map {2}", this._freeMapPool.Count, this._busyMapPool.Count, (map == null) ? "null" : map.GetHashCode().ToString());
        }

        if (map == null)
		{
            logger.FirstFail("ReleaseMap: Released map is null; ignoring release");
		}
		else
		{	
			// Sanity check - ensure we don't have an active transaction with this grid map object
			if (map.Transaction.Active == true)
			{
                // Rolling back lets the map return to the free pool without an open transaction; a
                // failing rollback is only logged and the release continues.
                logger.FirstFail("ReleaseMap: Released map has an active transaction!");
				try
				{
					map.Transaction.Rollback();	// Rollback the active transaction one last time
				}
				catch (Exception e)
				{
                    logger.FirstFail("ReleaseMap: Rolling back active transaction encountered exception: " + e.ToString());
				}
			}

			// A map that is not in the busy pool is logged and ignored, so a double release cannot
			// put the same map into the free pool twice.
			if (this._busyMapPool.Count <= 0)
			{
                logger.FirstFail("ReleaseMap: Busy map pool count {0} should be >= 0", this._busyMapPool.Count);
			}
			else if (!this._busyMapPool.Contains(map))
			{
                logger.FirstFail("ReleaseMap: Busy map pool does not contain map {0}; ignoring free", map.GetHashCode());
			}
			else
			{
				// remove gridMap from busy map pool, then add it to the free map pool
                this._busyMapPool.Remove(map);
				this._freeMapPool.AddLast(map);
			} //end else - busy map pool found
		} //end else - map not null
		if (logger.IsExitEnabled)
		{
			logger.Exit("ReleaseMap: free map pool size {0} busy pool size {1} map {2}", this._freeMapPool.Count, this._busyMapPool.Count, (map == null) ? "null" : map.GetHashCode().ToString());
		}   
	} //end of ReleaseMap
	
	// instance member variables
    private LinkedList<IGridMapPessimisticTx<Object,Object>> _freeMapPool;  // the free pool of maps
    private LinkedList<IGridMapPessimisticTx<Object,Object>> _busyMapPool;  // the currently used maps
    private IGrid _grid;                                        // the client grid instance
    private String _mapName;                                    // the session state map grid
	
	// IBM.VeltaNor.Caching.Map.GridMapPessimisticTx(session state) maps have their 
	// Time-To-Live (TTL) defined by the configuration of the cache instance used by this provider
	// or server client Internet Services Manager (ISM). 
    private TimeSpan _ttl = new TimeSpan();	// create a zero length TimeSpan (interpreted as unspecified)

}// end of class
}
