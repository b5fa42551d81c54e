/*
 * Builds one process-wide table of localized message text, keyed by message key, when the class is
 * first used. The static constructor goes through the component names in order. For each name it
 * opens a file-based resource set from the resources directory for the current culture and copies
 * every key and value into the shared dictionary. A component whose file can't be read or copied
 * is skipped without stopping the others.
 */
using System;
using System.Collections.Generic;
using System.Resources;


namespace IBM.Ws.Caching.Logging
{
	internal partial class NLSConstants
	{
		/// <summary>
		/// Message key to text. It is filled only by the static constructor, and for any key the
		/// first component that supplies it wins.
		/// </summary>
		private static readonly Dictionary<string, string> dictConstants = new Dictionary<string, string>();

		private static readonly string[] componentList = new string[] {
			"CommonMessages",
			"ContainerMessages",
			"EvictorMessages",
			"FederationMessages",
			"LogManagerMessages",
			"ObjectGridMessages",
			"OLEV_MESSAGES",
			"OLRA_MESSAGES",
			"OLTPMessages",
			"OLTPTxnMessages",
			"Queryv2Messages",
			"ScriptMessages",
			"SessionMessages",
			"ShardingMessages",
			"SNMPMessages",
			"SSGMessages",
			"StatisticsMessages",
			"Tracev2Messages",
			"XSMessages",
			"XSGMessages",
			"IfConfigMessages",
			"PersistenceMessages",
			"CatalogServerMessages",
			"ContainerServerMessages",
			"XCommandMessages",
			"LMMgmtMessages",
			"ContainerMessages",
			"BRALATOAdminMessages",
			"DefaultEvictorMessages",
			"MemoryBackingMapMessages",
			"DBBackingMapMessages",
			"ObjectQueryMessages",
			"OBJECT_SESSION_4X_MESSAGES",
			"TransportMessages",
			"PluginCollectionMessages",
			"DBMessages",
			"DataGridMBeansMessages",
			"AgentMessages",
			"PlacementMessages",
			"NdelgMessages",
			"ConnectionMessages",
			"StatsdMessages",
			"JarLoaderNMessages",
			"JarLoader7MessageText",
			"WxssMessages",
			"ReplicationMessages",
			"CachingResources",
		};

		static NLSConstants()
		{
			// Each component has its own try block, so a failure in one skips only that component.
			foreach (string component in componentList) {
				try {
					// File-based lookup expects files named after the component, such as
					// CachingResources.resources, in the resources directory.
					ResourceManager resourceManager = ResourceManager.CreateFileBasedResourceManager(component, TraceNLS.getResourcesDir(), null);

					// With tryParents set to true, a culture without its own file falls back
					// through its parent cultures to the neutral resources.
					ResourceSet rs = resourceManager.GetResourceSet(System.Globalization.CultureInfo.CurrentCulture, true, true);

					System.Collections.IDictionaryEnumerator myEnum = rs.GetEnumerator();

					while (myEnum.MoveNext())
					{
						// Add throws on a key already present. The catch then ends that
						// component's copy and keeps what came before, so the repeated
						// ContainerMessages adds nothing after its first collision.
						dictConstants.Add(myEnum.Key.ToString(), myEnum.Value.ToString());
					}
				} catch (Exception) {
                    // ignore missing message files - it doesn't mean a failure
                }
			}
		}

		public NLSConstants()
		{
		}
	}
}
