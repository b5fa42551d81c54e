/*
 * Builds, caches and resolves type descriptors that describe how .NET types are written and read,
 * and picks a serializer for each descriptor and each of its fields. A descriptor is looked up in
 * the local DescriptorCache first. On a miss, generation runs under one shared lock inside a
 * DescriptorGenerationContext: it assigns class ids from a local counter or from a grid-backed
 * class-definition map, finalizes field and type serializers, and adds the new descriptors to the
 * cache. When the global cache is active, new descriptor metadata is written to a grid map as
 * protobuf bytes and merged with what other clients stored, retrying on metadata conflicts. Static
 * tables map built-in numeric and numeric-array type ids to serializers, and helper methods
 * resolve .NET types by name or alias through reflection.
 */
namespace IBM.Ws.Caching.Xio {
  using System;
  using System.Collections.Generic;
  using System.Text;
  using System.Reflection;
  using com.ibm.ws.xs.xio.protobuf;
  using IBM.VeltaNor.Caching;
  using IBM.VeltaNor.Caching.Map;
  using IBM.Ws.Caching.Logging;
  using IBM.Ws.Caching.Utils;
  using NLog;

  /// <summary>
  /// Class used to manage the set of describable types in the cache
  /// </summary>
  internal class SerializerFactory {
    /// <summary>
    /// Logger shared by every instance; checks of IsDebugEnabled on it gate the costlier dump and
    /// trace output further down.
    /// </summary>
    private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xdf", "SerializerFactory");

    /// <summary>
    /// Built-in classes that do not participate in the normal set of class Id assignments. For example, built-ins like Integer or String do not require
    /// runtime metadata.
    /// This is a set of integer ranges, inclusive, used to reserve a set of ClassIds.  It is an array of ranges, and each range (within the inner bounds)
    /// takes precedence over the caller-provided parentDomain.
    /// </summary>
    public static int[][] reservedRange = {
         new[] { 128, 256 },  /* reserve an area proto-defined types (128 = DESCRIPTOR_TYPE) */
         new[] { 16384, 32767 } /* reserve area serialized by dot-net serialization */
    };

    /// <summary>
    /// Positions inside each reservedRange pair: index 0 holds the first reserved id and index 1
    /// the last, both inclusive.
    /// </summary>
    public static int START_TYPE_INDEX = 0;
    public static int END_TYPE_INDEX = 1;

    /// <summary>
    /// used for a synchronization block;
    /// </summary>
    private static object generateDescriptorLock = new object();
    /// <summary>
    /// Local store of descriptors, created and initialized in each constructor before the default
    /// types are added; clearLocalXDFCache also locks on this object.
    /// </summary>
    protected DescriptorCache cache;
    /// <summary>
    /// Next id to hand out when no global cache is online. It starts at 71, which is also the value
    /// clearLocalXDFCache resets it to, and getNextClassIdNoGlobalCache skips over the reserved
    /// ranges as it advances.
    /// </summary>
    private int nextClassNoGlobalCacheId = 71;
    /// <summary>
    /// Set to true by activateXDFCache and set back to false nowhere in this class. It decides
    /// whether new descriptors get ids from the grid map or from the local counter, and once it is
    /// true nextTypeToBeAssignedWithoutGlobalCache refuses to run.
    /// </summary>
    private bool globalCacheOnline;

    public static readonly int CLASS_NOT_FOUND = -1;

    /// <summary>
    /// Lazily built shared instance returned by getGlobalInstance. It is created without an
    /// ObjectGrid, so it cannot reach the grid maps unless activateXDFCache supplies one.
    /// </summary>
    private static SerializerFactory globalInstance = null;
    /// <summary>
    /// Type ids 0 through 69 are built-ins with no domain, and ids from 70 up are treated as user
    /// types by getDomainHashCodeForType, getTypeIdFromClassId and typeHasDomainHashCode. The value
    /// is also the length of every static serializer table below.
    /// </summary>
    private static int USER_TYPE_VALUE = 70;
    /// <summary>
    /// Static tables, one per target numeric type, shared by all factory instances and filled by
    /// the init methods below. Each table is indexed by a TypeId value, so those values must stay
    /// below 70. Slots that no init method sets stay null.
    /// </summary>
    private static XDFFieldSerializer[] byteSerializers = new XDFFieldSerializer[USER_TYPE_VALUE];
    private static XDFFieldSerializer[] sbyteSerializers = new XDFFieldSerializer[USER_TYPE_VALUE];
    private static XDFFieldSerializer[] int16Serializers = new XDFFieldSerializer[USER_TYPE_VALUE];
    private static XDFFieldSerializer[] int32Serializers = new XDFFieldSerializer[USER_TYPE_VALUE];
    private static XDFFieldSerializer[] int64Serializers = new XDFFieldSerializer[USER_TYPE_VALUE];
    private static XDFFieldSerializer[] uint32Serializers = new XDFFieldSerializer[USER_TYPE_VALUE];
    private static XDFFieldSerializer[] uint64Serializers = new XDFFieldSerializer[USER_TYPE_VALUE];
    private static XDFFieldSerializer[] uint16Serializers = new XDFFieldSerializer[USER_TYPE_VALUE];

    /// <summary>
    /// Same layout for the array tables, one per element type; getDeserializers returns one of
    /// these tables when given an array type id.
    /// </summary>
    private static XDFFieldSerializer[] int16ArraySerializers = new XDFFieldSerializer[USER_TYPE_VALUE];
    private static XDFFieldSerializer[] int32ArraySerializers = new XDFFieldSerializer[USER_TYPE_VALUE];
    private static XDFFieldSerializer[] int64ArraySerializers = new XDFFieldSerializer[USER_TYPE_VALUE];
    private static XDFFieldSerializer[] uint16ArraySerializers = new XDFFieldSerializer[USER_TYPE_VALUE];
    private static XDFFieldSerializer[] uint32ArraySerializers = new XDFFieldSerializer[USER_TYPE_VALUE];
    private static XDFFieldSerializer[] uint64ArraySerializers = new XDFFieldSerializer[USER_TYPE_VALUE];

    /// <summary>
    /// Prefixes for log and dump text; getFFDCDumpData puts DEBUG_TOKEN before a descriptor's proto
    /// bytes and ends each entry with NEWLINE.
    /// </summary>
    public static string OUTPUT_BUFFER_TAG = "Output buffer contents=>";
    public static string INPUT_BUFFER_TAG = "Input buffer contents=>";
    public static string DEBUG_TOKEN = "XDF Descriptor Metadata=>";
    private static string NEWLINE = "\n";

    /// <summary>
    /// Synchronized on the instance so that two callers never receive the same id. The counter
    /// jumps past a reserved range when it reaches that range's first id exactly. At 128 it moves
    /// to 257, returns 257 and leaves 258. At 16384 it moves to 32768. The counter starts below 128
    /// and rises by one per call, so it always lands on a range's first id before it would enter
    /// that range.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    int getNextClassIdNoGlobalCache() {
      foreach (int[] range in reservedRange) {
        if (nextClassNoGlobalCacheId == range[START_TYPE_INDEX]) {
          nextClassNoGlobalCacheId = range[END_TYPE_INDEX] + 1;
        }
      }
      return nextClassNoGlobalCacheId++;
    }

    /// <summary>
    /// This method will return the domain hash code for the typeId.
    /// </summary>
    public static int? getDomainHashCodeForType(int typeId, int? parentDomain) {
      // Ids 0 through 69 are built-ins and get no domain (null). Ids inside a reserved range get
      // domain 0, which overrides parentDomain. All other ids, including 70 to 127 and negatives,
      // keep parentDomain. Example: 5 gives null, 200 gives 0, and 500 with parentDomain 42 gives
      // 42.
      if (typeId >= 0 && typeId < USER_TYPE_VALUE) {
        return null;
      } else {
        foreach (int[] range in reservedRange) {
          if (typeId >= range[START_TYPE_INDEX] && typeId <= range[END_TYPE_INDEX]) {
            return 0;
          }
        }
      }
      return parentDomain;
    }

    /// <summary>
    /// This function creates a descriptor key. The existence of separate domain and class IDs becomes invisible from
    /// this function.
    /// </summary>
    public static XDFDescriptorKey createXDFDescriptorKey(int typeId, int? domainHashCode) {
      // Because the domain is normalized here, callers can pass any domain for built-in or
      // reserved ids and still get the same key; createDefaultTypes relies on this when it passes
      // 0 for every built-in.
      int? _domain = getDomainHashCodeForType(typeId, domainHashCode);
      return new XDFDescriptorKey(typeId, _domain);
    }

