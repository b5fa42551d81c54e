/*
 * Defines a fixed set of plug-in kinds, each an instance carrying a one-byte id, and treats two
 * instances as equal when their ids match. Shared constants exist for ids 1 to 18 except 12, and
 * valueOf maps an id back to its constant. isBackingMapPluginType and isObjectGridPluginType sort
 * ids into two disjoint groups, and ToString names ids 0 to 18 for display.
 */
using System;

namespace IBM.Ws.Caching.Xio
{
    [System.Serializable]
    sealed class PluginTypeImpl : PluginType
    {
	private const long serialVersionUID = 514208096558790369L;
	/// <summary>
	/// The id is the only state: Equals, the classifier methods, valueOf and ToString all work from
	/// it alone.
	/// </summary>
	private readonly byte id;

        /// <summary>
        /// Some constants are typed as the interface and others as this class, so the
        /// interface-typed ones need a cast before being passed to the two classifier methods,
        /// which take this class.
        /// </summary>
        public static PluginType OBJECTGRID_EVENT_LISTENER = new PluginTypeImpl(3);
        public static PluginType TRANSACTION_CALLBACK = new PluginTypeImpl(2);
        public static PluginType COLLISION_ARBITER = new PluginTypeImpl(15);
        public static PluginType OBJECTGRID_LIFECYCLE_LISTENER = new PluginTypeImpl(17);
        public static PluginType EVICTOR = new PluginTypeImpl(7);
        public static PluginType MAP_EVENT_LISTENER = new PluginTypeImpl(10);
        public static PluginType MAP_SERIALIZER_PLUGIN = new PluginTypeImpl(16);

        public static PluginType MAP_LIFECYCLE_LISTENER = new PluginTypeImpl(18);

        public static PluginTypeImpl SUBJECT_VALIDATION = new PluginTypeImpl(1);
        public static PluginTypeImpl SUBJECT_SOURCE = new PluginTypeImpl(4);
        public static PluginTypeImpl OBJECTGRID_AUTHORIZATION = new PluginTypeImpl(14);
        public static PluginTypeImpl MAP_INDEX_PLUGIN = new PluginTypeImpl(5);
        public static PluginTypeImpl LOADER = new PluginTypeImpl(6);
        public static PluginTypeImpl OBJECT_TRANSFORMER = new PluginTypeImpl(8);
        public static PluginTypeImpl OPTIMISTIC_CALLBACK = new PluginTypeImpl(9);
        public static PluginTypeImpl AUTHENTICATOR = new PluginTypeImpl(11);
        public static PluginTypeImpl SYSTEM_CREDENTIAL_GENERATOR = new PluginTypeImpl(13);

