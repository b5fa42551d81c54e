/*
 * Frames protocol buffer messages with a varint length prefix and writes them to streams, pooled
 * XsByteBuffers and transport output streams. It also reads such frames back into messages of a
 * given type. Writers read SerializedSize first so that buffers can be sized exactly: one varint
 * and one body, or for a header plus message pair, two such frames back to back. Readers consume
 * the length varint and then merge the body into a builder made from a prototype message. Other
 * helpers produce hex and escaped text for logging, list missing required fields as dotted paths,
 * and copy client and session security contexts between MessageInfoImpl and XIOMessageHdr.
 */
using System;
using System.IO;
using com.ibm.ws.xs.xio.protobuf;
using Google.ProtocolBuffers;
using Google.ProtocolBuffers.Descriptors;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Security;
using IBM.Ws.Caching.Transport;
using IBM.Ws.Caching.Utils;

// ------------------------------------------------------------------
// Utility functions for sending/receiving XIO messages
//    - Converting from/to protocol buffer message to bytes
//    - Calculate the serialized message size without serializing
//    - Convert message to a binary readable format
//
// Dependency api (protocol buffers)
// ------------------------------------------------------------------
namespace IBM.Ws.Caching.Xio
{
    /// <summary>
    /// Only static helpers; the sole shared state is the logger and the lowercase hex digit table.
    /// </summary>
    class XIOProtobufCommonMsgUtil

    {
        /// <summary>
        /// One tracer serves every method here; each call is guarded by its level check, so
        /// building arguments such as GetType().Name costs nothing when tracing is off.
        /// </summary>
        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Transport", "XIOProtobufCommonMsgUtil");

        /// <summary>
        /// Builds first and then delegates, so a builder missing required fields fails in Build
        /// before any byte reaches the stream.
        /// </summary>
        public static void writeDelimitedToStreamFromBuilder<TMessage, TBuilder>(GeneratedBuilder<TMessage, TBuilder> bld, Stream stream )
           where TMessage : GeneratedMessage<TMessage, TBuilder>
           where TBuilder : GeneratedBuilder<TMessage, TBuilder>, new()
        {
            TMessage msg = bld.Build();
            writeDelimitedToStreamFromMessage(msg, stream);
        }

        /// <summary>
        /// Writes one length-delimited frame: the body size as a varint, then the body. Example: a
        /// 300-byte message goes out as the two varint bytes 0xAC 0x02 followed by the 300 body
        /// bytes.
        /// </summary>
        public static void writeDelimitedToStreamFromMessage( IMessage msg, Stream stream)
        {
            if (logger.IsEntryEnabled) logger.Entry("writeDelimitedToStreamFromMessage {0}", msg.GetType().Name);

            int msgSize = msg.SerializedSize;
            int totalSize = CodedOutputStream.ComputeRawVarint32Size((uint)msgSize);

            try
            {
                // The coded stream buffers internally, so the Flush below is what pushes the frame
                // into stream; without it, bytes could remain in the coded stream's buffer.
                CodedOutputStream output = CodedOutputStream.CreateInstance(stream);
                output.WriteRawVarint32((uint)msgSize);
                msg.WriteTo(output);
                output.Flush();
                if (logger.IsExitEnabled) logger.Exit("writeDelimitedToStreamFromMessage");
            }
            catch (Exception e)
            {
                
                // Any failure, including I/O errors from the stream, is logged at debug level and
                // rethrown as ObjectGridXIOException wrapping the cause.
                if (logger.IsDebugEnabled) logger.Debug("writeDelimitedToStreamFromMessage: exception caught - " + e.ToString());
                throw new ObjectGridXIOException(e);
            }
        }