    public SerializerFactory()
      : this((ObjectGrid)null) {
    }

    /// <summary>
    /// Default types are created first and the static serializer tables filled second, and both
    /// steps run on every construction, so each new factory refills the shared tables with new
    /// instances. The grid is stored only when one is given; otherwise it stays null until
    /// activateXDFCache supplies one.
    /// </summary>
    public SerializerFactory(ObjectGrid objectGrid) {
      cache = new DescriptorCache();
      cache.init();
      createDefaultTypes(this, cache);
      initBuiltInSerializers();

      if (objectGrid != null) {
        this.objectGrid = objectGrid;
      }

    }
    /// <summary>
    /// Initializes the supplied cache itself, then follows the same steps as the public constructor
    /// but leaves the grid unset.
    /// </summary>
    protected SerializerFactory(DescriptorCache newCache) {
      cache = newCache;
      cache.init();
      createDefaultTypes(this, newCache);
      initBuiltInSerializers();
    }

    public static SerializerFactory getGlobalInstance() {
      // Created on the first call and reused on later calls; the null check and the creation run
      // without a lock.
      if (globalInstance == null) {
        createGlobalInstance();
      }
      return globalInstance;
    }

    private static void createGlobalInstance() {
      if (globalInstance == null)
        globalInstance = new SerializerFactory((ObjectGrid)null);
    }

    private ObjectGrid objectGrid;
    /// <summary>
    /// A cache hit returns at once. A miss runs full generation for the type, which caches every
    /// new descriptor the generation context collected and can throw XDFError when a field is left
    /// without a serializer.
    /// </summary>
    public XDFDescriptor getDescriptor(Type objectType) {
      XDFDescriptor desc = cache.getDescriptor(objectType);

      if (desc == null) {
        desc = generateDescriptor(objectType);
      }
      return desc;
    }

    /// <summary>
    /// Looks up by id and domain. On a miss, the key is normalized with createXDFDescriptorKey and
    /// the descriptor is read from the grid map through generateDescriptor, which checks the cache
    /// again under the lock.
    /// </summary>
    public XDFDescriptor getDescriptorFromID(int classId, int? domainHashCode) {
      XDFDescriptor desc = cache.getDescriptorFromID(classId, domainHashCode); // avoid the possibility of a duplicate lookup

      if (desc == null) {
        // The lock object is static, so generation is serialized across all factory instances, not
        // only within this one.
        lock (generateDescriptorLock) {
          if (desc == null) {
            XDFDescriptorKey key = createXDFDescriptorKey(classId, domainHashCode);
            desc = generateDescriptor(key);
          }
        }
      }
      return desc;
    }

    /// <summary>
    /// Cache-only lookup by name; unlike the Type overload it never runs generation, so on a miss
    /// it returns whatever the cache returns.
    /// </summary>
    public XDFDescriptor getDescriptor(string className) {
      return cache.getDescriptor(className);
    }

    /// <summary>
    /// Taken under the generation lock so that an invalidation cannot interleave with a generation
    /// that is adding descriptors to the cache.
    /// </summary>
    public void invalidateDescriptorFromClassKey(XDFDescriptorKey key) {
      lock (generateDescriptorLock)
        cache.invalidateDescriptorfromID(key.getTypeId(), key.getDomainHashCode());
    }


    /// <summary>
    /// Passes the key's id and domain as given; getDescriptorFromID normalizes the domain only on a
    /// miss.
    /// </summary>
    public XDFDescriptor getDescriptorFromClassKey(XDFDescriptorKey key) {
      return getDescriptorFromID(key.getTypeId(), key.getDomainHashCode());
    }

    /// <summary>
    /// Builds a descriptor for an id that came from elsewhere: the descriptor is read from the grid
    /// map rather than built from a local type, then its serializers are created and it is cached.
    /// The cache is checked again inside the lock because another thread may have finished the same
    /// key while this one waited.
    /// </summary>
    private XDFDescriptor generateDescriptor(XDFDescriptorKey key) {
      XDFDescriptor desc = null;
      lock (generateDescriptorLock) {
        desc = cache.getDescriptorFromID(key);
        // we had one race condition where the desc was returned from a different thread.
        if (desc != null) {
          return desc;
        }

        // now we start to generate
        DescriptorGenerationContext classGenContext = new DescriptorGenerationContext(this, cache);

        // Can be null when the map has no entry for the key; finalizing and caching still run for
        // any descriptors the context collected, and null is then returned.
        desc = classGenContext.getDescriptorFromGlobalMap(key);
        // This will create the actual serializers.
        finalizeDescriptors(classGenContext);

        // add the Descriptor to the Cache
        addDescriptorsToCache(classGenContext);

        if (logger.IsDebugEnabled) {
          if (desc == null)
            logger.Debug("null descriptor for " + key.ToString());
          else
            logger.Debug(desc.ToString());
        }
      }
      return desc;
    }

    /// <summary>
    /// Builds descriptors for a local .NET type. Inside the lock it checks the cache again, lets a
    /// fresh context build the descriptor and any others it needs, gives the new descriptors ids,
    /// finalizes their serializers and caches them. It then fails the whole batch if any field
    /// still has no serializer.
    /// </summary>
    private XDFDescriptor generateDescriptor(Type objectClass) {
      logger.Entry("generateDescriptor: Generate the descriptor for " + objectClass.FullName);
      XDFDescriptor desc = null;

      lock (generateDescriptorLock) {
        desc = cache.getDescriptor(objectClass);
        if (desc != null) {
          return desc;
        }

        DescriptorGenerationContext classGenContext = new DescriptorGenerationContext(this, cache);

        classGenContext.getDescriptor(objectClass);

        // save the current set of new Class Definitions to the global hashMap
        if (globalCacheOnline) {
          addDescriptorsToGlobalContext(classGenContext);
        } else {
          assignLocalTypeIds(classGenContext);
        }

        // this has side effects - the serializer is validation of serializers
        finalizeDescriptors(classGenContext);
        // the descriptors are transferred to the SerializerFactory
        addDescriptorsToCache(classGenContext);
        // Read back from the context after ids, serializers and caching have all been applied.
        desc = classGenContext.getDescriptor(objectClass);
        // fieldsNeedingSerializerUpdates is an instance list that persists across calls. It is
        // cleared when a generation fails, so unresolved fields do not carry over to later calls.
        if (fieldsNeedingSerializerUpdates.Count > 0) {
          // Lists every unresolved field by name, type and key in one message. The new descriptors
          // are then invalidated in the cache and the pending list is cleared before the error is
          // thrown, so a later call starts with an empty list.
          StringBuilder errorBuilder = new StringBuilder();
          foreach (XDFField f in fieldsNeedingSerializerUpdates) {
            errorBuilder.Append("Field Name:").Append(f.Name).Append("; Field type:").Append(f.ClassName).Append("; Field key:").Append(f.ClassKey.ToString());
          }
          string errorMsg = Messages.getMsg("XDF_FIELD_WITHOUT_SERIALIZER_CWOBJ6333", errorBuilder.ToString());
          logger.Error(errorMsg);
          if (logger.IsDebugEnabled) {
            StringBuilder buf = new StringBuilder();
            cache.dumpCacheForDebug(buf);
            logger.Debug(buf.ToString());
          }

          removeDescriptorsFromCache(classGenContext);
          fieldsNeedingSerializerUpdates.Clear();

          throw new XDFError(errorMsg);
        }
      }

      logger.Exit("generateDescriptor: Descriptor " + (desc == null ? "not generated" : " generated for " + desc.ToString()));

      return desc;
    }

    /// <summary>
    /// Assigns locally generated type ids to the new descriptors.
    /// </summary>
    /// <param name="classGenContext"></param>
    protected void assignLocalTypeIds(DescriptorGenerationContext classGenContext) {
      // Each new descriptor gets the next local id, with the reserved ranges skipped, in the order
      // of the context's list. On a fresh factory the first new descriptor gets 71.
      List<XDFDescriptor> descList = classGenContext.getNewDescriptors();
      foreach (XDFDescriptor desc in descList) {
        desc.getClassKey().updateTypeId(getNextClassIdNoGlobalCache());
      }
    }