        /// <summary>
        /// True for ids 5, 6, 7, 8, 9, 10, 16 and 18, for example LOADER (6) and
        /// MAP_LIFECYCLE_LISTENER (18). A null argument throws NullReferenceException when its id
        /// is read.
        /// </summary>
        public static bool isBackingMapPluginType(PluginTypeImpl type)
        {
            switch (type.id)
            {
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                case 16:
                case 18:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True for ids 0, 1, 2, 3, 4, 14, 15 and 17. No id is in both groups, and 11, 12, 13 and
        /// anything above 18 are in neither, so AUTHENTICATOR (11) and SYSTEM_CREDENTIAL_GENERATOR
        /// (13) give false from both methods.
        /// </summary>
        public static bool isObjectGridPluginType(PluginTypeImpl type)
        {
            switch (type.id)
            {
            case 0: // MAP_AUTHORIZATION
            case 1: // SUBJECT_VALIDATION
            case 2: // TRANSACTION_CALLBACK:
            case 3: // OBJECTGRID_EVENT_LISTENER
            case 4: // SUBJECT_SOURCE
            case 14: // OBJECTGRID_AUTHORIZATION
            case 15: // COLLISION_ARBITER
            case 17: // OBJECTGRID_LIFECYCLE_LISTENER
                return true;

            default:
                return false;
            }
        }

        /// <summary>
        /// Returns the shared constant for the id, so valueOf(7) is EVICTOR itself. Ids 0 and 12,
        /// which ToString still names, and any id above 18 give null.
        /// </summary>
        public static PluginType valueOf(byte id)
        {
            switch (id)
            {
                case 1:
                    return SUBJECT_VALIDATION;
                case 2:
                    return TRANSACTION_CALLBACK;
                case 3:
                    return OBJECTGRID_EVENT_LISTENER;
                case 4:
                    return SUBJECT_SOURCE;
                case 5:
                    return MAP_INDEX_PLUGIN;
                case 6:
                    return LOADER;
                case 7:
                    return EVICTOR;
                case 8:
                    return OBJECT_TRANSFORMER;
                case 9:
                    return OPTIMISTIC_CALLBACK;
                case 10:
                    return MAP_EVENT_LISTENER;
                case 11:
                    return AUTHENTICATOR;
                case 13:
                    return SYSTEM_CREDENTIAL_GENERATOR;
                case 14:
                    return OBJECTGRID_AUTHORIZATION;
                case 15:
                    return COLLISION_ARBITER;
                case 16:
                    return MAP_SERIALIZER_PLUGIN;
                case 17:
                    return OBJECTGRID_LIFECYCLE_LISTENER;
                case 18:
                    return MAP_LIFECYCLE_LISTENER;
                default:
                    return null;
            }
        }

        /// <summary>
        /// A new instance equals the constant with the same id under Equals but is a different
        /// object, so reference comparison tells them apart.
        /// </summary>
        public PluginTypeImpl(byte id)
        {
            this.id = id;
        }

        public override bool Equals(Object o)
        {
            PluginTypeImpl other = o as PluginTypeImpl;
            return other != null && this.id == other.id;
        }

        /// <summary>
        /// Widens the byte id to int, so passing the result back to valueOf needs a cast to byte.
        /// </summary>
        public int getId()
        {
            return id;
        }

        /// <summary>
        /// Uses the same table as valueOf, so an id added to one must be added to the other for the
        /// two to agree.
        /// </summary>
        private Object readResolve()
        {
            switch (id)
            {
                case 1:
                    return SUBJECT_VALIDATION;
                case 2:
                    return TRANSACTION_CALLBACK;
                case 3:
                    return OBJECTGRID_EVENT_LISTENER;
                case 4:
                    return SUBJECT_SOURCE;
                case 5:
                    return MAP_INDEX_PLUGIN;
                case 6:
                    return LOADER;
                case 7:
                    return EVICTOR;
                case 8:
                    return OBJECT_TRANSFORMER;
                case 9:
                    return OPTIMISTIC_CALLBACK;
                case 10:
                    return MAP_EVENT_LISTENER;
                case 11:
                    return AUTHENTICATOR;
                case 13:
                    return SYSTEM_CREDENTIAL_GENERATOR;
                case 14:
                    return OBJECTGRID_AUTHORIZATION;
                case 15:
                    return COLLISION_ARBITER;
                case 16:
                    return MAP_SERIALIZER_PLUGIN;
                case 17:
                    return OBJECTGRID_LIFECYCLE_LISTENER;
                case 18:
                    return MAP_LIFECYCLE_LISTENER;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Covers every id from 0 to 18, including 0 and 12, which have no constant. Id 16 prints
        /// as MAP_SERIALIZER although its constant is named MAP_SERIALIZER_PLUGIN, and any other id
        /// prints as UNKNOWN.
        /// </summary>
        public override String ToString()
        {
            switch (id)
            {
                case 0:
                    return "MAP_AUTHORIZATION PluginTypeImpl";
                case 1:
                    return "SUBJECT_VALIDATION PluginTypeImpl";
                case 2:
                    return "TRANSACTION_CALLBACK PluginTypeImpl";
                case 3:
                    return "OBJECTGRID_EVENT_LISTENER PluginTypeImpl";
                case 4:
                    return "SUBJECT_SOURCE PluginTypeImpl";
                case 5:
                    return "MAP_INDEX_PLUGIN PluginTypeImpl";
                case 6:
                    return "LOADER PluginTypeImpl";
                case 7:
                    return "EVICTOR PluginTypeImpl";
                case 8:
                    return "OBJECT_TRANSFORMER PluginTypeImpl";
                case 9:
                    return "OPTIMISTIC_CALLBACK PluginTypeImpl";
                case 10:
                    return "MAP_EVENT_LISTENER PluginTypeImpl";
                case 11:
                    return "AUTHENTICATOR PluginTypeImpl";
                case 12:
                    return "ADMIN_AUTHORIZATION PluginTypeImpl";
                case 13:
                    return "SYSTEM_CREDENTIAL_GENERATOR PluginTypeImpl";
                case 14:
                    return "OBJECTGRID_AUTHORIZATION PluginTypeImpl";
                case 15:
                    return "COLLISION_ARBITER PluginTypeImpl";
                case 16:
                    return "MAP_SERIALIZER PluginTypeImpl";
                case 17:
                    return "OBJECTGRID_LIFECYCLE_LISTENER PluginTypeImpl";
                case 18:
                    return "MAP_LIFECYCLE_LISTENER PluginTypeImpl";
                default:
                    return "UNKNOWN PluginTypeImpl";
            }
        }
    }
}
