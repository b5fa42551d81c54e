/*
 * Declares mapping of keys to partition numbers, one at a time or for key lists, splitting a
 * LogSequence into a list by partition, and reporting the partition count.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Google.ProtocolBuffers;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
	internal interface PartitionManager
	{
		int getPartition(Object key);

		IList getPartitions(IList keyList);

		IList getPartitionLists(IList keyList);

		IList<LogSequence> partitionLogSequence(LogSequence ls);

		int getNumOfPartitions();
	}
}