    /// <summary>
    /// This will actually remove Descriptors from the cache.
    /// </summary>
    /// <param name="classGenContext"></param>
    protected void removeDescriptorsFromCache(DescriptorGenerationContext classGenContext) {
      // Invalidates by each descriptor's current type id and domain, so it has to run after ids
      // were assigned to hit the entries that were added.
      List<XDFDescriptor> descList = classGenContext.getNewDescriptors();
      foreach (XDFDescriptor desc in descList) {
        cache.invalidateDescriptorfromID(desc.getClassKey().getTypeId(), desc.getClassKey().getDomainHashCode());
      }
    }
    
    /// <summary>
    /// This will actually save the methods into the cachedMaps.
    /// </summary>
    /// <param name="classGenContext"></param>
    protected void addDescriptorsToCache(DescriptorGenerationContext classGenContext) {
      // Keyed by the class alias. updateSerializers runs after each add and retries the pending
      // fields against both the cache and the context.
      List<XDFDescriptor> descList = classGenContext.getNewDescriptors();
      foreach (XDFDescriptor desc in descList) {
        cache.addDescriptor(desc.ClassAlias, desc);
        updateSerializers(classGenContext);
        if (logger.IsDebugEnabled) {
          logger.Debug(desc.ToString());
        }
      }
    }
    /// <summary>
    /// This adds the descriptors into a quick cache by ID. 
    /// </summary>
    /// <param name="classGenContext"></param>
    protected void addDescriptorsToCacheByID(DescriptorGenerationContext classGenContext) {
      // Works like addDescriptorsToCache, except that the cache is handed the whole descriptor to
      // index by its id instead of by an alias.
      List<XDFDescriptor> descList = classGenContext.getNewDescriptors();
      foreach (XDFDescriptor desc in descList) {
        cache.addDescriptorByID(desc);
        updateSerializers(classGenContext);
        if (logger.IsDebugEnabled) {
          logger.Debug(desc.ToString());
        }
      }
    }
    /// <summary>
    /// Makes two passes over the new descriptors. The first replaces each class key with the id
    /// that the grid's class-definition map holds for the descriptor's class definition, and any
    /// failure there is rethrown. The second publishes each descriptor's metadata, merging it into
    /// the stored version when one exists.
    /// </summary>
    private void addDescriptorsToGlobalContext(DescriptorGenerationContext classGenContext) {
      List<XDFDescriptor> descList = classGenContext.getNewDescriptors();
      // Counts conflicts across all descriptors of this call, not per descriptor, so the 101st
      // conflict anywhere in the batch ends it with an IOException.
      int retryLimit = 0;

      foreach (XDFDescriptor desc in descList) {
        XDFClassDefinitionKey cdKey = desc.getClassDefinitionKey();
        XDFDescriptorKey cid = getClassIdFromGlobalMap(cdKey);
        desc.updateClassKey(cid);
      }

      foreach (XDFDescriptor desc in descList) {
        XDFDescriptorKey id = desc.getClassKey();
        bool descriptorProcessed = false;
        while (!descriptorProcessed) {
          // Get the Globally Cached Proto Descriptor from Server
          DescriptorGenerationContext globalDescContext = new DescriptorGenerationContext(this, cache);
          XDFDescriptor globalDesc = globalDescContext.getDescriptorFromGlobalMap(id);
          try {
            // Set before the work so that the loop ends on success; only the conflict catch below
            // sets it back to false to repeat this descriptor.
            descriptorProcessed = true;

            if (globalDesc != null) {
              // Merge this new Descriptor into the existing Descriptor
              bool hasChanged = mergeNewDescriptorIntoExisting(desc, globalDesc);
              if (hasChanged)
                addClassToGlobalMap(globalDesc);
            } else {
              // Update the Cache we don't have one and it is new
              addClassToGlobalMap(desc);
            }

          } catch (XDFMetadataConflictException) {
            descriptorProcessed = false;
            retryLimit++;
            if (retryLimit > 100) {
              throw new System.IO.IOException("Failed to resolve the metadata in 100 attempts - contact IBM support");
            }
          }
        }
      }
    }

    /// <summary>
    /// Merges the fields of a new descriptor into an existing descriptor.
    /// </summary>
    /// <param name="newDesc"></param>
    /// <param name="existingDesc"></param>
    /// <returns>true if a new class definition was added, false if nothing is modified</returns>
    protected bool mergeNewDescriptorIntoExisting(XDFDescriptor newDesc, XDFDescriptor existingDesc) {
      // As an optimization, for each of the new fields, see if we have a pre-existing field.
      List<XDFField> missingFields = new List<XDFField>();
      // Maps an id in the existing descriptor to the new field that has the same name but a
      // different id.
      Dictionary<int, XDFField> fieldIdMapping = new Dictionary<int, XDFField>();
      // Field indexes start at 1 and stop below getNumFields, so getNumFields is one more than the
      // highest index. Empty slots are null and are skipped. The lookup passes the field along
      // with its name.
      for (int i = 1; i < newDesc.getNumFields(); i++) {
        XDFField tempField = newDesc.getField(i);

        if (tempField != null) {
          String newName = tempField.Name;
          XDFField exstField = existingDesc.getFieldByName(newName, tempField);
          if (exstField == null) {
            missingFields.Add(tempField);
          } else {
            if (tempField.FieldId != exstField.FieldId) {
              // put this in a map, then iterate through the map
              fieldIdMapping[exstField.getFieldId()] = tempField;
            }
          }
        }
      }

      // We need to reassign the fields first
      if (fieldIdMapping.Count > 0) {
        // Moves each matched new field to the index the existing descriptor uses, so both
        // descriptors agree on ids for shared names before any new field is added.
        foreach (int key in fieldIdMapping.Keys) {
          XDFField firstField = fieldIdMapping[key];
          if (firstField != null) {
            newDesc.reAssignFieldToIndex(firstField, key);
          }
        }
      }

      if (missingFields.Count == 0)
        return false;
      else {
        // New fields are appended after the existing ones. Example: existing fields at 1 to 3 make
        // getNumFields 4, so the first missing field goes to index 4 in both descriptors and the
        // next one to 5.
        int tempFieldId = existingDesc.getNumFields();

        foreach (XDFField tempField in missingFields) {
          // Checked again because an earlier pass of this loop may already have added a field with
          // the same name to the existing descriptor.
          if (null == existingDesc.getFieldByName(tempField.Name, tempField)) {
            newDesc.reAssignFieldToIndex(tempField, tempFieldId);
            existingDesc.addField(tempFieldId, tempField);
            tempFieldId++;
          }
        }
        // True once any field was found missing; the caller then writes the existing descriptor
        // back to the grid map.
        return true;
      }

    }

    /// <summary>
    /// Finalizes the new descriptors in list order. A field that points at a descriptor later in
    /// the list stays pending until that descriptor has a serializer and updateSerializers runs.
    /// </summary>
    protected void finalizeDescriptors(DescriptorGenerationContext classGenContext) {
      List<XDFDescriptor> descList = classGenContext.getNewDescriptors();
      foreach (XDFDescriptor desc in descList) {
        finalizeDescriptor(classGenContext, desc);
      }

    }

    /// <summary>
    /// Builds a serializer for each field and queues fields that got none, then finalizes the
    /// descriptor and gives it a serializer of its own. updateSerializers runs last so that queued
    /// fields, including fields from descriptors finalized earlier, can pick up serializers that
    /// now exist.
    /// </summary>
    protected void finalizeDescriptor(DescriptorGenerationContext classGenContext, XDFDescriptor desc) {
      for (int i = 1; i < desc.getNumFields(); i++) {
        XDFField field = desc.getField(i);
        if (field != null) {
          field.Serializer = createFieldSerializer(classGenContext, field);
          // The Contains check keeps each field in the queue at most once.
          if(field.Serializer == null && !fieldsNeedingSerializerUpdates.Contains(field))
            fieldsNeedingSerializerUpdates.Add(field);
        }
      }

      desc.finalizeDescriptor(classGenContext, this);
      createSerializer(desc);

      updateSerializers(classGenContext);    

    }

