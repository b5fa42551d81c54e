namespace IBM.VeltaNor.Caching
{
    /// <summary>
    /// Factory class to create a grid manager.
    /// </summary>
    public static class GridManagerFactory
    {


        /// <summary>
        /// Gets The Grid Manager.
        /// </summary>
        /// <returns>The grid manager instance.</returns>
        public static IGridManager GetGridManager()
        {
           // Every call returns whatever GridManager.instance() gives. This factory makes nothing
           // new itself.
           return IBM.Ws.Caching.ApiImpl.GridManager.instance();
        }

           



    }
}