        /// <summary>
        /// Returns a pooled buffer holding exactly one frame, positioned for reading from 0.
        /// </summary>
        public static XsByteBuffer writeDelimitedToBufferFromMessage(IMessage msg)
        {
            if (logger.IsEntryEnabled) logger.Entry("writeDelimitedToBufferFromMessage {0}", msg.GetType().Name);

            int msgSize = msg.SerializedSize;
            // The allocation covers both the varint and the body exactly; for example, msgSize 300
            // needs a 2-byte varint, so totalSize is 302.
            int totalSize = CodedOutputStream.ComputeRawVarint32Size((uint)msgSize) + msgSize;

            XsByteBuffer buffer = XsByteBufferManager.getInstance().allocate(totalSize);

            try
            {
                // The coded stream wraps the fixed backing array and writes from its index 0;
                // writing past the array's end would throw, and that is caught below.
                CodedOutputStream output = CodedOutputStream.CreateInstance(buffer.array());
                output.WriteRawVarint32((uint)msgSize);
                msg.WriteTo(output);
                output.Flush();
                // Position 0 and limit totalSize expose just the frame, even when the backing
                // array is longer.
                buffer.position(0);
                buffer.limit(totalSize);
                if (logger.IsExitEnabled) logger.Exit("writeDelimitedToBufferFromMessage: {0}", buffer);
                return buffer;
            }
            catch (Exception e)
            {
                if (logger.IsDebugEnabled) logger.Debug("writeDelimitedToBufferFromMessage: exception caught - {0} {1}", e.GetType(), e.Message);
                throw new ObjectGridXIOException(e);
            }
        }

        /// <summary>
        /// Adds up the header frame and the message frame, each with its own varint prefix.
        /// Example: a 10-byte header and a 200-byte message give 1 + 2 + 10 + 200 = 213, because
        /// 200 exceeds 127 and needs a second varint byte.
        /// </summary>
        public static int calculateSerializedSize(IMessage hdr, IMessage msg)
       {
           int hdrSize = hdr.SerializedSize;
           int msgSize = msg.SerializedSize;
           int totalSize = CodedOutputStream.ComputeRawVarint32Size((uint)hdrSize) + CodedOutputStream.ComputeRawVarint32Size((uint)msgSize) + hdrSize + msgSize;
           return totalSize;
       }
       
       // Write the msg into the buffer starting at the current position
       // doFlip says whether to call XsByteBuffer.flip()
       // It is OK to pass size=0 if doFlip is true
       public static void writeToBuffer(XsByteBuffer buf, IMessage hdr, IMessage msg, int size, Boolean doFlip)
       {
           if (logger.IsEntryEnabled) logger.Entry("writeToBuffer {0}", msg.GetType().Name);

           int hdrSize = hdr.SerializedSize;
           int msgSize = msg.SerializedSize;

           if (logger.IsTraceEnabled) logger.Trace("writeToBuffer: hdrSize={0} msgSize={1} total={2}", hdrSize, msgSize, size);

           try
           {
               // As in the single-frame writer, the coded stream wraps the whole backing array and
               // starts writing at its index 0.
               CodedOutputStream output = CodedOutputStream.CreateInstance(buf.array());

               output.WriteRawVarint32((uint)hdrSize);
               hdr.WriteTo(output);

               output.WriteRawVarint32((uint)msgSize);
               msg.WriteTo(output);
               output.Flush();
               // With doFlip the buffer is left ready for reading: position 0, limit size. Without
               // it the position moves to size, as if the frames had been put relatively, so later
               // writes follow them.
               if (doFlip)
               {
                   buf.position(0);
                   buf.limit(size);
               }
               else
               {
                   buf.position(size);
               }
               if (logger.IsExitEnabled) logger.Exit("writeToBuffer: {0}", buf);
           }
           catch (Exception e)
           {
               if (logger.IsDebugEnabled) logger.Debug("writeToBuffer: exception caught - {0} '{1}'", e.GetType(), e.Message);
               throw new ObjectGridXIOException("Error serializing message", e);
           }
       }
       
       // The buffer is allocated/returned with a flip() having been done.
       public static XsByteBuffer writeToBuffer(IMessage hdr, IMessage msg)
       {
           // Sizing through calculateSerializedSize makes the pooled buffer and its limit match
           // the two frames exactly.
           int size = calculateSerializedSize(hdr, msg);

           XsByteBuffer buf = XsByteBufferManager.getInstance().allocate(size);

           writeToBuffer(buf, hdr, msg, size, true);

           return buf;
       }
       