    /// <summary>
    /// This should only be called during/after XDF generation has been completed.  
    /// </summary>
    /// <param name="xdfDesc">the descriptor that receives the serializer</param>
    private void createSerializer(XDFDescriptor xdfDesc) {
      // The proto type id selects the serializer. VECTOR shares ListSerializer with LIST, and
      // OBJECT gets a serializer built from the factory instead of the descriptor.
      TypeId type = xdfDesc.getProtoTypeId();
      XDFFieldSerializer serializer;
      switch (type) {
        case TypeId.ARRAY:
          serializer = new ArraySerializer(xdfDesc);
          break;
        case TypeId.ENUM:
          serializer = new EnumSerializer(xdfDesc);
          break;
        case TypeId.LIST:
          serializer = new ListSerializer(xdfDesc);
          break;
        case TypeId.ARRAYLIST:
          serializer = new ArrayListSerializer(xdfDesc);
          break;
        case TypeId.STACK:
          serializer = new StackSerializer(xdfDesc);
          break;
        case TypeId.VECTOR:
          serializer = new ListSerializer(xdfDesc);
          break;
        case TypeId.LINKEDLIST:
          serializer = new LinkedListSerializer(xdfDesc);
          break;
        case TypeId.HASHMAP:
          serializer = new DictionarySerializer(xdfDesc);
          break;
        case TypeId.HASHTABLE:
          serializer = new HashtableSerializer(xdfDesc);
          break;
        case TypeId.HASHSET:
          serializer = new HashSetSerializer(xdfDesc);
          break;
        case TypeId.LIST_INTERFACE:
          serializer = new CheckTypeListInterfaceSerializer(xdfDesc);
          break;
        case TypeId.OBJECT:
          serializer = new ObjectSerializer(this);
          break;
        default:
          // Any other type is written with .NET binary serialization when the descriptor asks for
          // native or .NET serialization; otherwise its fields are written one by one. A type that
          // is not sealed can have subclasses, so its serializer is wrapped in
          // CheckTypeSerializer. A null Type skips the wrap.
          if (xdfDesc.SerializationFormat == SerializationFormat.FORMAT_CSHARP_NATIVE || xdfDesc.useDotNetSerialization()) {
            serializer = new GenericBinarySerializer(xdfDesc);
          } else {
            serializer = new GenericClassSerializer(xdfDesc);
            if ( xdfDesc.Type != null && !xdfDesc.Type.IsSealed) 
                serializer = new CheckTypeSerializer(xdfDesc, serializer);
          }
          break;

      }
      xdfDesc.Serializer = serializer;
    }

    /// <summary>
    /// Iterates over a copy because resolved fields are removed inside the loop, and modifying a
    /// List during its own enumeration throws InvalidOperationException. Each field still lacking a
    /// serializer looks up its target descriptor, by defined class or by key when it has no defined
    /// class. The lookup tries the cache first and then the context's new descriptors, and the
    /// field copies that descriptor's serializer.
    /// </summary>
    private void updateSerializers(DescriptorGenerationContext classGenContext) {             
      foreach (XDFField field in fieldsNeedingSerializerUpdates.ToArray()) {
        if (field != null && field.Serializer == null) {
          XDFDescriptor fieldDesc;
          if (field.DefinedClass != null) {
            fieldDesc = cache.getDescriptor(field.DefinedClass);
          } else {
            fieldDesc = cache.getDescriptorFromID(field.ClassKey);
          }
          if (fieldDesc == null) {
            if (field.DefinedClass != null) {
              fieldDesc = classGenContext.getGeneratedDescriptor(field.DefinedClass);
            } else {
              fieldDesc = classGenContext.getGeneratedDescriptor(field.ClassKey);
            }
          }
          if (fieldDesc != null)
            field.Serializer = fieldDesc.Serializer;
          // A field stays queued while its target descriptor has no serializer yet, so a later
          // call can finish it.
          if (field.Serializer != null)
            fieldsNeedingSerializerUpdates.Remove(field);
        }

      }
    }

    /// <summary>
    /// Fields whose serializer could not be built when their descriptor was finalized.
    /// updateSerializers drains this list, and generateDescriptor(Type) treats anything left in it
    /// as an error.
    /// </summary>
    private List<XDFField> fieldsNeedingSerializerUpdates = new List<XDFField>();

    /// <summary>
    /// Turns a descriptor into the proto stored in the grid's descriptor map. The descriptor's
    /// domain hash code must be set, since reading Value on an empty nullable throws
    /// InvalidOperationException.
    /// </summary>
    public XDFDescriptorProto generateProtoDescriptorFromDescriptor(XDFDescriptor xdfDesc) {
      XDFDescriptorProto.Builder xdfDescriptorProtoBuilder = XDFDescriptorProto.CreateBuilder();

      xdfDescriptorProtoBuilder.DescriptorId = xdfDesc.getClassKey().getTypeId(); ;
      xdfDescriptorProtoBuilder.DomainHashCode = xdfDesc.getClassKey().getDomainHashCode().Value;

      TypeId type = xdfDesc.getProtoTypeId();
      xdfDescriptorProtoBuilder.Type = type;

      // An array is described by its element type: the base type name, the number of dimensions
      // and the element's key. The element domain is written only when the element has one.
      if (type == TypeId.ARRAY) {
        xdfDescriptorProtoBuilder.ClassName = xdfDesc.getArrayBaseTypeName();
        xdfDescriptorProtoBuilder.NumArrayDimensions = xdfDesc.getNumArrayDimensions();
        xdfDescriptorProtoBuilder.ArrayElementDescriptorId = xdfDesc.getArrayBaseClassKey().getTypeId();
        if (xdfDesc.getArrayBaseClassKey().getDomainHashCode().HasValue) {
          xdfDescriptorProtoBuilder.ArrayElementDomainHashCode = xdfDesc.getArrayBaseClassKey().getDomainHashCode().Value;
        }
      } else {
        xdfDescriptorProtoBuilder.ClassName = xdfDesc.ClassName;
      }

      if (xdfDesc.ClassAlias != null) {
        xdfDescriptorProtoBuilder.ClassAlias = xdfDesc.ClassAlias;
      }
      if (xdfDesc.AssemblyName != null) {
        xdfDescriptorProtoBuilder.AssemblyQualifiedName = xdfDesc.AssemblyName;
      }
      xdfDescriptorProtoBuilder.SerializationFormat = xdfDesc.SerializationFormat;

      // Fields are written in index order starting at 1. A field whose conversion throws is logged
      // and left out, and the rest of the proto is still built.
      for (int fieldIndex = 1; fieldIndex < xdfDesc.getNumFields(); fieldIndex++) {
        try {
          XDFField field = xdfDesc.getField(fieldIndex);
          if (field != null) {
            XDFDescriptorFieldProto.Builder xdfDescriptorFieldProtoBuilder = XDFDescriptorFieldProto.CreateBuilder();
            xdfDescriptorFieldProtoBuilder.FieldId = field.FieldId;
            xdfDescriptorFieldProtoBuilder.DescriptorId = field.ClassKey.getTypeId();
            if (field.ClassKey.getDomainHashCode().HasValue) {
              xdfDescriptorFieldProtoBuilder.FieldDomainHashCode = field.ClassKey.getDomainHashCode().Value;
            }
            xdfDescriptorFieldProtoBuilder.Name = field.Name;
            if (field.FieldNameAlias != null) {
              xdfDescriptorFieldProtoBuilder.FieldNameAlias = field.FieldNameAlias;
            }
            if (field.OwningClassName != null) {
              xdfDescriptorFieldProtoBuilder.OwningClassName = field.OwningClassName;
            }
            if (field.getOwningClassAlias()!= null) {
              xdfDescriptorFieldProtoBuilder.OwningClassAlias = field.getOwningClassAlias();
            }
            xdfDescriptorProtoBuilder.AddFields(xdfDescriptorFieldProtoBuilder.Build());
          }
        } catch (Exception e) {
          logger.Error(new MessageKey("XDF_PROTO_DESCRIPTOR_ERROR_CWOBJ6346"), xdfDesc.ClassName, e.Message);
        }
      }

      return xdfDescriptorProtoBuilder.Build();

    }

    /// <summary>
    /// Mapping between the type Integer and the numeric type Id in each Serializer instance of an Integer
    /// 70 is the last id used in the Serializer class, so this will guarantee the typeId is in the valid range.
    /// </summary>
    /// <param name="typeId">integer value of the type</param>
    /// <returns>TypeId corresponding to typeId, otherwise returns TypeId.USER_TYPE</returns>
    private static TypeId getTypeIdFromClassId(int typeId) {
      // Ids below 70, negatives included, are cast straight to TypeId, and anything else becomes
      // USER_TYPE. Example: 5 gives (TypeId)5 and 300 gives USER_TYPE.
      TypeId rVal;
      if (typeId < USER_TYPE_VALUE)
        rVal = (TypeId)typeId;
      else
        rVal = TypeId.USER_TYPE;
      return rVal;
    }

