/*
 * Deserializes into the descriptor's own type through the base class helper, after caching that
 * type's Add method once at construction.
 */
using System;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Xio
{
    class HashtableSerializer : DictionarySerializer
    {
        private static readonly ClientLogger logger =
           ClientLogger.GetClientLogger("Client.Xdf", "HashtableSerializer");

        public HashtableSerializer(XDFDescriptor xdfDescIn) : base(xdfDescIn)
        {    
            //Reflection overhead reduction
            addMethod = xdfDescIn.Type.GetMethod("Add");
        }


        public override object deserializeObject<TValue>(InputContext context)
        {
            // The descriptor's type is used rather than TValue, so the generic argument has no
            // effect here.
            Type returnType = xdfDesc.Type;
            return deserializeObjectHelper(context, returnType);
        }
    }
}
