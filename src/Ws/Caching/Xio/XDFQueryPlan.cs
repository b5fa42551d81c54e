using System;
using System.Collections.Generic;
using System.Text;
using  IBM.Ws.Caching.Logging;
using NLog;

namespace IBM.Ws.Caching.Xio {
   /// <summary>
   /// This class is the full result of parsing the column definitions of an XDF subquery.
   /// We do not parse the projected columns, but if this returns true:
   ///
   /// subquery.project.size() == 0 and subquery.returnRootObject == false
   ///
   /// We *will* return the top level query object.
   /// </summary>
   /// <remarks>
   /// A top-level XDF Field can be a primitive or an embedded class.
   /// Because this is a variable-length structure, we cannot index down a top level class to pull
   /// back a specific field.
   /// </remarks>
   class XDFQueryPlan {
      /// <summary>
      /// Sentinel index for a field that is not found at the current nesting level.
      /// </summary>
      public static int FIELD_NOT_AT_CURRENT_LEVEL = -1;
      private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xdf", "XDFQueryPlan");
      // array of all column definitions
      QueryField[]         fields;
      /// <summary>
      /// Columns in request order, including not-found placeholders; fields holds only the found
      /// ones, sorted.
      /// </summary>
      QueryColumn[]        allQueryResults;
      String         NEWLINE = XDFDiagnosticModule.NEWLINE;

      SerializerFactory    serializerFactory;
      Boolean              initialized = false;

      Boolean _returnRootObject = false;

      /// <remarks>
      /// Parses a "project" string from an xqil subquery command and returns an XDFQueryPlan
      /// containing all the information required for rapidly parsing an XDF file.
      /// Logging information generated during the construction of an XDFQueryPlan, especially regarding
      /// the accuracy of the Schema, should be set at "debug" level.
      /// </remarks>
      public XDFQueryPlan(XDFDescriptor topLevelDescriptor, String pathSeperator, String[] attributePaths) {
         if (logger.IsEntryEnabled) logger.Entry("XDFQueryPlan", new Object[]{pathSeperator, attributePaths});
         XDFField field = null;
         serializerFactory = topLevelDescriptor.getSerializerFactory();

         List<QueryField> queryFields = new List<QueryField>();
         List<QueryColumn> allQueryCols = new List<QueryColumn>();

         int         numCols  = 0;
         // Iterate through the list of attributePaths and add unique
         // field path to the fieldList list.
         foreach (String currentAttr in attributePaths) {
            String pathAttr = currentAttr;
            XDFDescriptor descriptorToBeParsed = topLevelDescriptor;
            
            // Returns -1 when the separator is absent, meaning a top-level attribute; a leading
            // separator gives 0 and an empty first segment.
            int index = pathAttr.IndexOf(pathSeperator);

            // if we don't contain the path seperator, the path attribute is meant for the
            // top level object.
            if (index < 0) {
               field = descriptorToBeParsed.getFieldByName(pathAttr);
               if (field != null) {
                  QueryField qcf = new QueryField(field, numCols++);
                  queryFields.Add(qcf);
                  allQueryCols.Add(qcf);
                  continue;
               }
               else if (descriptorToBeParsed.isBaseType()) {
                  // If we have a fixed subclass (like String or Object), the only thing we
                  // are able to return is the top level object.
                  logger.Debug(delegate() { return "Did not find an attribute named " + pathAttr +
                                "." +
                  "  Will return the root object.";});
                  // Base types have no fields, so any unknown name means the whole root object is
                  // returned.
                  _returnRootObject = true;
               }
               else {
                  logger.Debug(delegate() { return "Did not find an attribute named " + pathAttr
                     + " in the field list of class " + descriptorToBeParsed.ClassName + ".  Returning not found";});
                  allQueryCols.Add(new QueryColumnNotFound(numCols++));
               }
               // A top-level attribute that is not a field adds no query field; parsing
               // goes on with the next attribute.
               this.initialized = true;
               continue;
            }

            // Nested path, e.g. "a.b.c" with "." gives levels a and b and a leaf of c.
            QueryField qf = new QueryField(numCols++);
            String field1 = pathAttr;
            while (index >= 0) {
               String field2 = field1.Substring(0, index);
               field1 = field1.Substring(index + 1);

               field = descriptorToBeParsed.getFieldByName(field2);
               if (field != null) {
                  descriptorToBeParsed = serializerFactory.getDescriptorFromClassKey(field.ClassKey);
               }
               else {
                  logger.Debug(delegate() { return "Did not find an attribute named " + pathAttr
                     + " in the field list of class " + descriptorToBeParsed.ClassName + ".  Returning not found";});
                  // Takes the index already given to qf, which is then dropped.
                  allQueryCols.Add(new QueryColumnNotFound(numCols - 1));
                  qf = null;
                  break;
               }
               qf.addNestedLevel(field);
               index = field1.IndexOf(pathSeperator);
            }
            if (qf == null) continue;
            
            field = descriptorToBeParsed.getFieldByName(field1);
            if (field == null) {
               allQueryCols.Add(new QueryColumnNotFound(numCols - 1));
               continue;
            }

            qf.setXDFField(field);
            queryFields.Add(qf);
            allQueryCols.Add(qf);
         }

         XDFFieldComparator xFC = new XDFFieldComparator();
         // Sorted by field id along the nested path, presumably to match the order in which fields
         // appear in the serialized form.
         queryFields.Sort(xFC);
         this.fields = new QueryField[queryFields.Count];
         int j = 0;
         foreach (QueryField qc in queryFields) {
            this.fields[j++] = qc;
         }

         this.allQueryResults = new QueryColumn[allQueryCols.Count];
         j = 0;
         foreach (QueryColumn qc in allQueryCols) {
            this.allQueryResults[j++] = qc;
         }

         initialized = true;
         if (logger.IsExitEnabled) logger.Exit("XDFQueryPlan");
      }

