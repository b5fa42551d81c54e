/*
 * Decodes a configured password that may start with an algorithm header in braces, and hands the
 * result to a credential generator that is loaded by reflection. ClientUserPassword reads the
 * generator's assembly, class and property string from ClientProperties. It runs DecodePassword on
 * the property string in place. It then creates the named class, sets its Properties value to that
 * string and returns its Credential value. DecodePassword handles only the "xor" header: it turns
 * the payload into bytes by four-to-three six-bit unpacking and then XORs each byte with a fixed
 * mask. A string with no leading brace is left as it was.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using IBM.Ws.Caching.Logging;
using IBM.Ws.Caching.Properties;
using IBM.VeltaNor.Caching.Security;

namespace IBM.Ws.Caching.Security
	{
		internal class ClientCredential
		{
		   private static readonly ClientLogger LOGGER = ClientLogger.GetClientLogger("Client.Security", "ClientCredential");
		   private const Byte XOR_MASK = 0x5F;
		   private const String XOR_CRYPTO_ALGORITHM = "xor";
		   private const String CRYPTO_ALGORITHM_STARTED = "{";
           private const String CRYPTO_ALGORITHM_STOPPED = "}";
           
				 /// <summary>
				 ///  This method decodes a password string that carries an
				 ///  algorithm header such as "{xor}" into plaintext ASCII text
				 /// </summary>
				 /// <param name="encodedString">The encoded password; replaced by the
				 /// decoded password</param>  
				 /// <exception cref="ArgumentException">The encoded string is empty or malformed</exception>    
				 public void DecodePassword(ref String encodedString)
				 {
						if (LOGGER.IsEntryEnabled) 
						{
							 LOGGER.Entry("DecoderPassword");
						}

						// Sixty-four values indexed by their six-bit position; the loop below
						// turns this into a lookup from character code to position.
						Byte[] mimeBase64 =
					  {
							65, 66, 67, 68, 69, 70, 71, 72, 73, 74,
							75, 76, 77, 78, 79, 80, 81, 82, 83, 84,
							85, 86, 87, 88, 89, 90, 97, 98, 99, 100,
							101, 102, 103, 104, 105, 106, 107, 108, 109, 110,
							111, 112, 113, 114, 115, 116, 117, 118, 119, 120,
							121, 122, 48, 49, 50, 51, 52, 53, 54, 55,
							56, 57, 43, 47
					  };
   
						 // Covers the 128 ASCII codes; any code not in the table above keeps 0xff.
						 Byte[] mimeReverseBase64 = new Byte[128];
						 for (int i = 0; i < mimeReverseBase64.Length; i++)
						 {
								mimeReverseBase64[i] = 0xff;
						 }

						 // The index is a byte so it can be stored directly as the six-bit value.
						 for (byte i = 0; i<mimeBase64.Length; i++)
						 {
								mimeReverseBase64[mimeBase64[i]] = i;
						 }

						 if (encodedString == null || encodedString.Length == 0)
						 {
								if (LOGGER.IsTraceEnabled) 
								{
									 LOGGER.Trace("Zero or Null password string");
								}
								throw new ArgumentException(
								 "The encoded string cannot be null or an empty string.");
						 }

						 // A string shorter than 2 characters, or one not starting with the
						 // opening brace, skips all decoding and is returned unchanged.
						 if (encodedString.Length >= 2)
						 {
								int decodedBeginOffset = encodedString.IndexOf(CRYPTO_ALGORITHM_STARTED);
								if (decodedBeginOffset == 0)
								{
									 decodedBeginOffset = decodedBeginOffset + 1;
									 // The search starts after the opening brace, so the result is
									 // -1 when none is found and at least 1 otherwise.
									 int decodedEndOffset = encodedString.IndexOf(CRYPTO_ALGORITHM_STOPPED, decodedBeginOffset);
									 if (decodedEndOffset > 0)
									 {
											// For "{}" the brace index is 1, equal to the begin
											// offset, so an empty header is rejected.
											if (decodedBeginOffset < decodedEndOffset)
											{
												 decodedEndOffset = decodedEndOffset - 1;
												 // The header name is trimmed and lower-cased before
												 // it is compared, so "XOR" also matches.
												 if (encodedString.Substring(decodedBeginOffset, decodedEndOffset).Trim().ToLower().Equals(XOR_CRYPTO_ALGORITHM))
												 {
														String dat = encodedString.Substring(5); //Start String
														if (dat == null)
														{
															 if (LOGGER.IsTraceEnabled) 
															 {
																	LOGGER.Trace("IllegalArgumentException-Only the Algorithm was in place - no string value");
															 }
															 throw new ArgumentException(
																"Only the Algorithm was in place - no string value");
														}

														ASCIIEncoding encoder = new ASCIIEncoding();
														// The payload is taken from index 5 onward, the
														// length of a header written exactly as "{xor}".
														Byte[] bytedString = encoder.GetBytes(encodedString.Substring(5));

														int binLen = bytedString.Length;
														// Walks back from the last character past trailing
														// '=' padding; binLen ends on the last real
														// character.
														while (bytedString[--binLen] == '=')
														{
														}

														// Example: 8 payload characters ending in "==" give
														// binLen 5, so 5 + 1 - 2 = 4 bytes; with one '=' it
														// is 5 bytes, and with none it is 6.
														Byte[] data = new Byte[binLen + 1 - (bytedString.Length / 4)];

														//Convert from binary to base 64:
														for (int i=0; i<bytedString.Length; i++)
														{
															 // Replaces each character in place with its six-bit
															 // value, so the shifts below work on values and not
															 // on characters.
															 bytedString[i] = mimeReverseBase64[bytedString[i]];
														}
            
														// Each pass writes 3 bytes from 4 values; stopping 2
														// short of the end leaves any partial group for the
														// tail step.
														int outLen=data.Length-2;
														int outIdx=0;
														int inIdx=0;
            
														// For a 4-byte result, outLen is 2: one pass fills
														// bytes 0 to 2 from values 0 to 3, and the tail step
														// fills byte 3.
														while (outIdx < outLen)
														{// lots of bit hivinh going on in there.
															 data[outIdx] = (Byte)(
																(bytedString[inIdx] << 2 & 0xff) | (bytedString[inIdx+1] >> 4 & 3));
															 data[outIdx+1] = (Byte)(
																(bytedString[inIdx+1] << 4 & 0xff ) | (bytedString[inIdx+2] >> 2 & 15));
															 data[outIdx+2] = (Byte)(
																(bytedString[inIdx+2] << 6 & 0xff ) | (bytedString[inIdx+3] & 0x3f));
                
															 outIdx+=3;
															 inIdx+=4;
														}
            
														// Writes the one or two bytes left over from a
														// padded final group, taking only as many as
														// data.Length allows.
														if (outIdx < data.Length)
														{
															 data[outIdx++] = (Byte)((bytedString[inIdx] << 2 & 0xff) | (
																bytedString[inIdx + 1] >> 4 & 3));
															 if (outIdx < data.Length)
															 {
																	data[outIdx] = (Byte)((bytedString[inIdx + 1] << 4 & 0xff)
																	 | (bytedString[inIdx + 2] >> 2 & 15));
															 }
														}
            
														//unmask XOR mask.
															Byte[] clean = new Byte[data.Length];
														// The mask is applied byte by byte to the unpacked
														// data to give the plain bytes.
														for (int i=0; i<data.Length; i++)
														{
															clean[i] = (Byte)(XOR_MASK ^ data[i]);
														}

														// The caller's string is overwritten through the ref
														// parameter, so a decoded value replaces the encoded
														// one.
														encodedString = encoder.GetString(clean);

												 }// end of xor algorithm code
												 else 
												 {
														 if (LOGGER.IsTraceEnabled) 
														 {
																LOGGER.Trace("IllegalArgumentException-The encoded string doesn't have the right algorithm header.");
														 }
														 throw new ArgumentException(
															"The encoded string doesn't have a valid algorithm header.");
												 }// end else
											}// end of if decodedBeginOffset < decodedEndOffset statement
											else 
											{
														if (LOGGER.IsTraceEnabled) 
														{
															LOGGER.Trace("Invalid order of algoritim braces '{algorithim}'");
														}
														throw new ArgumentException(
														 "Invalid order of algoritim braces '{algorithim}'");
											}
									 }// end of decodedEndOffset < 0 if statement
									 else 
									 {
											if (LOGGER.IsTraceEnabled) 
											{
												 LOGGER.Trace("No ending algorithim brace char '}' found");
											}
											throw new ArgumentException(
											"No ending algorithim brace char '}' found");
									 }

								}// end of if decodeBeginOffset == 0 )
								
								// note, no algorithm header found - nothing to decrypt in this case
						 // end of if encodedString.length() >= 2
						 }
                         if (LOGGER.IsExitEnabled)
                         {
                             LOGGER.Exit("DecodePassword");
                         }
				 }// end of DecodePassword method
				
				public Object ClientUserPassword(ClientProperties configProperties)
				{
						if (LOGGER.IsEntryEnabled)
						{
							LOGGER.Entry("ClientUserPassword");
						}

						String credentialGeneratorAssembly = configProperties.CredentialGeneratorAssembly;
						String credProps  = configProperties.CredentialGeneratorProps;
						String credGenClass = configProperties.CredentialGeneratorClass;

						// Values shorter than 3 characters are refused before any decoding or
						// loading.
						if (credProps == null || credProps.Length < 3)
						{
							if (LOGGER.IsDebugEnabled)
							{
								LOGGER.Debug(
									new NLog.LogMessageGenerator(
									() => "Client Properties values not set - no Grid authentication credential will be used"));
							}
							throw new ArgumentException("Client Properties values not set - no Grid authentication credential will be used");
						}

						// This runs outside the try below, so a decoding exception skips the exit
						// trace in the finally block.
						DecodePassword(ref credProps);
			
						try
						{
							// If either the class name or the assembly name is missing, a warning
							// is logged and null is returned in place of a credential.
							if(credGenClass != "" && credGenClass != null)
							{
								if(credentialGeneratorAssembly != "" && credentialGeneratorAssembly != null)
								{
									
									try
									{
										// The assembly name is lower-cased before loading.
										credentialGeneratorAssembly = credentialGeneratorAssembly.ToLower();
										Assembly assy = Assembly.Load(credentialGeneratorAssembly);

										if (LOGGER.IsDebugEnabled)
										{
											LOGGER.Debug("The Credential Plug In Assembly Name is {0}", assy.GetName());
										}

										//Create custom credential class object		
										Type t = assy.GetType(credGenClass, true);

										String[] par = new String[1];
										par[0] = credProps;

										// These accessor names select the setter of a Properties
										// property and the getter of a Credential property on the
										// loaded class.
										MethodInfo setProp = t.GetMethod("set_Properties");
										MethodInfo getCred = t.GetMethod("get_Credential");
										
										// This needs a public parameterless constructor; the
										// property string must be set before the credential is
										// read.
										Object o = Activator.CreateInstance(t);

										setProp.Invoke(o, par);
										return getCred.Invoke(o, null);
									}
									catch(FileNotFoundException ex1)
									{
										if (LOGGER.IsTraceEnabled)
										{
											LOGGER.Trace("{0}", ex1.ToString());
										}
										throw;
									}
									catch(FileLoadException ex2)
									{
										if (LOGGER.IsTraceEnabled)
										{
											LOGGER.Trace("{0}", ex2.ToString());
										}
										throw;
									}
									catch(BadImageFormatException ex3)
									{
										if (LOGGER.IsTraceEnabled)
										{
											LOGGER.Trace("{0}", ex3.ToString());
										}
										throw;
									}
									catch(Exception ex4)
									{
										if (LOGGER.IsTraceEnabled)
										{	
											LOGGER.Trace("{0}", ex4.ToString());
										}
										throw;
									}
								}
								else
								{
									if (LOGGER.IsWarnEnabled)
									{
										LOGGER.Warn(new MessageKey("IGNORE_CREDENTIAL_GENERATOR_PROPS_CWOBJ9044W"));
									}
									return null;
								}
							}
							else
							{
								if (LOGGER.IsWarnEnabled)
								{
									LOGGER.Warn(new MessageKey("IGNORE_CREDENTIAL_GENERATOR_PROPS"));
								}
								return null;
							}
						}
						finally
						{
							// Runs on every return and on every exception thrown inside the try.
							if (LOGGER.IsExitEnabled)
							{
								LOGGER.Exit("ClientUserPassword");
							}
						}
						
				}//end of ClientUserPassword
		}//end of class
}