       /// <summary>
       /// Writes one frame into a transport output stream and reserves space for the varint plus
       /// body on it first.
       /// </summary>
       internal static void writeMessage(IMessage msg, XIOBBOutputStream output) 
       {
            if (logger.IsEntryEnabled) logger.Entry("writeMessage {0}; {1}", msg.GetType().Name, output);

            int size = msg.SerializedSize;
            int totalsize = CodedOutputStream.ComputeRawVarint32Size((uint)size) + size;
            if (logger.IsDebugEnabled) logger.Debug("msgSize={0} total={1}", size, totalsize);

            try 
            {
                // The reservation is made before the coded stream wraps output, so output learns
                // the whole frame size before any byte of it arrives.
                output.reserve(totalsize);
                CodedOutputStream buffer = CodedOutputStream.CreateInstance(output);
                buffer.WriteRawVarint32((uint)size);
                msg.WriteTo(buffer);
                buffer.Flush();
                if (logger.IsExitEnabled) logger.Exit("writeMessage: " + output);
            } 
            catch (Exception e) 
            {
                if (logger.IsDebugEnabled) logger.Debug("Error serializing msg {0}; {1}", msg.GetType().Name, e);
                throw new ObjectGridXIOException("Error serializing message", e);
            }
        } 
        
        /// <summary>
        /// Reads one frame from a transport input stream; message only serves as a prototype that
        /// supplies a builder of the right type.
        /// </summary>
        internal static T parseMessage<T>(T message, XIOBBInputStream input) where T : IMessage
        {
            if (logger.IsEntryEnabled) logger.Entry("parseMessage: {0}", message.GetType().Name);

            IBuilder msgBuilder = message.WeakCreateBuilderForType();
            CodedInputStream cis = CodedInputStream.CreateInstance(input);
            // The length prefix is read and discarded; the body is then merged from whatever the
            // coded stream yields after it, so input, not the prefix, bounds the body.
            cis.ReadRawVarint32();
            msgBuilder.WeakMergeFrom(cis);
            // WeakBuild throws if required fields are missing, so the cast below only sees
            // complete messages.
            IMessage msg = msgBuilder.WeakBuild();
            if (logger.IsExitEnabled) logger.Exit("parseMessage");
            return (T) msg;
        }
        
        // Read size bytes from a socket stream
        // We don't want to assume that the buffer is empty
        // Read until the desired size is obtained
        internal static void ReadChunk(Stream stream, XsByteBuffer buffer, int size)
        {
            // Bytes land in the backing array at arrayOffset plus position, the buffer's current
            // write point, so data already before that point is kept.
            byte[] array = buffer.array();
            int prevpos = buffer.arrayOffset() + buffer.position();
            // A negative size, or one that would run past the end of the array, is rejected before
            // any read takes place.
            if (size < 0 || size > array.Length - prevpos)
            {
                throw new ArgumentOutOfRangeException("size");
            }
            int totalRead = prevpos;
            int desiredTotal = totalRead + size;
            // Stream.Read may return fewer bytes than asked, so the loop repeats until size bytes
            // are in; a return of 0 means the stream ended early and raises EndOfStreamException.
            // Example: position 4, arrayOffset 0 and size 10 fill indexes 4 to 13, possibly over
            // several reads.
            while (totalRead < desiredTotal) {
                int read = stream.Read(array, totalRead,desiredTotal-totalRead);
                if (read <= 0)
                {
                    throw new EndOfStreamException();
                }
                totalRead += read;
            }

            // reset the limit to the original position plus the read-in size
            buffer.limit(buffer.position() + size);
        }
        
          /// <summary>
          /// Array counterpart of the stream parseMessage: the frame lies in inputData from offset
          /// for len bytes, its length prefix is discarded and the rest of that range is merged.
          /// </summary>
          public static T parseMessage<T>(T message, byte[] inputData, int offset, int len) where T : IMessage
          {
              IBuilder msgBuilder = message.WeakCreateBuilderForType();
              CodedInputStream cis = CodedInputStream.CreateInstance(inputData, offset, len);
              cis.ReadRawVarint32();        // read off the size
              
              msgBuilder.WeakMergeFrom(cis);
              IMessage msg = msgBuilder.WeakBuild();
              return (T) msg;
          }   
        
