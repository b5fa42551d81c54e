using System;
using System.Text;
using IBM.VeltaNor.Caching;
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// ReferenceNotFoundException is thrown when a scope reference or an object reference is not found.
    /// </summary>
    /// <remarks>It is expected that this exception is not exposed to the client customer.</remarks>
    class ReferenceNotFoundException : Exception
    {
        private int referenceId;
        private int bufferPosition;

        public ReferenceNotFoundException(int refId, int bufferPosition)
        {
            this.referenceId = refId;
            this.bufferPosition = bufferPosition;
        }

        public override string Message
        {
            get { return ("XDF Error : The reference id " + referenceId + " was not found in the serialization at position : " + bufferPosition); }
        }
    }

    abstract class QueryColumn
    {
        /// <summary>
        /// This is the column's position in the result row, set from the same value as queryColumn.
        /// </summary>
        int queryIndex; // Columns are queried in a specific position, and it will be of int type. queryIndex is a Column index

        public QueryColumn(int index)
        {
            this.queryIndex = index;
        }

        public int getQueryPositionInResult()
        {
            return queryIndex;
        }

    }

    /// <summary>
    /// QueryField class captures query and its parameters.
    /// This is actually one queried column from the client, and contains the list of attributes for that column's query.
    /// QueryField is formed by the entity/attribute query.
    /// For all fields under CMROs, this query structure stores the path to the reference.
    /// </summary>
    class QueryField : QueryColumn
    {
        internal XDFField _xdfField;
        int queryColumn; // This is a queried appearance number of a column, like forward1.scope1 as attrib1, it will be 0,1, etc.
        XDFField[] _nestedFields;

        /// <summary>
        /// QueryField construtor takes following parameters
        /// </summary>
        /// <param name="field">XDFField</param> 
        /// <param name="column">column id</param> 
        public QueryField(XDFField field, int column)
            : base(column)
        {
            this._xdfField = field;
            this.queryColumn = column;
        }

        /// <summary>
        /// QueryField construtor takes following parameters
        /// This constructor takes admin query, since there is no field.
        /// </summary>
        /// <param name="column">column id</param> 
        public QueryField(int column)
            : base(column)
        {
            this.queryColumn = column;
            this._nestedFields = null;
        }

        /// <summary>
        /// Each call appends one level to the path. The array is copied and grown by one each time,
        /// so building a path of n levels costs O(n²).
        /// </summary>
        internal void addNestedLevel(XDFField xdfField)
        {
            if (nestedFields != null)
            {
                XDFField[] newNestedFields = new XDFField[nestedFields.Length + 1];
                Array.Copy(nestedFields, 0, newNestedFields, 0, nestedFields.Length);
                _nestedFields = newNestedFields;
            }
            else
            {
                _nestedFields = new XDFField[1];
            }
            // The new element goes in the last slot, which is empty after the copy or the fresh
            // allocation.
            nestedFields[(nestedFields.Length - 1)] = xdfField;
        }

        internal void setXDFField(XDFField xdfField)
        {
            this._xdfField = xdfField;
        }

        internal XDFField xdfField { get { return _xdfField; } }

        internal XDFField[] nestedFields { get { return _nestedFields; } }


        /// <summary>
        /// Get the field id for current level.
        /// Returns FIELD_NOT_AT_CURRENT_LEVEL when there is no field at that level
        /// </summary>
        /// <param name="depth">level</param> 
        /// <returns>fieldId</returns>

        internal int getFieldIdForLevel(int depth)
        {
            // Level order is the nested fields first, from index 0 outward, then xdfField at depth
            // nestedFields.Length. Example: two nested fields give depths 0 and 1 for the nested
            // fields and depth 2 for the leaf.
            if (nestedFields == null)
            {
                if (depth == 0)
                    return this.xdfField.FieldId;
                else
                    return XDFQueryPlan.FIELD_NOT_AT_CURRENT_LEVEL;

            }
            else
            {
                if (nestedFields.Length - 1 >= depth)
                    return nestedFields[depth].FieldId;
                else if (nestedFields.Length == depth)
                    return xdfField.FieldId;
                else

                    return XDFQueryPlan.FIELD_NOT_AT_CURRENT_LEVEL;
            }
        }


        internal int getColumnNumber()
        {
            return queryColumn;
        }

        internal XDFField[] getNestedFields()
        {
            return nestedFields;
        }

        /// <summary>
        /// This is Java-style naming and does not override ToString. xdfField must be set, so
        /// calling it on an admin column built without a field fails.
        /// </summary>
        public string toString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("column=").Append(queryColumn).Append("; Field id=" + this.xdfField.FieldId);
            sb.Append("; name=").Append(this.xdfField.getName());
            if (nestedFields != null)
            {
                sb.Append("; nestedFields size=").Append(nestedFields.Length).Append("\nNested Path=");
                for (int i = 0; i < nestedFields.Length; i++)
                {
                    XDFField nestedField = nestedFields[i];
                    sb.Append(nestedField.getName()).Append(".");
                }
                sb.Append(this.xdfField.getName());
            }
            return sb.ToString();
        }

        /// <summary>
        /// XDFFieldComparator class is a field comparator.
        /// It first check field id and then
        /// When the field is same, it goes through if it is nestedfield and then looks for nestedfield is next
        /// </summary>
        public class XDFFieldComparator
        {
            /// <summary>
            /// Sorts columns by field id along their paths. Columns with no nested fields compare
            /// by leaf id directly.
            /// </summary>
            public int compare(QueryField qc1, QueryField qc2)
            {
                XDFField xdfField1 = qc1.xdfField;
                XDFField xdfField2 = qc2.xdfField;
                if (qc1.getNestedFields() == null && qc2.getNestedFields() == null || qc1 == qc2)
                {
                    // If the columns are the same, compare both columns without introspecting nestedFields.
                    return xdfField1.getFieldId() - xdfField2.getFieldId();
                }

                if (qc1.getNestedFields() == null)
                {
                    xdfField2 = qc2.nestedFields[0]; // get next level for qc2, we already verified that at least one of qc1/qc2 is not null
                }
                else if (qc2.getNestedFields() == null)
                {
                    xdfField1 = qc1.nestedFields[0]; // get next level for qc1, we already verified that at least one of qc1/qc2 is not null
                }
                else
                {
                    // the field is same in the path of the nested field
                    // When the first field is compared we need to go to the next
                    int minimumLength = qc1.nestedFields.Length > qc2.nestedFields.Length ? qc2.nestedFields.Length : qc1.nestedFields.Length;
                    // The loop stops at the first level where the paths differ.
                    for (int i = 0; i < minimumLength; i++)
                    {
                        xdfField1 = qc1.nestedFields[i];
                        xdfField2 = qc2.nestedFields[i];
                        if (xdfField1.getFieldId() != xdfField2.getFieldId())
                        {
                            break;
                        }
                    }
                    // When the shared prefix matches, the shorter path's leaf is compared with the
                    // longer path's next level.
                    if (xdfField1.getFieldId() == xdfField2.getFieldId())
                    {
                        if (qc1.nestedFields.Length == minimumLength)
                        {
                            xdfField1 = qc1.xdfField;
                            xdfField2 = qc2.nestedFields[minimumLength];
                        }
                        else
                        {
                            xdfField1 = qc1.nestedFields[minimumLength];
                            xdfField2 = qc2.xdfField;
                        }
                    }
                }
                // Two different columns must not end up at equal ids here. If they do, the method
                // throws instead of returning 0.
                if (xdfField1.getFieldId() == xdfField2.getFieldId())
                    throw new XDFError("Error with compare implementation in XDFQueryPlan");

                // Plain subtraction can overflow if the field ids are very far apart.
                return xdfField1.getFieldId() - xdfField2.getFieldId();
            }
        }
    }
}
