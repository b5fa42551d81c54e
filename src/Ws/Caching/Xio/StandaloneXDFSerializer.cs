namespace IBM.Ws.Caching.Xio
{
	/**
	 * A standalone XDFSerializer is one that is ObjectGrid-agnostic. 
	 * They are created and destroyed on demand as we need to 
	 * handle XDF-serialized values.
	 */
	internal interface StandaloneXDFSerializer
	{
		/// <summary>
		/// Returns an XDFSerializedValue, so the bytes, the descriptor and the descriptor-updated
		/// flag all come back in one result.
		/// </summary>
		XDFSerializedValue serializeAndGetMetadata(object objectToSerialize);

		/**
		 * Process the server-side metadata. This involves learning 
		 * about a new server-side ObjectGridClass and/or an updated server-side descriptor
		 * in the server-side metadata.
		 */
		void processServerMetadata(byte[] serverProtoData);

		/** 
		 * Deserialize the raw serialized bytes of an object into an object.
		 */
		XDFSerializedValue deserializeObject(byte[] serializedData, byte[] protoData);
	}
}