          /// <summary>
          /// Reads a frame straight from a stream: the varint length, then exactly that many bytes
          /// into a pooled buffer, which is parsed and released by the finally block whether or not
          /// parsing succeeds.
          /// </summary>
          public static T parseDelimitedFrom<T>(T message, Stream input) where T : IMessage
          {
              if (logger.IsEntryEnabled) logger.Entry("parseDelimitedFrom {0}", message.GetType());
              // The static reader takes only the prefix bytes from the stream, leaving it at the
              // first body byte for ReadChunk.
              uint size = CodedInputStream.ReadRawVarint32(input);
              
              if (logger.IsTraceEnabled) logger.Trace("Reading size="+ size);
              
              // The varint decodes as a uint; values above int.MaxValue cannot be cast to the int
              // sizes used below, so they are rejected before any allocation.
              if (size > int.MaxValue)
              {
                  throw new InvalidDataException("Invalid message size: " + size);
              }
              
              XsByteBuffer buffer = null;
              
              try
              {
                  buffer = IBM.Ws.Caching.Utils.XsByteBufferManager.getInstance().allocate((int) size);

                  // ReadChunk fills from the buffer's position and sets the limit, so the span
                  // from position to limit is exactly the body.
                  ReadChunk(input, buffer, (int) size);
                  IBuilder builder = message.WeakCreateBuilderForType();
                  CodedInputStream cis = CodedInputStream.CreateInstance(buffer.array(), buffer.position(), buffer.remaining());
                  
                  // WeakBuildPartial does not fail on missing required fields, so that case turns
                  // into the InvalidProtocolBufferException below instead.
                  builder.WeakMergeFrom(cis, ExtensionRegistry.Empty);
                  IMessage returnValue = builder.WeakBuildPartial();
                  
                  if (!returnValue.IsInitialized)
                  {
                      throw newUninitializedMessageException(returnValue).AsInvalidProtocolBufferException();
                  }
                  
                  T returnMessage = (T) returnValue;
                  if (logger.IsExitEnabled) logger.Exit("parseDelimitedFrom");
                  return returnMessage;
              }
              finally
              {
                  // buffer stays null when allocate throws, so release is only called on a buffer
                  // that was actually obtained.
                  if (buffer != null)
                  {
                      buffer.release();
                  }
              }
        
          }
          
          /// <summary>
          /// Used by parseDelimitedFrom, which converts the result into an
          /// InvalidProtocolBufferException before throwing.
          /// </summary>
          public static UninitializedMessageException newUninitializedMessageException(IMessage message)
          {
              return new UninitializedMessageException(message);
          }
          
          /// <summary>
          /// Starts the recursive walk with an empty prefix and returns all the missing required
          /// field paths it collects.
          /// </summary>
          private static System.Collections.Generic.IList<string> findMissingFields(IMessage message)
          {
           System.Collections.Generic.IList<string> results = new System.Collections.Generic.List<string>();
           findMissingFields(message, "", ref results);
           return results;
          }
          
          /// <summary>
          /// Adds to results the path of each required field that message lacks, then recurses into
          /// every set message field, singular or repeated, with a prefix naming the route.
          /// Example: a missing required id inside the third element of items is reported as
          /// items[2].id.
          /// </summary>
          public static void findMissingFields(
            IMessage message,
            string prefix,
            ref System.Collections.Generic.IList<string> results)
          {
            // Required fields are checked through the descriptor, because unset fields never
            // appear in AllFields.
            foreach (FieldDescriptor field in message.DescriptorForType.Fields)
            {
              if (field.IsRequired && !message.HasField(field))
              {
                results.Add(prefix + field.Name);
              }
            }

            // AllFields lists only set fields, so recursion reaches only the sub-messages that are
            // present.
            foreach (System.Collections.Generic.KeyValuePair<FieldDescriptor, object> entry in message.AllFields)
            {
              FieldDescriptor field = entry.Key;
              object value = entry.Value;

              if (field.FieldType == FieldType.Message)
              {
                if (field.IsRepeated)
                {
                  // i counts position in the list, so each element's path carries its own index.
                  int i = 0;
                  foreach (object element in (System.Collections.IList) value)
                  {
                    findMissingFields((IMessage) element,
                                      subMessagePrefix(prefix, field, i++),
                                      ref results);
                  }
                }
                else
                {
                  if (message.HasField(field))
                  {
                    findMissingFields((IMessage) value,
                                      subMessagePrefix(prefix, field, -1),
                                      ref results);
                  }
                }
              }
            }
            }

