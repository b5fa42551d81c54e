/*
 * Wraps NLog for the client with a custom logger type plus a one-time static setup of the NLog
 * configuration. The first GetClientLoggerImpl call made while no configuration is installed runs
 * ProcessConfig. ProcessConfig fills global diagnostics context items and asks GetLogConfiguration
 * for a configuration. GetLogConfiguration installs an event-log-only startup configuration, then
 * tries a named file, a default file, and the embedded XML. The directory of the first file target
 * is then remembered and copied into each logger handed out. Instance methods add entry and exit
 * prefixes, lazy message generators, collection formatting, first-failure tagging and localized
 * resource messages on top of the base logging calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Xml;
using NLog;
using NLog.Config;
using NLog.Targets;
using IBM.Ws.Caching.Utils;


namespace IBM.Ws.Caching.Logging
{
    /// <summary>
    /// Logger type handed out by GetClientLoggerImpl. Per-instance state is only LogDir, while
    /// configuration state lives in the static fields and in NLog's LogManager. The level-specific
    /// helpers generally test the matching Is...Enabled flag before building any text, so a
    /// disabled level costs little more than that test.
    /// </summary>
    internal class ClientLoggerImpl : ClientLoggerBase
    {
        /// <summary>
        /// Guards the one-time configuration build in ProcessConfig. It is static, so it serializes
        /// that build across every thread and instance in the AppDomain.
        /// </summary>
        private static readonly object LOCK = new object();

        /// <summary>
        /// Message templates are read from resources embedded in this assembly under the base name
        /// given here. GetMsgFromKey is the only reader, and it turns the null that GetString
        /// returns for an unknown key into an empty string.
        /// </summary>
        private static readonly ResourceManager resourceManager = new ResourceManager("IBM.Ws.Caching.Logging.msg.ClientMessages", Assembly.GetExecutingAssembly());

        /// <summary>
        /// Prefix put in front of entry-trace messages, so Entry("Connect") writes "&gt; Connect".
        /// Entry(Object) and Entry&lt;T&gt;(T) spell the same prefix inside their format string
        /// "&gt; {0}", so a change here must be repeated there.
        /// </summary>
        private const string LOG_ENT = "> ";
        /// <summary>
        /// Prefix put in front of exit-trace messages, so Exit("Get") writes "&lt; Get".
        /// Exit(Object) and Exit&lt;T&gt;(T) spell it inside "&lt; {0}", so the two must be kept in
        /// step.
        /// </summary>
        private const string LOG_EXT = "< ";

        /// <summary>
        /// Shared logger for configuration events written by InfoWinEvent. It starts null and
        /// GetEventLogger fills it on first use. Its name is group plus class, which equals
        /// _EventLoggerComboName.
        /// </summary>
        private static ClientLoggerImpl EVENT_LOGGER = null;

        /// <summary>
        /// Header written at the top of each log file by the built-in configuration. The gdc items
        /// it reads (frameworkVersion, logConfigFile, bralatoAssyFullName, bralatoFileVersion,
        /// bralatoBuildVersion) are filled in by ProcessConfig. Any item that is still unset when the
        /// file opens renders empty. Registry lookups fall back to "Unknown" when the value is
        /// absent.
        /// </summary>
        private const String START_DISPLAY =
                    "${newline}**************** Start Display Current Environment ****************" + 
                    "${newline}" +
                    "\nSystem Name: ${machinename}" +
                    "   .NET Framework: ${gdc:item=frameworkVersion}" +
                    "${newline}" +
                    "\nWindows Name: ${registry:value=ProductName:key=HKEY_LOCAL_MACHINE\\\\SOFTWARE\\\\Microsoft\\\\Windows NT\\\\CurrentVersion:defaultValue=Unknown}" +
                    "\n   Windows OS Version: ${registry:value=CurrentVersion:key=HKEY_LOCAL_MACHINE\\\\SOFTWARE\\\\Microsoft\\\\Windows NT\\\\CurrentVersion:defaultValue=Unknown}" +
                    "\n   Windows CSD Version: ${registry:value=CSDVersion:key=HKEY_LOCAL_MACHINE\\\\SOFTWARE\\\\Microsoft\\\\Windows NT\\\\CurrentVersion:defaultValue=Unknown}" +
                    "${newline}" +
                    "\nProcess Name: ${processname}   Process ID: ${processID}" +
                    "${newline}" +
                    "\nApplication Domain Name: ${AppDomainName}   Application Domain ID: ${AppDomainId}" +
                    "${newline}" +
                    "\nCurrent Date: ${longdate}   Base Directory: ${basedir}" +
                    "${newline}" +
                    "\nLog Configuration: ${gdc:item=logConfigFile}" +
                    "${newline}" +
                    "\nBRALATO .NET Client Assembly: ${gdc:item=bralatoAssyFullName}" +
                    "${newline}" +
                    "\nBRALATO .NET Client Assembly:  File Version ${gdc:item=bralatoFileVersion}  Build ${gdc:item=bralatoBuildVersion}" +
                    "${newline}" +
                    "\nIIS Web Application Context: Web Site  ${WebSiteName}  Web App Virtual Directory  ${WebAppVirtualPath}" +
                    "${newline}" +
                    "\n***************** End Display Current Environment *****************";


        /// <summary>
        /// Holds the same header text as START_DISPLAY, character for character. An edit to one
        /// header has to be copied to the other to keep them matching.
        /// </summary>
        private const String START_TRACE_DISPLAY =
                    "${newline}**************** Start Display Current Environment ****************" +
                    "${newline}" +
                    "\nSystem Name: ${machinename}" +
                    "   .NET Framework: ${gdc:item=frameworkVersion}" +
                    "${newline}" +
                    "\nWindows Name: ${registry:value=ProductName:key=HKEY_LOCAL_MACHINE\\\\SOFTWARE\\\\Microsoft\\\\Windows NT\\\\CurrentVersion:defaultValue=Unknown}" +
                    "\n   Windows OS Version: ${registry:value=CurrentVersion:key=HKEY_LOCAL_MACHINE\\\\SOFTWARE\\\\Microsoft\\\\Windows NT\\\\CurrentVersion:defaultValue=Unknown}" +
                    "\n   Windows CSD Version: ${registry:value=CSDVersion:key=HKEY_LOCAL_MACHINE\\\\SOFTWARE\\\\Microsoft\\\\Windows NT\\\\CurrentVersion:defaultValue=Unknown}" +
                    "${newline}" +
                    "\nProcess Name: ${processname}   Process ID: ${processID}" +
                    "${newline}" +
                    "\nApplication Domain Name: ${AppDomainName}   Application Domain ID: ${AppDomainId}" +
                    "${newline}" +
                    "\nCurrent Date: ${longdate}   Base Directory: ${basedir}" +
                    "${newline}" +
                    "\nLog Configuration: ${gdc:item=logConfigFile}" +
                    "${newline}" +
                    "\nBRALATO .NET Client Assembly: ${gdc:item=bralatoAssyFullName}" +
                    "${newline}" +
                    "\nBRALATO .NET Client Assembly:  File Version ${gdc:item=bralatoFileVersion}  Build ${gdc:item=bralatoBuildVersion}" +
                    "${newline}" +
                    "\nIIS Web Application Context: Web Site  ${WebSiteName}  Web App Virtual Directory  ${WebAppVirtualPath}" +
                    "${newline}" +
                    "\n***************** End Display Current Environment *****************";

        /// <summary>
        /// Installed only while GetLogConfiguration searches for the real configuration. Its single
        /// rule sends Info and higher from the logger named Common.Logging.StartupLogger to a
        /// Windows event log target. That way, messages about finding or failing to load
        /// configuration files are recorded before any file target exists. Its layout uses
        /// AppDomainId and WebSiteNameWithUnderscorePrefix, which is why those renderers are
        /// registered before this XML is parsed.
        /// </summary>
        private const String xmlStartupLoggingConfig =
            @"<?xml version=""1.0"" encoding=""utf-8"" ?>
<nlog xmlns=""http://www.nlog-project.org/schemas/NLog.xsd""
      xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""
      autoReload=""true"">
    <targets>
      <!-- Specification for the Windows Event startup log file. -->
      <target name=""WinSysStartupLogFile"" xsi:type=""EventLog"" log=""BRALATOEventLog"" layout=""${processname}_${processID}_${AppDomainId}${WebSiteNameWithUnderscorePrefix}${newline}${logger}${newline}${message}${newline}${exception:format=toString:separator=&#13;&#10;:maxInnerExceptionLevel=10:innerFormat=toString:separator=&#13;&#10;}"" />
    </targets>
  <rules>
    <!-- Specification for Windows Event file logging.  All loggers write Fatal entries to the Windows Event log BRALATO file. -->
    <logger name=""Common.Logging.StartupLogger"" minlevel=""Info"" writeTo=""WinSysStartupLogFile"" />
  </rules>
</nlog>";

        /// <summary>
        /// Embedded fallback, parsed only when neither configuration file loads. Every file path
        /// contains the process name, process ID and AppDomain ID, so each process and AppDomain
        /// writes its own directory; this fits keepFileOpen with concurrentWrites off. A file past
        /// 10000000 bytes (20000000 for trace) is archived as name_NNNNN.log with a five-digit
        /// sequence, keeping at most 20 archives. START_DISPLAY is pasted into an XML attribute, so
        /// XML attribute normalization turns its literal \n characters into spaces. Line breaks
        /// therefore come only from ${newline}, and the text must contain no double quote.
        /// </summary>
        private const String xmlLoggingConfig =
            @"<?xml version=""1.0"" encoding=""utf-8"" ?>
<nlog xmlns=""http://www.nlog-project.org/schemas/NLog.xsd""
      xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""
      autoReload=""true"">

  <!-- make sure to set 'Copy To Output Directory' option for this file -->
  <!-- go to http://nlog-project.org/wiki/Configuration_file for more information -->

  <!-- the logDir by default is the location specified in the install. If that location
       is not present then it is set to ${basedir}\logs. Change this value if you want
       logs to go to a different location -->
  <variable name=""logDir"" value=""${gdc:item=logDir}""/>

  <targets>
    <target xsi:type=""SplitGroup"" name=""BRALATOCommonTargets"">

      <!-- Specification for the ""System Error"" file. -->
      <target name=""BRALATOErrLogFile"" xsi:type=""File""
              fileName=""${logDir}\${processname}_${processID}_${AppDomainId}${WebSiteNameWithUnderscorePrefix}\SystemErr.log""
              archiveFileName=""${logDir}\${processname}_${processID}_${AppDomainId}${WebSiteNameWithUnderscorePrefix}\SystemErr_{#####}.log""
              archiveAboveSize=""10000000""
              archiveNumbering=""Sequence""
              maxArchiveFiles=""20""
              concurrentWrites=""false""
              keepFileOpen=""true""
              encoding=""iso-8859-1"">
        <layout xsi:type=""LayoutWithHeaderAndFooter"">
          <header xsi:type=""SimpleLayout"" text=""" + START_DISPLAY + @""">
          </header>
          <layout xsi:type=""SimpleLayout""
                  text=""${date:format='['MM'/'dd'/'yy' 'HH\:mm\:ss.ffffffK']'} ${threadid:padCharacter=0:padding=8:fixedLength=true} ${logger:shortName=false:padCharacter= :padding=-36:fixedLength=true} ${level:padding=2:fixedLength=true} ${message} ${exception:format=toString:separator=&#13;&#10;:maxInnerExceptionLevel=10:innerFormat=toString:separator=&#13;&#10;}"">
          </layout>
        </layout>
      </target>
          <!-- Specification for the ""System Output"" file. -->
      <target name=""BRALATOOutLogFile"" xsi:type=""File""
              fileName=""${logDir}\${processname}_${processID}_${AppDomainId}${WebSiteNameWithUnderscorePrefix}\SystemOut.log""
              archiveFileName=""${logDir}\${processname}_${processID}_${AppDomainId}${WebSiteNameWithUnderscorePrefix}\SystemOut_{#####}.log""
              archiveAboveSize=""10000000""
              archiveNumbering=""Sequence""
              maxArchiveFiles=""20""
              concurrentWrites=""false""
              keepFileOpen=""true""
              encoding=""iso-8859-1"">
        <layout xsi:type=""LayoutWithHeaderAndFooter"">        
          <header xsi:type=""SimpleLayout"" text=""" + START_DISPLAY + @""">
          </header>
          <layout xsi:type=""SimpleLayout""
                  text=""${date:format='['MM'/'dd'/'yy' 'HH\:mm\:ss.ffffffK']'} ${threadid:padCharacter=0:padding=8:fixedLength=true} ${logger:shortName=false:padCharacter= :padding=-36:fixedLength=true} ${level:padding=2:fixedLength=true} ${message} ${exception:format=toString:separator=&#13;&#10;:maxInnerExceptionLevel=10:innerFormat=toString:separator=&#13;&#10;}"">
          </layout>
        </layout>
      </target>
      <!-- Specification for the ""System First Failure"" file. -->
      <target name=""WXSFFLogFile"" xsi:type=""File""
              fileName=""${logDir}\${processname}_${processID}_${AppDomainId}${WebSiteNameWithUnderscorePrefix}\SystemFirstFailure.log""
              archiveFileName=""${logDir}\${processname}_${processID}_${AppDomainId}${WebSiteNameWithUnderscorePrefix}\SystemFirstFailure_{#####}.log""
              archiveAboveSize=""10000000""
              archiveNumbering=""Sequence""
              maxArchiveFiles=""20""
              concurrentWrites=""false""
              keepFileOpen=""true""
              encoding=""iso-8859-1"">
        <layout xsi:type=""LayoutWithHeaderAndFooter"">
          <header xsi:type=""SimpleLayout"" text=""" + START_DISPLAY + @""">
          </header>
          <layout xsi:type=""SimpleLayout""
                  text=""${date:format='['MM'/'dd'/'yy' 'HH\:mm\:ss.ffffffK']'} ${threadid:padCharacter=0:padding=8:fixedLength=true} ${logger:shortName=false:padCharacter= :padding=-36:fixedLength=true} ${level:padding=2:fixedLength=true} ${message} ${exception:format=toString:separator=&#13;&#10;:maxInnerExceptionLevel=10:innerFormat=toString:separator=&#13;&#10;}"">
          </layout>
        </layout>
      </target>
      <!-- Specification for the ""System Trace"" file. -->
      <target name=""BRALATOTrcLogFile"" xsi:type=""File""
              fileName=""${logDir}\${processname}_${processID}_${AppDomainId}${WebSiteNameWithUnderscorePrefix}\Trace\SystemTrc.log""
              archiveFileName=""${logDir}\${processname}_${processID}_${AppDomainId}${WebSiteNameWithUnderscorePrefix}\Trace\SystemTrc_{#####}.log""
              archiveAboveSize=""20000000""
              archiveNumbering=""Sequence""
              maxArchiveFiles=""20""
              concurrentWrites=""false""
              keepFileOpen=""true""
              encoding=""iso-8859-1"">
        <layout xsi:type=""LayoutWithHeaderAndFooter"">
          <header xsi:type=""SimpleLayout"" text=""" + START_DISPLAY + @""">
          </header>
          <layout xsi:type=""SimpleLayout""
                  text=""${date:format='['MM'/'dd'/'yy' 'HH\:mm\:ss.ffffffK']'} ${threadid:padCharacter=0:padding=8:fixedLength=true} ${logger:shortName=false:padCharacter= :padding=-36:fixedLength=true} ${level:padding=2:fixedLength=true} ${message} ${exception:format=toString:separator=&#13;&#10;:maxInnerExceptionLevel=10:innerFormat=toString:separator=&#13;&#10;}"">
          </layout>
        </layout>
      </target>  

      <!-- Specification for the Windows Event log file. -->
      <target name=""WinSysLogFile"" xsi:type=""EventLog"" log=""BRALATOEventLog"" layout=""${processname}_${processID}_${AppDomainId}${WebSiteNameWithUnderscorePrefix}${newline}${logger}${newline}${message}${newline}${exception:format=toString:separator=&#13;&#10;:maxInnerExceptionLevel=10:innerFormat=toString:separator=&#13;&#10;}"" />

      <!-- Specification for the ""System Color Console"" file. -->
      <target name=""BRALATOColConsole"" xsi:type=""ColoredConsole"" useDefaultRowHighlightingRules=""true"">
        <layout xsi:type=""SimpleLayout""
                text=""${date:format='['MM'/'dd'/'yy' 'HH\:mm\:ss.ffffffK']'} ${threadid:padCharacter=0:padding=8:fixedLength=true} ${logger:shortName=false:padCharacter= :padding=-36:fixedLength=true} ${level:padding=2:fixedLength=true} ${message} ${exception:format=toString:separator=&#13;&#10;:maxInnerExceptionLevel=10:innerFormat=toString:separator=&#13;&#10;}"">
        </layout>
        <highlight-row backgroundColor=""NoChange"" condition=""level == LogLevel.Debug"" foregroundColor=""Green""/>
        <highlight-row backgroundColor=""NoChange"" condition=""level == LogLevel.Trace"" foregroundColor=""Gray""/>
      </target>
    </target>
  </targets>

  <rules>
    <!-- Specification for System Error file logging.  All loggers write Error and Fatal entries to the System Error log.
         This logging should never be disabled. -->
    <logger name=""*"" minlevel=""Error"" writeTo=""BRALATOErrLogFile"" />

    <!-- Specification for System Output file logging.  All loggers write Info, Warn, Error and Fatal entries to the System Output log.
         This logging should never be disabled. -->
    <logger name=""*"" minlevel=""Info""  writeTo=""BRALATOOutLogFile"">
      <filters><whenEqual layout=""${event-properties:FF}"" compareTo=""FF"" action=""Ignore"" /></filters>
    </logger>

    <!-- Specification for System First Failure logging. -->
    <logger name=""*"" minlevel=""Info"" writeTo=""WXSFFLogFile"">
      <filters><whenNotEqual layout=""${event-properties:FF}"" compareTo=""FF"" action=""Ignore"" /></filters>
    </logger>

    <!-- Specification for System Trace file(s) logging.  All loggers write Exit, Entry, Trace, Debug, FFDC, Info, Warn, Error and Fatal entries to the System Trace log.
         To disable all logging to the System Trace files(s), set the minlevel to ""Off"" -->
    <logger name=""*"" minlevel=""Off"" writeTo=""BRALATOTrcLogFile"" />

    <!-- Specification for Windows Event file logging.  All loggers write Fatal entries to the Windows Event log BRALATO file. -->
    <logger name=""*"" minlevel=""Fatal"" writeTo=""WinSysLogFile"" />

    <!-- Specification for Windows Event file logging. -->
    <logger name=""Common.Logging.ClientLogger"" level=""Info"" writeTo=""WinSysLogFile"" />  

    <!-- Specification for System Color Console logging.  All loggers write Exit, Entry, Trace, Debug, FFDC, Info, Warn, Error and Fatal entries to the System color console.
         To disable all logging to the color console, set the minlevel to ""Off"" -->
    <logger name=""*"" minlevel=""Off""  writeTo=""BRALATOColConsole"" />

</rules>
</nlog>";

        // BEGIN

        // Event logger class name - For reuse in code
        private const String _EventLoggerGroupName = "Common.Logging";

        /// <summary>
        /// Class part of the event logger's name; GetEventLogger joins it to the group name with a
        /// dot.
        /// </summary>
        private const String _EventLoggerClassName = "ClientLoggerImpl";
        /// <summary>
        /// Full name that join produces: "Common.Logging" + "." + "ClientLoggerImpl". Keep it in
        /// step with the two parts if either changes.
        /// </summary>
        internal const String _EventLoggerComboName = "Common.Logging.ClientLoggerImpl";

        // End Event logger class name

        // Log configuration file names

        internal const String DefaultPrimaryLogConfigName = "Client.Net.Log.config";
        /// <summary>
        /// Name of the primary configuration file that ReadLogConfig looks for.
        /// ProcessConfig(string) sets it before a build can start, and null or empty input falls
        /// back to DefaultPrimaryLogConfigName.
        /// </summary>
        private static String _PrimaryLogConfigurationName = null;

        /// <summary>
        /// Second file tried when the primary one cannot be found or parsed. If this one also
        /// fails, the embedded xmlLoggingConfig is parsed instead.
        /// </summary>
        private const String _DefaultLogConfigurationName = "Client.Net.DefaultLog.config";

        // End Log configuration file names

        private static String _logDirFromFileTarget = null;

        // private logDir used to transfer log directory setting
        private String _logDir = null;
        /// <summary>
        /// Directory of the active configuration's first file target. GetClientLoggerImpl
        /// overwrites it on every call with _logDirFromFileTarget. Since NLog hands back one
        /// instance per logger name, every holder of that instance sees the latest value. It stays
        /// null if the configuration has no file target.
        /// </summary>
        public String LogDir
        {
            get 
            {
                return _logDir; 
            }
        
            set 
            {
                _logDir = value;
            
            }
        }
        // END

        public ClientLoggerImpl()
            : base()
        {
        }

        /// <summary>
        /// Level used for every first-failure record. The built-in configuration routes these records
        /// to SystemFirstFailure.log by their FF property.
        /// </summary>
        private static readonly NLog.LogLevel Force = ClientLogLevel.FFDC;
        /// <summary>
        /// Property key and value that mark a first-failure record. The embedded rules read
        /// ${event-properties:FF}. A record whose value equals "FF" is dropped from SystemOut.log
        /// and is the only kind SystemFirstFailure.log accepts.
        /// </summary>
        private static readonly String FF = "FF";

        // This method is used when we have parms in our message
        // there are two parms
        internal static String GetMsg(String key, Object arg)
        {
            // Resolves key through GetMsgFromKey in the thread's UI culture, then formats with
            // String.Format under the current culture. For example, a template "Opened {0}" with
            // arg "grid" gives "Opened grid". A missing or empty key yields an empty template, so
            // the result is empty whatever arg is. A template naming {1} or higher throws
            // FormatException.
            return String.Format(GetMsgFromKey(key), arg);
        }

        //This method is used when we have parms in our message
        // there are 3 parms
        internal static String GetMsg(String key, Object arg1, Object arg2)
        {
            // Same lookup with two arguments for {0} and {1}. String.Format ignores arguments the
            // template never names, so passing more than it uses changes nothing.
            return String.Format(GetMsgFromKey(key), arg1, arg2);
        }
        //This method is used when we have parms in our message
        // there are 4 parms
        internal static String GetMsg(String key, Object arg1, Object arg2, Object arg3)
        {
            // Three-argument form; {0} to {2} are filled in order. The placeholder order comes
            // from the resource text, so a translation may reorder them without a code change.
            return String.Format(GetMsgFromKey(key), arg1, arg2, arg3);
        }

        //This method is used when we have parms in our message
        // there are more than 4 parms
        public static String GetMsg(String key, Object[] args)
        {
            // The array is spread over the placeholders, so element 0 fills {0] and element 1
            // fills {1}. Passing the array itself, not wrapped in another array, is what makes its
            // elements separate arguments.
            return String.Format(GetMsgFromKey(key), args);
        }

        //This method is used when we have parms in our message
        // there are two parms
        internal static String GetMsg<T>(String key, T arg)
        {
            // Generic twin of the Object overload. C# overload resolution prefers this exact-type
            // match when the argument's static type is not Object. The value is boxed when it
            // reaches String.Format, so the output is the same.
            return String.Format(GetMsgFromKey(key), arg);
        }

        //This method is used when we have parms in our message
        // there are 3 parms
        internal static String GetMsg<TArg1, TArg2>(String key, TArg1 arg1, TArg2 arg2)
        {
            // Generic two-argument form; it behaves like GetMsg(String, Object, Object) once the
            // arguments are boxed.
            return String.Format(GetMsgFromKey(key), arg1, arg2);
        }

        //This method is used when we have parms in our message
        // there are 4 parms
        internal static String GetMsg<TArg1, TArg2, TArg3>(String key, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            // Generic three-argument form; the arguments fill {0}, {1} and {2} in order.
            return String.Format(GetMsgFromKey(key), arg1, arg2, arg3);
        }

        //This method is used when we have parms in our message
        // there are more than 4 parms
        public static String GetMsg<TArgs>(String key, TArgs[] args)
        {
            // TArgs is unconstrained, so the array does not convert to Object[]. Each element is
            // boxed into an Object[] so it is spread as the format arguments.
            Object[] boxedArgs = (args == null) ? new Object[] { null } : Array.ConvertAll(args, a => (Object)a);
            // For example, an int[] {3, 7} becomes Object[] {3, 7}, so the template "{0} of {1}"
            // reads "3 of 7". A null array becomes one null element, so {0} renders empty instead
            // of String.Format receiving a null array.
            return String.Format(GetMsgFromKey(key), boxedArgs);
        }

        //This method is to convert key into corresponding message in current locale.
        //key is a string.
        //It returns a string
        internal static String GetMsgFromKey(String aKey)
        {
            // The result is String.Empty for a null or empty key, and further down for a key the
            // resources lack, so callers never receive null.
            String msg = String.Empty;
            if (!String.IsNullOrEmpty(aKey))
            {
                // The raw key text is wrapped in a MessageKey so the lookup goes through the
                // single MessageKey path below.
                msg = GetMsgFromKey(new MessageKey(aKey));
            }
            return msg;
        }

        //This method is to convert key into corresponding message in current locale.
        //key is a MessageKey
        //It returns a string
        internal static String GetMsgFromKey(MessageKey aKey)
        {
            // Passing null as the culture makes the lookup use the calling thread's UI culture.
            return GetMsgFromKey(aKey, null);
        }

        internal static String GetMsgFromKey(MessageKey aKey, CultureInfo currentCultureInfo)
        {
            // CurrentUICulture is the culture that selects resource text. CurrentCulture, by
            // contrast, governs number and date formatting in String.Format.
            if (currentCultureInfo == null)
            {
                currentCultureInfo =
                    System.Threading.Thread.CurrentThread.CurrentUICulture;
            }
            String msg = String.Empty;
            if (aKey != null)
            {
                // ResourceManager searches the requested culture, then its parent cultures, then
                // the neutral resources. A key absent from all of them returns null.
                msg = resourceManager.GetString(aKey.MsgKey, currentCultureInfo);
                if (msg == null)
                {
                    // Null becomes empty so String.Format and the log calls never receive a null
                    // format string.
                    msg = String.Empty;
                }
            }
            return msg;
        }

        /// <summary>
        /// Records which configuration file to try first, then runs the shared build. The name is
        /// stored even when a configuration is already installed. Only a build that actually runs
        /// reads it, so a name passed after the first successful setup has no effect.
        /// </summary>
        internal static void ProcessConfig(string configFileName)
        {
            // Set method-defined log configuration file name

            if ((configFileName != null) && (!"".Equals(configFileName)))
            {
                // A non-empty name is stored as given; ReadLogConfig later appends it to each
                // directory it searches.
                _PrimaryLogConfigurationName = configFileName;
            }
            else
            {
                // Null and "" both select Client.Net.Log.config.
                _PrimaryLogConfigurationName = DefaultPrimaryLogConfigName;
            }

            // End procedure-defined log configuration file name

            ProcessConfig();

        } // end method

        //Reads the log configuration file to process log configuration
        //It should always be called before calling any Logging methods. This
        // method ensures a thread safe lazy initialization.
        private static void ProcessConfig()
        {
            // This is double-checked setup. Callers test Configuration before calling, and the
            // second test inside the lock lets only the first of several racing threads build. The
            // others wait here and then find the configuration installed.
            lock (LOCK)
            {
                // Everything below runs once per installed configuration. The diagnostics context
                // items are set first because layouts read them when rendered, including the
                // file-name render at the end of this block.
                if (NLog.LogManager.Configuration == null)
                {
                    // Set .NET Client Framework version in diagnostic context

                    GlobalDiagnosticsContext.Set("frameworkVersion", System.Environment.Version.ToString() );

                    // End set .Net Client Framework Version

                    // Set BRALATO .NET Client Assembly information in diagnostic context

                    // Get and save the full name of this assembly
                    Assembly bralatoAssy = System.Reflection.Assembly.GetExecutingAssembly();
                    // Assembly.ToString gives the display name (name, version, culture, public key
                    // token), which the header prints.
                    GlobalDiagnosticsContext.Set("bralatoAssyFullName", bralatoAssy.ToString());

                    // Get and save the file version and build version of this assembly

                    String bralatoAssyFullName = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    // The local named bralatoAssyFullName holds the file path from Location,
                    // unlike the context item of the same name set above, which holds the display
                    // name. FileVersionInfo reads the Win32 version resource of that file.
                    FileVersionInfo bralatoAssyFileVersionInfo = FileVersionInfo.GetVersionInfo(bralatoAssyFullName);
                    String bralatoFileVersion = bralatoAssyFileVersionInfo.FileVersion;
                    // The header prints FileVersion as the file version and ProductVersion as the
                    // build.
                    GlobalDiagnosticsContext.Set("bralatoFileVersion", bralatoFileVersion);
                    String bralatoBuildVersion = bralatoAssyFileVersionInfo.ProductVersion;
                    GlobalDiagnosticsContext.Set("bralatoBuildVersion", bralatoBuildVersion);

                    // End set BRALATO .NET Client Assembly information.

                    // Set the logDir diagnostic context property

                    //default value of log directory is the currentworking directory with /logs
                    String logDir = BreadCrumb.LogDir != null ? BreadCrumb.LogDir : 
                        Directory.GetCurrentDirectory() + "\\logs";

                    // For example, with no BreadCrumb directory and a working directory of C:\app,
                    // logDir is C:\app\logs. The embedded configuration's logDir variable reads
                    // this item.
                    GlobalDiagnosticsContext.Set("logDir", logDir);

                    // End set of logDir diagnostic context property

                    NLog.LogManager.Configuration = GetLogConfiguration();

                    // The installed configuration is scanned in AllTargets order for its first
                    // FileTarget; other target kinds are skipped.
                    System.Collections.ObjectModel.ReadOnlyCollection<NLog.Targets.Target> targets =
                    NLog.LogManager.Configuration.AllTargets;

                    foreach(NLog.Targets.Target target in targets)
                    {
                        if (target is NLog.Targets.FileTarget)
                        {
                            // Only the first FileTarget counts, so a configuration whose file
                            // targets write to several directories still yields just this one
                            // directory.
                            NLog.Targets.FileTarget ft = (NLog.Targets.FileTarget)target;

                            // Render the path including the file name with an empty log event info.
                            string fullFileName = ft.FileName.Render(new NLog.LogEventInfo());

                            // Drops the file name and keeps its directory. For example
                            // "C:\app\logs\w3wp_1234_1\SystemErr.log" gives
                            // "C:\app\logs\w3wp_1234_1". A '/' separates as well.
                            string dirOnly = fullFileName.Substring(0, fullFileName.LastIndexOfAny(new char[] { '\\', '/' }));
                            
                            // Stored in the static field so GetClientLoggerImpl can hand it to
                            // every logger. The name is rendered only once, so a later change in a
                            // rendered value such as the logDir item is not reflected. The
                            // rendered name must contain a '\' or '/' for the Substring above to
                            // succeed.
                            _logDirFromFileTarget = dirOnly;
                            
                            // we have the first file target
                            break;
                        }
                    }
                }

            } // end lock
        }

        /// <summary>
        /// Builds the configuration but does not install it, and runs under ProcessConfig's lock.
        /// The order matters: renderers are registered first because both the startup XML and the
        /// real configurations name them. Next the startup configuration is installed so load
        /// progress can be logged, then the files are tried. Finally the startup configuration is
        /// removed so ProcessConfig can install the result.
        /// </summary>
        private static NLog.Config.LoggingConfiguration GetLogConfiguration()
        {
            // Register my layout renderers
            NLog.Config.ConfigurationItemFactory.Default.LayoutRenderers.RegisterDefinition("AppDomainId", typeof(ApplicationDomainIdLayoutRenderer));
            // RegisterDefinition maps a name used in ${...} to a renderer type on the process-wide
            // default factory. A layout naming an unregistered renderer would not resolve, so
            // these calls must come before any XML parse.
            NLog.Config.ConfigurationItemFactory.Default.LayoutRenderers.RegisterDefinition("AppDomainName", typeof(ApplicationDomainNameLayoutRenderer));
            NLog.Config.ConfigurationItemFactory.Default.LayoutRenderers.RegisterDefinition("WebSiteName", typeof(WebSiteNameLayoutRenderer));
            NLog.Config.ConfigurationItemFactory.Default.LayoutRenderers.RegisterDefinition("WebSiteNameWithUnderscorePrefix", typeof(WebSiteNameWithUnderscorePrefixLayoutRenderer));
            NLog.Config.ConfigurationItemFactory.Default.LayoutRenderers.RegisterDefinition("WebAppPhysicalPath", typeof(WebAppPhysicalPathLayoutRenderer));
            NLog.Config.ConfigurationItemFactory.Default.LayoutRenderers.RegisterDefinition("WebAppVirtualPath", typeof(WebAppVirtualPathLayoutRenderer));
            // End register my layout renderers

            // Save initial logger configuration - Windows Event log file for error startup conditions only

            NLog.LogManager.Configuration = StartupLogConfiguration();

            // End initial logger configuration

            NLog.Logger StartupEventLogger = NLog.LogManager.GetLogger("Common.Logging.StartupLogger");

            // Read the log configuration file using newly set initial logger configuration
            // As the log configuration file name will have been set elsewhere to avoid
            // repetitive processing, a file path may have been supplied, or it may simply
            // have the name, and the file itself will be in the local directory... or, maybe not.
            // ReadLogConfig includes a query for a known path in case of the latter.

            NLog.Config.LoggingConfiguration NLogConfiguration = ReadLogConfig(_PrimaryLogConfigurationName, StartupEventLogger);
            
            // End read the log configuration file
            

            if (NLogConfiguration == null)
            {
                // Reached when the primary file was missing or failed to parse; ReadLogConfig has
                // already logged which of the two happened.
                StartupEventLogger.Warn(_PrimaryLogConfigurationName + " failed to load. Attempting to load " + _DefaultLogConfigurationName);

                // Read the default log configuration file - Client.Net.DefaultLog.config
                NLogConfiguration = ReadLogConfig(_DefaultLogConfigurationName, StartupEventLogger);

                // End read the default log configuration file

                if (NLogConfiguration == null)
                {
                    // Both files failed. The context item is set before parsing so the header's
                    // Log Configuration line reads "Default Configuration".
                    StartupEventLogger.Warn(_DefaultLogConfigurationName + " failed to load. Attempting to load internal configuration");
                    NLog.GlobalDiagnosticsContext.Set("logConfigFile", "Default Configuration");
                    // The embedded rules route by level. Error and above go to SystemErr.log, Info
                    // and above to SystemOut.log unless tagged FF, and FF-tagged Info and above to
                    // SystemFirstFailure.log. Fatal goes to the Windows event log. The trace file
                    // and colored console rules are set to Off, so a configuration file must raise
                    // their minlevel to use them.
                    using (StringReader sr = new StringReader(xmlLoggingConfig))
                    {
                        try
                        {
                            XmlReader reader = XmlReader.Create(sr);
                            // A null file name means the configuration is built from the reader
                            // alone.
                            NLogConfiguration = new NLog.Config.XmlLoggingConfiguration(reader, null);
                            StartupEventLogger.Info("Internal configuration loaded successfully.");
                        }
                        catch (Exception ex)
                        {
                            // The failure is logged through the startup configuration, whose rule
                            // accepts Fatal, and then rethrown to ProcessConfig's caller. This
                            // happens before the null assignment below, so the startup
                            // configuration stays installed. Later GetClientLoggerImpl calls then
                            // see a non-null Configuration and do not retry.
                            StartupEventLogger.FatalException("Internal configuration failed to load.", ex);
                            throw ex;
                        }
                    }
                }
                else
                {
                    StartupEventLogger.Info(_DefaultLogConfigurationName + " file loaded successfully");
                }
            }
            else
            {
                // Success messages are at Info, which the startup rule accepts, so each successful
                // load is also recorded in the event log.
                StartupEventLogger.Info(_PrimaryLogConfigurationName + " file loaded successfully");
            }

            // Writes out any startup messages still pending before the startup configuration is
            // dropped.
            NLog.LogManager.Flush();

            // we are done with the startup event logger.
            StartupEventLogger = null;
            // reset config to null to allow GC to release the configuration.
            NLog.LogManager.Configuration = null;

            // Configuration is null at this point. ProcessConfig assigns the returned value, and
            // that assignment is what the callers' null checks see.
            return NLogConfiguration;
        }

        /// <summary>
        /// Parses the startup XML into a fresh configuration on each call; GetLogConfiguration
        /// installs it only for the duration of the search.
        /// </summary>
        private static NLog.Config.LoggingConfiguration StartupLogConfiguration()
        {
            StringReader sr = new StringReader(xmlStartupLoggingConfig);
            XmlReader reader = XmlReader.Create(sr);

            return new NLog.Config.XmlLoggingConfiguration(reader, null);
        }

        // Read the log configuration file
        private static NLog.Config.XmlLoggingConfiguration ReadLogConfig(string fileName, NLog.Logger StartupEventLogger)
        {
            // Returns the parsed configuration, or null when the file is in neither place or
            // cannot be parsed. Nothing is thrown to the caller; every outcome is reported through
            // StartupEventLogger.
            NLog.Config.XmlLoggingConfiguration NLogConfiguration = null;
            String CfgDir = null;
            String currentdirectory = null;

            try
            {
                String loggerConfigFileName = null;

                // Set default log configuration directory

                currentdirectory = Directory.GetCurrentDirectory() + "\\";

                // The .NET application's current working directory is checked first, and then the config directory
                String configurationDirectory = currentdirectory + fileName;
                // The working directory is searched first, and BreadCrumb.ConfigDir only if the
                // first path has no file. For example, working directory C:\app and name
                // Client.Net.Log.config give C:\app\Client.Net.Log.config. A file present in both
                // places is taken from the working directory.
                if (File.Exists(configurationDirectory))
                    loggerConfigFileName = configurationDirectory;

                // End set default log configuration directory

                // Set log configuration directory as defined by BRALATO config code

                // This is a static class variable to the BreadCrumb class
                else if (BreadCrumb.ConfigDir != null)
                {
                    // For example, a ConfigDir of D:\cfg gives D:\cfg\Client.Net.Log.config.
                    CfgDir = BreadCrumb.ConfigDir + "\\";

                    // Save the file name for logging
                    string clientConfigurationDirectory = CfgDir + fileName;
                    if (File.Exists(clientConfigurationDirectory))
                        loggerConfigFileName = clientConfigurationDirectory;

                }

                // End set log configuration directory as defined by BRALATO config code

                // Open log configuration file

                if (loggerConfigFileName != null)
                {
                    // The chosen path goes into the context item before parsing so file headers
                    // show which configuration was used. A later successful step overwrites it.
                    NLog.GlobalDiagnosticsContext.Set("logConfigFile", loggerConfigFileName);
                    // The file is parsed immediately. A malformed file throws into the catch
                    // below, so the caller gets null and moves on to the next candidate.
                    NLogConfiguration = new NLog.Config.XmlLoggingConfiguration(loggerConfigFileName);
                    StartupEventLogger.Info("Located configuration file: " + loggerConfigFileName);
                }
                else
                {
                    // The warning names only the directories actually searched; ConfigDir appears
                    // only when it was set.
                    if (BreadCrumb.ConfigDir == null)
                    {
                        StartupEventLogger.Warn("Failed to find configuration file " + fileName + " located at: " + currentdirectory);
                    }
                    else
                    {
                        StartupEventLogger.Warn("Failed to find configuration file " + fileName + " located at: " + currentdirectory + " or located at: " + CfgDir);
                    }
                }

                // End open log configuration file

            }
            catch (Exception exc)
            {
                // CfgDir is null when the configuration directory was not reached, and string
                // concatenation then renders it as nothing.
                StartupEventLogger.WarnException("Failed to open log configuration file " + fileName + " located at: " + currentdirectory + " or located at: " + CfgDir, exc);
            }

            return NLogConfiguration;

        } // end method ReadLogConfig

        // Static method to call the same method with named event logger
        internal static ClientLoggerImpl GetClientLoggerImpl(String loggerGroupName, String loggerClassName)
        {
            // Lazy setup with the default primary file name. This unlocked check only decides
            // whether to call ProcessConfig, which repeats the check under its lock.
            if (NLog.LogManager.Configuration == null)
            {
                ProcessConfig(DefaultPrimaryLogConfigName);
            }

            // GetLogger returns the same thread-safe instance for each invocation passing
            // the same logger name.
            ClientLoggerImpl retLogger =
            (ClientLoggerImpl)NLog.LogManager.GetLogger((loggerGroupName + "." + loggerClassName), typeof(ClientLoggerImpl));

            // Assign the file target log directory name to the log directory member variable
            retLogger.LogDir = _logDirFromFileTarget;

            // The logger name is group + "." + class, so "Common.Logging" and "ClientLoggerImpl"
            // give "Common.Logging.ClientLoggerImpl". Rules with name "*" match any such name.
            return retLogger;
        }

        /// <summary>
        /// Same as the two-name overload, but lets the first caller pick the primary configuration
        /// file. The file name matters only while no configuration is installed. If one call passes
        /// A.config and builds, a later call passing B.config still gets a logger from the A.config
        /// setup.
        /// </summary>
        internal static ClientLoggerImpl GetClientLoggerImpl(string configFileName, String loggerGroupName, String loggerClassName)
        {
            if (NLog.LogManager.Configuration == null)
            {
                ProcessConfig(configFileName);
            }
            // GetLogger returns the same thread-safe instance for each invocation passing
            // the same logger name.
            ClientLoggerImpl retLogger =
                (ClientLoggerImpl)NLog.LogManager.GetLogger((loggerGroupName + "." + loggerClassName), typeof(ClientLoggerImpl));

            // Assign the file target log directory name to the log directory member variable
            retLogger.LogDir = _logDirFromFileTarget;

            // LogDir now reflects the configuration built by whichever call ran first.
            return retLogger;
        }

        // Creates the event logger used for low level configuration events
        private static void GetEventLogger()
        {
            // There is no lock here. Two threads arriving together both call GetClientLoggerImpl
            // with the same name, so both get the same logger and the field ends up holding that
            // one instance.
            if (EVENT_LOGGER == null)
            {
                // Creating this logger may itself trigger the configuration build with the default
                // file name if none is installed yet.
                EVENT_LOGGER = ClientLoggerImpl.GetClientLoggerImpl(_EventLoggerGroupName, _EventLoggerClassName);
            }
        }

        // We'll keep ff a property on the LogEntry
        internal void FirstFail(Object obj)
        {
            // specify a composite object format
            var li = new LogEventInfo(Force, base.Name, CultureInfo.InvariantCulture, "{0}", new Object[] { obj });
            // Each FirstFail overload builds its own LogEventInfo instead of calling a level
            // method, so it can attach the FF property before Log routes the record. The invariant
            // culture makes numbers and dates format the same on every machine. The object goes
            // through "{0}", so braces in its text are printed as they are rather than read as
            // placeholders.
            li.Properties[FF] = FF;
            Log(li);
        }
        /// <summary>
        /// The message is used with no arguments and the exception is attached. The layouts'
        /// exception renderer then prints it, including up to ten inner exceptions.
        /// </summary>
        public void FirstFailException(String msg, Exception ex)
        {
            LogEventInfo li = new LogEventInfo(Force, Name, CultureInfo.InvariantCulture, msg, null, ex);
            li.Properties[FF] = FF;
            Log(li);
        }
        internal void FirstFail(String msg)
        {
            // This constructor takes no culture and no arguments, so no format arguments are
            // attached to the text.
            LogEventInfo li = new LogEventInfo(Force, Name, msg);
            li.Properties[FF] = FF;
            Log(li);
        }
        internal void FirstFail(String msg, Object arg)
        {
            // One argument fills {0} in msg under the invariant culture.
            LogEventInfo li = new LogEventInfo(Force, Name, CultureInfo.InvariantCulture,  msg, new Object[] { arg });
            li.Properties[FF] = FF;
            Log(li);
        }
        internal void FirstFail(String msg, Object arg1, Object arg2)
        {
            LogEventInfo li = new LogEventInfo(Force, Name, CultureInfo.InvariantCulture,  msg, new Object[] { arg1, arg2 });
            li.Properties[FF] = FF;
            Log(li);
        }
        internal void FirstFail(String msg, Object arg1, Object arg2, Object arg3)
        {
            LogEventInfo li = new LogEventInfo(Force, Name, CultureInfo.InvariantCulture,  msg, new Object[] { arg1, arg2, arg3 });
            li.Properties[FF] = FF;
            Log(li);
        }
        internal void FirstFail(String msg, params Object[] args)
        {
            // Reached with four or more loose arguments or with an explicit array; the array is
            // passed straight through as the format arguments.
            LogEventInfo li = new LogEventInfo(Force, Name, CultureInfo.InvariantCulture, msg, args);
            li.Properties[FF] = FF;
            Log(li);
        }
        internal void FirstFail<TArgument>(TArgument targ)
        {
            // Generic form of FirstFail(Object); boxing the value into the argument array gives
            // the same output as the Object overload.
            var li = new LogEventInfo(Force, Name, CultureInfo.InvariantCulture, "{0}", new Object[] { targ });
            li.Properties[FF] = FF;
            Log(li);
        }
        internal void FirstFail<TArgument>(String msg, TArgument targ)
        {
            // Typed-argument forms mirror the Object forms above. Each value is boxed into the
            // argument array in order, filling {0}, {1} and {2}.
            LogEventInfo li = new LogEventInfo(Force, Name, CultureInfo.InvariantCulture, msg, new Object[] { targ });
            li.Properties[FF] = FF;
            Log(li);
        }
        internal void FirstFail<TArgument1, TArgument2>(String msg, TArgument1 targ1, TArgument2 targ2)
        {
            LogEventInfo li = new LogEventInfo(Force, Name, CultureInfo.InvariantCulture, msg, new Object[] { targ1, targ2 });
            li.Properties[FF] = FF;
            Log(li);
        }
        internal void FirstFail<TArgument1, TArgument2, TArgument3>(String msg, TArgument1 targ1, TArgument2 targ2, TArgument3 targ3)
        {
            LogEventInfo li = new LogEventInfo(Force, Name, CultureInfo.InvariantCulture, msg, new Object[] { targ1, targ2, targ3 });
            li.Properties[FF] = FF;
            Log(li);
        }
        /// <summary>
        /// Generator overloads defer building the text until the level is known to be on. msgFunc
        /// runs only when Trace is enabled and msgFunc is not null, so a disabled level skips its
        /// cost and a null generator logs nothing. The generated text is used as a format string
        /// under the invariant culture.
        /// </summary>
        internal void Trace(LogMessageGenerator msgFunc)
        {
            if (IsTraceEnabled && msgFunc != null)
            {
                Trace(CultureInfo.InvariantCulture, msgFunc());
            }
        }
        internal void Trace(LogMessageGenerator msgFunc, Object arg)
        {
            if (IsTraceEnabled && msgFunc != null)
            {
                // The generated text needs a {0} for arg to appear; arguments beyond the
                // placeholders are simply unused.
                Trace(CultureInfo.InvariantCulture, msgFunc(), arg);
            }
        }
        internal void Trace(LogMessageGenerator msgFunc, Object arg1, Object arg2)
        {
            if (IsTraceEnabled && msgFunc != null)
            {
                Trace(CultureInfo.InvariantCulture, msgFunc(), arg1, arg2);
            }
        }
        internal void Trace(LogMessageGenerator msgFunc, Object arg1, Object arg2, Object arg3)
        {
            if (IsTraceEnabled && msgFunc != null)
            {
                Trace(CultureInfo.InvariantCulture, msgFunc(), arg1, arg2, arg3);
            }
        }
        /// <summary>
        /// This params form also takes four or more arguments or an explicit array.
        /// </summary>
        internal void Trace(LogMessageGenerator msgFunc, params Object[] args)
        {
            if (IsTraceEnabled && msgFunc != null)
            {
                Trace(CultureInfo.InvariantCulture, msgFunc(), args);
            }
        }
        /// <summary>
        /// Typed overloads pass their arguments unchanged to NLog's generic Trace overloads with
        /// the invariant culture.
        /// </summary>
        internal void Trace<TArgument>(LogMessageGenerator msgFunc, TArgument targ)
        {
            if (IsTraceEnabled && msgFunc != null)
            {
                Trace(CultureInfo.InvariantCulture, msgFunc(), targ);
            }
        }
        internal void Trace<TArgument1, TArgument2>(LogMessageGenerator msgFunc, TArgument1 targ1, TArgument2 targ2)
        {
            if (IsTraceEnabled && msgFunc != null)
            {
                Trace(CultureInfo.InvariantCulture, msgFunc(), targ1, targ2);
            }
        }
        internal void Trace<TArgument1, TArgument2, TArgument3>(LogMessageGenerator msgFunc, TArgument1 targ1, TArgument2 targ2, TArgument3 targ3)
        {
            if (IsTraceEnabled && msgFunc != null)
            {
                Trace(CultureInfo.InvariantCulture, msgFunc(), targ1, targ2, targ3);
            }
        }
        /// <summary>
        /// Collection overloads pass Modify.ToString's result as the single argument, so the
        /// message or generated text needs a {0} where the collection should appear, as in "Keys:
        /// {0}".
        /// </summary>
        internal void TraceArray(LogMessageGenerator msgFunc, IDictionary array)
        {
            if (IsTraceEnabled)
            {
                Trace(CultureInfo.InvariantCulture, msgFunc(), Modify.ToString(array));
            }
        }
        internal void TraceArray<TKey, TValue>(LogMessageGenerator msgFunc, IDictionary<TKey, TValue> array)
        {
            if (IsTraceEnabled)
            {
                Trace(CultureInfo.InvariantCulture, msgFunc(), Modify.ToString(array));
            }
        }
        internal void TraceArray(LogMessageGenerator msgFunc, IEnumerable array)
        {
            if (IsTraceEnabled)
            {
                Trace(CultureInfo.InvariantCulture, msgFunc(), Modify.ToString(array));
            }
        }
        /// <summary>
        /// IDictionary also implements IEnumerable. C# picks the most specific overload, so
        /// dictionaries reach the IDictionary forms and other collections the IEnumerable forms.
        /// </summary>
        internal void TraceArray<T>(LogMessageGenerator msgFunc, IEnumerable<T> array)
        {
            if (IsTraceEnabled)
            {
                Trace(CultureInfo.InvariantCulture, msgFunc(), Modify.ToString(array));
            }
        }
        /// <summary>
        /// Fixed-message forms: the caller builds msg even when tracing is off, while the
        /// collection conversion still waits for the level test.
        /// </summary>
        internal void TraceArray(String msg, IDictionary array)
        {
            if (IsTraceEnabled)
            {
                Trace(CultureInfo.InvariantCulture, msg, Modify.ToString(array));
            }
        }
        internal void TraceArray<TKey, TValue>(String msg, IDictionary<TKey, TValue> array)
        {
            if (IsTraceEnabled)
            {
                Trace(CultureInfo.InvariantCulture, msg, Modify.ToString(array));
            }
        }
        internal void TraceArray(String msg, IEnumerable array)
        {
            if (IsTraceEnabled)
            {
                Trace(CultureInfo.InvariantCulture, msg, Modify.ToString(array));
            }
        }
        internal void TraceArray<T>(String msg, IEnumerable<T> array)
        {
            if (IsTraceEnabled)
            {
                Trace(CultureInfo.InvariantCulture, msg, Modify.ToString(array));
            }
        }
        /// <summary>
        /// Debug mirrors the Trace generator overloads, gated on IsDebugEnabled; msgFunc runs only
        /// when that level is on.
        /// </summary>
        internal void Debug(LogMessageGenerator msgFunc)
        {
            if (IsDebugEnabled && msgFunc != null)
            {
                Debug(CultureInfo.InvariantCulture, msgFunc());
            }
        }
        internal void Debug(LogMessageGenerator msgFunc, Object arg)
        {
            if (IsDebugEnabled && msgFunc != null)
            {
                Debug(CultureInfo.InvariantCulture, msgFunc(), arg);
            }
        }
        internal void Debug(LogMessageGenerator msgFunc, Object arg1, Object arg2)
        {
            if (IsDebugEnabled && msgFunc != null)
            {
                Debug(CultureInfo.InvariantCulture, msgFunc(), arg1, arg2);
            }
        }
        internal void Debug(LogMessageGenerator msgFunc, Object arg1, Object arg2, Object arg3)
        {
            if (IsDebugEnabled && msgFunc != null)
            {
                Debug(CultureInfo.InvariantCulture, msgFunc(), arg1, arg2, arg3);
            }
        }
        /// <summary>
        /// Four or more arguments, or an explicit array, land here.
        /// </summary>
        internal void Debug(LogMessageGenerator msgFunc, params Object[] args)
        {
            if (IsDebugEnabled && msgFunc != null)
            {
                Debug(CultureInfo.InvariantCulture, msgFunc(), args);
            }
        }
        internal void Debug<TArgument>(LogMessageGenerator msgFunc, TArgument targ)
        {
            if (IsDebugEnabled && msgFunc != null)
            {
                Debug(CultureInfo.InvariantCulture, msgFunc(), targ);
            }
        }
        internal void Debug<TArgument1, TArgument2>(LogMessageGenerator msgFunc, TArgument1 targ1, TArgument2 targ2)
        {
            if (IsDebugEnabled && msgFunc != null)
            {
                Debug(CultureInfo.InvariantCulture, msgFunc(), targ1, targ2);
            }
        }
        internal void Debug<TArgument1, TArgument2, TArgument3>(LogMessageGenerator msgFunc, TArgument1 targ1, TArgument2 targ2, TArgument3 targ3)
        {
            if (IsDebugEnabled && msgFunc != null)
            {
                Debug(CultureInfo.InvariantCulture, msgFunc(), targ1, targ2, targ3);
            }
        }
        /// <summary>
        /// As in TraceArray, the formatted collection becomes {0} of the generated message.
        /// </summary>
        internal void DebugArray(LogMessageGenerator msgFunc, IDictionary array)
        {
            if (IsDebugEnabled)
            {
                Debug(CultureInfo.InvariantCulture, msgFunc(), Modify.ToString(array));
            }
        }
        internal void DebugArray<TKey, TValue>(LogMessageGenerator msgFunc, IDictionary<TKey, TValue> array)
        {
            if (IsDebugEnabled)
            {
                Debug(CultureInfo.InvariantCulture, msgFunc(), Modify.ToString(array));
            }
        }
        internal void DebugArray(LogMessageGenerator msgFunc, IEnumerable array)
        {
            if (IsDebugEnabled)
            {
                Debug(CultureInfo.InvariantCulture, msgFunc(), Modify.ToString(array));
            }
        }
        internal void DebugArray<T>(LogMessageGenerator msgFunc, IEnumerable<T> array)
        {
            if (IsDebugEnabled)
            {
                Debug(CultureInfo.InvariantCulture, msgFunc(), Modify.ToString(array));
            }
        }
        /// <summary>
        /// Fixed-message form: msg must hold a {0} where the collection text should go.
        /// </summary>
        internal void DebugArray(String msg, IDictionary array)
        {
            if (IsDebugEnabled)
            {
                Debug(CultureInfo.InvariantCulture, msg, Modify.ToString(array));
            }
        }
        internal void DebugArray<TKey, TValue>(String msg, IDictionary<TKey, TValue> array)
        {
            if (IsDebugEnabled)
            {
                Debug(CultureInfo.InvariantCulture, msg, Modify.ToString(array));
            }
        }
        internal void DebugArray(String msg, IEnumerable array)
        {
            if (IsDebugEnabled)
            {
                Debug(CultureInfo.InvariantCulture, msg, Modify.ToString(array));
            }
        }
        internal void DebugArray<T>(String msg, IEnumerable<T> array)
        {
            if (IsDebugEnabled)
            {
                Debug(CultureInfo.InvariantCulture, msg, Modify.ToString(array));
            }
        }
        /// <summary>
        /// Entry puts the "&gt; " prefix ahead of the generated text and hands the result to the
        /// base Entry, running the generator only when entry tracing is on. For example, a
        /// generator returning "Put key={0}" with arg 5 passes "&gt; Put key={0}" along with 5.
        /// </summary>
        internal void Entry(LogMessageGenerator msgFunc)
        {
            if (IsEntryEnabled && msgFunc != null)
            {
                base.Entry(LOG_ENT + msgFunc());
            }
        }
        internal void Entry(LogMessageGenerator msgFunc, Object arg)
        {
            if (IsEntryEnabled && msgFunc != null)
            {
                base.Entry(LOG_ENT + msgFunc(), arg);
            }
        }
        internal void Entry(LogMessageGenerator msgFunc, Object arg1, Object arg2)
        {
            if (IsEntryEnabled && msgFunc != null)
            {
                base.Entry(LOG_ENT + msgFunc(), arg1, arg2);
            }
        }
        internal void Entry(LogMessageGenerator msgFunc, Object arg1, Object arg2, Object arg3)
        {
            if (IsEntryEnabled && msgFunc != null)
            {
                base.Entry(LOG_ENT + msgFunc(), arg1, arg2, arg3);
            }
        }
        /// <summary>
        /// The argument array is passed to the base Entry unchanged.
        /// </summary>
        internal void Entry(LogMessageGenerator msgFunc, params Object[] args)
        {
            if (IsEntryEnabled && msgFunc != null)
            {
                base.Entry(LOG_ENT + msgFunc(), args);
            }
        }
        /// <summary>
        /// Typed forms keep the argument types when passing them to the base Entry, after prefixing
        /// the generated text.
        /// </summary>
        internal void Entry<TArgument>(LogMessageGenerator msgFunc, TArgument targ)
        {
            if (IsEntryEnabled && msgFunc != null)
            {
                base.Entry(LOG_ENT + msgFunc(), targ);
            }
        }
        internal void Entry<TArgument1, TArgument2>(LogMessageGenerator msgFunc, TArgument1 targ1, TArgument2 targ2)
        {
            if (IsEntryEnabled && msgFunc != null)
            {
                base.Entry(LOG_ENT + msgFunc(), targ1, targ2);
            }
        }
        internal void Entry<TArgument1, TArgument2, TArgument3>(LogMessageGenerator msgFunc, TArgument1 targ1, TArgument2 targ2, TArgument3 targ3)
        {
            if (IsEntryEnabled && msgFunc != null)
            {
                base.Entry(LOG_ENT + msgFunc(), targ1, targ2, targ3);
            }
        }
        /// <summary>
        /// Fixed-message form with the prefix added here. A null msg concatenates to just "&gt; ".
        /// </summary>
        internal void Entry(String msg)
        {
            if (IsEntryEnabled)
                base.Entry(LOG_ENT + msg);
        }
        /// <summary>
        /// Prints the object through "&gt; {0}". That writes the prefix inside the format instead
        /// of through LOG_ENT, and keeps braces in the object's text from being read as
        /// placeholders.
        /// </summary>
        internal void Entry(Object obj)
        {
            if (IsEntryEnabled)
                Entry(CultureInfo.InvariantCulture, "> {0}", obj);
        }
        internal void Entry(String msg, Object arg)
        {
            if (IsEntryEnabled)
                base.Entry(LOG_ENT + msg, arg);
        }
        internal void Entry(String msg, Object obj1, Object obj2)
        {
            if (IsEntryEnabled)
                base.Entry(LOG_ENT + msg, obj1, obj2);
        }
        internal void Entry(String msg, Object obj1, Object obj2, Object obj3)
        {
            if (IsEntryEnabled)
                base.Entry(LOG_ENT + msg, obj1, obj2, obj3);
        }
        internal void Entry(String msg, params Object[] args)
        {
            if (IsEntryEnabled)
                base.Entry(LOG_ENT + msg, args);
        }
        /// <summary>
        /// Typed counterpart of Entry(Object), again with the prefix written literally into the
        /// format.
        /// </summary>
        internal void Entry<T>(T val)
        {
            if (IsEntryEnabled)
            {
                base.Entry("> {0}", val);
            }
        }
        /// <summary>
        /// Typed-argument forms prefix msg and pass the arguments on in order.
        /// </summary>
        internal void Entry<TArg>(string msg, TArg arg)
        {
            if (IsEntryEnabled)
            {
                base.Entry(LOG_ENT + msg, arg);
            }
        }
        internal void Entry<TArg1, TArg2>(string msg, TArg1 arg1, TArg2 arg2)
        {
            if (IsEntryEnabled)
            {
                base.Entry(LOG_ENT + msg, arg1, arg2);
            }
        }
        internal void Entry<TArg1, TArg2, TArg3>(string msg, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (IsEntryEnabled)
            {
                base.Entry(LOG_ENT + msg, arg1, arg2, arg3);
            }
        }
        /// <summary>
        /// The formatted collection is passed as a string to the Entry overload that takes a
        /// generator and one argument. That overload checks msgFunc for null, tests IsEntryEnabled
        /// again, and adds the prefix.
        /// </summary>
        internal void EntryArray(LogMessageGenerator msgFunc, IDictionary array)
        {
            if (IsEntryEnabled)
            {
                Entry(msgFunc, Modify.ToString(array));
            }
        }
        internal void EntryArray<TKey, TValue>(LogMessageGenerator msgFunc, IDictionary<TKey, TValue> array)
        {
            if (IsEntryEnabled)
            {
                Entry(msgFunc, Modify.ToString(array));
            }
        }
        internal void EntryArray(LogMessageGenerator msgFunc, IEnumerable array)
        {
            if (IsEntryEnabled)
            {
                Entry(msgFunc, Modify.ToString(array));
            }
        }
        internal void EntryArray<T>(LogMessageGenerator msgFunc, IEnumerable<T> array)
        {
            if (IsEntryEnabled)
            {
                Entry(msgFunc, Modify.ToString(array));
            }
        }
        /// <summary>
        /// Fixed-message collection forms go through the Entry overload taking a string and one
        /// argument, which adds the prefix.
        /// </summary>
        internal void EntryArray(String msg, IDictionary array)
        {
            if (IsEntryEnabled)
            {
                Entry(msg, Modify.ToString(array));
            }
        }
        internal void EntryArray<TKey, TValue>(String msg, IDictionary<TKey, TValue> array)
        {
            if (IsEntryEnabled)
            {
                Entry(msg, Modify.ToString(array));
            }
        }
        internal void EntryArray(String msg, IEnumerable array)
        {
            if (IsEntryEnabled)
            {
                Entry(msg, Modify.ToString(array));
            }
        }
        internal void EntryArray<T>(String msg, IEnumerable<T> array)
        {
            if (IsEntryEnabled)
            {
                Entry(msg, Modify.ToString(array));
            }
        }
        /// <summary>
        /// Unlike Entry, the Exit generator overloads add no prefix here. They call this class's
        /// string Exit overloads, which add LOG_EXT and repeat the IsExitEnabled test. For example,
        /// a generator returning "Get" ends as "&lt; Get".
        /// </summary>
        internal void Exit(LogMessageGenerator msgFunc)
        {
            if (IsExitEnabled && msgFunc != null)
            {
                Exit(msgFunc());
            }
        }
        internal void Exit(LogMessageGenerator msgFunc, Object arg)
        {
            if (IsExitEnabled && msgFunc != null)
            {
                // arg is typed Object, so the call resolves to Exit(String, Object), which adds
                // the prefix.
                Exit(msgFunc(), arg);
            }
        }
        internal void Exit(LogMessageGenerator msgFunc, Object arg1, Object arg2)
        {
            if (IsExitEnabled && msgFunc != null)
            {
                Exit(msgFunc(), arg1, arg2);
            }
        }
        internal void Exit(LogMessageGenerator msgFunc, Object arg1, Object arg2, Object arg3)
        {
            if (IsExitEnabled && msgFunc != null)
            {
                Exit(msgFunc(), arg1, arg2, arg3);
            }
        }
        /// <summary>
        /// The array resolves to Exit(String, params Object[]), which prefixes the text and passes
        /// the array on.
        /// </summary>
        internal void Exit(LogMessageGenerator msgFunc, params Object[] args)
        {
            if (IsExitEnabled && msgFunc != null)
            {
                Exit(msgFunc(), args);
            }
        }
        /// <summary>
        /// Typed arguments resolve to the generic Exit(String, ...) forms, which prefix the text
        /// and keep the argument types.
        /// </summary>
        internal void Exit<TArgument>(LogMessageGenerator msgFunc, TArgument targ)
        {
            if (IsExitEnabled && msgFunc != null)
            {
                Exit(msgFunc(), targ);
            }
        }
        internal void Exit<TArgument1, TArgument2>(LogMessageGenerator msgFunc, TArgument1 targ1, TArgument2 targ2)
        {
            if (IsExitEnabled && msgFunc != null)
            {
                Exit(msgFunc(), targ1, targ2);
            }
        }
        internal void Exit<TArgument1, TArgument2, TArgument3>(LogMessageGenerator msgFunc, TArgument1 targ1, TArgument2 targ2, TArgument3 targ3)
        {
            if (IsExitEnabled && msgFunc != null)
            {
                Exit(msgFunc(), targ1, targ2, targ3);
            }
        }
        /// <summary>
        /// Prefixes msg and passes it on; a null msg leaves just "&lt; ".
        /// </summary>
        internal void Exit(String msg)
        {
            if (IsExitEnabled)
                base.Exit(LOG_EXT + msg);
        }
        /// <summary>
        /// Writes "&lt; " inside the format rather than through LOG_EXT, so braces in the object's
        /// text are printed as they are.
        /// </summary>
        internal void Exit(Object obj)
        {
            if (IsExitEnabled)
                Exit(CultureInfo.InvariantCulture, "< {0}", obj);
        }
        internal void Exit(String msg, Object arg)
        {
            base.Exit(LOG_EXT + msg, arg);
        }
        /// <summary>
        /// Two- and three-argument forms prefix msg and pass the arguments on in order.
        /// </summary>
        internal void Exit(String msg, Object obj1, Object obj2)
        {
            if (IsExitEnabled)
                base.Exit(LOG_EXT + msg, obj1, obj2);
        }
        internal void Exit(String msg, Object obj1, Object obj2, Object obj3)
        {
            if (IsExitEnabled)
                base.Exit(LOG_EXT + msg, obj1, obj2, obj3);
        }
        /// <summary>
        /// The array reaches the base Exit unchanged.
        /// </summary>
        internal void Exit(String msg, params Object[] args)
        {
            if (IsExitEnabled)
                base.Exit(LOG_EXT + msg, args);
        }
        /// <summary>
        /// Typed counterpart of Exit(Object), with the prefix spelled inside the format.
        /// </summary>
        internal void Exit<T>(T val)
        {
            if (IsExitEnabled)
                base.Exit("< {0}", val);
        }
        internal void Exit<TArg>(String msg, TArg arg)
        {
            if (IsExitEnabled)
                base.Exit(LOG_EXT + msg, arg);
        }
        internal void Exit<TArg1, TArg2>(String msg, TArg1 arg1, TArg2 arg2)
        {
            if (IsExitEnabled)
                base.Exit(LOG_EXT + msg, arg1, arg2);
        }
        internal void Exit<TArg1, TArg2, TArg3>(String msg, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (IsExitEnabled)
                base.Exit(LOG_EXT + msg, arg1, arg2, arg3);
        }
        /// <summary>
        /// The call chain runs from the formatted collection to Exit(generator, string), then
        /// Exit&lt;TArg&gt;(String, string), then the base Exit with the "&lt; " prefix. The level
        /// is tested at each of those steps.
        /// </summary>
        internal void ExitArray(LogMessageGenerator msgFunc, IDictionary array)
        {
            if (IsExitEnabled)
            {
                Exit(msgFunc, Modify.ToString(array));
            }
        }
        internal void ExitArray<TKey, TValue>(LogMessageGenerator msgFunc, IDictionary<TKey, TValue> array)
        {
            if (IsExitEnabled)
            {
                Exit(msgFunc, Modify.ToString(array));
            }
        }
        internal void ExitArray(LogMessageGenerator msgFunc, IEnumerable array)
        {
            if (IsExitEnabled)
            {
                Exit(msgFunc, Modify.ToString(array));
            }
        }
        internal void ExitArray<T>(LogMessageGenerator msgFunc, IEnumerable<T> array)
        {
            if (IsExitEnabled)
            {
                Exit(msgFunc, Modify.ToString(array));
            }
        }
        /// <summary>
        /// Fixed-message forms go through Exit&lt;TArg&gt;(String, TArg) with a string argument,
        /// which adds the prefix.
        /// </summary>
        internal void ExitArray(String msg, IDictionary array)
        {
            if (IsExitEnabled)
            {
                Exit(msg, Modify.ToString(array));
            }
        }
        internal void ExitArray<TKey, TValue>(String msg, IDictionary<TKey, TValue> array)
        {
            if (IsExitEnabled)
            {
                Exit(msg, Modify.ToString(array));
            }
        }
        internal void ExitArray(String msg, IEnumerable array)
        {
            if (IsExitEnabled)
            {
                Exit(msg, Modify.ToString(array));
            }
        }
        internal void ExitArray<T>(String msg, IEnumerable<T> array)
        {
            if (IsExitEnabled)
            {
                Exit(msg, Modify.ToString(array));
            }
        }
        /// <summary>
        /// Message-key overloads read the thread's UI culture once and use it both to pick the
        /// resource text and as the format provider. The translation and the formatting of numbers
        /// and dates in arguments therefore agree; under a German UI culture, a decimal 1.5 prints
        /// as 1,5.
        /// </summary>
        internal void Fatal(MessageKey msgKey)
        {
            if (IsFatalEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                // The lookup happens only after the IsFatalEnabled test, so a disabled level skips
                // the resource read.
                Fatal(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo));
            }
        }
        internal void Fatal(MessageKey msgKey, Object arg)
        {
            if (IsFatalEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Fatal(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg);
            }
        }
        internal void Fatal(MessageKey msgKey, Object arg1, Object arg2)
        {
            if (IsFatalEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Fatal(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg1, arg2);
            }
        }
        internal void Fatal(MessageKey msgKey, Object arg1, Object arg2, Object arg3)
        {
            if (IsFatalEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Fatal(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg1, arg2, arg3);
            }
        }
        /// <summary>
        /// This params form also takes four or more arguments.
        /// </summary>
        internal void Fatal(MessageKey msgKey, params Object[] args)
        {
            if (IsFatalEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Fatal(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), args);
            }
        }
        /// <summary>
        /// Typed forms pass their arguments to NLog's generic Fatal overloads with the same
        /// culture.
        /// </summary>
        internal void Fatal<TArg>(MessageKey msgKey, TArg arg)
        {
            if (IsFatalEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Fatal(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg);
            }
        }
        internal void Fatal<TArg1, TArg2>(MessageKey msgKey, TArg1 arg1, TArg2 arg2)
        {
            if (IsFatalEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Fatal(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg1, arg2);
            }
        }
        internal void Fatal<TArg1, TArg2, TArg3>(MessageKey msgKey, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (IsFatalEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Fatal(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg1, arg2, arg3);
            }
        }
        /// <summary>
        /// The formatted collection becomes the single argument, so the resource text needs {0}.
        /// The call goes through Fatal&lt;TArg&gt;(MessageKey, string), which repeats the level
        /// test.
        /// </summary>
        internal void FatalArray(MessageKey msgKey, IDictionary array)
        {
            if (IsFatalEnabled)
            {
                Fatal(msgKey, Modify.ToString(array));
            }
        }
        internal void FatalArray<TKey, TValue>(MessageKey msgKey, IDictionary<TKey, TValue> array)
        {
            if (IsFatalEnabled)
            {
                Fatal(msgKey, Modify.ToString(array));
            }
        }
        internal void FatalArray(MessageKey msgKey, IEnumerable array)
        {
            if (IsFatalEnabled)
            {
                Fatal(msgKey, Modify.ToString(array));
            }
        }
        internal void FatalArray<T>(MessageKey msgKey, IEnumerable<T> array)
        {
            if (IsFatalEnabled)
            {
                Fatal(msgKey, Modify.ToString(array));
            }
        }
        /// <summary>
        /// Exception form: the localized text is logged without arguments, and the exception is
        /// attached for the layouts' exception renderer.
        /// </summary>
        internal void FatalException(MessageKey msgKey, Exception ex)
        {
            if (IsFatalEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                FatalException(GetMsgFromKey(msgKey, currentcultureinfo), ex);
            }
        } // end FatalException method

        // Lets log a message key version of error
        internal void Error(MessageKey msgKey)
        {
            // Same pattern as the Fatal key overloads, gated on IsErrorEnabled. Under the embedded
            // rules these records reach both SystemErr.log and SystemOut.log.
            if (IsErrorEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Error(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo));
            }
        }

        internal void Error(MessageKey msgKey, Object arg)
        {
            if (IsErrorEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Error(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg);
            }
        }
        internal void Error(MessageKey msgKey, Object arg1, Object arg2)
        {
            if (IsErrorEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Error(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg1, arg2);
            }
        }
        internal void Error(MessageKey msgKey, Object arg1, Object arg2, Object arg3)
        {
            if (IsErrorEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Error(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg1, arg2, arg3);
            }
        }
        /// <summary>
        /// This params form also takes four or more arguments, formatted with the UI culture.
        /// </summary>
        internal void Error(MessageKey msgKey, params Object[] args)
        {
            if (IsErrorEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Error(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), args);
            }
        }
        internal void Error<TArg>(MessageKey msgKey, TArg arg)
        {
            if (IsErrorEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Error(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg);
            }
        }
        internal void Error<TArg1, TArg2>(MessageKey msgKey, TArg1 arg1, TArg2 arg2)
        {
            if (IsErrorEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Error(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg1, arg2);
            }
        }
        internal void Error<TArg1, TArg2, TArg3>(MessageKey msgKey, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (IsErrorEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Error(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg1, arg2, arg3);
            }
        }
        /// <summary>
        /// The formatted collection fills {0} of the resource text through
        /// Error&lt;TArg&gt;(MessageKey, string).
        /// </summary>
        internal void ErrorArray(MessageKey msgKey, IDictionary array)
        {
            if (IsErrorEnabled)
            {
                Error(msgKey, Modify.ToString(array));
            }
        }
        internal void ErrorArray<TKey, TValue>(MessageKey msgKey, IDictionary<TKey, TValue> array)
        {
            if (IsErrorEnabled)
            {
                Error(msgKey, Modify.ToString(array));
            }
        }
        internal void ErrorArray(MessageKey msgKey, IEnumerable array)
        {
            if (IsErrorEnabled)
            {
                Error(msgKey, Modify.ToString(array));
            }
        }
        internal void ErrorArray<T>(MessageKey msgKey, IEnumerable<T> array)
        {
            if (IsErrorEnabled)
            {
                Error(msgKey, Modify.ToString(array));
            }
        }
        /// <summary>
        /// The localized text is logged with the exception attached and no format arguments.
        /// </summary>
        internal void ErrorException(MessageKey msgKey, Exception ex)
        {
            if (IsErrorEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                ErrorException(GetMsgFromKey(msgKey, currentcultureinfo), ex);
            }
        } // end ErrorException method

        // Lets log a message key version of warning
        internal void Warn(MessageKey msgKey)
        {
            // Warn key overloads follow the Fatal pattern. Under the embedded rules, Warn reaches
            // SystemOut.log but not SystemErr.log, whose minimum level is Error.
            if (IsWarnEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Warn(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo));
            }
        }
        internal void Warn(MessageKey msgKey, Object arg)
        {
            if (IsWarnEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Warn(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg);
            }
        }
        internal void Warn(MessageKey msgKey, Object arg1, Object arg2)
        {
            if (IsWarnEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Warn(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg1, arg2);
            }
        }
        internal void Warn(MessageKey msgKey, Object arg1, Object arg2, Object arg3)
        {
            if (IsWarnEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Warn(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg1, arg2, arg3);
            }
        }
        internal void Warn(MessageKey msgKey, params Object[] args)
        {
            if (IsWarnEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Warn(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), args);
            }
        }
        internal void Warn<TArg>(MessageKey msgKey, TArg arg)
        {
            if (IsWarnEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Warn(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg);
            }
        }
        internal void Warn<TArg1, TArg2>(MessageKey msgKey, TArg1 arg1, TArg2 arg2)
        {
            if (IsWarnEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Warn(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg1, arg2);
            }
        }
        internal void Warn<TArg1, TArg2, TArg3>(MessageKey msgKey, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (IsWarnEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Warn(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg1, arg2, arg3);
            }
        }
        /// <summary>
        /// The formatted collection fills {0} of the resource text through
        /// Warn&lt;TArg&gt;(MessageKey, string).
        /// </summary>
        internal void WarnArray(MessageKey msgKey, IDictionary array)
        {
            if (IsWarnEnabled)
            {
                Warn(msgKey, Modify.ToString(array));
            }
        }
        internal void WarnArray<TKey, TValue>(MessageKey msgKey, IDictionary<TKey, TValue> array)
        {
            if (IsWarnEnabled)
            {
                Warn(msgKey, Modify.ToString(array));
            }
        }
        internal void WarnArray(MessageKey msgKey, IEnumerable array)
        {
            if (IsWarnEnabled)
            {
                Warn(msgKey, Modify.ToString(array));
            }
        }
        internal void WarnArray<T>(MessageKey msgKey, IEnumerable<T> array)
        {
            if (IsWarnEnabled)
            {
                Warn(msgKey, Modify.ToString(array));
            }
        }
        /// <summary>
        /// The localized text is logged with the exception attached and no format arguments.
        /// </summary>
        internal void WarnException(MessageKey msgKey, Exception ex)
        {
            if (IsWarnEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                WarnException(GetMsgFromKey(msgKey, currentcultureinfo), ex);
            }
        } // end WarnException method

        // Lets log a message key version of information
        internal void Info(MessageKey msgKey)
        {
            // Info key overloads, same pattern. Info is the lowest level the embedded rules send
            // to SystemOut.log.
            if (IsInfoEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Info(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo));
            }
        }
        internal void Info(MessageKey msgKey, Object arg)
        {
            if (IsInfoEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Info(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg);
            }
        }
        internal void Info(MessageKey msgKey, Object arg1, Object arg2)
        {
            if (IsInfoEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Info(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg1, arg2);
            }
        }
        internal void Info(MessageKey msgKey, Object arg1, Object arg2, Object arg3)
        {
            if (IsInfoEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Info(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg1, arg2, arg3);
            }
        }
        internal void Info(MessageKey msgKey, params Object[] args)
        {
            if (IsInfoEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Info(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), args);
            }
        }
        internal void Info<TArg>(MessageKey msgKey, TArg arg)
        {
            if (IsInfoEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Info(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg);
            }
        }
        internal void Info<TArg1, TArg2>(MessageKey msgKey, TArg1 arg1, TArg2 arg2)
        {
            if (IsInfoEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Info(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg1, arg2);
            }
        }
        internal void Info<TArg1, TArg2, TArg3>(MessageKey msgKey, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (IsInfoEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                Info(currentcultureinfo, GetMsgFromKey(msgKey, currentcultureinfo), arg1, arg2, arg3);
            }
        }
        /// <summary>
        /// The formatted collection fills {0} of the resource text through
        /// Info&lt;TArg&gt;(MessageKey, string).
        /// </summary>
        internal void InfoArray(MessageKey msgKey, IDictionary array)
        {
            if (IsInfoEnabled)
            {
                Info(msgKey, Modify.ToString(array));
            }
        }
        internal void InfoArray<TKey, TValue>(MessageKey msgKey, IDictionary<TKey, TValue> array)
        {
            if (IsInfoEnabled)
            {
                Info(msgKey, Modify.ToString(array));
            }
        }
        internal void InfoArray(MessageKey msgKey, IEnumerable array)
        {
            if (IsInfoEnabled)
            {
                Info(msgKey, Modify.ToString(array));
            }
        }
        internal void InfoArray<T>(MessageKey msgKey, IEnumerable<T> array)
        {
            if (IsInfoEnabled)
            {
                Info(msgKey, Modify.ToString(array));
            }
        }
        /// <summary>
        /// The localized text is logged with the exception attached and no format arguments.
        /// </summary>
        internal void InfoException(MessageKey msgKey, Exception ex)
        {
            if (IsInfoEnabled)
            {
                CultureInfo currentcultureinfo = Thread.CurrentThread.CurrentUICulture;
                InfoException(GetMsgFromKey(msgKey, currentcultureinfo), ex);
            }
        } // end InfoException method

        // Method to log a low level configuration INFO message to the windows event log
        internal void InfoWinEvent(MessageKey msgKey)
        {
            // Writes through the shared event logger rather than this one. The level test here is
            // on this logger, and EVENT_LOGGER.Info tests its own level again, so both must have
            // Info enabled. Where the record goes then depends on the rules matching the event
            // logger's name.
            if (IsInfoEnabled)
            {
                // Lazy creation, which may itself trigger the configuration build.
                if (EVENT_LOGGER == null) { GetEventLogger(); }
                EVENT_LOGGER.Info(msgKey);
            }
        }
        internal void InfoWinEvent<TArg>(MessageKey msgKey, TArg arg)
        {
            if (IsInfoEnabled)
            {
                if (EVENT_LOGGER == null) { GetEventLogger(); }
                // On the event logger this resolves to Info<TArg>(MessageKey, TArg), which does
                // the culture-aware lookup and formatting.
                EVENT_LOGGER.Info(msgKey, arg);
            }
        }

        internal void InfoWinEvent<TArg1, TArg2>(MessageKey msgKey, TArg1 arg1, TArg2 arg2)
        {
            if (IsInfoEnabled)
            {
                if (EVENT_LOGGER == null) { GetEventLogger(); }
                EVENT_LOGGER.Info(msgKey, arg1, arg2);
            }
        }

        internal void InfoWinEvent<TArg1, TArg2, TArg3>(MessageKey msgKey, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (IsInfoEnabled)
            {
                if (EVENT_LOGGER == null) { GetEventLogger(); }
                EVENT_LOGGER.Info(msgKey, arg1, arg2, arg3);
            }
        }
    }

}
