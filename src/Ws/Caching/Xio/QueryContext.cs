using System;
using System.Collections.Generic;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Xio;
using IBM.Ws.Caching.Xio.Plugins.Io;

namespace IBM.Ws.Caching.Xio {

    //////////////////////////////////////////////////////////////////////////
    // Query context for binary objects.
    //////////////////////////////////////////////////////////////////////////
    internal abstract class QueryContext : InputContext {

        //~ Static Fields/Initializers //////////////////////////////////////////

        /** When a reference is found. This constant specifies the initial number
         *  to allocate in the stack to store references. */
        protected static int INITIAL_NUM_REFERENCES_ALLOCATED = 4;

        //~ Instance Fields /////////////////////////////////////////////////////

        protected XDFQueryPlan queryPlan = null;
        private Dictionary<int, int> referencedObjectPositions = new Dictionary<int, int>();

        /** Contains the stack of elements that have been referenced, for example
         *  A->B->C, requires a stack of 3 elements. The elements are field ids. */
        private int[] fieldIdStack = new int[INITIAL_NUM_REFERENCES_ALLOCATED];
        private int elementsInStack = 0;

        private DataObjectContext dataObjectContext;

        protected int columnIndex = 0;
        protected QueryField currentCol = null;

        /// <summary>
        /// This method is used to add the serialized form of a BOM object
        /// to the result set of an aggregate query.
        /// </summary>
        public abstract void addObjectToResult(XDFFieldSerializer serializer);

        /// <summary>
        /// This method is called when during aggregation, a null object value
        /// is seen, and thus a null value entry should be added to the aggregation
        /// hash table.
        /// </summary>
        public abstract void addNullValueToResult();


        /// <summary>
        ///  Query-time deserialization work.
        /// </summary>
        public QueryContext(DataObjectContext dataObjectContext, XsDataInputStream inputStream,
            XDFQueryPlan queryPlan)
            : base(inputStream) {
            this.queryPlan = queryPlan;
            this.dataObjectContext = dataObjectContext;
        }



        /// <summary>
        /// This clears the per-object state, including the plan and data-object context, so a plan
        /// has to be set again before the next use.
        /// </summary>
        public void reset() {
            base.reset();
            referencedObjectPositions.Clear();
            elementsInStack = 0;
            currentCol = null;

            queryPlan = null;
            dataObjectContext = null;
            columnIndex = 0;
        }


        public virtual void setQueryPlan(XDFQueryPlan xdfQueryPlan) {
            queryPlan = xdfQueryPlan;
        }

        /// <summary>
        /// Record that a reference to another object is being serialized with this object.
        /// </summary>
        /// <remarks>This method is invoked when writing objects by the XDFSerializer: writeReference method.
        /// This is normally invoked when an XDF serializer invokes writeReference.</remarks> 
        /// <param name="refId">- reference ID of the referenced object</param>
        /// <param name="position">- position of the reference in the stream. This is the second byte when the
        /// short form of a reference is used.</param>
        public void addReferencedObjectPosition(int refId, int position) {
            // The first position recorded for a reference id wins, and later duplicates are
            // ignored.
            if (!referencedObjectPositions.ContainsKey(refId)) {
                referencedObjectPositions.Add(refId, position);
            }
        }

        public bool hasReferencePosition(int referenceID) {
            return referencedObjectPositions.ContainsKey(referenceID);
        }

        public XDFQueryPlan getQueryPlan() {
            return queryPlan;
        }

        //////////////////////////////////////////////////////////////////////////
        // Get the starting position of a previously serialized object. This method gets
        // called when using references in serialized binary objects, for example,
        // objects A and B are serialized, object A contains a reference to
        // object B.  For query-time deserialization, we need to be able to go
        // back and find object B's starting stream position.
        //////////////////////////////////////////////////////////////////////////
        public int getPositionOfObject(int referenceID) {
            // Clearing bit 0 maps a marked reference id onto the same key that
            // addReferencedObjectPosition stored, e.g. 7 and 6 both look up 6.
            referenceID = (int)(referenceID & 0xfffffffe); // turn off the reference bit if it exists.
            if (referencedObjectPositions.ContainsKey(referenceID)) {
                return referencedObjectPositions[referenceID];
            }
            // otherwise ask the serializer of the current object where the referenced object starts.
            if (queryPlan != null) {
                // The stream is rewound to 0 to re-read the type id of the enclosing object. The
                // caller's position is saved so it can be restored once the lookup is done.
                int currentPosition = InputStream.position();
                InputStream.position(0);

                readTypeId();

                // get the descriptor that coresponds to the current object
                XDFDescriptor desc = this.queryPlan.getSerializerFactory().getDescriptorFromID(this.typeId,
                    this.domainHashCode);
                // This call may move the stream further, so the position is only restored after it
                // returns.
                int pos = desc.Serializer.getReferencedObjectPositionForQuery(this, referenceID);
                InputStream.position(currentPosition);
                return pos;
            }
            else {
                // With no position recorded and no query plan to ask, the reference cannot be
                // resolved.
                throw new ReferenceNotFoundException(referenceID, InputStream.position());
            }
        }


