/*
 * Holds the settings for an SSL client connection, filled from ClientProperties in the constructor
 * and changeable afterward through get/set pairs. Key store and trust store names are trimmed, and
 * blank values become null. The password setters pass the value through
 * ClientCredential.DecodePassword. Equality compares all ten string fields against another
 * SSLConfigurationImpl, and the string forms mask both passwords.
 */
using System;
using System.Text;
using IBM.Ws.Caching.Utils;
using IBM.Ws.Caching.Properties;

namespace IBM.Ws.Caching.Security
{
	class SSLConfigurationImpl : SSLConfiguration
	{
		protected String ivAlias;
		protected String ivJsseProvider;
		protected String ivKeyStoreName;
		protected String ivKeyStoreType;
		protected String ivKeyStorePassword;
		protected String ivTrustStoreName;
		protected String ivTrustStoreType;
		protected String ivTrustStorePassword;
		protected String ivProtocol;

		/// <summary>
		/// The constructor does not set this, so it stays null until setCertReqSubjectDN is called.
		/// </summary>
		private String ivCertReqSubjectDN;

		/// <summary>
		/// Store names go through setKeyStore and setTrustStore, so they get the same trim-to-null
		/// handling, but both passwords are stored exactly as given, without DecodePassword. The
		/// JSSE provider starts as null.
		/// </summary>
		internal SSLConfigurationImpl(ClientProperties props)
		{
			ivAlias = props.Alias;
			ivJsseProvider = null;
			this.setKeyStore(props.KeyStore);
			ivKeyStoreType = props.KeyStoreType;
			ivKeyStorePassword = props.KeyStorePassword;
			this.setTrustStore(props.TrustStore);
			ivTrustStoreType = props.TrustStoreType;
			ivTrustStorePassword = props.TrustStorePassword;
            ivProtocol = props.Protocol.ToString();
		}

		public String getAlias()
		{
			return ivAlias;
		}

		public void setAlias(String anAlias)
		{
			ivAlias = anAlias;
		}

		public String getKeyStore()
		{
			return ivKeyStoreName;
		}

		/// <summary>
		/// Trims surrounding whitespace, and null, empty or all-blank input clears the name to
		/// null, so "  a.jks " is stored as "a.jks" and "   " as null.
		/// </summary>
		public void setKeyStore(String fileName)
		{
			if ((fileName == null) || (fileName.Trim().Length == 0))
			{
				ivKeyStoreName = null;
				return;
			}
			ivKeyStoreName = fileName.Trim();
		}

		public String getKeyStorePassword()
		{
			return ivKeyStorePassword;
		}

		/// <summary>
		/// The field is assigned first and then passed by ref, so the stored password is whatever
		/// DecodePassword leaves in it.
		/// </summary>
		public void setKeyStorePassword(String password)
		{
			ClientCredential cred = new ClientCredential();
			ivKeyStorePassword = password;
			cred.DecodePassword(ref ivKeyStorePassword);
		}

		public String getKeyStoreType()
		{
			return ivKeyStoreType;
		}

		public void setKeyStoreType(String format)
		{
			ivKeyStoreType = format;
		}

		public String getTrustStore()
		{
			return ivTrustStoreName;
		}

		public void setTrustStore(String fileName)
		{
			if ((fileName == null) || (fileName.Trim().Length == 0))
			{
				ivTrustStoreName = null;
				return;
			}
			ivTrustStoreName = fileName.Trim();
		}

		public String getTrustStorePassword()
		{
			return ivTrustStorePassword;
		}

		public void setTrustStorePassword(String password)
		{
			ivTrustStorePassword = password;
			ClientCredential cred = new ClientCredential();
			ivTrustStorePassword = password;
			cred.DecodePassword(ref ivTrustStorePassword);
		}

		public String getTrustStoreType()
		{
			return ivTrustStoreType;
		}

		public void setTrustStoreType(String format)
		{
			ivTrustStoreType = format;
		}

		public String getProtocol()
		{
			return ivProtocol;
		}

		public void setProtocol(String p)
		{
			ivProtocol = p;
		}

		public String getContextProvider()
		{
			return ivJsseProvider;
		}

