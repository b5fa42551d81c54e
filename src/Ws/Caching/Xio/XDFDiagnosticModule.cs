/*
 * Writes first-failure diagnostics for the XDF serialization code. ffdcDumpDefaultXDF logs the
 * exception first, then the dump data of the calling object, then each extra object in the list in
 * turn. ByteBufferDiag lets a caller add a labelled byte array to that list, so the array is
 * logged under its own label. Each object is matched against a fixed series of type checks and
 * logged in the form chosen for the first type it matches; any list item that matches none falls
 * back to its type name and ToString.
 */
using System;
using System.Runtime.CompilerServices;
using com.ibm.ws.xs.xio.protobuf;
using IBM.VeltaNor.Caching;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Serializer;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Xio.Plugins.Io;
using Google.Protobuf;

namespace IBM.Ws.Caching.Xio
{
    internal class XDFDiagnosticModule
    {
        public static string NEWLINE = "\n";
      
        /// <summary>
        /// Pairs a label with a byte array so that raw bytes can be passed in the object list of
        /// ffdcDumpDefaultXDF and logged under a label chosen by the caller.
        /// </summary>
        public class ByteBufferDiag
        {
                private string label;
            /// <summary>
            /// Holds the array by reference with no copy, so the bytes that get logged are whatever
            /// the array contains when writeLine runs, not when the diag was created.
            /// </summary>
            private byte[] bufferReference;
            public ByteBufferDiag(string label, byte[] bufferReference)
            {
                this.label = label;
                this.bufferReference = bufferReference;
            }

            public void writeLine(ClientLogger logger)
            {
                // The label goes to FirstFail in the format position, and the ByteArray.ToString
                // rendering of the bytes is passed as its argument.
                logger.FirstFail(label, ByteArray.ToString(bufferReference));
            }
        }

        public static void ffdcDumpDefaultXDF(ClientLogger logger, Exception e, Object callerThis, Object[] objs)
        {
            logger.FirstFailException("Unexpected exception encountered ", e);
            // The caller object is checked against four types only; a null caller, or one of any
            // other type, adds nothing beyond the exception line.
            if (callerThis != null)
            {
                if (callerThis is XDFSerializerPlugin)
                {
                    logger.FirstFail("XDFSerializedPlugin dump \n{0}", ((XDFSerializerPlugin)callerThis).getFFDCDumpData());
                }
                else if (callerThis is SerializerFactory)
                {
                    logger.FirstFail("SerializerFactory dump \n{0}", ((SerializerFactory)callerThis).getFFDCDumpData());
                }
                else if (callerThis is InputContext)
                {
                    logger.FirstFail("InputContext dump \n{0}", ((InputContext)callerThis).getFFDCDumpData());
                }
                else if (callerThis is OutputContext)
                {
                    logger.FirstFail("OutputContext dump \n{0}", ((OutputContext)callerThis).getFFDCDumpData());
                }
            }
            if (objs != null)
            {
                for (int x = 0; x < objs.Length; x++)
                {
                    // Null entries are skipped, so callers can pass optional objects in place
                    // without checking them first.
                    if (objs[x] != null)
                    {
                        // The checks run from top to bottom and stop at the first match, so an
                        // object of more than one listed type is logged once, in the form of the
                        // earliest check it matches.
                        if (objs[x] is SerializerFactory)
                        {
                            logger.FirstFail("SerializerFactory dump \n{0}", ((SerializerFactory)objs[x]).getFFDCDumpData());
                        }
                        else if (objs[x] is InputContext)
                        {
                            logger.FirstFail("InputContext dump \n{0}", ((InputContext)objs[x]).getFFDCDumpData());
                        }
                        else if (objs[x] is OutputContext)
                        {
                            logger.FirstFail("OutputContext dump \n{0}", ((OutputContext)objs[x]).getFFDCDumpData());
                        }
                        else if (objs[x] is XDFGeneralQueryPlan)
                        {
                            logger.FirstFail("XDFGeneralQueryPlan \n{0}", ((XDFGeneralQueryPlan)objs[x]).getFFDCDumpData());
                        }
                        else if (objs[x] is XDFQueryPlan)
                        {
                            logger.FirstFail("XDFQueryPlan \n{0}", ((XDFQueryPlan)objs[x]).getFFDCDumpData());
                        }
                        else if (objs[x] is XDFDescriptorKey)
                        {
                            logger.FirstFail("XDFClassKey \n{0}", ((XDFDescriptorKey)objs[x]).ToString());
                        }
                        else if (objs[x] is byte[])
                        {
                            // Plain byte arrays are logged as their ByteArray.ToString rendering,
                            // the same form that ByteBufferDiag uses, but without a caller-chosen
                            // label.
                            logger.FirstFail("byte[]==>", ByteArray.ToString((byte[])objs[x]));
                        }
                        else if (objs[x] is ByteBufferDiag)
                        {
                            ((ByteBufferDiag)objs[x]).writeLine(logger);
                        }
                        else if (objs[x] is XsDataInputStream)
                        {
                            // Streams are rendered from the bytes returned by toByteArray rather
                            // than from their ToString.
                            logger.FirstFail("XsDataInputStream \n{0}", ByteArray.ToString(((XsDataInputStream)objs[x]).toByteArray()));
                        }
                        else if (objs[x] is XsDataOutputStream)
                        {
                            logger.FirstFail("XsDataOutputStream \n{0}", ByteArray.ToString(((XsDataOutputStream)objs[x]).toByteArray()));
                        }
                        else if (objs[x] is XDFDescriptorProto)
                        {
                            logger.FirstFail("XDFDescriptorProto \n{0}", ((XDFDescriptorProto)objs[x]).ToString());
                        }
                        else
                        {
                            // This is the fallback for all other types: the short type name forms
                            // the header, so for example a List<int> is headed List`1, followed by
                            // the object's ToString.
                            String fmt = objs[x].GetType().Name + "\n{0}";
                            logger.FirstFail(fmt, objs[x].ToString());
                        }
                    }
                }
            }
        }
    }
}