      /// <summary>
      /// getNumColumnsInQuery returns the total number of columns in the query, whether found or not found.
      /// </summary>
      /// <returns>the number of columns in the query</returns>
      public int getNumColumnsInQuery() {
         return allQueryResults.Length;
      }

      public SerializerFactory getSerializerFactory() {
         return serializerFactory;
      }

      public QueryField getColumn(int index) {
         // Indexes the sorted found fields; returns null past their end.
         return (fields != null && index < fields.Length) ? fields[index] : null;
      }

      public bool returnRootObject() {
         return _returnRootObject;
      }

      public Boolean isInitialized() {
         return initialized;
      }

      /// <summary>
      /// Produces ORM FFDC data needed by ObjectManager
      /// </summary>
      public String getFFDCDumpData() {
         StringBuilder ffdcBuf = new StringBuilder();
         ffdcBuf.Append("initialized=").Append(initialized);
         ffdcBuf.Append(";returnRootObject=").Append(_returnRootObject).Append(NEWLINE);
         if (fields != null)
         {
            for (int i = 0; i < fields.Length; i++)
            {
               if (fields[i] != null)
               {
                  ffdcBuf.Append("fields[").Append(i).Append("]=").Append(fields[i].toString());
               }
            }
         }
         else
         {
            ffdcBuf.Append("fields is null");
         }
         return ffdcBuf.ToString();
      }

      private class XDFFieldComparator : IComparer<QueryField> {
         public int Compare(QueryField qc1, QueryField qc2) {
            if (qc1 == qc2)
               return 0;
            XDFField   o1 = qc1.xdfField;
            XDFField   o2 = qc2.xdfField;
            if (qc1.getNestedFields() == null && qc2.getNestedFields() == null)
               return o1.getFieldId() - o2.getFieldId();

            if (qc1.getNestedFields() == null)
               o2 = qc2.nestedFields[0];
            else if (qc2.getNestedFields() == null)
               o1 = qc1.nestedFields[0];
            else {
               // Compares the shared prefix of both paths; at the first differing level the ids
               // there decide the order.
               Int32 size = qc1.nestedFields.Length > qc2.nestedFields.Length ? qc2.nestedFields.Length : qc1.nestedFields.Length;
               Int32 i;
               for (i = 0; i < size; i++) {
                  o1 = qc1.nestedFields[i];
                  o2 = qc2.nestedFields[i];
                  if (o1.getFieldId() != o2.getFieldId())
                     break;
               }
               // Paths of equal length compare their leaves; when one path is a prefix of the
               // other, the shorter path's leaf is compared with the longer one's next level.
               if (o1.getFieldId() == o2.getFieldId()) {
                  if (qc1.nestedFields.Length == qc2.nestedFields.Length) {
                     o1 = qc1.xdfField;
                     o2 = qc2.xdfField;
                  }
                  else if (qc1.nestedFields.Length == size) {
                     o1 = qc1.xdfField;
                     o2 = qc2.nestedFields[size];
                  }
                  else {
                     o1 = qc1.nestedFields[size];
                     o2 = qc2.xdfField;
                  }
               }
            }
            // Equal ids here would mean two distinct columns claim the same position, which the
            // sort cannot order.
            if (o1.getFieldId() == o2.getFieldId()) throw new Exception("Error with compare implementation in XDFQueryPlan");
            return o1.getFieldId() - o2.getFieldId();
         }
      }
      /// <summary>
      /// QueryColumn represents what will actually be returned in each column of the result set (for resultType object List),
      /// or what each chunk of bytes in the result set contains (for resultType Binary).  It can be a QueryField (here represented
      /// as a top-level object, this implementation does not support sub-fields in a returned column increase efficiency), or it
      /// can be in QueryColumnNotFound object, which tells our deserialization processor that the field was not found on the 
      /// Schema.
      /// </summary>
      public class QueryColumnNotFound : QueryColumn {
         /// <summary>
         /// Keeps its column slot so results stay aligned with the requested attributes.
         /// </summary>
         public QueryColumnNotFound(int queryIndex) : base(queryIndex) {}
      }
   }
}