    /// <summary>
    /// Picks a constructor by reflection in this order: one taking the descriptor, then one taking
    /// the factory, then a parameterless one. A serializer that needs a descriptor yields null when
    /// desc is null, which leaves the field queued by finalizeDescriptor. Any failure is logged at
    /// debug level and rethrown.
    /// </summary>
    public XDFFieldSerializer createSerializer(Type serializerClass, XDFDescriptor desc) {
      try {
        if (serializerClass.GetConstructor(new Type[] { typeof(XDFDescriptor) }) != null) {
          if (desc != null) {
            object[] args = { desc };
            return (XDFFieldSerializer)Activator.CreateInstance(serializerClass, args);
          } else {
            return null;
          }
        } else {
          if (serializerClass.GetConstructor(new Type[] { typeof(SerializerFactory) }) != null) {
            object[] args = { this };
            return (XDFFieldSerializer)Activator.CreateInstance(serializerClass, args);
          } else {
            return (XDFFieldSerializer)Activator.CreateInstance(serializerClass);
          }
        }
      } catch (Exception e) {
        logger.Debug("A 'New' Constructor(parameter) type has been added for serializerClass: " + serializerClass);
        throw e;
      }
    }

    /// <summary>
    /// This will create a serializerField.  For fields with a value defined it will be a typed serializer.
    /// For other fields it will be a generic serializer. This happens most often for lists, since type information
    /// is stored as with the field, rather than as a value.
    /// </summary>
    /// <param name="xdfField"></param>
    /// <returns></returns>
    public XDFFieldSerializer createFieldSerializer(DescriptorGenerationContext descGenCtx, XDFField xdfField) {
      // Takes one of two paths. For a field with a local target, the serializer type comes from
      // the built-in type map for the field's .NET type. Otherwise, a key without a domain is a
      // built-in and is looked up by id. If that finds nothing, the context's generated descriptor
      // supplies the serializer, which is built here when it is missing. When that descriptor
      // already has a serializer, null is returned and the field is queued for updateSerializers
      // to fill in.
      logger.Entry("SerializerFactory.createFieldSerializer {0}", xdfField);
      Type serializerType = null;
      XDFFieldSerializer serializer = null;

      XDFDescriptorKey key = xdfField.ClassKey;
      XDFDescriptor desc = null;
      if (xdfField.hasLocalTarget()) {
        Type fieldType = xdfField.DefinedClass;
        // Fetched so that a serializer type whose constructor takes a descriptor can be given one
        // below; it can be null.
        desc = descGenCtx.getGeneratedDescriptor(key);

        // all fields, including non-serializable fields (and their superclasses) should be serialized as objects.
        XDFType.typeMap tm = XDFType.getTypeMap(fieldType);
        if (tm != null) {
          serializerType = tm.serializerType;
        } 
      }
      else {
        if (key != null) {
          if (!key.getDomainHashCode().HasValue) {
            serializerType = getSerializerClassForTypeId(key.getTypeId());
          }
        }
        if (serializerType == null && key != null) {
          desc = descGenCtx.getGeneratedDescriptor(key);
          if (desc != null && desc.Serializer == null) {
            createSerializer(desc);
            serializer = desc.Serializer;
          }
          
        }
      }

      if (serializerType != null) {
        serializer = createSerializer(serializerType, desc);
      }
      logger.Exit("SerializerFactory.createFieldSerializer {0}", serializer);
      return serializer; 
    }

    /// <summary>
    /// This will create the default set of Types that is normally consider "built-in" to the ObjectGrid
    /// </summary>
    private static void createDefaultTypes(SerializerFactory factory, DescriptorCache cache) {
      // Registers the built-ins under fixed keys without consulting the grid and marks each one as
      // already registered with the global map. Simple types get a descriptor straight from the
      // type map. Complex types are generated through the context, rekeyed to their fixed key and
      // finalized. Any failure in the complex pass becomes an XDFError, so construction fails.
      DescriptorGenerationContext ctx = new DescriptorGenerationContext(factory, cache);
      foreach (XDFType.typeMap tp in XDFType.typeMapArray) {
        // createXDFDescriptorKey normalizes the domain 0 passed here: built-in ids below 70 end up
        // with no domain, and reserved-range ids keep 0.
        XDFDescriptorKey key = createXDFDescriptorKey(tp.typeID, 0);
        XDFDescriptor desc = new XDFDescriptor(ctx, factory, key, tp.classType, tp.serializerType,true);
        desc.registeredWithGlobalMap = true;
        cache.addDescriptor(desc.ClassName, desc);
      }
      try {
        foreach (XDFType.BuiltinComplexType nameClassIDPair in XDFType.complexTypeMapArray) {
          XDFDescriptor desc = ctx.getDescriptor(nameClassIDPair.classType);
          // The fixed key from the complex type table replaces the generated key before the
          // descriptor is finalized and cached.
          desc.updateClassKey(nameClassIDPair.classKey);
          factory.finalizeDescriptor(ctx, desc);
          desc.registeredWithGlobalMap = true;
          cache.addDescriptor(desc.ClassName, desc);
        }
      } catch (Exception e) {
        logger.Debug("Error creating default types in the SerializerFactory " + e.StackTrace);
        throw new XDFError("Error creating default types in the SerializerFactory.  Exception:" + e.Message);
      }
    }

    /// <summary>
    /// Linear search of the built-in type map. The first entry with a matching id wins, and null
    /// means the id is not a built-in.
    /// </summary>
    public Type getSerializerClassForTypeId(int typeId) {
      foreach (XDFType.typeMap entry in XDFType.typeMapArray) {
        if (entry.typeID == typeId) {
          return entry.serializerType;
        }
      }
      return null;
    }

    /// <summary>
    /// Requires objectGrid to be set and to be an ObjectGridExtensions; addClassToGlobalMap closes
    /// the session it gets here in its finally block.
    /// </summary>
    public Session getInternalSession() {

      ObjectGridExtensions og = (ObjectGridExtensions)objectGrid;
      return og.getInternalSession();

    }

