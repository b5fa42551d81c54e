/*
 * Caches one XDFQueryPlan per root descriptor class key, all built from the same separator and
 * attribute paths, so each class's plan is built once and reused. getFFDCDumpData renders the
 * paths and separator as text for diagnostics.
 */
using System;

using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace IBM.Ws.Caching.Xio
{
    class XDFGeneralQueryPlan
    {
        String[] attributePaths;
        String pathSeperator;
        Dictionary<XDFDescriptorKey, XDFQueryPlan> plansByKeyType = new Dictionary<XDFDescriptorKey, XDFQueryPlan>();

        public XDFGeneralQueryPlan(String pathSeperator, String[] attributePaths)
        {
            // Cloned so later changes to the caller's array do not alter the paths used by plans.
            // A null array throws here, before the separator check.
            this.attributePaths = (String[])attributePaths.Clone();
            this.pathSeperator = pathSeperator;

            if (pathSeperator == null)
            {
                throw new ArgumentException("pathSeperator is null");
            }
        }

        /// <summary>
        /// Synchronized locks the instance, so the check-then-add on plansByKeyType cannot run
        /// twice for one key and make Add throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public XDFQueryPlan getQueryPlan(XDFDescriptor rootDescriptor)
        {
            XDFQueryPlan queryPlan;

            if (plansByKeyType.ContainsKey(rootDescriptor.ClassKey))
            {
                queryPlan = (XDFQueryPlan)plansByKeyType[rootDescriptor.ClassKey];
            }
            else
            {
                queryPlan = new XDFQueryPlan(rootDescriptor, pathSeperator, attributePaths);
                plansByKeyType.Add(rootDescriptor.getClassKey(), queryPlan);
            }

            return queryPlan;
        }

        public String getFFDCDumpData()
        {
            StringBuilder stb = new StringBuilder();

            stb.Append("Attribute paths = ");

            // Places a comma between paths but not before the first, giving for example "a,b".
            bool addcomma = false;
            foreach (String attributePath in this.attributePaths)
            {
                if (addcomma)
                {
                    stb.Append(",");
                }

                stb.Append(attributePath);

                addcomma = true;
            }

            stb.Append("\nPath seperator=").Append(this.pathSeperator).Append("\n");

            return stb.ToString();
        }

        public String[] getAttributes()
        {
            // Returns the held array itself, not a copy.
            return this.attributePaths;
        }
    }
}
