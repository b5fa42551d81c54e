/*
 * Pairs a shard type with a zone rule, set by the two-argument constructor and read back through
 * the getters, and renders both as "shardType=…:zoneRule=…".
 */
using System.Text;

namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Implement the IShardMapping interface which is used in getAllPartitions method.
	/// </summary>
	internal class ShardMappingImpl : IShardMapping
	{
		private const long serialVersionUID = -2398235474550657520L;

		private ShardType _shardType;
		private IZoneRule _zoneRule;

		public ShardMappingImpl(ShardType shardType, IZoneRule zoneRule)
		{
			_shardType = shardType;
			_zoneRule = zoneRule;
		}

		/// <summary>
		/// Leaves both fields at their default values.
		/// </summary>
		public ShardMappingImpl()
		{
		}

		public ShardType getShardType()
		{
			return _shardType;
		}

		public IZoneRule getZoneRule()
		{
			return _zoneRule;
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			// A null zone rule appends nothing.
			sb.Append("shardType=").Append(_shardType.ToString()).Append(":zoneRule=").Append(_zoneRule);
			return sb.ToString();
		}
	}
}