          /// <summary>
          /// Extensions appear as their full name in parentheses and other fields by plain name.
          /// Index -1 marks a singular field and adds no brackets, and a trailing dot is always
          /// added. Example: prefix "a.", field items and index 2 give "a.items[2].".
          /// </summary>
          public static  string subMessagePrefix(string prefix, FieldDescriptor field, int index)
          {
              System.Text.StringBuilder result = new System.Text.StringBuilder(prefix);
              if (field.IsExtension)
              {
                result.Append('(').Append(field.FullName).Append(')');
              } 
              else
              {
               result.Append(field.Name);
              }
              if (index != -1)
              {
                result.Append('[').Append(index).Append(']');
              }
              result.Append('.');
              return result.ToString();
          }
      
        /// <summary>
        /// Each ByteString's hex dump is wrapped in brackets; a null list prints "null" and an
        /// empty list prints an empty string.
        /// </summary>
        public static string hexString(System.Collections.Generic.IList<ByteString> inputList)
        {
            if (inputList == null) {
                return "null";
            }
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            foreach (ByteString input in inputList) {
                result.Append('[').Append(hexString(input)).Append(']');
            }
            return result.ToString();
        }
        
         /**
         * Convert an input byte array into a string where each char is a hexadecimal digit
         * @param input - the input byte array
         * @return a string of converted characters
         */
        public static string hexString(byte[] input) 
        {
            // Null and empty arrays give the sentinels "null" and "EMPTY", which fromHexString
            // maps back to null and an empty ByteString.
            if (input == null) 
                return "null";
            if (input.Length == 0)
                return "EMPTY";
            
            // Two lowercase digits per byte, high nibble first; for example, byte 0xAB gives "ab",
            // so the output is twice as long as the input.
            System.Text.StringBuilder result = new System.Text.StringBuilder(input.Length * 2);
            for (int i = 0; i < input.Length; i++) {
                byte b = input[i];
                result.Append(toHex((b >> 4) & 0x0f));
                result.Append(toHex(b & 0x0f));
            }
            return result.ToString();
        }
        
        /// <summary>
        /// A nibble value from 0 to 15 indexes its lowercase digit; both hexString overloads reach
        /// this table through toHex.
        /// </summary>
        private static char[] hexDigit = new char[]{'0','1','2','3','4','5','6','7','8','9','a','b','c','d','e','f'};

        /// <summary>
        /// Reverses hexString: null or "null" gives null, "" or "EMPTY" gives an empty ByteString,
        /// and otherwise each pair of characters becomes one byte. Odd lengths and non-hex
        /// characters throw ArgumentException. Example: "0aFF" gives bytes 0x0A and 0xFF.
        /// </summary>
        public static ByteString fromHexString(string s)
        {
            if (s == null || s.Equals("null")){
                return null;
            }
            if (s.Length == 0 || s.Equals("EMPTY")) {
                return ByteString.Empty;
            }
            if ((s.Length % 2) != 0) {
                throw new System.ArgumentException("Odd number of characters: " + s);
            }
            byte[] bytes = new byte[s.Length / 2];
            int j = 0;
            for (int i = 0; i < bytes.Length; i++) {
                int high = fromHexNibble(s[j]);
                int low =  fromHexNibble(s[j+1]);
                // high*16+low stays within 0 to 255; for example, 'F','F' gives 15*16+15 = 255.
                bytes[i] = (byte) ((high * 16 + low) & 0xff);
                j+= 2;
            }
            return ByteString.CopyFrom(bytes);
        }
        
