namespace IBM.Ws.Caching.Xio
{
    /// <summary>The XA operation a transaction id was last used for.</summary>
    internal sealed class XAOperation
    {
        public static readonly XAOperation ONEPHASE = new XAOperation("ONEPHASE");

        private readonly string name;

        private XAOperation(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }
}
