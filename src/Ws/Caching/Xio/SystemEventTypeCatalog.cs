/*
 * Integer event type ids for system-level messages, grouped into numeric ranges by purpose. Every
 * value listed is distinct, so each id names exactly one event type. Because the members are
 * const, their values are compiled directly into the code that uses them.
 */
namespace IBM.Ws.Caching.Xio
{
    // ************************************************************************
    //
    //  Event type id for system level events
    //
    // ************************************************************************
    internal class SystemEventTypeCatalog
    {
      public const int RESPONSE_TIMEOUT_EVENT          = 900;
      public const int RESPONSE_NON_RECOVERABLE_ERROR  = 911;

      // Configuration service message
      public const int CFGSVC_GETCONFIG_REQUEST_EVENT  = 970;
      /// <summary>
      /// Shares the configuration range (970–972) with the plain request at 970 and the response at
      /// 972.
      /// </summary>
      public const int CFGSVC_GETCONFIG_REQUEST_EVENT_CLIENT = 971;
      public const int CFGSVC_GETCONFIG_RESPONSE_EVENT = 972;

      // Replica messages
      public const int GET_REQUEST_EVENT            = 1000;
      /// <summary>
      /// In this replica range each request is even and its response is the next odd number, for
      /// example GET at 1000 and 1001.
      /// </summary>
      public const int GET_RESPONSE_EVENT           = 1001;
      public const int BATCHUPDATE_REQUEST_EVENT    = 1002;
      public const int BATCHUPDATE_RESPONSE_EVENT   = 1003;
      public const int COMMIT_REQUEST_EVENT         = 1004;
      public const int COMMIT_RESPONSE_EVENT        = 1005;
      public const int FLUSH_REQUEST_EVENT          = 1006;
      public const int FLUSH_RESPONSE_EVENT         = 1007;

      /// <summary>
      /// Skips 1008–1009 but keeps the even-request, odd-response pairing.
      /// </summary>
      public const int READWRITE_REQUEST_EVENT      = 1010;
      public const int READWRITE_RESPONSE_EVENT     = 1011;

      // TX Operations
      public const int TX_COMMIT_OPERATION          = 1201;
      /// <summary>
      /// Together with TX_COMMIT_OPERATION these fill 1201–1204.
      /// </summary>
      public const int TX_SESSIONFLUSH_OPERATION    = 1202;
      public const int TX_MAPFLUSH_OPERATION        = 1203;
      public const int TX_ROLLBACK_OPERATION        = 1204;

      // Demarcation Commit message
      public const int COMMIT_REQUEST_XDEVENT       = 980;

      // Replica Management Messages 2001-2099
      public const int RGM_STATUS_RESPONSE          = 2001;
      /// <summary>
      /// Here the status response (2001) precedes its request (2002), so the even/odd pairing used
      /// for replica messages does not hold in this range.
      /// </summary>
      public const int RGM_STATUS_REQUEST           = 2002;
      public const int RGM_SET_TYPE_REQUEST         = 2003;
      public const int RGM_CREATE_CHECKPOINT        = 2004;
      public const int RGM_LOG_SEQUENCES            = 2005;
      public const int RGM_UPDATE_CLUSTER_DATA      = 2006;
      public const int RGM_SET_TYPE_RESPONSE        = 2007;
      public const int RGM_LOG_SEQUENCES_ACK        = 2008;
      public const int RGM_SYNC_REQ_MESSAGE         = 2009;
      public const int RGM_SYNC_RSP_MESSAGE         = 2010;
      public const int RGM_REREGISTER_REPLICA       = 2011;
      public const int RGM_RESET_REREGISTER         = 2012;

      // Command Message
      public const int COMMAND                      = 6000;

      // Log Sequence Listener Messages
      public const int LOG_SEQUENCE_LISTENER_REQUEST_EVENT = 6001;
      /// <summary>
      /// Pairs with the request at 6001, right after COMMAND at 6000.
      /// </summary>
      public const int LOG_SEQUENCE_LISTENER_RESPONSE_EVENT = 6002;

      /// <summary>
      /// Client replica operations occupy 7000–7003.
      /// </summary>
      public const int ADD_CLIENT_REPLICA           = 7000;
      public const int REMOVE_CLIENT_REPLICA        = 7001;
      public const int PREP_SYNC_REPLICA            = 7002;
      public const int REREGISTER_REPLICA           = 7003;

      // transition availability system events
      public const int AVAILABILITY_TRANSITION_REQUEST_EVENT = 8000;
      /// <summary>
      /// Availability transitions use 8000 for the request and 8001 for the response.
      /// </summary>
      public const int AVAILABILITY_TRANSITION_RESPONSE_EVENT = 8001;
      
      // dynamic map creation request
      public const int DYNAMIC_MAP_CREATION_REQUEST_EVENT = 9000;
    }
}