    /// <summary>
    /// Publishes one descriptor's proto bytes to the grid descriptor map under its class key,
    /// synchronized on the instance. If no entry exists it inserts one; if an entry exists, or the
    /// insert hits a duplicate key, it compares bytes. Equal bytes need nothing. Different bytes
    /// are overwritten only when the descriptor was built from exactly the stored bytes; otherwise
    /// XDFMetadataConflictException tells the caller to rebuild and retry.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    private void addClassToGlobalMap(XDFDescriptor xdfDesc) {
      logger.Entry("addClassToGlobalMap", xdfDesc);
      bool getNewData = false;
      Session session = null;
      try {
        session = getInternalSession();
        // Read committed for the first read, so only metadata that another client has committed is
        // considered.
        session.setTransactionIsolation(SessionConstants.TRANSACTION_READ_COMMITTED);
        ObjectMap metadataMap = session.getMap(Constants.XDF_DESCRIPTOR_CACHE_MAP);

        XDFDescriptorProto proto = generateProtoDescriptorFromDescriptor(xdfDesc);
        byte[] protoBytes = proto.ToByteArray();
        XDFDescriptorKey key = xdfDesc.getClassKey();

        byte[] existingMetadata = (byte[]) metadataMap.get<byte>(key);
        if (existingMetadata == null) {
          logger.Debug("Before starting transaction to insert new metadata");
          try {
            // On success getNewData stays false, so the comparison below is skipped and the
            // descriptor is marked registered.
            metadataMap.insert(key, protoBytes);
            // if this succeeds, we are done
          } catch (TransactionException tx) {
            bool keyExists = false;
            Exception ex = tx;
            // Walks the chain of inner exceptions to find the cause. A duplicate key means another
            // client inserted first, and a lock timeout is turned into a conflict.
            while (ex.InnerException != null) {
              ex = ex.InnerException;
              // unwrap exception from ObjectGrid
              if (ex is DuplicateKeyException) {
                keyExists = true;
                break;
              } else if (ex is LockTimeoutException) {
                // A lock timeout may be seen instead of a DuplicateKeyException when we attempt
                // to do an insert here. This should just throw the usual Conflict exception to trigger generating the metadata again.
                logger.Debug("Insert encountered a lock timeout - will regenerate metadata and retry update");
                throw new XDFMetadataConflictException("Timeout"); 
              } 
            }
            if (keyExists) {
              logger.Debug("A DuplicateKeyException was returned on the insert - need to verify current metadata");
              // we want to ensure we are using the most recently committed data, since in general the metadata
              // is only set once and a simple "get" is sufficient.  We want to verify here though that we really
              // need to do an update.
              session.setTransactionIsolation(SessionConstants.TRANSACTION_READ_UNCOMMITTED); // I really want latest, not commited
              existingMetadata = (byte[]) metadataMap.get<byte[]>(key);
              logger.Debug("Re-fetched metadata from the ID_MAP");
              getNewData = true;
            } else {
              // Rethrown here but caught by the general handler below, which only logs it at debug
              // level. The descriptor is then not marked registered and no conflict retry happens.
              throw;
            }
          }
        } else {
          getNewData = true;
          logger.Debug("Metadata exists for this key - will check whether an update is required");
        }

        // this will be run for the case where we did an explicit check for existingMetadata, and also when
        // we encountered a DuplicateKeyException on insert
        if (getNewData) {
          try {
            // Equality of the serialized proto bytes decides whether local and stored metadata
            // match; no field-by-field comparison is made.
            if (arrayEquals(existingMetadata, protoBytes)) {
              logger.Debug("Local metadata matches existing metadata in grid for " + xdfDesc.ClassName);
            } else {
              bool conflict = true;

              // An update is allowed only when the stored bytes still equal what this descriptor
              // was built from. The row is then locked with getForUpdate and compared once more,
              // so a change made between the read and the lock still ends as a conflict instead of
              // an overwrite.
              if (xdfDesc.getProtoBytes() != null && arrayEquals(xdfDesc.getProtoBytes(), existingMetadata)) {
                logger.Debug("Previously retrieved metadata matches the current metadata - update is safe to perform");
                session.setTransactionIsolation(SessionConstants.TRANSACTION_READ_COMMITTED);
                existingMetadata = (byte[]) metadataMap.getForUpdate<byte[]>(key);
                logger.Debug("Successfully locked record with getForUpdate() ");
                if (arrayEquals(xdfDesc.getProtoBytes(), existingMetadata)) {
                  logger.Debug("Before update statement");
                  metadataMap.update(key, protoBytes);
                  conflict = false;
                  logger.Debug("Update was successful - perform commit ");
                } else {
                  logger.Debug("Record was changed before getForUpdate - need to regenerate our local version of the metadata");
                }
                // we need to commit or rollback prior to exiting the method
                session.commit();
              }

              // Reached when the descriptor was not built from the stored bytes, or when those
              // bytes changed before the lock; either way the caller regenerates from the latest
              // metadata.
              if (conflict) {
                // we need to ensure our metadata is regenerated
                logger.Debug("Local metadata does not matches existing metadata, and we did not have the most recent data when generating the local descriptor for " +
                    xdfDesc.ClassName + ";" + key.ToString() + ". Throwing XDFMetadataConflictException to trigger regeneration of the local descriptor.");

                throw new XDFMetadataConflictException("");
              }
            }
          } finally {
            // for the non-conflict cases we should commit, for the conflict cases we should rollback
            if (session.isTransactionActive()) {
              // A transaction still active here was not committed above, for example after a
              // conflict, so it is rolled back before the exception leaves.
              logger.Debug("Need to perform a rollback in the finally clause due to an error");
              session.rollback();
            }
          }
        }
        // Reached after a successful insert, after matching bytes or after a successful update.
        xdfDesc.registeredWithGlobalMap = true;
      } catch (XDFMetadataConflictException) {
        // This clause must come before the general catch. C# uses the first matching clause, and
        // without this one the conflict would be swallowed and the retry loop in
        // addDescriptorsToGlobalContext would never run.
        throw;
      } catch (Exception ex) {
        if (logger.IsDebugEnabled) {
          logger.Debug<string>(new NLog.LogMessageGenerator(() => "addClassToGlobalMap Exception {0}"), ex.ToString());
        }
      }
      finally {
        // Rolls back whatever is still open and always closes the session; a failed rollback is
        // only logged so that close still runs.
        if (session != null && session.isTransactionActive()) {
          try {
            session.rollback();
          }
          catch (Exception e) {
            logger.Debug("Transaction was not normally completed - rollback failed." + e.Message);
          }
        }
        if (session != null) {
          session.close();
        }
      }
      logger.Exit("addClassToGlobalMap");
    }

    /// <summary>
    /// Compares lengths first and then element by element; two empty arrays compare equal.
    /// </summary>
    private static bool arrayEquals(byte[] val1, byte[] val2) {
      if (val1.Length == val2.Length) {
        for (int i = 0; i < val1.Length; i++) {
          if (val1[i] != val2[i])
            return false;
        }
        return true;
      } else {
        return false;
      }
    }

    /// <summary>
    /// Asks the grid class-definition map for the id of a class definition, retrying the read once.
    /// A null answer becomes a GridException. That and every other failure is logged with the class
    /// alias and rethrown, and with no grid set the method fails at once.
    /// </summary>
    private XDFDescriptorKey getClassIdFromGlobalMap(XDFClassDefinitionKey key) {
      logger.Entry("getClassIdFromGlobalMap", key.classAliasName);
      XDFDescriptorKey descKey = null;

      if (objectGrid != null) {

        Session session = null;
        try {

          session = getInternalSession();

          ObjectMapExtensions localMap = (ObjectMapExtensions)session.getMap(Constants.XDF_CLASS_DEFINITION_CACHE_MAP);
          descKey = (XDFDescriptorKey)localMap.getWithSingleRetry<XDFDescriptorKey>(key);
          if(descKey == null) {
            throw new GridException("Loader did not generate an ID for " + key.classAliasName);
          }
        } catch (Exception e) {
          string errMsg = Messages.getMsg("GET_CLASS_ID_FROM_GLOBAL_MAP_EXCEPTION_CWOBJ6320", key.classAliasName);
          logger.Error(errMsg);
          if (logger.IsDebugEnabled) {
            logger.Debug(e.StackTrace);
          }
          throw;
        }
      } else {
        string errMsg = Messages.getMsg("OBJECTGRID_NULL_COULD_NOT_LOOKUP_CLASS_NAME_CWOBJ6323", key.classAliasName);
        logger.Error(errMsg);
        throw new GridException(errMsg);
      }
      logger.Exit("getClassIdFromGlobalMap" + (descKey != null ? descKey.ToString() : "No key generated"));
      return descKey;
    }

    /// <summary>
    /// Keeps an existing grid and fills one in only when none was given. From here on, generation
    /// of local types uses the grid maps instead of the local counter.
    /// </summary>
    public void activateXDFCache(ObjectGrid og) {
      logger.Debug("activateXDFCache - the XDF global cache is now enabled");
      if (objectGrid == null) {
        objectGrid = og;
      }
      globalCacheOnline = true;
    }

    /// <summary>
    /// Locks on the cache object itself, drops the user-defined descriptors and resets the local
    /// counter to 71 so local ids start over.
    /// </summary>
    public void clearLocalXDFCache() {
      lock (cache) {
        logger.Entry("clearLocalXDFCache");
        cache.removeAllUserDefinedTypes();
        nextClassNoGlobalCacheId = 71;
        logger.Exit("clearLocalXDFCache");
      }
    }

    public DescriptorCache getLocalXDFCache() {
      return cache;
    }

    public void dumpCacheForDebug(StringBuilder buf) {
      cache.dumpCacheForDebug(buf);
    }

    /// <summary>
    /// Returns the id the next local assignment would use without advancing the counter. It only
    /// applies while ids come from the local counter, which is why it throws IOException once the
    /// global cache is on.
    /// </summary>
    protected int nextTypeToBeAssignedWithoutGlobalCache() {
      if (globalCacheOnline) {
        throw new System.IO.IOException("Do not call this method when using the global cache!");
      }
      return nextClassNoGlobalCacheId;
    }

    /// <summary>
    /// For a given typeId, did the original object (the one that was serialized at the remote end) have
    /// a domain involved in creating their class Id. For built-ins (Ints, Strings) and the well-known ranges
    /// (collections, etc.), domains are not involved with their TypeId.
    /// </summary>
    /// <param name="typeId">a valid type Id</param>
    /// <returns>true if the provided typeId was created using a domain</returns>
    public static bool typeHasDomainHashCode(int typeId) {
      // Ids from 70 up count as built with a domain. Example: 69 gives false, and 70 or above
      // gives true.
      return typeId >= USER_TYPE_VALUE;
    }
    public ObjectGrid getMetadataObjectGrid() {
      return objectGrid;
    }

    // this does one of two things
    // - when we are normalizing a matching class ID, created by the client - the name and its representation in the normalized TypeID table will match exactly,
    //   so the result will be the same.  This is the most common scenario.
    // - when we normalize a descriptor created in Java on the server for an unrecognized, but serialized, object, we will map it to .NET C# name.
    public static String getNormalizedTypeName(XDFDescriptorKey classKey, String className) {
      // If the built-in type map has an entry for the key's id, the result is the name of the
      // TypeId member with that entry's id. For ids absent from the map, className is returned as
      // passed in.
      XDFType.typeMap typeEntry = XDFType.getTypeMap(classKey.getTypeId());
      if (typeEntry != null) {
        TypeId tid = (TypeId) typeEntry.typeID;
        return System.Enum.GetName(tid.GetType(), tid);
      } else {
        if (className.EndsWith("[]")) {
          int index = className.IndexOf("[]");
          String baseType = className.Substring(0, index);
          XDFType.typeMap mp = XDFType.getTypeFromName(baseType);
          int numArray = (className.Length - index) / 2; // remaining part of the string should contain [] sets
          if (mp != null) {
            int baseId = mp.typeID;
            String baseTypeName = "[";
            for (int i = 1; i < numArray; i++) {
              baseTypeName += "[";
            }
            baseTypeName += mp.typeName;
          }
        }
      }
      return className;
    }

    /// <summary>
    /// Debug aid that lists each loaded assembly not named as System, Microsoft, mscorlib or
    /// VsWebSite, together with its class names. GetTypes can throw ReflectionTypeLoadException,
    /// which is not caught here.
    /// </summary>
    private static void logLoadedClasses(System.Reflection.Assembly[] loadedAssemblies) {
      System.Text.StringBuilder buf = new System.Text.StringBuilder();

      foreach (System.Reflection.Assembly assembly in loadedAssemblies) {
        if (!assembly.GetName().Name.StartsWith("System.") && !assembly.GetName().Name.StartsWith("Microsoft.") &&
            !assembly.GetName().Name.Equals("System") && !assembly.GetName().Name.StartsWith("VsWebSite.") && !assembly.GetName().Name.Equals("mscorlib")) {
          buf.Append("[Assemblies loaded:" + assembly.GetName().Name + " ==> Classes: ");
          System.Type[] classesInAssemblies = assembly.GetTypes();

          foreach (System.Type type in classesInAssemblies) {
            if (type.IsClass) {
              buf.Append(type.Name + ";");
            }
          }
          buf.AppendLine("]");
        }
      }
      logger.Debug(buf);
    }

    /// <summary>
    /// Searches in this order: the user descriptors in the cache by alias, where the last match
    /// wins because the loop does not stop early; then the cache's alias index; then a reflection
    /// scan of loaded assemblies for a ClassAliasAttribute. A descriptor found in the cache is
    /// resolved through its class name.
    /// </summary>
    public System.Type resolveClassByAlias(String classAlias, System.Type parentClass) {
      XDFDescriptor xdfDesc = null;
      List<XDFDescriptor> desList = cache.getAllUserDescriptorsForDebug();

      foreach (XDFDescriptor desc in desList) {
        if (desc.ClassAlias.Equals(classAlias)) {
          xdfDesc = desc;
        }
      }
      // first step, look in the cache for the class Alias value
      if (xdfDesc == null) {
        xdfDesc = cache.getDescriptorByClassAlias(classAlias);
      }
      if (xdfDesc == null) {
        return findClassByClassAlias(classAlias);
      }
      // we came from Java, use this to figure out the class name
      return resolveClassByName(xdfDesc.ClassName, parentClass);
    }

    /// <summary>
    /// Scans every type of every loaded assembly and returns the first one whose own, not
    /// inherited, first ClassAliasAttribute carries the alias; returns null when none does.
    /// </summary>
    private System.Type findClassByClassAlias(String classAliasName) {
      System.Reflection.Assembly[] assemblyArray = System.AppDomain.CurrentDomain.GetAssemblies();
      if (logger.IsDebugEnabled) {
        logLoadedClasses(assemblyArray);
      }
      foreach (System.Reflection.Assembly assembly in assemblyArray) {
        System.Type[] classArray = assembly.GetTypes();
        foreach (System.Type classInAssembly in classArray) {
          ClassAliasAttribute[] attributes = (ClassAliasAttribute[])classInAssembly.GetCustomAttributes(typeof(ClassAliasAttribute), false);
          if (attributes.Length > 0 && classAliasName.Equals(attributes[0].Alias)) {
            return classInAssembly;
          }
        }
      }
      return null;
    }

    /// <summary>
    /// Tries Type.GetType first and ignores any exception, then probes every loaded assembly with a
    /// case-insensitive name lookup. A single match is used directly; with several, one from
    /// parentClazz's assembly wins when present. If nothing is found and the name contains '$', it
    /// is rewritten with '+', the separator .NET uses in nested type names, and the search runs
    /// once more; for example "Outer$Inner" becomes "Outer+Inner".
    /// </summary>
    public System.Type resolveClassByName(String className, System.Type parentClazz) {
      bool runForAssemblies = true;
      System.Type foundClass = null;
      while (runForAssemblies && foundClass == null) {
        runForAssemblies = false;
        try {
          foundClass = System.Type.GetType(className);
        }
        catch (Exception) {

        }
        if (foundClass == null) {
          List<System.Type> foundClasses = new List<System.Type>();
          try {
            System.Reflection.Assembly[] loadedAssemblies = System.AppDomain.CurrentDomain.GetAssemblies();
            if (logger.IsDebugEnabled) {
              logLoadedClasses(loadedAssemblies);
            }
            for (int i = 0; i < loadedAssemblies.Length; i++) {
              System.Reflection.Assembly assembly = loadedAssemblies[i];
              foundClass = assembly.GetType(className, false, true);
              if (foundClass != null) {
                foundClasses.Add(foundClass);
              }
            }
          }
          catch (System.Reflection.ReflectionTypeLoadException rle) {
            // Loader failures are logged one message per line at debug level and the exception is
            // rethrown, so the lookup fails instead of returning partial results.
            if (logger.IsDebugEnabled) {
              StringBuilder builder = new StringBuilder();
              foreach (Exception loaderException in rle.LoaderExceptions) {
                builder.AppendLine(loaderException.Message);
              }
              logger.Debug("Loader Exceptions: " + builder.ToString());
            }
            throw;
          }

          if (foundClasses.Count == 1) {
            // Good, we found the class
            foundClass = foundClasses[0];
          }
          else if (foundClasses.Count > 1) {
            // multiple matches - try to infer from parent type
            if (parentClazz != null) {
              foreach (Type aClazz in foundClasses) {
                if (aClazz.Assembly.Equals(parentClazz.Assembly)) {
                  foundClass = aClazz;
                  break;
                }
              }
            }
            // just go with the first - we may still get lucky...
            if (foundClass == null) {
              foundClass = (Type)foundClasses[0];
            }
          }
          if ((foundClass == null) && (className.Contains("$"))) {
            className = className.Replace("$", "+");
            runForAssemblies = true;
          }
        }
      }
      return foundClass;
    }

    #region static serializer instances
    /// <summary>
    /// Each call returns a new standalone serializer; this method uses no state of the factory.
    /// </summary>
    public static StandaloneXDFSerializer createStandaloneXDFSerializer() {
      return new StandaloneXDFSerializerImpl();
    }

    /// <summary>
    /// Fills all fourteen static tables. Both constructors call it, so every new factory replaces
    /// the entries with new instances.
    /// </summary>
    private static void initBuiltInSerializers() {
      initSByteSerializers();
      initByteSerializers();
      initInt16Serializers();
      initUInt16Serializers();
      initInt32Serializers();
      initInt64Serializers();
      initUInt32Serializers();
      initUInt64Serializers();
      initInt16ArraySerializers();
      initInt32ArraySerializers();
      initInt64ArraySerializers();
      initUInt16ArraySerializers();
      initUInt32ArraySerializers();
      initUInt64ArraySerializers();
    }

    /// <summary>
    /// Each init method fills three slots of its table. In this one, the INT16 array and INT array
    /// slots share ShortArraySerializer, and the UINT16 array slot gets its own deserializer.
    /// </summary>
    private static void initInt16ArraySerializers() {
      int16ArraySerializers[(int)TypeId.INT16_VALUE_ARRAY] = new ShortArraySerializer();
      int16ArraySerializers[(int)TypeId.UINT16_VALUE_ARRAY] = new UVarint16ArraytoInt16ArrayDeserializer();
      int16ArraySerializers[(int)TypeId.INT_VALUE_ARRAY] = new ShortArraySerializer();
    }

    private static void initInt32ArraySerializers() {
      int32ArraySerializers[(int)TypeId.INT_VALUE_ARRAY] = new IntegerArraySerializer();
      int32ArraySerializers[(int)TypeId.UINT_VALUE_ARRAY] = new UVarint32ArrayToInt32ArrayDeserializer();
      int32ArraySerializers[(int)TypeId.INT_INT_VALUE_ARRAY] = new IntegerArraySerializer();
    }
    private static void initInt64ArraySerializers() {
      int64ArraySerializers[(int)TypeId.INT_INT_VALUE_ARRAY] = new LongArraySerializer();
      int64ArraySerializers[(int)TypeId.UINT_UINT_VALUE_ARRAY] = new UVarint64ArrayToInt64ArrayDeserializer();
      int64ArraySerializers[(int)TypeId.INT_VALUE_ARRAY] = new LongArraySerializer();
    }
    private static void initUInt16ArraySerializers() {
      uint16ArraySerializers[(int)TypeId.UINT16_VALUE_ARRAY] = new UInt16ArraySerializer();
      uint16ArraySerializers[(int)TypeId.INT16_VALUE_ARRAY] = new UInt16ArraySerializer();
      uint16ArraySerializers[(int)TypeId.INT_VALUE_ARRAY] = new UInt16ArraySerializer();
    }
    private static void initUInt32ArraySerializers() {
      // typeid in byte array, with an one-for-one Deserializer
      uint32ArraySerializers[(int)TypeId.UINT_VALUE_ARRAY] = new UInt32ArraySerializer();
      uint32ArraySerializers[(int)TypeId.INT_VALUE_ARRAY] = new UInt32ArraySerializer();
      uint32ArraySerializers[(int)TypeId.INT_INT_VALUE_ARRAY] = new UInt32ArraySerializer();
    }

    private static void initUInt64ArraySerializers() {
      uint64ArraySerializers[(int)TypeId.UINT_UINT_VALUE_ARRAY] = new UInt64ArraySerializer();
      uint64ArraySerializers[(int)TypeId.INT_INT_VALUE_ARRAY] = new UInt64ArraySerializer();
      uint64ArraySerializers[(int)TypeId.INT_VALUE_ARRAY] = new UInt64ArraySerializer();
    }

    /// <summary>
    /// The signed and unsigned byte slots share one serializer and the INT slot uses
    /// Varint32ToAnyDeserializer; the byte table below has the same layout.
    /// </summary>
    private static void initSByteSerializers() {
      sbyteSerializers[(int)TypeId.SBYTE] = new SByteSerializer();
      sbyteSerializers[(int)TypeId.BYTE] = new SByteSerializer();
      sbyteSerializers[(int)TypeId.INT] = new Varint32ToAnyDeserializer();
    }

    private static void initByteSerializers() {
      byteSerializers[(int)TypeId.BYTE] = new ByteSerializer();
      byteSerializers[(int)TypeId.SBYTE] = new ByteSerializer();
      byteSerializers[(int)TypeId.INT] = new Varint32ToAnyDeserializer();
    }

    private static void initInt16Serializers() {
      int16Serializers[(int)TypeId.INT16] = new ShortSerializer();
      int16Serializers[(int)TypeId.USHORT] = new UVarint16ToInt16Deserializer();
      int16Serializers[(int)TypeId.INT] = new ShortSerializer();
    }
    private static void initUInt16Serializers() {
      uint16Serializers[(int)TypeId.USHORT] = new UVarint16Serializer();
      uint16Serializers[(int)TypeId.INT16] = new UVarint16Serializer();
      uint16Serializers[(int)TypeId.INT] = new UVarint16Serializer();
    }

    /// <summary>
    /// The INT and LONG slots share IntegerSerializer, and the UINT slot gets
    /// UVarint32ToInt32Deserializer.
    /// </summary>
    private static void initInt32Serializers() {
      int32Serializers[(int)TypeId.INT] = new IntegerSerializer();
      int32Serializers[(int)TypeId.UINT] = new UVarint32ToInt32Deserializer();
      int32Serializers[(int)TypeId.LONG] = new IntegerSerializer();

    }
    private static void initUInt32Serializers() {
      uint32Serializers[(int)TypeId.UINT] = new UVarint32Serializer();
      uint32Serializers[(int)TypeId.INT] = new UVarint32Serializer();
      uint32Serializers[(int)TypeId.LONG] = new UVarint32Serializer();
    }
    private static void initInt64Serializers() {
      int64Serializers[(int)TypeId.LONG] = new LongSerializer();
      int64Serializers[(int)TypeId.ULONG] = new UVarint64ToInt64Deserializer();
      int64Serializers[(int)TypeId.INT] = new LongSerializer();
    }

    private static void initUInt64Serializers() {
      uint64Serializers[(int)TypeId.ULONG] = new UVarint64Serializer();
      uint64Serializers[(int)TypeId.LONG] = new UVarint64Serializer();
      uint64Serializers[(int)TypeId.INT] = new UVarint64Serializer();
    }

    /// <summary>
    /// Chooses a table by the key's type id alone and ignores its domain; pairs such as INT and
    /// INT32 or SHORT and INT16 map to the same table. Example: a key with id TypeId.UINT returns
    /// uint32Serializers. Ids not listed, including every user type, return null.
    /// </summary>
    public XDFFieldSerializer[] getDeserializers(XDFDescriptorKey typeLookup) {
      int type = typeLookup.getTypeId();
      if (type == (int)TypeId.INT || type == (int)TypeId.INT32)
        return int32Serializers;
      else if (type == (int)TypeId.INT16 || type == (int)TypeId.SHORT)
        return int16Serializers;
      else if (type == (int)TypeId.LONG || type == (Int32)TypeId.INT64)
        return int64Serializers;
      else if (type == (int)TypeId.USHORT || type == (Int32)TypeId.UINT16)
        return uint16Serializers;
      else if (type == (int)TypeId.UINT || type == (Int32)TypeId.UINT32)
        return uint32Serializers;
      else if (type == (int)TypeId.ULONG || type == (Int32)TypeId.UINT64)
        return uint64Serializers;
      else if (type == (int)TypeId.SBYTE)
        return sbyteSerializers;
      else if (type == (int)TypeId.BYTE)
        return byteSerializers;
      else if (type == (int)TypeId.INT16_VALUE_ARRAY)
        return int16ArraySerializers;
      else if (type == (int)TypeId.INT_VALUE_ARRAY)
        return int32ArraySerializers;
      else if (type == (int)TypeId.INT_INT_VALUE_ARRAY)
        return int64ArraySerializers;
      else if (type == (int)TypeId.UINT16_VALUE_ARRAY)
        return uint16ArraySerializers;
      else if (type == (int)TypeId.UINT_VALUE_ARRAY)
        return uint32ArraySerializers;
      else if (type == (int)TypeId.UINT_UINT_VALUE_ARRAY)
        return uint64ArraySerializers;
      else
        return null;
    }
    #endregion

    /// <summary>
    /// Dumps the FFDC data with the XDFCache information to track XDF issue problems.
    /// </summary>
    public string getFFDCDumpData() {
      // Builds diagnostic text for every user descriptor: its ToString, then its proto bytes after
      // DEBUG_TOKEN, taken from the stored bytes or regenerated from the descriptor. A
      // regeneration failure is written into the text instead of being thrown, so one bad
      // descriptor does not stop the dump.
      StringBuilder fBuffer = new StringBuilder();
      // build cache data
      List<XDFDescriptor> desList = cache.getAllUserDescriptorsForDebug();

      foreach (XDFDescriptor desc in desList) {
        fBuffer.Append(desc.ToString()).Append(NEWLINE);
        if (desc.getProtoBytes() != null) {
          fBuffer.Append(DEBUG_TOKEN).Append(ByteArray.ToString(desc.getProtoBytes())).Append(NEWLINE);
        } else {
          try {
            XDFDescriptorProto protoFromDesc = generateProtoDescriptorFromDescriptor(desc);
            fBuffer.Append(DEBUG_TOKEN).Append(ByteArray.ToString(protoFromDesc.ToByteArray())).Append(NEWLINE);
          } catch (Exception ex) {
            fBuffer.Append("Exception occurred while attempting to build proto for descriptor ").Append(desc.ClassName).Append(" ").Append(ex.Message).Append(NEWLINE);
          }
        }
      }
      return fBuffer.ToString();

    }
  }
}
