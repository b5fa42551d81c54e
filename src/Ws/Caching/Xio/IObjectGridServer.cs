using System;


namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Represents the Container Server remotely.
	/// </summary>
	internal interface IObjectGridServer : Remotable
	{
		#region Methods

		/// <summary>
		/// Notifies this server that it is the first one in the cluster.
		/// </summary>
		void firstServer();

		/// <summary>
		/// Executes a batch task on the server.
		/// </summary>
		void batchProcess(int ctx, String batchhps);

		/// <summary>
		/// Issues an immediate stop command to the server.
		/// </summary>
        void stop();

        /// <summary>
        /// Gets the JMX Service URL for this server
        /// </summary>
        String getJMXServiceURL();

		#endregion
	}	
}
