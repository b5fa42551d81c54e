namespace IBM.Ws.Caching.Xio
{	
	/// <summary>
    /// The TxIDConstants contains the definitions and serializers for the TxID.
    /// </summary>

	internal class TxIDConstants
	{
        /// <summary>
        /// This name is the slot key that holds the transaction ID.
        /// </summary>
        public const string SLOT_NAME = "IBM_TXID";
	}
}
