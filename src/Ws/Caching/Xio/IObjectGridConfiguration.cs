/*
 * Extends ObjectGridConfiguration with a writable name, map set configurations, security and
 * permission settings, thread pool bounds, entity configuration, custom properties and an
 * internal-grid flag, and gets its ConfigMetadata through ICompatibleConfig. Backing map
 * configurations are fetched and removed by name as IBackingMapConfigurationBase objects.
 */
using System;
using System.Collections.Generic;


namespace IBM.Ws.Caching.Xio
{
    internal interface IObjectGridConfiguration : ObjectGridConfiguration, ICompatibleConfig
    {
        void setName(string objectGridName);

		IList<IMapSet> getMapSetConfigurations();

		void setSecurityEnabled(bool securityEnabled);
		bool getSecurityEnabled();
		/// <summary>
		/// The permission check period and the authorization mechanism are plain ints; this
		/// contract gives them no range and no unit.
		/// </summary>
		void setPermissionCheckPeriod(int period);
		int getPermissionCheckPeriod();
		void setAuthorizationMechanism(int authMech);
		int getAuthorizationMechanism();

        //Remove the backingmap configuration
        IBackingMapConfigurationBase removeBackingMapConfiguration(string backingMapConfigName);

        //Get the backingmap configuration
        IBackingMapConfigurationBase getBackingMapConfiguration(string backingMapConfigName);

        void setMinThreadPoolSize(int size);
        int getMinThreadPoolSize();
        void setMaxThreadPoolSize(int size);
        int getMaxThreadPoolSize();
        void setAccessByCreatorOnlyMode(int accessByCreatorOnlyMode);
        int getAccessByCreatorOnlyMode();


        /// <summary>
        /// The entity configuration map is keyed and valued by plain object, so callers must cast
        /// what they read from it.
        /// </summary>
        void setEntityConfigMap(IDictionary<Object, Object> entityConfigMap);
        IDictionary<Object, Object> getEntityConfigMap();


        //Add custom  properties for each objectgrid
        void setCustomProperties(IDictionary<string, string> customProps);

        //Retrieve the custom properties for each objectgrid
        IDictionary<string, string> getCustomProperties();

        //Use objectgrid as system objectgrid
        bool isInternal();
        void setInternal(bool isInternal);

        //Create xdfmeta and exceptionMap
        void createXDFInternalMaps();

        void setStripEntityClassesEnabled(bool stripEntityClasses);
        bool isStripEntityClassesEnabled();
    }
}
