/*
 * Holds bind data for an XIO reference: a name-generation flag, a version and the reference
 * itself, all fixed at construction. getRemotable returns null here, and subclasses override it to
 * build a remotable object.
 */
using com.ibm.ws.xs.xio.protobuf;
using IBM.VeltaNor.Caching;


namespace IBM.Ws.Caching.Xio
{
    class XIOBindInfo : BindInfo
    {
        private XIORefIOR xioRefIor;

        private short version;

        private bool generateName;

        public XIOBindInfo(bool generateName, short version, XIORefIOR ior)
        {
            this.generateName = generateName;
            this.version = version;
            this.xioRefIor = ior;
        }

        public short getVersion()
        {
            return version;
        }

        public virtual Remotable getRemotable()
        {
            return null;
        }

        public bool isGenerateName()
        {
            return generateName;
        }

        public XIORefIOR getXIORefIOR()
        {
            return xioRefIor;
        }

    }
}