		public void setContextProvider(String provider)
		{
			ivJsseProvider = provider;
		}

		public String getCertReqSubjectDN()
		{
			return ivCertReqSubjectDN;
		}

		public void setCertReqSubjectDN(String subjectDN)
		{
			ivCertReqSubjectDN = subjectDN;
		}

		/// <summary>
		/// Accepts any SSLConfiguration and hands it to the typed overload, which still returns
		/// false unless the object is an SSLConfigurationImpl.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			SSLConfiguration other = obj as SSLConfiguration;
			if (other != null)
			{
				return this.Equals(other);
			}
			return false;
		}

		/// <summary>
		/// Checks reference identity first, then compares every stored field, including both
		/// passwords and the subject DN; any other SSLConfiguration implementation never compares
		/// equal.
		/// </summary>
		public bool Equals(SSLConfiguration config)
		{
			if (this == config)
				return true;

			if (config == null)
				return false;

			SSLConfigurationImpl sslConfig = config as SSLConfigurationImpl;

			if (sslConfig != null)
			{
				return ((checkEquals(ivAlias, sslConfig.ivAlias) &&
					 checkEquals(ivJsseProvider, sslConfig.ivJsseProvider) &&
					 checkEquals(ivKeyStoreName, sslConfig.ivKeyStoreName) &&
					 checkEquals(ivKeyStorePassword, sslConfig.ivKeyStorePassword) &&
					 checkEquals(ivKeyStoreType, sslConfig.ivKeyStoreType) &&
					 checkEquals(ivTrustStoreName, sslConfig.ivTrustStoreName) &&
					 checkEquals(ivTrustStorePassword, sslConfig.ivTrustStorePassword) &&
					 checkEquals(ivTrustStoreType, sslConfig.ivTrustStoreType) &&
					 checkEquals(ivProtocol, sslConfig.ivProtocol) &&
					 checkEquals(ivCertReqSubjectDN, sslConfig.ivCertReqSubjectDN)));
			}
			else
			{
				return false;
			}
		}

		public override String ToString()
		{
			return ToString("");
		}

		/// <summary>
		/// Writes one name=value line per field, each prefixed by indent, with both passwords shown
		/// as xxxxxx, and ends with one more indent and no newline.
		/// </summary>
		public String propsToString(String indent)
		{
			StringBuilder sb = new StringBuilder();
			char strNewLine = '\n';
			sb.Append(indent).Append("alias=" + ivAlias).Append(strNewLine);
			sb.Append(indent).Append("jsseProvider=" + ivJsseProvider).Append(strNewLine);
			sb.Append(indent).Append("keyStoreName=" + ivKeyStoreName).Append(strNewLine);
			sb.Append(indent).Append("keyStoreType=" + ivKeyStoreType).Append(strNewLine);
			sb.Append(indent).Append("keyStorePassword=xxxxxx").Append(strNewLine);
			sb.Append(indent).Append("trustStoreName=" + ivTrustStoreName).Append(strNewLine);
			sb.Append(indent).Append("trustStoreType=" + ivTrustStoreType).Append(strNewLine);
			sb.Append(indent).Append("trustStorePassword=xxxxxx").Append(strNewLine);
			sb.Append(indent).Append("protocol=" + ivProtocol).Append(strNewLine);
			sb.Append(indent).Append("certReqSubjectDN=" + ivCertReqSubjectDN).Append(strNewLine);
			sb.Append(indent);

			return sb.ToString();
		}

		/// <summary>
		/// The indent is added here and again inside propsToString, so ToString("  ") gives
		/// "SSLConfigurationImpl[", then the alias line with four spaces, the other lines with two,
		/// and "  ]" last.
		/// </summary>
		public String ToString(String indent)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("SSLConfigurationImpl[").Append('\n');
			sb.Append(indent).Append(propsToString(indent));
			sb.Append("]");
			return sb.ToString();
		}

		/// <summary>
		/// Null matches only null; otherwise String.Equals applies, which is an ordinal,
		/// case-sensitive comparison.
		/// </summary>
		private bool checkEquals(String s1, String s2)
		{
			if (s1 == null)
				return (s2 == null);
			else
				return s1.Equals(s2);
		}
	}
}
