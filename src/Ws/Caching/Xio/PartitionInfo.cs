/*
 * Collects partition-key attribute paths for a key type and turns them into a query plan.
 * processPartitionKeyAnnotation turns each field annotation into a PartitionKeyPair on the field's
 * parent descriptor, and pairs reach this object through addPatitionKeyPair or addTypeAnnotation.
 * finalize sorts the chosen pairs by order into a path array and builds an XDFGeneralQueryPlan
 * from it. getQueryPlan resolves that plan against the root descriptor, so finalize must run
 * first, because the general plan is only set there.
 */
using IBM.Ws.Caching.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using IBM.VeltaNor.Caching.Map;
using com.ibm.ws.xs.xio.protobuf;

namespace IBM.Ws.Caching.Xio
{
    internal class PartitionInfo
    {
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xdf", "PartitionInfo");
        public static char[] FIELD_SEPERATOR = new char[] { ',' };
        public static string PATH_SEPERATOR = ".";

        private List<PartitionKeyPair> classLevelpartitionKeyPairs;
        private XDFDescriptor rootDescriptor;
        private List<PartitionKeyPair> partitionKeyPairs;
        private XDFGeneralQueryPlan generalQueryPlan;
        private XDFQueryPlan partitionQueryPlan;

        public PartitionInfo(XDFDescriptor keyDesc)
        {
            rootDescriptor = keyDesc;
        }

        public void addPatitionKeyPair(PartitionKeyPair partitionKeyPair)
        {
            if (partitionKeyPairs == null)
            {
                partitionKeyPairs = new List<PartitionKeyPair>();
            }
            partitionKeyPairs.Add(partitionKeyPair);
        }

        public void addTypeAnnotation(List<PartitionKeyPair> classLevelPartitionPairs)
        {
            classLevelpartitionKeyPairs = classLevelPartitionPairs;
        }

        public void finalize()
        {
            string[] annotaionPaths = null;
            // Class-level pairs win whenever that list is non-empty; the field-level pairs are
            // used only otherwise.
            if (classLevelpartitionKeyPairs == null || classLevelpartitionKeyPairs.Count() == 0)
            {
                annotaionPaths = getXDFQueryPlanPaths(partitionKeyPairs);
            }
            else
            {
                annotaionPaths = getXDFQueryPlanPaths(classLevelpartitionKeyPairs);
            }
            generalQueryPlan = new XDFGeneralQueryPlan(PATH_SEPERATOR, annotaionPaths);
        }

        private String[] getXDFQueryPlanPaths(List<PartitionKeyPair> pairs)
        {
            // Sorts the caller's list in place, so the stored list is left in order too; two
            // different pairs with the same order make the comparator throw.
            pairs.Sort(new OrderAnnotationComparator());
            //sort pairs based on the attributes in @Order
            String[] paths = new String[pairs.Count()];
            int ctr = 0;
            for (int i = 0; i < pairs.Count; i++)
            {
                PartitionKeyPair pair = pairs.ElementAt(i);
                paths[ctr++] = pair.getValue();
            }
            return paths;
        }

        public XDFQueryPlan getQueryPlan()
        {
            // Resolved on the first call; the same plan is returned on every later call.
            if (partitionQueryPlan == null)
            {
                partitionQueryPlan = generalQueryPlan.getQueryPlan(rootDescriptor);
            }
            return partitionQueryPlan;
        }

        public static void processPartitionKeyAnnotation(XDFField xdfField, List<IBM.VeltaNor.Caching.Map.PartitionKeyAttribute> annotations)
        {
            XDFDescriptor parentDesc = xdfField.getParentDesc();
            for (int i = 0; i < annotations.Count; i++)
            {
                IBM.VeltaNor.Caching.Map.PartitionKeyAttribute partitionKeyAnnotation = annotations.ElementAt(i);
                short order = partitionKeyAnnotation.Order;
                // An order of 0 on any annotation after the first is replaced by its index; for
                // example, three annotations all with order 0 get orders 0, 1 and 2.
                if (order == 0 && i > 0)
                {
                    order = (short)i;
                }

                string attrName = partitionKeyAnnotation.AttributeName;
                //if attrName is empty, we use the field name which is annotated with @PartitionKey.
                if ("".Equals(attrName))
                {
                    attrName = xdfField.getName();
                }
                else if (xdfField.getProtoTypeId() == TypeId.USER_TYPE)
                {
                    // For a field of user type, a named attribute becomes a path under the field,
                    // so field "addr" with attribute "zip" gives "addr.zip"; for other fields the
                    // attribute name is kept as given.
                    attrName = xdfField.getName() + PartitionInfo.PATH_SEPERATOR + attrName;
                }
                // The pair is added to the parent descriptor, not to any PartitionInfo directly.
                parentDesc.addPartitionKeyPair(new PartitionKeyPair(attrName, order));
            }
        }
        public List<PartitionKeyPair> getClassLevelPartitionKeyFields()
        {
            return classLevelpartitionKeyPairs;
        }
        public List<PartitionKeyPair> getPartitionKeyPairs()
        {
            return partitionKeyPairs;
        }

        private class OrderAnnotationComparator : IComparer<PartitionKeyPair>
        {
            public int Compare(PartitionKeyPair pair1, PartitionKeyPair pair2)
            {
                // Strings compare by value here, so comparing a pair with itself, or with one
                // naming the same path, falls through to an order difference of 0 instead of
                // throwing.
                if ((((Object)pair1) != ((Object)pair2)) && pair1.getOrder() == pair2.getOrder()
                        && pair1.getValue() != pair2.getValue())
                {
                    string attrname1 = pair1.getValue();
                    string attrname2 = pair2.getValue();
                    int order = pair1.getOrder();
                    string msg = Messages.getMsg("XDF_DUPLICATE_FIELD_PARTITION_KEY_ORDER_CWOBJ6334"
                            , attrname1, attrname2, order);
                    PartitionInfo.logger.Error(msg);
                    throw new Exception(msg);
                }
                // Sorts ascending by order; for example, orders 2 and 0 give 2, which places the
                // order-0 pair first.
                return pair1.getOrder() - pair2.getOrder();
            }
        }
    }
}