        /// <summary>
        /// Both letter cases are accepted, so upper-case input parses even though hexString writes
        /// lower case.
        /// </summary>
        private static int fromHexNibble(char c1) {
            if (c1 >= '0' && c1 <= '9'){
                return (c1 - '0');
            } else if (c1 >= 'a' && c1 <= 'f') {
                return ((10) + (c1 - 'a'));
            } else if (c1 >= 'A' && c1 <= 'F') {
                return ((10) + (c1 - 'A'));
            } else {
                throw new System.ArgumentException("Bad character: " + c1);
            }
        }
        
        /// <summary>
        /// Gives the same output and the same sentinels as the byte array overload.
        /// </summary>
        public static string hexString(ByteString input) {
            if (input == null)
                return "null";
            if (input.IsEmpty || input.Length == 0)
                return "EMPTY";

            byte[] barray = input.ToByteArray();
            
            System.Text.StringBuilder result = new System.Text.StringBuilder(input.Length*2);
            foreach (byte b in barray) {
                result.Append(toHex((b >> 4) & 0x0f));
                result.Append(toHex(b & 0x0f));
            }
            return result.ToString();
        }
        
        /// <summary>
        /// Masking keeps the index inside the 16-entry table whatever int is passed.
        /// </summary>
        private static char toHex(int nibble) {
            return hexDigit[nibble & 0x0f];
        }
        
          // Convert an input bytelist into a string where each char is a printable ascii character
          public static string escapeBytes(System.Collections.Generic.IList<ByteString> inputList)
          {
            // Each ByteString's escaped form is wrapped in brackets; a null list prints "null".
            if (inputList == null) {
                return "null";
            }
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            foreach (ByteString input in inputList) {
                result.Append('[').Append(escapeBytes(input)).Append(']');
            }
            return result.ToString();                
          }
          
          /**
           * Convert an input byte array into a string where each char is a printable ascii character
           * @param input - the input byte array
           * @return a string of converted characters
           */
          public static string escapeBytes(ByteString input)
          {
              // Escapes bytes C-string style for logging: the listed control characters, backslash
              // and both quotes get named escapes, other bytes below 0x20 become three octal
              // digits, and bytes from 0x20 up are appended as the char with the same code.
              if (input == null) 
                  return "null";
              System.Text.StringBuilder result = new System.Text.StringBuilder(input.Length);
              for (int i = 0; i < input.Length; i++)
              {
                  byte b = input[i];
                  // Matched cases continue the loop, which skips the generic handling below.
                  switch (b)
                  {
                      case (byte)'\a': result.Append("\\a");    continue;
                      case (byte)'\b': result.Append("\\b");    continue;
                      case (byte)'\f': result.Append("\\f");    continue;
                      case (byte)'\n': result.Append("\\n");    continue;
                      case (byte)'\r': result.Append("\\r");    continue;
                      case (byte)'\t': result.Append("\\t");    continue;
                      case (byte)'\v': result.Append("\\v");    continue;
                      case (byte)'\\': result.Append("\\\\");   continue;
                      case (byte)'\'': result.Append("\\\'");   continue;
                      case (byte)'"':  result.Append("\\\"");   continue;
                  }

                  // Octal example: byte 0x1B gives (0x1B>>6)&3 = 0, (0x1B>>3)&7 = 3 and 0x1B&7 =
                  // 3, so the output is "\033". The top digit needs only two bits because every
                  // value reaching it is below 0x20.
                  if (b >= 0x20) {
                      result.Append((char) b);
                  } else {
                      result.Append('\\');
                      result.Append((char) ((uint)'0' + (((uint)b >> 6) & 3)));
                      result.Append((char) ((uint)'0' + (((uint)b >> 3) & 7)));
                      result.Append((char) ((uint)'0' + (b & 7)));
                  }
              }
              return result.ToString();
          }
          
          /**
           * Get the TargetServerIdentifier string version for each of the ByteString ServerEndpointID
           * @param inputList - the list of ByteString ServerEndpointIDs
           * @return the concatenation of the TargetServer strings
           */
          public static string getStringReadableEndpoints(System.Collections.Generic.IList<ByteString> inputList)
          {
              // Each endpoint ID's readable form is wrapped in brackets; a null list prints
              // "null".
              if (inputList == null) {
                  return "null";
              }
              System.Text.StringBuilder result = new System.Text.StringBuilder();
              foreach (ByteString input in inputList) {
                  result.Append('[').Append(getStringReadableEndpoint(input)).Append(']');
              }
              return result.ToString();
          }
          