        public override object getReferencedObject<TValue>(int refId) {
            // The same bit is cleared here so that cached objects and stream positions use one key
            // for a reference id.
            refId = (int)(refId & 0xfffffffe); // turn off the reference bit if it exists.
            if (referencedObjects.ContainsKey(refId)) {
                return referencedObjects[refId];
            }
            object objToReturn = Plugins.Io.SpecialValue.NOT_FOUND;

            // The referencing field's type id was read before this call; getPositionOfObject may
            // overwrite it, so it is kept here.
            int refTypeId = this.typeId;
            int? refDomainHashCode = this.domainHashCode;
            // Find the stream position of the referenced object
            int position = getPositionOfObject(refId);
            // A negative position returns SpecialValue.NOT_FOUND instead of throwing, and the
            // stream is left where it was.
            if (position >= 0) {
                InputStream.position(position);

                // The descriptor is chosen from the referencing field's typeId and domainHashCode.
                XDFDescriptor desc = this.queryPlan.getSerializerFactory().getDescriptorFromID(refTypeId, refDomainHashCode);
                objToReturn = desc.Serializer.deserializeObject<TValue>(this);
            }
            return objToReturn;
        }
        /// <summary>
        /// Gets the data object context.
        /// </summary>
        /// <value>The data object context.</value>
        public DataObjectContext getDataObjectContext() {
            return dataObjectContext;
        }


        /// <summary>
        /// For queries (in particular projection queries).  Keeps track of the
        /// subfield ids that a particular field contains.  Used when we find
        /// a field object (and have therefore created a field object on the way down).
        /// </summary>
        /// <param name="field">field to add.</param>
        public void addFieldToCurrentReference(XDFField field) {
            // The capacity check keeps one slot spare. When the next push would fill the last
            // slot, the array grows by 4 first, e.g. from 4 to 8 as the fourth element is pushed.
            if (elementsInStack < this.fieldIdStack.Length - 1) {
                fieldIdStack[elementsInStack] = field.getFieldId();
            }
            else {
                int[] newStack = new int[this.fieldIdStack.Length + 4];
                Array.Copy(this.fieldIdStack, 0, newStack, 0,
                    fieldIdStack.Length);
                fieldIdStack = newStack;
                fieldIdStack[elementsInStack] = field.getFieldId();
            }
            elementsInStack++;
        }


        /// <summary>
        /// This method removes the last field from the field id stack. Should be called
        /// after the last column of an itteration has been processed.
        /// </summary>
        public void removeLastFieldFromCurrentReference() {
            // Popping an empty stack does nothing, so unbalanced removes cannot drive the count
            // negative.
            if (elementsInStack > 0) {
                elementsInStack--;
            }
        }

        /// <summary>
        /// Indicates if the specified column is part of the currently reference BOM entity.
        /// </summary>
        /// <param name="columnToCheck">Query field to check.</param>
        /// <returns><code>true</code> if the specified column is part of the currently
        /// referenced entity.</returns>
        /// <remarks>This method is used during projection type queries to determine
        /// if the specified column should be processed or ignored.</remarks>
        public bool isFieldInCurrentlyReferencedObject(QueryField columnToCheck) {
            // if elementsInStack is 0, we are not traversing an object graph, so we can always
            // process the result.
            if (elementsInStack == 0)
                return true;

            // A column with no nested fields can only match at the top level, which was already
            // handled when the stack was empty.
            XDFField[] fields = columnToCheck.getNestedFields();
            if (fields == null || fields.Length == 0)
                return false;

            // Only the prefix shared by the stack and the column's nested-field path is compared.
            // Any mismatch in that prefix means the column lies outside the current object.
            for (int count = elementsInStack < fields.Length ? elementsInStack : fields.Length, i = 0; i < count; i++) {
                if (fields[i].getFieldId() != fieldIdStack[i]) {
                    return false;
                }
            }
            // A stack deeper than the column path means the traversal has gone below the field
            // this column selects.
            if (elementsInStack > fields.Length)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the next field identifier to process at this level.  This method is used 
        /// for queries that project a BOM.  It is used to skip nested fields that are not at
        /// the specified level of the object graph.
        /// </summary>
        public int getNextFieldIdToProcessAtThisLevel(QueryField currentColumn) {
            // The stack depth is the current nesting level, so 0 means the root object.
            int currLevel = this.elementsInStack;
            if (currentColumn != null) {
                return currentColumn.getFieldIdForLevel(currLevel);
            }
            return XDFQueryPlan.FIELD_NOT_AT_CURRENT_LEVEL;
        }



        public void setDataObjectContext(DataObjectContext ctx) {
            dataObjectContext = ctx;
        }


        public QueryField getCurrentColumn() {
            return currentCol;
        }

        public QueryField getNextColumn() {
            // The index is advanced before the lookup, so the first call returns column 1. Column
            // 0 has to be set by the caller, as collectHashCodes does.
            columnIndex++;
            currentCol = queryPlan.getColumn(columnIndex);
            return currentCol;
        }
    } // end QueryContext class

