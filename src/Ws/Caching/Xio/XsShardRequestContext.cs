/*
 * Carries the routing and transaction details of a request to a shard. These are the grid, map
 * set, partition, zone and map names, the message and operation types, the session timeout and
 * epoch, the replication group and routing data, and the client UUID and target shard.
 */
using System.Collections.Generic;
using com.ibm.ws.xs.xio.protobuf;
using IBM.Ws.Caching.Utils;

namespace IBM.Ws.Caching.Xio
{
	internal interface XsShardRequestContext
	{
		string getObjectGridName();

		string getMapSetName();

		string getPartitionName();

		string getZoneName();

		short getMessageVersion();

		string getMapName();

		XID getXID();

		int getMessageType();

		int getOperationType();

		bool isReadWriteTransaction();

		bool isInitialReadWriteOperation();

		int getSessionTimeout();

		bool isClientLoad();

		bool isReadOnly();

		string getSelectedTarget();

		long getEpoch();

		byte getVersion();

		IReplicationGroupInfo getReplicationGroupInfo();

		IList<IReplicationGroupInfo> getReplicationGroupInfos();

		IRoutingTags getRoutingTags();

		UUID getClientUUID();

		IShard getShard();
	}
}