          /**
           * Get the TargetServerIdentifier string version for a ByteString ServerEndpointID
           * @param endpointId - the ByteString ServerEndpointID
           * @return the TargetServerIdentifier toString() output or the hex output of the endpointId
           */
          public static string getStringReadableEndpoint(ByteString endpointId)
          {
              // Null and empty IDs return "null" and "EMPTY" without a registry lookup.
              if (endpointId == null) {
                  return "null";
              }
              // The first test compares references with the shared Empty instance; the length test
              // catches any other empty instance.
              if ((object)ByteString.Empty == (object)endpointId || endpointId.Length == 0) {
                  return "EMPTY";
              }

              // A registry match prints as the target server's ToString, and an unknown ID falls
              // back to its hex dump.
              XIOTargetServer targetServer = XIORegistry.GetTargetServerForEndpointID(endpointId);
              string result = targetServer != null ? targetServer.ToString() : hexString(endpointId);
              return result;
          }
          
          /// <summary>
          /// Copies the client and session security contexts from messageInfoImpl into the header
          /// builder; each part is added only when its context is non-null. Byte-array values are
          /// copied only when non-null and non-empty, so an empty array and a missing one look the
          /// same on the wire. Scalar values are always set on the client part.
          /// </summary>
          public static void addSecurityContextToHeader(MessageInfoImpl messageInfoImpl, 
              XIOMessageHdr.Builder headerBldr) 
          {
        	  ClientSecurityContext clientSecurityContext = messageInfoImpl.GetClientSecurityContext();
           SessionSecurityContext sessionSecurityContext = messageInfoImpl.GetSessionSecurityContext();

           if (clientSecurityContext != null) 
           {
               if (logger.IsTraceEnabled) logger.Trace("Adding client security context to header, {0}", clientSecurityContext);
               ClientSecurityContextMessage.Builder cliBldr = ClientSecurityContextMessage.CreateBuilder();

            	   cliBldr.SetIvCcAuthenType(clientSecurityContext.getCcAuthenType());
            	   
            	  // set credential to cliBldr if present in clientSecurityContext.
                byte[] credential = clientSecurityContext.getCredential();
                
                if (credential != null && 0 < credential.Length)
                    cliBldr.SetIvCredential(ByteString.CopyFrom(credential));
            	   
                byte[] credentialSerializedDescriptor = clientSecurityContext.getCredentialSerializedDescriptor();

                if (credentialSerializedDescriptor != null && 0 < credentialSerializedDescriptor.Length)
                    cliBldr.SetCredentialSerializedDescriptor(ByteString.CopyFrom(credentialSerializedDescriptor));
                
                cliBldr.SetIvCredentialAuthenType(clientSecurityContext.getCredentialAuthenType());
            	   cliBldr.SetIvSecurityEnabled(clientSecurityContext.isSecurityEnabled());
            	   cliBldr.SetIvSSOEnabled(clientSecurityContext.isSSOEnabled());
            	   
            	   // set SSOToken to cliBldr if present in clientSecurityContext.
            	   byte[] SSOToken = clientSecurityContext.getSSOToken();
                if (SSOToken != null && 0 < SSOToken.Length)
                    cliBldr.SetIvSSOToken(ByteString.CopyFrom(SSOToken));
            	   
                // Setting the built client message replaces any client context already on
                // headerBldr.
                headerBldr.SetClientSecurityContextMsg(cliBldr.Build());
            }

            if (sessionSecurityContext != null)
            {
                if (logger.IsTraceEnabled) logger.Trace("Adding session security context to header, {0}", sessionSecurityContext);
                SessionSecurityContextMessage.Builder sessionCtxBldr = SessionSecurityContextMessage.CreateBuilder();

            	   // set credential to sessionCtxBldr if present in sessionSecurityContext.
                byte[] credential = sessionSecurityContext.getCredential();
                
                if (credential != null && 0 < credential.Length)
                    sessionCtxBldr.SetIvCredential(ByteString.CopyFrom(credential));

                // set credentialSerializedDescriptor to sessionCtxBldr if present in sessionSecurityContext.
                byte[] credentialSerializedDescriptor = sessionSecurityContext.getCredentialSerializedDescriptor();
                if (credentialSerializedDescriptor != null && 0 < credentialSerializedDescriptor.Length)
                    sessionCtxBldr.SetCredentialSerializedDescriptor(ByteString.CopyFrom(sessionSecurityContext.getCredentialSerializedDescriptor()));
                
                // set SSOToken to sessionCtxBldr if present in sessionSecurityContext.
                byte[] SSOToken = sessionSecurityContext.getSSOToken();
                if (SSOToken != null && 0 < SSOToken.Length)
                    sessionCtxBldr.SetIvSSOToken(ByteString.CopyFrom(SSOToken));

                headerBldr.SetSessionSecurityContextMessage(sessionCtxBldr.Build());
            }
          }
        
