using System;
using System.Collections.Generic;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// This plugin is used to group Zones together.
    /// </summary>
    internal class ZoneRuleImpl : IZoneRule
    {
        /// <summary>
        /// Construct a new ZoneRuleImpl with the given name.
        /// </summary>
        /// <param name="name">the name of the zone rule</param>
        public ZoneRuleImpl(string name)
        {
            this._name = name;
            // Both constructors start with an empty zone set.
            this._zones = new HashSet<string>();
        }

        /// <summary>
        /// Construct a new ZoneRuleImpl without a name.
        /// </summary>
        public ZoneRuleImpl()
        {
            this._zones = new HashSet<string>();
        }


        #region IZoneRule Members

        /// <summary>
        /// {@inheritDoc}
        /// </summary>
        public void addZone(string zoneName)
        {
            // The set ignores duplicate zone names.
            _zones.Add(zoneName);
        }

        /// <summary>
        /// Sets the Zone names to be included in the ZoneRule. Each
        /// zone name cannot be null or an empty string. This method
        /// will override any zone names that already exist in this zone rule.
        /// </summary>
        /// <param name="zones">The Zone names to be included in the zone rule</param>
        public void setZones(HashSet<string> zones)
        {
            // The given set is stored as is, not copied, so later changes to it show up in this
            // rule.
            this._zones = zones;
        }

        /// <summary>
        /// {@inheritDoc}
        /// </summary>
        public HashSet<string> getZones()
        {
            return _zones;
        }

        /// <summary>
        /// {@inheritDoc}
        /// </summary>
        public string getName()
        {
            return _name;
        }

        /// <summary>
        /// {@inheritDoc}
        /// </summary>
        public bool isExclusivePlacement()
        {
            return _exclusivePlacement;
        }

        /// <summary>
        /// {@inheritDoc}
        /// </summary>
        public void setExclusivePlacement(bool exclusivePlacement)
        {
            this._exclusivePlacement = exclusivePlacement;
        }
        
        public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            result.Append("name=").Append("'" + _name + "'");
            result.Append(":exclusivePlacement=").Append(_exclusivePlacement);
            result.Append(":zones=");
            foreach(string z in _zones)
            {
                // Every zone name is followed by a comma, including the last one.
                result.Append("'" + z + "'").Append(",");
            }
            return result.ToString();
        }
        #endregion

        /// <summary>
        /// serialVersionUID for java serialization which is done automatically
        /// for ZoneRules. Changing this value will allow for no rolling updates from something
        /// marshalled.
        /// </summary>
        private const long serialVersionUID = 3724560880945749478L;



        #region Fields

        private string _name;
        private HashSet<String> _zones;
        /// <summary>
        /// Placement is exclusive unless it is set otherwise.
        /// </summary>
        private bool _exclusivePlacement = true;
        #endregion
    }
}
