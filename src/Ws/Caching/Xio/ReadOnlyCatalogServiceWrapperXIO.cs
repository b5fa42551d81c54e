/*
 * Catalog wrapper variant that treats XIO transport failures as retryable and keeps the previous
 * stub when the location service yields none.
 */
namespace IBM.Ws.Caching.Xio
{
    using IBM.Ws.Caching.Logging;
	using IBM.VeltaNor.Caching;
    using System;

    /// <summary>ReadOnlyCatalogServiceWrapper</summary>
    internal class ReadOnlyCatalogServiceWrapperXIO : ReadOnlyCatalogServiceWrapper
    {
		private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.XIO", "ReadOnlyCatalogServiceWrapperXIO");

        internal ReadOnlyCatalogServiceWrapperXIO(ILocationServiceWrapper locationService) :
            base(locationService) { }

        protected override void handleException(Exception e)
        {
            // An XIO exception, either directly or as the inner exception of a GridException,
            // returns normally so the base class retries on another stub.
            if (e is ObjectGridXIOException)
                return;
            if (e is GridException)
            {
                Exception ex = e.InnerException;
                if(ex != null && ex is ObjectGridXIOException )
                    return;
            }
            // Every other exception is rethrown and reaches the caller of the wrapped operation.
            throw e;
        }

		/// <summary>
		/// Get the next available service
		/// </summary>
		/// <returns>next available remote read only catalog service</returns>
		override protected IReadOnlyCatalogService getAvailableService()
		{
			if (logger.IsEntryEnabled)
				logger.Entry("getAvailableService");

			IReadOnlyCatalogService newStub = getRemoteReadOnlyCatalogService();
			if (newStub == null)
			{
				// If no new stub is available, the old one is reused; when both are null, null is
				// returned.
				if(this.remoteReadOnlyCatalogService != null)
				{
					if (logger.IsExitEnabled)
						logger.Exit("getAvailableService: Keep old stub");
					return this.remoteReadOnlyCatalogService;
				}
			}

			if (logger.IsExitEnabled)
				logger.Exit("getAvailableService: {0}", newStub);
			return newStub;
		}
    }
}
