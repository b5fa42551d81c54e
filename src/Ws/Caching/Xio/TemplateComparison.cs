using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using System.Text.RegularExpressions;
using com.ibm.veltanor.objectgrid;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Provides comparison and checks for comparing templates to configurations.
    /// </summary>
    internal class TemplateComparison
    {
        /// <summary>
        /// This will construct a TemplateComparison.
        /// </summary>
        /// <param name="ogc">
        /// ObjectGridConfiguration
        /// The objectgrid config
        /// </param>
        public TemplateComparison(ObjectGridConfiguration ogc)
        {
            this._ogConfig = ogc;
        }

        /// <summary>
        /// This method will return the IBackingMapConfiguration for this mapName if there
        /// is one, otherwise it will return null.
        /// </summary>
        /// <param name="mapName">the name of the map to get the template for</param>
        /// <returns>IBackingMapConfiguration the IBackingMapConfiguration for the template at this name or null if there isn't one</returns>
        public IBackingMapConfiguration matchingTemplate(string mapName)
        {
            // Only template configurations whose name pattern matches the whole map name are
            // considered.
            IList bmcs = _ogConfig.getBackingMapConfigurations();
            int internalMapCount = 0;
            List<IBackingMapConfiguration> matchedBmcs = new List<IBackingMapConfiguration>();
            foreach (IBackingMapConfiguration bmc in bmcs)
            {
                if (bmc.isTemplate() && matchesMapName(bmc.getName(), mapName))
                {
                    matchedBmcs.Add(bmc);
                    if (bmc.isInternalMap())
                    {
                        ++internalMapCount;
                    }
                }
            }
            if (matchedBmcs.Count > 1)
            {
                // When several templates match and any of them is internal, the internal one with
                // the longest name wins and the others are ignored.
                if (internalMapCount > 0)
                {
                    // to remain backward compatible, internal template map will be used to
                    // match any user/cluster templates.
                    IBackingMapConfiguration match = null;
                    foreach (IBackingMapConfiguration bmc in matchedBmcs)
                    {
                        if (bmc.isInternalMap())
                        {
                            // On equal name lengths the first internal match in configuration
                            // order is kept.
                            if (match == null || bmc.getName().Length > match.getName().Length)
                            {
                                match = bmc;
                            }
                        }
                    }
                    return match;
                }
                else
                {
                    List<string> mapNames = new List<string>();
                    foreach (IBackingMapConfiguration matchBmc in matchedBmcs)
                    {
                        mapNames.Add(matchBmc.getName());
                    }

                    // Several matching non-internal templates are ambiguous and rejected instead
                    // of picking one.
                    throw new ArgumentException("The map name " + mapName + " for ObjectGrid " + _ogConfig.getName()
                            + " matched more than one template map (" + Modify.ToString<string>(mapNames) + ")");
                }
            }
            // if template match found, use it
            else if (matchedBmcs.Count == 1)
            {
                return matchedBmcs[0];
            }

            // return no match
            return null;
        }

        /// <summary>
        /// This method will return the template for the templateMapName or null if there is not one.
        /// </summary>
        /// <param name="templateMapName"> the name of the templateMap to get</param>
        /// <returns>the template IBackingMapConfiguration if that name is a template name, null otherwise</returns>
        public IBackingMapConfiguration getTemplateMapConfig(string templateMapName)
        {
            foreach (IBackingMapConfiguration bmc in _ogConfig.getBackingMapConfigurations())
            {
                if (bmc.isTemplate() && templateMapName.Equals(bmc.getName()))
                {
                    return bmc;
                }
            }
            return null;
        }

        /// <summary>
        /// This method returns a boolean of whether the templateMapName matches the templateMapName or not.
        /// </summary>
        /// <param name="templateMapName">the naem of the template</param>
        /// <param name="mapName">the name of the map we are testing against</param>
        /// <returns>boolean whether they are a match... or not.</returns>
        public static bool matchesMapName(string templateMapName, string mapName)
        {
            // The template name is used as a regular expression anchored at both ends, so "map.*"
            // matches "map1" but not "amap1"; regex metacharacters in the name are not escaped.
            StringBuilder regExSB = new StringBuilder();
            regExSB.Append("^").Append(templateMapName).Append("$");
            // An invalid pattern in the template name throws ArgumentException, and a null mapName
            // throws ArgumentNullException.
            Regex r = new Regex(regExSB.ToString());
            System.Text.RegularExpressions.Match m = r.Match(mapName);
            return m.Success;
        }

        private ObjectGridConfiguration _ogConfig = null;
    }
}