    //////////////////////////////////////////////////////////////////////////   
    // Query context for partitioning.
    //////////////////////////////////////////////////////////////////////////  
    internal class PartitionContext : QueryContext {
        private int[]hashCodes;
        private bool[] processedReferences;

        public PartitionContext(DataObjectContext dataObjectContext, XsDataInputStream inputStream)
            : base(dataObjectContext, inputStream, null) {
            processedReferences = new bool[INITIAL_NUM_REFERENCES_ALLOCATED];
        }

        public override void setQueryPlan(XDFQueryPlan plan) {
            base.setQueryPlan(plan);
            if (plan != null) {
                // There is one hash slot per query column, indexed by each column's column number.
                hashCodes = new int[plan.getNumColumnsInQuery()];
            }
        }

        public override void addObjectToResult(XDFFieldSerializer serializer) {
            QueryField currentCol = getCurrentColumn();
            int columnIndex = currentCol.getColumnNumber();
            // Later hashes for the same column number overwrite earlier ones, so only the last one
            // is kept.
            hashCodes[columnIndex] = serializer.hashCode(this);
        }

        public int[] getHashCodes() {
            return hashCodes;
        }

        public void reset() {
            base.reset();
            if (this.queryPlan != null)
                if (this.queryPlan.getNumColumnsInQuery() > hashCodes.Length) {
                    hashCodes = new int[queryPlan.getNumColumnsInQuery()];
                }
            // The processed flags are cleared, but the array keeps its grown size for reuse.
            for (int i = 0; i < processedReferences.Length; i++) {
                processedReferences[i] = false;
            }
        }

        /// <summary>
        /// The cursor is set to column 0 before the serializer walks the object and reports each
        /// column through addObjectToResult.
        /// </summary>
        public void collectHashCodes(XDFDescriptor desc) {
            columnIndex = 0;
            currentCol = queryPlan.getColumn(columnIndex);
            desc.Serializer.getSerializedColumnsForQuery(this);

        }

        public override void addNullValueToResult()
        {
            // Partitioning only hashes non-null values, so a null leaves that column's slot
            // unchanged.
            return; // ignore for partitioning.
        }

        /// <summary>
        /// The current flag is returned and then set, so only the first call for a reference id
        /// returns false.
        /// </summary>
        public bool hasReferenceBeenProcessed(int refId) {
            // refId is a reference ID that way.  For the purposes of this method, i need
            // a zero based list of booleans - which is the refId >> 1
            int refIndex = (refId >> 1) & 0x7FFFFFFF;

            if (refIndex > processedReferences.Length - 1) {
                // Array can grow as large as 4 billion, so need to be a little
                // smart about the expansion policy.
                int newSize = processedReferences.Length * 2;
                // Doubling is the usual growth step. For a far-off index the size jumps straight
                // to index + 4, e.g. index 100 with length 4 gives 104.
                if (refIndex >= newSize) {
                    newSize = refIndex + INITIAL_NUM_REFERENCES_ALLOCATED;
                }
                bool[] newList = new bool[newSize];
                Array.Copy(processedReferences, 0, newList, 0, processedReferences.Length);
                processedReferences = newList;
            }

            // Get the current value of the boolean for that index, and then set it 
            // to true.
            bool result = processedReferences[refIndex];
            processedReferences[refIndex] = true;
            return result;
        }

        //////////////////////////////////////////////////////////////////////////    
        // Enum class to represent Partition Processing required when processing serialized objects.
        //
        // 1)  NO_REFERENCE_OPTIMIZATION:  I.e., just process the object normally.
        // 2)  CLASS_WITH_REFERENCES:  Deserialized object is a wrapped class which might contain references.
        //////////////////////////////////////////////////////////////////////////
        public enum PartitionCalculationType {
            UNKNOWN, NO_REFERENCE_OPTIMIZATION, CLASS_WITH_REFERENCES
        }
    } // end PartitionContext
}