        // extract security context from header and store into messageInfoImpl
        public static void extractSecurityContextFromHeader(XIOMessageHdr header, 
            MessageInfoImpl messageInfoImpl)
        {
            // Reverses addSecurityContextToHeader and stores whatever it rebuilds into
            // messageInfoImpl.
            if (header.HasClientSecurityContextMsg)
            {
                ClientSecurityContextMessage csm = header.ClientSecurityContextMsg;                

                // A client context is rebuilt only when the header carries an authentication type
                // or a non-empty SSO token; a message with neither leaves messageInfoImpl
                // untouched.
                if (csm.HasIvCcAuthenType || (csm.HasIvSSOToken && !csm.IvSSOToken.IsEmpty))
                {
                    ClientSecurityContext clientSecurityContext = new ClientSecurityContext();

                    if (csm.HasIvCredential)
                        clientSecurityContext.setCredential(csm.IvCredential.ToByteArray());

            if (csm.HasCredentialSerializedDescriptor)
                clientSecurityContext.setCredentialSerializedDescriptor(csm.CredentialSerializedDescriptor.ToByteArray());
                    
                    // The flags are copied unconditionally, so fields that were never set read as
                    // their protobuf defaults.
                    clientSecurityContext.setIsSecurityEnabled(csm.IvSecurityEnabled);
                    clientSecurityContext.setIsSSOEnabled(csm.IvSSOEnabled);
                    
                    if (csm.HasIvSSOToken)
                        clientSecurityContext.setSSOToken(csm.IvSSOToken.ToByteArray());

                    clientSecurityContext.setIvCcAuthenType(csm.IvCcAuthenType);
                    clientSecurityContext.setIvCredentialAuthenType(csm.IvCredentialAuthenType);

                    if (logger.IsTraceEnabled) logger.Trace("Extracted client security context; {0}", clientSecurityContext);

                    messageInfoImpl.SetClientSecurityContext(clientSecurityContext);
                }
            }

            if (header.HasSessionSecurityContextMessage)
            {
                SessionSecurityContextMessage csm = header.SessionSecurityContextMessage;

                // A session context is rebuilt only when a credential or a non-empty SSO token is
                // present; a message carrying only a serialized descriptor is ignored.
                if (csm.HasIvCredential || (csm.HasIvSSOToken && !csm.IvSSOToken.IsEmpty))
                {
                    SessionSecurityContext sessionSecurityContext = new IBM.Ws.Caching.Security.SessionSecurityContext();

                    if (csm.HasIvCredential)
                        sessionSecurityContext.setCredential(csm.IvCredential.ToByteArray());

            if (csm.HasCredentialSerializedDescriptor)
                sessionSecurityContext.setCredentialSerializedDescriptor(csm.CredentialSerializedDescriptor.ToByteArray());
                    
                    if (csm.HasIvSSOToken)
                        sessionSecurityContext.setSSOToken(csm.IvSSOToken.ToByteArray());
                    
                    if (logger.IsTraceEnabled) logger.Trace("Extracted session security context; {0}", sessionSecurityContext);

                    messageInfoImpl.SetSessionSecurityContext(sessionSecurityContext);
                }
            }
        }
    }	

}
