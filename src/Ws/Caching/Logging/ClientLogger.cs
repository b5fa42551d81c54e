/*
 * Wraps NLog behind a front object whose level checks cost one field read until a real
 * ClientLoggerImpl is needed. Construction stores the group and class names and computes per-level
 * enabled flags from the NLog logging rules that match "group.class". It also subscribes to NLog's
 * configuration-reload event, so those flags are recomputed after each successful reload. Each
 * logging method first consults the matching Is...Enabled property, and only when that passes does
 * it resolve ClientLoggerImpl, which also unsubscribes from the reload event, and forward its
 * arguments unchanged. From then on every property and call reads the implementation instead of
 * the cached flags, while the static message-lookup helpers forward straight to ClientLoggerImpl
 * without touching any instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Globalization;
using System.Runtime.CompilerServices;

using NLog;
using NLog.Config;

namespace IBM.Ws.Caching.Logging
{
    /// <summary>
    /// VeltaNor eXtreme Scale .NET Client Logger
    /// 
    /// This is the ClientLogger used by the Client.Net components. It is based on the NLog logging framework.
    /// 
    /// Lazy Initialization Performance Enhancement:
    /// The performance critical logging methods are the statement rich logging methods such as Trace, Debug, Entry, and Exit.
    /// This class contains absolute minimum logic such that the methods can be quickly repeated. During construction it
    /// caches into volatile fields, for each log level, whether any logging rule of the current NLog configuration that
    /// matches this logger name enables that level. These cached values are refreshed whenever the NLog configuration
    /// is reloaded successfully.
    /// 
    /// The real ClientLoggerImpl is resolved lazily, on the first logging statement whose level is enabled (or immediately
    /// when GetClientLoggerImmediate is used). Once it is resolved, the configuration event handlers are deregistered and
    /// all enabled checks and logging statements are forwarded to it.
    /// </summary>
    internal class ClientLogger
    {
        /// <summary>
        /// Leaves every field at its default: the names are null, no reload handler is subscribed
        /// and all nine cached flags are false. Every gated logging call therefore returns without
        /// output, and only ungated members such as LogDir or FirstFail would resolve
        /// ClientLoggerImpl, with null names.
        /// </summary>
        private ClientLogger() { }

        /// <summary>
        /// Used by the two-argument factories. It supplies a fixed config file name, which
        /// DetermineIfLogLevelEnabled falls back to when NLog has no configuration and which is
        /// later handed to ClientLoggerImpl.
        /// </summary>
        private ClientLogger(string loggerGroupName, string loggerClassName)
        {
            InitializeClientLogger("Client.Net.Log.config", loggerGroupName, loggerClassName);
        }

        /// <summary>
        /// Same initialization with a caller-chosen config file name. The name is only read when
        /// NLog has no configuration loaded or when ClientLoggerImpl is resolved.
        /// </summary>
        private ClientLogger(string configFileName, string loggerGroupName, string loggerClassName)
        {
            InitializeClientLogger(configFileName, loggerGroupName, loggerClassName);
        }

        /// <summary>
        /// Stores the logger names, determines the enabled log levels and registers the configuration event handlers.
        /// </summary>
        /// <param name="configFileName"></param>
        /// <param name="loggerGroupName"></param>
        /// <param name="loggerClassName"></param>
        private void InitializeClientLogger(string configFileName, string loggerGroupName, string loggerClassName)
        {
            // The file name is stored because two later steps need it: the fallback ProcessConfig
            // call in DetermineIfLogLevelEnabled and the ClientLoggerImpl lookup in
            // GetClientLoggerImpl.
            this._loggerConfigFileName = configFileName;

            this._loggerGroupName = loggerGroupName;
            this._loggerClassName = loggerClassName;
            // Builds the name the NLog rules are matched against. For example, group "Cache" and
            // class "Map" give "Cache.Map". A null part is treated as an empty string by the
            // concatenation, so a null group with class "Map" gives ".Map".
            this._loggerComboName = this._loggerGroupName + '.' + this._loggerClassName;

            // Flags are computed on the constructing thread before the handler is subscribed. Any
            // reload that completes after the subscription recomputes them again.
            this.DetermineIfLogLevelEnabled();
            // After this call the static LogManager event holds a reference to this instance until
            // DeregisterEventHandlers removes the delegate.
            this.RegisterEventHandlers();
        }

        /// <summary>
        /// Subscribes only to ConfigurationReloaded and counts the subscription, so
        /// DeregisterEventHandlers can tell whether there is a delegate to remove. The lock is
        /// static, so subscriptions from all ClientLogger instances are serialized.
        /// </summary>
        private void RegisterEventHandlers()
        {
            lock (_EventLock)
            {
                // Each call adds another delegate; the counter records how many removals this
                // instance owes.
                LogManager.ConfigurationReloaded += this.HandleConfigReloaded;
                _RegisteredEventHandlerConfigReloadedCount++;
            }
        }

        /// <summary>
        /// Removes at most one subscription per event, and only when that event's counter is
        /// positive. Calling it twice, or on an instance that never subscribed, leaves the events
        /// untouched and keeps the counters at zero or above.
        /// </summary>
        private void DeregisterEventHandlers()
        {
            lock (_EventLock)
            {
                // Guarded by the counter, so a removal only happens for a subscription this
                // instance recorded.
                if (_RegisteredEventHandlerConfigChangedCount > 0)
                {
                    LogManager.ConfigurationChanged -= this.HandleConfigChanged;
                    _RegisteredEventHandlerConfigChangedCount--;
                }

                // Same counted removal for the reload event; the decrement stays inside the lock
                // so the counter matches the number of delegates still attached.
                if (_RegisteredEventHandlerConfigReloadedCount > 0)
                {
                    LogManager.ConfigurationReloaded -= this.HandleConfigReloaded;
                    _RegisteredEventHandlerConfigReloadedCount--;
                }
            }
        }

        /// <summary>
        /// Removes the configuration event handlers of this logger when it is finalized.
        /// </summary>
        /// 
        ~ClientLogger()
        {
            LogManager.ConfigurationReloaded -= this.HandleConfigReloaded;
            this.DeregisterEventHandlers();
        }

        #region Class Constructor Methods of Client Logger

        /// <summary>
        /// Returns a logger whose implementation is resolved lazily, on the first statement whose
        /// level passes. It uses the default config file name chosen by the two-argument
        /// constructor.
        /// </summary>
        internal static ClientLogger GetClientLogger(string loggerGroupName, string loggerClassName)
        {
            return new ClientLogger(loggerGroupName, loggerClassName);
        }

        /// <summary>
        /// Lazy variant with an explicit config file name. Apart from the rule scan, nothing
        /// happens until a gated call passes or an ungated member is used.
        /// </summary>
        internal static ClientLogger GetClientLogger(string configFileName, string loggerGroupName, string loggerClassName)
        {
            return new ClientLogger(configFileName, loggerGroupName, loggerClassName);
        }

        /// <summary>
        /// Resolves ClientLoggerImpl before returning, which also removes the reload subscription.
        /// Afterwards every Is...Enabled property and every call goes straight to the
        /// implementation.
        /// </summary>
        internal static ClientLogger GetClientLoggerImmediate(string loggerGroupName, string loggerClassName)
        {
            ClientLogger logger = new ClientLogger(loggerGroupName, loggerClassName);
            // Forces resolution even when every cached level is false, so nothing is deferred.
            logger.GetClientLoggerImpl();
            return logger;
        }

        /// <summary>
        /// Eager variant with an explicit config file name; it resolves at once, exactly as the
        /// two-argument eager factory does.
        /// </summary>
        internal static ClientLogger GetClientLoggerImmediate(string configFileName, string loggerGroupName, string loggerClassName)
        {
            ClientLogger logger = new ClientLogger(configFileName, loggerGroupName, loggerClassName);
            logger.GetClientLoggerImpl();
            return logger;
        }
        #endregion

        #region Non-Class Constructor Methods of Client Logger

        /// <summary>
        /// Implements lazy initialization to get the actual ClientLogger.
        /// </summary>
        private void GetClientLoggerImpl()
        {
            // The single resolution point used by every forwarding member. This class never clears
            // the field once it is assigned, so later calls return after the null test.
            if (_ClientLoggerImpl == null)
            {
                // Passes the stored file, group and class names; how the implementation is
                // obtained is up to ClientLoggerImpl.GetClientLoggerImpl.
                _ClientLoggerImpl = ClientLoggerImpl.GetClientLoggerImpl(this._loggerConfigFileName, this._loggerGroupName, this._loggerClassName);
                // Once the implementation exists, every property forwards to it and the cached
                // flags are no longer read. Recomputing them on reload would be wasted work, so
                // the handler is removed, and this also drops LogManager's reference to the
                // instance.
                this.DeregisterEventHandlers();
            }
        }

        /// <summary>
        /// This method handles NLog configuration reload events. When the reload succeeded, the cached
        /// enabled flags of all log levels are determined again.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void HandleConfigReloaded(object sender, LoggingConfigurationReloadedEventArgs eventArgs)
        {
            // A failed reload leaves the previously computed flags as they were; only a successful
            // reload triggers a full recomputation.
            if (eventArgs.Succeeded)
            {
                this.DetermineIfLogLevelEnabled();
            }
        }

        /// <summary>
        /// HandleConfigChanged does nothing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        private void HandleConfigChanged(object sender, LoggingConfigurationChangedEventArgs eventArgs)
        {
        }

        /// <summary>
        /// This method determines if any logging rule matches this ClientLogger name, for a given log level.
        /// </summary>
        private void DetermineIfLogLevelEnabled()
        {
            // All nine flags are cleared first because the loop below only ORs enabled levels in.
            // Without the reset, a level that a reload switched off would stay true.
            this._IsFatalEnabled = false;
            this._IsErrorEnabled = false;
            this._IsWarnEnabled = false;
            this._IsInfoEnabled = false;
            this._IsFFDCEnabled = false;
            this._IsDebugEnabled = false;
            this._IsTraceEnabled = false;
            this._IsEntryEnabled = false;
            this._IsExitEnabled = false;

            // try to process client log configuration file if NLog native configuration parser failed
            if (LogManager.Configuration == null)
            {
                ClientLoggerImpl.ProcessConfig(this._loggerConfigFileName);
            }

            IList<LoggingRule> loggingRules = null;
            // Configuration is read again after the fallback. If it is still null, loggingRules
            // stays null, all flags remain false, and gated calls log nothing until a successful
            // reload fills them in.
            if (LogManager.Configuration != null)
            {
                loggingRules = LogManager.Configuration.LoggingRules;
            }

            // An empty rule list is treated the same as no configuration: every flag stays false.
            if (loggingRules != null && loggingRules.Count > 0)
            {
                foreach (LoggingRule logRule in loggingRules)
                {
                    // Every rule whose name pattern matches the combined name contributes, and one
                    // matching rule is enough to turn a level on. Example: with logger
                    // "Cache.Map", a rule "Cache.*" enabling Info through Fatal and a rule
                    // "Cache.Map" enabling only Debug together yield true for Debug, Info, Warn,
                    // Error and Fatal, while Trace stays false.
                    if (logRule.NameMatches(this._loggerComboName))
                    {
                        this._IsFatalEnabled |= logRule.IsLoggingEnabledForLevel(LogLevel.Fatal);
                        this._IsErrorEnabled |= logRule.IsLoggingEnabledForLevel(LogLevel.Error);
                        this._IsWarnEnabled |= logRule.IsLoggingEnabledForLevel(LogLevel.Warn);
                        this._IsInfoEnabled |= logRule.IsLoggingEnabledForLevel(LogLevel.Info);
                        // The custom FFDC, Entry and Exit levels are tested against each rule on
                        // their own, so their flags can differ from the built-in flags.
                        this._IsFFDCEnabled |= logRule.IsLoggingEnabledForLevel(ClientLogLevel.FFDC);
                        this._IsDebugEnabled |= logRule.IsLoggingEnabledForLevel(LogLevel.Debug);
                        this._IsTraceEnabled |= logRule.IsLoggingEnabledForLevel(LogLevel.Trace);
                        this._IsEntryEnabled |= logRule.IsLoggingEnabledForLevel(ClientLogLevel.Entry);
                        this._IsExitEnabled |= logRule.IsLoggingEnabledForLevel(ClientLogLevel.Exit);
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// IsEnabled(...) Interface....
        /// 
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        internal bool IsEnabled(LogLevel level)
        {
            // Starts false, so a null level reports disabled without touching the implementation
            // or the cached flags.
            bool isEnabled = false;

            if (null != level)
            {
                // Before resolution the answer comes from the cached flags, chosen by the level's
                // ordinal rather than by comparing level objects.
                if (this._ClientLoggerImpl == null)
                {
                    // The ordinal picks the flag. Any level with ordinal 0 reads the Trace flag,
                    // ordinal 2 reads the Info flag, and so on. A custom level that shares an
                    // ordinal is judged by the built-in flag, not by its own cached flag. For
                    // example, a level with ordinal 0 returns _IsTraceEnabled even when
                    // _IsEntryEnabled holds a different value.
                    switch (level.Ordinal)
                    {
                        case 5: // Fatal=5
                            isEnabled = this._IsFatalEnabled;
                            break;

                        case 4: // Error=4
                            isEnabled = this._IsErrorEnabled;
                            break;

                        case 3: // Warn=3
                            isEnabled = this._IsWarnEnabled;
                            break;

                        case 2: // Info=2, also FFDC
                            isEnabled = this._IsInfoEnabled;
                            break;

                        case 1: // Debug=1
                            isEnabled = this._IsDebugEnabled;
                            break;

                        case 0: // Trace=0, also Entry and Exit
                            isEnabled = this._IsTraceEnabled;
                            break;

                        // Ordinals outside 0 to 5, such as NLog's Off level, report disabled.
                        default:
                            isEnabled = false;
                            break;
                    }
                }
                else
                {
                    // After resolution the implementation decides, and the cached flags are
                    // ignored from here on.
                    isEnabled = this._ClientLoggerImpl.IsEnabled(level);
                }
            }
            return isEnabled;
        }
        #endregion

        #region Properties of Client Logger

        /// =============================================================================================
        /// 
        /// IsFatalEnabled Property
        /// 
        /// -------------
        /// Description:
        /// -------------
        /// 
        /// The IsFatalEnabled property is used to determine, before writing a diagnostic to a log, whether
        /// Fatal level logging is turned on for the ClientLogger. This can prevent unwanted execution 
        /// of code, such as extra, expensive actions taken by invoking a logging method.
        /// 
        /// ------------------
        /// Return Conditions:
        /// ------------------
        /// 
        /// This method returns true if Fatal level logging is turned on for the ClientLogger, false otherwise.
        /// </summary>
        /// <param></param>
        /// <returns></returns>
        internal bool IsFatalEnabled
        {
            get
            {
                // Before resolution this returns the flag last computed from the matching rules. A
                // reload on another thread may rewrite it, and the volatile read sees the new
                // value without a lock. Reading this property never resolves the implementation.
                if (this._ClientLoggerImpl == null)
                {
                    return this._IsFatalEnabled;
                }
                else
                {
                    return this._ClientLoggerImpl.IsFatalEnabled;
                }
            }
        }
        
        /// =============================================================================================
        /// 
        /// IsErrorEnabled Property
        /// 
        /// -------------
        /// Description:
        /// -------------
        /// 
        /// The IsErrorEnabled property is used to determine, before writing a diagnostic to a log, whether
        /// Error level logging is turned on for the ClientLogger. This can prevent unwanted execution 
        /// of code, such as extra, expensive actions taken by invoking a logging method.
        /// 
        /// ------------------
        /// Return Conditions:
        /// ------------------
        /// 
        /// This method returns true if Error level logging is turned on for the ClientLogger, false otherwise.
        /// </summary>
        /// <param></param>
        /// <returns></returns>
        internal bool IsErrorEnabled
        {
            get
            {
                // Gate for every Error, ErrorArray and ErrorException overload. Until the
                // implementation exists, the check costs a null test and one field read.
                if (this._ClientLoggerImpl == null)
                {
                    return this._IsErrorEnabled;
                }
                else
                {
                    return this._ClientLoggerImpl.IsErrorEnabled;
                }
            }
        }
        
        /// =============================================================================================
        /// 
        /// IsWarnEnabled Property
        /// 
        /// -------------
        /// Description:
        /// -------------
        /// 
        /// The IsWarnEnabled property is used to determine, before writing a diagnostic to a log, whether
        /// Warn level logging is turned on for the ClientLogger. This can prevent unwanted execution 
        /// of code, such as extra, expensive actions taken by invoking a logging method.
        /// 
        /// ------------------
        /// Return Conditions:
        /// ------------------
        /// 
        /// This method returns true if Warn level logging is turned on for the ClientLogger, false otherwise.
        /// </summary>
        /// <param></param>
        /// <returns></returns>
        internal bool IsWarnEnabled
        {
            get
            {
                // Gate for Warn, WarnArray and WarnException. A false value means those calls
                // return before ClientLoggerImpl is created.
                if (this._ClientLoggerImpl == null)
                {
                    return this._IsWarnEnabled;
                }
                else
                {
                    return this._ClientLoggerImpl.IsWarnEnabled;
                }
            }
        }

        /// =============================================================================================
        /// 
        /// IsInfoEnabled Property
        /// 
        /// -------------
        /// Description:
        /// -------------
        /// 
        /// The IsInfoEnabled property is used to determine, before writing a diagnostic to a log, whether
        /// Info level logging is turned on for the ClientLogger. This can prevent unwanted execution 
        /// of code, such as extra, expensive actions taken by invoking a logging method.
        /// 
        /// ------------------
        /// Return Conditions:
        /// ------------------
        /// 
        /// This method returns true if Info level logging is turned on for the ClientLogger, false otherwise.
        /// </summary>
        /// <param></param>
        /// <returns></returns>
        internal bool IsInfoEnabled
        {
            get
            {
                // Gate for the Info family and for InfoWinEvent. IsEnabled(LogLevel.Info) reaches
                // the same cached flag through the ordinal switch.
                if (this._ClientLoggerImpl == null)
                {
                    return this._IsInfoEnabled;
                }
                else
                {
                    return this._ClientLoggerImpl.IsInfoEnabled;
                }
            }
        }

        /// =============================================================================================
        /// 
        /// IsFFDCEnabled Property
        /// 
        /// -------------
        /// Description:
        /// -------------
        /// 
        /// The IsFFDCEnabled property is used to determine, before writing a diagnostic to a log, whether
        /// FFDC level logging is turned on for the ClientLogger. This can prevent unwanted execution 
        /// of code, such as extra, expensive actions taken by invoking a logging method.
        /// 
        /// ------------------
        /// Return Conditions:
        /// ------------------
        /// 
        /// This method returns true if FFDC level logging is turned on for the ClientLogger, false otherwise.
        /// </summary>
        /// <param></param>
        /// <returns></returns>
        internal bool IsFFDCEnabled
        {
            get
            {
                // Has its own cached flag, computed from ClientLogLevel.FFDC, and the FFDC methods
                // consult it. IsEnabled with a level object instead goes through the ordinal
                // switch.
                if (this._ClientLoggerImpl == null)
                {
                    return this._IsFFDCEnabled;
                }
                else
                {
                    return this._ClientLoggerImpl.IsFFDCEnabled;
                }
            }
        }

        /// =============================================================================================
        /// 
        /// IsDebugEnabled Property
        /// 
        /// -------------
        /// Description:
        /// -------------
        /// 
        /// The IsDebugEnabled property is used to determine, before writing a diagnostic to a log, whether
        /// Debug level logging is turned on for the ClientLogger. This can prevent unwanted execution 
        /// of code, such as extra, expensive actions taken by invoking a logging method.
        /// 
        /// ------------------
        /// Return Conditions:
        /// ------------------
        /// 
        /// This method returns true if Debug level logging is turned on for the ClientLogger, false otherwise.
        /// </summary>
        /// <param></param>
        /// <returns></returns>
        internal bool IsDebugEnabled
        {
            get
            {
                // Gate for Debug and DebugArray. After resolution the implementation's own
                // property decides, and the cached flag is no longer refreshed because the reload
                // handler is gone.
                if (this._ClientLoggerImpl == null)
                {
                    return this._IsDebugEnabled;
                }
                else
                {
                    return this._ClientLoggerImpl.IsDebugEnabled;
                }
            }
        }

        /// =============================================================================================
        /// 
        /// IsTraceEnabled Property
        /// 
        /// -------------
        /// Description:
        /// -------------
        /// 
        /// The IsTraceEnabled property is used to determine, before writing a diagnostic to a log, whether
        /// Trace level logging is turned on for the ClientLogger. This can prevent unwanted execution 
        /// of code, such as extra, expensive actions taken by invoking a logging method.
        /// 
        /// ------------------
        /// Return Conditions:
        /// ------------------
        /// 
        /// This method returns true if Trace level logging is turned on for the ClientLogger, false otherwise.
        /// </summary>
        /// <param></param>
        /// <returns></returns>
        internal bool IsTraceEnabled
        {
            get
            {
                // Gate for Trace and TraceArray. Before resolution it is also the flag IsEnabled
                // returns for any level with ordinal 0.
                if (this._ClientLoggerImpl == null)
                {
                    return this._IsTraceEnabled;
                }
                else
                {
                    return this._ClientLoggerImpl.IsTraceEnabled;
                }
            }
        }

        /// =============================================================================================
        /// 
        /// IsEntryEnabled Property
        /// 
        /// -------------
        /// Description:
        /// -------------
        /// 
        /// The IsEntryEnabled property is used to determine, before writing a diagnostic to a log, whether
        /// Entry level logging is turned on for the ClientLogger. This can prevent unwanted execution 
        /// of code, such as extra, expensive actions taken by invoking a logging method.
        /// 
        /// ------------------
        /// Return Conditions:
        /// ------------------
        /// 
        /// This method returns true if Entry level logging is turned on for the ClientLogger, false otherwise.
        /// </summary>
        /// <param></param>
        /// <returns></returns>
        internal bool IsEntryEnabled
        {
            get
            {
                // Separate from IsTraceEnabled: the Entry methods use this flag, so entry
                // statements can be on while Trace is off, or the other way round, depending on
                // the rules.
                if (this._ClientLoggerImpl == null)
                {
                    return this._IsEntryEnabled;
                }
                else
                {
                    return this._ClientLoggerImpl.IsEntryEnabled;
                }
            }
        }

        /// =============================================================================================
        /// 
        /// IsExitEnabled Property
        /// 
        /// -------------
        /// Description:
        /// -------------
        /// 
        /// The IsExitEnabled property is used to determine, before writing a diagnostic to a log, whether
        /// Exit level logging is turned on for the ClientLogger. This can prevent unwanted execution 
        /// of code, such as extra, expensive actions taken by invoking a logging method.
        /// 
        /// ------------------
        /// Return Conditions:
        /// ------------------
        /// 
        /// This method returns true if Exit level logging is turned on for the ClientLogger, false otherwise.
        /// </summary>
        /// <param></param>
        /// <returns></returns>
        /// 
        internal bool IsExitEnabled
        {
            get
            {
                // Read by every Exit and ExitArray overload. Like the other level properties, it
                // never triggers resolution itself.
                if (this._ClientLoggerImpl == null)
                {
                    return this._IsExitEnabled;
                }
                else
                {
                    return this._ClientLoggerImpl.IsExitEnabled;
                }
            }
        }
        #endregion

        #region Message Resolver Methods
        /// =============================================================================================
        /// 
        /// GetMsg Method
        /// 
        /// -------------
        /// Description:
        /// -------------
        /// 
        /// The GetMsg method is used to resolve the key, and then pass in a variable list of arguments,
        /// which is used to resolve formating characters in the message. This method only
        /// resolves a string which would be suitable to use in the logger Entry, Exit, Trace, or Debug
        /// methods.
        /// 
        /// The arguments of this message formatting methods follow the same pattern of the message string
        /// Format method found in the system libraries.
        /// 
        /// Eg., OutputMsg = String.Format( "Label: {0} Description: {1}", Label1, Description1)
        /// 
        /// ------------------
        /// Return Conditions:
        /// ------------------
        /// 
        /// This method returns a resolved message string.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="arg"></param>
        /// <returns></returns>

        internal static string GetMsg(string key, object arg)
        {
            // Static and tied to no instance: there is no enabled check and no lazy resolution, so
            // each call forwards to ClientLoggerImpl whatever levels are configured.
            return ClientLoggerImpl.GetMsg(key, arg);
        }

        /// <summary>
        /// Two-value form; the values fill placeholders {0} and {1} of the text resolved for the
        /// key.
        /// </summary>
        internal static string GetMsg(string key, object arg1, object arg2)
        {
            return ClientLoggerImpl.GetMsg(key, arg1, arg2);
        }

        /// <summary>
        /// Three-value form; the values fill placeholders {0} to {2} of the resolved text in
        /// argument order.
        /// </summary>
        internal static string GetMsg(string key, object arg1, object arg2, object arg3)
        {
            return ClientLoggerImpl.GetMsg(key, arg1, arg2, arg3);
        }

        /// <summary>
        /// Declared public, but it is only reachable as far as the internal class is. The array
        /// elements fill placeholders in index order, so element 0 replaces {0}.
        /// </summary>
        public static string GetMsg(string key, object[] args)
        {
            return ClientLoggerImpl.GetMsg(key, args);
        }

        /// <summary>
        /// Generic one-value form. T is passed on as it is, and which ClientLoggerImpl overload
        /// receives it is decided by that class's signatures.
        /// </summary>
        internal static string GetMsg<T>(string key, T arg)
        {
            return ClientLoggerImpl.GetMsg(key, arg);
        }

        /// <summary>
        /// Generic two-value form; each type parameter is inferred separately from its argument at
        /// the call site.
        /// </summary>
        internal static string GetMsg<TArg1, TArg2>(string key, TArg1 arg1, TArg2 arg2)
        {
            return ClientLoggerImpl.GetMsg(key, arg1, arg2);
        }

        /// <summary>
        /// Generic three-value form, forwarded unchanged like the non-generic one.
        /// </summary>
        internal static string GetMsg<TArg1, TArg2, TArg3>(string key, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            return ClientLoggerImpl.GetMsg(key, arg1, arg2, arg3);
        }

        /// <summary>
        /// Generic array form; when the element type is object, non-generic callers bind to the
        /// object[] overload above instead.
        /// </summary>
        public static string GetMsg<TArgs>(string key, TArgs[] args)
        {
            return ClientLoggerImpl.GetMsg(key, args);
        }

        /// =============================================================================================
        /// 
        /// GetMsgFromKey
        /// 
        /// Description:
        /// Translates the passed in key to message, according to the CurrentCulture.
        /// 
        /// Input Paramenter : aKey - key with which to lookup the resource file.
        /// 
        /// Output : Returns message.
        /// 
        ///==============================================================================================
        internal static string GetMsgFromKey(string aKey)
        {
            // Plain key lookup with no formatting arguments, delegated entirely to
            // ClientLoggerImpl.
            return ClientLoggerImpl.GetMsgFromKey(aKey);
        }

        internal static string GetMsgFromKey(MessageKey aKey)
        {
            // Same lookup keyed by MessageKey instead of a string.
            return ClientLoggerImpl.GetMsgFromKey(aKey);
        }

        /// <summary>
        /// Lets the caller pass the culture explicitly rather than leaving the choice to
        /// ClientLoggerImpl.
        /// </summary>
        internal static string GetMsgFromKey(MessageKey aKey, CultureInfo currentCultureInfo)
        {
            return ClientLoggerImpl.GetMsgFromKey(aKey, currentCultureInfo);
        }

        #endregion

        #region Log Control Methods of Client Logger
        /// <summary>
        /// </summary>
        /// <param name="value"></param>
        internal string LogDir
        {
            get
            {
                // Reading the directory resolves the implementation even when every level is off,
                // and therefore also removes the reload subscription.
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                return this._ClientLoggerImpl.LogDir;
            }
            set
            {
                // Setting the directory has the same side effect; the value is stored by the
                // implementation, not by this wrapper.
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.LogDir = value;
            }
        }

        /// =============================================================================================
        /// 
        /// Name Property
        /// 
        /// -------------
        /// Description:
        /// -------------
        /// 
        /// This method returns the ClientLogger name that was used to construct this object. 
        /// 
        /// The format of ClientLogger name containes two parts : 1) a group name part 2) and a single 
        /// class name part. The group name and class name parts are combined together with a period (".")
        /// delimiter character in between.
        /// </summary>
        /// <param></param>
        /// <returns></returns>
        internal string Name
        {
            get
            {
                // Returns the concatenated name fixed at construction; resolving the
                // implementation does not change it.
                return this._loggerComboName;
            }
        }

        /// <summary>
        /// Saves to the exception debug log file detail descriptions
        /// of the exception for the root cause analysis.
        /// </summary>
        /// <param name="obj"></param>
        internal void FirstFail(object obj)
        {
            // Has no level gate, like every FirstFail and FirstFailException overload: the call
            // resolves the implementation and forwards whatever the configured levels are.
            if (this._ClientLoggerImpl == null)
            {
                this.GetClientLoggerImpl();
            }
            this._ClientLoggerImpl.FirstFail(obj);
        }

        public void FirstFailException(string msg, Exception ex)
        {
            // Also ungated; msg and ex are passed on without null checks.
            if (this._ClientLoggerImpl == null)
            {
                this.GetClientLoggerImpl();
            }
            this._ClientLoggerImpl.FirstFailException(msg, ex);
        }

        /// =============================================================================================
        /// 
        /// FirstFail Method
        /// 
        /// The FirstFail() method resolves the real ClientLogger if needed, then calls the ClientLogger
        /// method of the same name, passing along the same paramters.
        /// </summary>
        /// <param name="msg, arg,arg1,arg2,args,targ,targ1,targ2,targ3"></param>
        /// <returns></returns>
        internal void FirstFail(string msg)
        {
            // Ungated string form; a null msg is forwarded as it is.
            if (this._ClientLoggerImpl == null)
            {
                this.GetClientLoggerImpl();
            }
            this._ClientLoggerImpl.FirstFail(msg);
        }

        /// <summary>
        /// One-object form; the argument goes through untouched, so any formatting happens in the
        /// implementation.
        /// </summary>
        internal void FirstFail(string msg, object arg)
        {
            if (this._ClientLoggerImpl == null)
            {
                this.GetClientLoggerImpl();
            }
            this._ClientLoggerImpl.FirstFail(msg, arg);
        }

        /// <summary>
        /// Two-object form, ungated and unchecked like the other FirstFail overloads.
        /// </summary>
        internal void FirstFail(string msg, object arg1, object arg2)
        {
            if (this._ClientLoggerImpl == null)
            {
                this.GetClientLoggerImpl();
            }
            this._ClientLoggerImpl.FirstFail(msg, arg1, arg2);
        }

        /// <summary>
        /// Three-object form; binds when the arguments are statically typed as object, otherwise
        /// the generic overloads below are preferred.
        /// </summary>
        internal void FirstFail(string msg, object arg1, object arg2, object arg3)
        {
            if (this._ClientLoggerImpl == null)
            {
                this.GetClientLoggerImpl();
            }
            this._ClientLoggerImpl.FirstFail(msg, arg1, arg2, arg3);
        }

        /// <summary>
        /// The params array lets a caller pass four or more values loosely; with three or fewer,
        /// the fixed-arity overloads bind first.
        /// </summary>
        internal void FirstFail(string msg, params object[] args)
        {
            if (this._ClientLoggerImpl == null)
            {
                this.GetClientLoggerImpl();
            }
            this._ClientLoggerImpl.FirstFail(msg, args);
        }

        /// <summary>
        /// Generic single value without a message. For a value-type argument, T is inferred
        /// exactly, so this overload beats FirstFail(object), which would need boxing.
        /// </summary>
        internal void FirstFail<TArgument>(TArgument targ)
        {
            if (this._ClientLoggerImpl == null)
            {
                this.GetClientLoggerImpl();
            }
            this._ClientLoggerImpl.FirstFail<TArgument>(targ);
        }

        /// <summary>
        /// Generic message plus one value; for example FirstFail("x", 5) binds here with
        /// TArgument=int rather than to FirstFail(string, object).
        /// </summary>
        internal void FirstFail<TArgument>(string msg, TArgument targ)
        {
            if (this._ClientLoggerImpl == null)
            {
                this.GetClientLoggerImpl();
            }
            this._ClientLoggerImpl.FirstFail<TArgument>(msg, targ);
        }

        /// <summary>
        /// Generic two-value form; explicit type arguments are passed so the same generic overload
        /// of the implementation is chosen.
        /// </summary>
        internal void FirstFail<TArgument1, Targument2>(string msg, TArgument1 targ1, Targument2 targ2)
        {
            if (this._ClientLoggerImpl == null)
            {
                this.GetClientLoggerImpl();
            }
            this._ClientLoggerImpl.FirstFail<TArgument1, Targument2>(msg, targ1, targ2);
        }

        /// <summary>
        /// Generic three-value form; like every FirstFail, it resolves the implementation even when
        /// all levels are off.
        /// </summary>
        internal void FirstFail<TArgument1, TArgument2, TArgument3>(string msg, TArgument1 targ1, TArgument2 targ2, TArgument3 targ3)
        {
            if (this._ClientLoggerImpl == null)
            {
                this.GetClientLoggerImpl();
            }
            this._ClientLoggerImpl.FirstFail<TArgument1, TArgument2, TArgument3>(msg, targ1, targ2, targ3);
        }

        /// <summary>
        /// Trace Method
        /// 
        /// The Trace method figures out if logging is enabled or not. If the level is Trace, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// The following overloads accept there desired Message Resolver.
        /// </summary>
        /// <param name="msgFunc"></param>
        /// <param name="arg"></param>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <param name="arg3"></param>
        /// <param name="args"></param>
        /// <param name="targ"></param>
        /// <param name="targ1"></param>
        /// <param name="targ2"></param>
        /// <param name="targ3"></param>
        /// <returns></returns>
        internal void Trace(LogMessageGenerator msgFunc)
        {
            // Requires both the Trace level and a non-null generator. If either check fails,
            // nothing is resolved and msgFunc is never invoked, so building the message is skipped
            // entirely.
            if (this.IsTraceEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    // Resolution happens inside the gate, so a logger whose Trace flag is false
                    // never creates ClientLoggerImpl on this path.
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Trace(msgFunc);
            }
        }

        /// <summary>
        /// Only msgFunc is null-checked; arg is forwarded as given, even when null. A variable
        /// typed object binds here, while an int argument prefers the generic overload.
        /// </summary>
        internal void Trace(LogMessageGenerator msgFunc, object arg)
        {
            if (this.IsTraceEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Trace(msgFunc, arg);
            }
        }

        /// <summary>
        /// Two-object form with the same gate; the arguments go to the implementation, where the
        /// generator's text is combined with them.
        /// </summary>
        internal void Trace(LogMessageGenerator msgFunc, object arg1, object arg2)
        {
            if (this.IsTraceEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Trace(msgFunc, arg1, arg2);
            }
        }

        /// <summary>
        /// Three-object form; the generator is not called here, so a disabled level costs only the
        /// flag read and the null test.
        /// </summary>
        internal void Trace(LogMessageGenerator msgFunc, object arg1, object arg2, object arg3)
        {
            if (this.IsTraceEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Trace(msgFunc, arg1, arg2, arg3);
            }
        }

        /// <summary>
        /// Declared without params, so callers pass an array explicitly. A new object[] argument
        /// binds here rather than to the generic one-argument overload, because C# prefers the
        /// non-generic candidate when both match exactly.
        /// </summary>
        internal void Trace(LogMessageGenerator msgFunc, object[] args)
        {
            if (this.IsTraceEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Trace(msgFunc, args);
            }
        }

        /// <summary>
        /// Generic single argument; for value types T is inferred exactly, so this overload is
        /// preferred over the object one.
        /// </summary>
        internal void Trace<TArgument>(LogMessageGenerator msgFunc, TArgument targ)
        {
            if (this.IsTraceEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Trace(msgFunc, targ);
            }
        }

        /// <summary>
        /// Generic two-argument form; each argument keeps its static type on the way to the
        /// implementation.
        /// </summary>
        internal void Trace<TArgument1, TArgument2>(LogMessageGenerator msgFunc, TArgument1 targ1, TArgument2 targ2)
        {
            if (this.IsTraceEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Trace(msgFunc, targ1, targ2);
            }
        }

        /// <summary>
        /// Generic three-argument form with the same level-and-generator gate as the other Trace
        /// generator overloads.
        /// </summary>
        internal void Trace<TArgument1, TArgument2, TArgument3>(LogMessageGenerator msgFunc, TArgument1 targ1, TArgument2 targ2, TArgument3 targ3)
        {
            if (this.IsTraceEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Trace(msgFunc, targ1, targ2, targ3);
            }
        }

        /// <summary>
        /// TraceArray Method
        /// 
        /// The TraceArray method figures out if logging is enabled or not. If the level is Trace, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// The following overloads accept there desired Message Resolver.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="array"></param>
        /// <returns></returns>
        internal void TraceArray(LogMessageGenerator msgFunc, IDictionary array)
        {
            // Unlike Trace, neither msgFunc nor the dictionary is null-checked here; both reach
            // ClientLoggerImpl as given once the Trace flag passes.
            if (this.IsTraceEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.TraceArray(msgFunc, array);
            }
        }

        /// <summary>
        /// Generic dictionary form; a Dictionary&lt;string,int&gt; binds here rather than to the
        /// non-generic IDictionary overload because the inferred interface matches exactly.
        /// </summary>
        internal void TraceArray<TKey, TValue>(LogMessageGenerator msgFunc, IDictionary<TKey, TValue> array)
        {
            if (this.IsTraceEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.TraceArray(msgFunc, array);
            }
        }

        /// <summary>
        /// Non-generic sequence form; it is only chosen when the argument is statically typed as
        /// IEnumerable, since a typed collection binds to the generic overload.
        /// </summary>
        internal void TraceArray(LogMessageGenerator msgFunc, IEnumerable array)
        {
            if (this.IsTraceEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.TraceArray(msgFunc, array);
            }
        }

        /// <summary>
        /// Generic sequence form; a List&lt;int&gt; binds here with T=int.
        /// </summary>
        internal void TraceArray<T>(LogMessageGenerator msgFunc, IEnumerable<T> array)
        {
            if (this.IsTraceEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.TraceArray(msgFunc, array);
            }
        }

        /// <summary>
        /// String-message dictionary form; the message text is not checked for null before
        /// forwarding.
        /// </summary>
        internal void TraceArray(string msg, IDictionary array)
        {
            if (this.IsTraceEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.TraceArray(msg, array);
            }
        }

        /// <summary>
        /// String-message generic dictionary form, gated by IsTraceEnabled only.
        /// </summary>
        internal void TraceArray<TKey, TValue>(string msg, IDictionary<TKey, TValue> array)
        {
            if (this.IsTraceEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.TraceArray(msg, array);
            }
        }

        /// <summary>
        /// String-message non-generic sequence form; the sequence is not enumerated here, so
        /// nothing is read from it when Trace is off.
        /// </summary>
        internal void TraceArray(string msg, IEnumerable array)
        {
            if (this.IsTraceEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.TraceArray(msg, array);
            }
        }

        /// <summary>
        /// String-message generic sequence form; resolution happens only after the Trace gate
        /// passes.
        /// </summary>
        internal void TraceArray<T>(string msg, IEnumerable<T> array)
        {
            if (this.IsTraceEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.TraceArray(msg, array);
            }
        }

        /// <summary>
        /// Debug Method
        /// 
        /// The Debug method figures out if logging is enabled or not. If the level is Debug, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// The following overloads accept there desired Message Resolver.
        /// </summary>
        /// <param name="msgFunc"></param>
        /// <returns></returns>
        internal void Debug(LogMessageGenerator msgFunc)
        {
            // Requires Debug to be enabled and a non-null generator; otherwise the call returns
            // without resolving the implementation or invoking msgFunc.
            if (this.IsDebugEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Debug(msgFunc);
            }
        }

        /// <summary>
        /// One-object Debug form; arg is forwarded even when null, and only msgFunc is checked.
        /// </summary>
        internal void Debug(LogMessageGenerator msgFunc, object arg)
        {
            if (this.IsDebugEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Debug(msgFunc, arg);
            }
        }

        /// <summary>
        /// Two-object form; same ordering as Trace: gate first, then resolution, then forwarding.
        /// </summary>
        internal void Debug(LogMessageGenerator msgFunc, object arg1, object arg2)
        {
            if (this.IsDebugEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Debug(msgFunc, arg1, arg2);
            }
        }

        /// <summary>
        /// Three-object form; a caller with three int values gets the generic overload instead,
        /// because that needs no boxing.
        /// </summary>
        internal void Debug(LogMessageGenerator msgFunc, object arg1, object arg2, object arg3)
        {
            if (this.IsDebugEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Debug(msgFunc, arg1, arg2, arg3);
            }
        }

        /// <summary>
        /// Explicit array form without params; an object[] argument binds here rather than to the
        /// generic single-argument overload.
        /// </summary>
        internal void Debug(LogMessageGenerator msgFunc, object[] args)
        {
            if (this.IsDebugEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Debug(msgFunc, args);
            }
        }

        /// <summary>
        /// This overload resolves the implementation before testing msgFunc. A null generator with
        /// Debug enabled still causes resolution, and so deregistration, while nothing is logged.
        /// The other generator-based Debug overloads test msgFunc first.
        /// </summary>
        internal void Debug<TArgument>(LogMessageGenerator msgFunc, TArgument targ)
        {
            if (this.IsDebugEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                if (msgFunc != null)
                {
                    this._ClientLoggerImpl.Debug(msgFunc, targ);
                }
            }
        }

        /// <summary>
        /// Generic two-argument form with both checks in the gate, so a null generator leaves the
        /// implementation unresolved.
        /// </summary>
        internal void Debug<TArgument1, Targument2>(LogMessageGenerator msgFunc, TArgument1 targ1, Targument2 targ2)
        {
            if (this.IsDebugEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Debug(msgFunc, targ1, targ2);
            }
        }

        /// <summary>
        /// Generic three-argument form; forwarding keeps the inferred types of all three arguments.
        /// </summary>
        internal void Debug<TArgument1, TArgument2, TArgument3>(LogMessageGenerator msgFunc, TArgument1 targ1, TArgument2 targ2, TArgument3 targ3)
        {
            if (this.IsDebugEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Debug(msgFunc, targ1, targ2, targ3);
            }
        }

        /// <summary>
        /// DebugArray Method
        /// 
        /// The DebugArray method figures out if logging is enabled or not. If the level is Debug, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// The following overloads accept there desired Message Resolver.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="array"></param>
        /// <returns></returns>
        internal void DebugArray(LogMessageGenerator msgFunc, IDictionary array)
        {
            // Gated by Debug only. The generator and the dictionary are not null-checked, and the
            // dictionary is not enumerated here.
            if (this.IsDebugEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.DebugArray(msgFunc, array);
            }
        }

        /// <summary>
        /// Generic dictionary form for Debug; typed dictionaries bind here rather than to the
        /// IDictionary overload.
        /// </summary>
        internal void DebugArray<TKey, TValue>(LogMessageGenerator msgFunc, IDictionary<TKey, TValue> array)
        {
            if (this.IsDebugEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.DebugArray(msgFunc, array);
            }
        }

        /// <summary>
        /// Non-generic sequence form, chosen only for arguments statically typed as IEnumerable.
        /// </summary>
        internal void DebugArray(LogMessageGenerator msgFunc, IEnumerable array)
        {
            if (this.IsDebugEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.DebugArray(msgFunc, array);
            }
        }

        /// <summary>
        /// Generic sequence form; for an array of int, T is inferred as int.
        /// </summary>
        internal void DebugArray<T>(LogMessageGenerator msgFunc, IEnumerable<T> array)
        {
            if (this.IsDebugEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.DebugArray(msgFunc, array);
            }
        }

        /// <summary>
        /// String-message dictionary form; neither the message nor the dictionary is checked before
        /// forwarding.
        /// </summary>
        internal void DebugArray(string msg, IDictionary array)
        {
            if (this.IsDebugEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.DebugArray(msg, array);
            }
        }

        /// <summary>
        /// String-message generic dictionary form, with the same Debug gate.
        /// </summary>
        internal void DebugArray<TKey, TValue>(string msg, IDictionary<TKey, TValue> array)
        {
            if (this.IsDebugEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.DebugArray(msg, array);
            }
        }

        /// <summary>
        /// String-message non-generic sequence form; it does nothing when Debug is off.
        /// </summary>
        internal void DebugArray(string msg, IEnumerable array)
        {
            if (this.IsDebugEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.DebugArray(msg, array);
            }
        }

        /// <summary>
        /// String-message generic sequence form; the implementation is created on first use only.
        /// </summary>
        internal void DebugArray<T>(string msg, IEnumerable<T> array)
        {
            if (this.IsDebugEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.DebugArray(msg, array);
            }
        }

        /// <summary>
        /// Entry Method
        /// 
        /// The Entry method figures out if logging is enabled or not. If the level is Entry, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// The following overloads accept there desired Message Resolver.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="val"></param>
        /// <param name="msg"></param>
        /// <param name="msgFunc"></param>
        /// <param name="arg"></param>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <param name="arg3"></param>
        /// <param name="args"></param>
        /// <param name="targ"></param>
        /// <param name="targ1"></param>
        /// <param name="targ2"></param>
        /// <param name="targ3"></param>
        /// <returns></returns>
        internal void Entry(LogMessageGenerator msgFunc)
        {
            // Gated by the Entry flag, not the Trace flag, plus a non-null generator; a failed
            // check leaves msgFunc uninvoked and the implementation unresolved.
            if (this.IsEntryEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(msgFunc);
            }
        }

        /// <summary>
        /// A lambda argument binds to this generator form rather than to Entry&lt;T&gt;(T), because
        /// a lambda has no type from which T could be inferred.
        /// </summary>
        internal void Entry(LogMessageGenerator msgFunc, object arg)
        {
            if (this.IsEntryEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(msgFunc, arg);
            }
        }

        /// <summary>
        /// Two-object generator form; only msgFunc is null-checked.
        /// </summary>
        internal void Entry(LogMessageGenerator msgFunc, object arg1, object arg2)
        {
            if (this.IsEntryEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(msgFunc, arg1, arg2);
            }
        }

        /// <summary>
        /// Three-object generator form; arguments typed object pick this overload over the generic
        /// ones.
        /// </summary>
        internal void Entry(LogMessageGenerator msgFunc, object arg1, object arg2, object arg3)
        {
            if (this.IsEntryEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(msgFunc, arg1, arg2, arg3);
            }
        }

        /// <summary>
        /// Explicit array form for generator-based Entry statements; the array is not inspected
        /// here.
        /// </summary>
        internal void Entry(LogMessageGenerator msgFunc, object[] args)
        {
            if (this.IsEntryEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(msgFunc, args);
            }
        }

        /// <summary>
        /// Generic one-argument generator form; a value-type argument keeps its type on the way to
        /// the implementation.
        /// </summary>
        internal void Entry<TArgument>(LogMessageGenerator msgFunc, TArgument targ)
        {
            if (this.IsEntryEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(msgFunc, targ);
            }
        }

        /// <summary>
        /// Generic two-argument generator form, with the same Entry-and-generator gate.
        /// </summary>
        internal void Entry<TArgument1, TArgument2>(LogMessageGenerator msgFunc, TArgument1 targ1, TArgument2 targ2)
        {
            if (this.IsEntryEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(msgFunc, targ1, targ2);
            }
        }

        /// <summary>
        /// Generic three-argument generator form; resolution happens after both checks pass.
        /// </summary>
        internal void Entry<TArgument1, TArgument2, TArgument3>(LogMessageGenerator msgFunc, TArgument1 targ1, TArgument2 targ2, TArgument3 targ3)
        {
            if (this.IsEntryEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(msgFunc, targ1, targ2, targ3);
            }
        }

        /// <summary>
        /// A string argument binds here rather than to Entry(object) or Entry&lt;T&gt;, since an
        /// exact non-generic match wins. There is no null check, so a null message is forwarded
        /// when Entry is enabled.
        /// </summary>
        internal void Entry(string msg)
        {
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(msg);
            }
        }

        /// <summary>
        /// Chosen when the argument is statically typed object; Entry(5) instead binds to
        /// Entry&lt;int&gt; because identity beats boxing.
        /// </summary>
        internal void Entry(object obj)
        {
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(obj);
            }
        }

        /// <summary>
        /// Message plus one object. It is only chosen when arg is typed object; for other types the
        /// generic Entry&lt;TArg&gt; is the better match.
        /// </summary>
        internal void Entry(string msg, object arg)
        {
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(msg, arg);
            }
        }

        /// <summary>
        /// Message plus two objects; unlike the NLog-compatible overloads, no argument is
        /// null-checked here.
        /// </summary>
        internal void Entry(string msg, object obj1, object obj2)
        {
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(msg, obj1, obj2);
            }
        }

        /// <summary>
        /// Message plus three objects, gated only by IsEntryEnabled.
        /// </summary>
        internal void Entry(string msg, object obj1, object obj2, object obj3)
        {
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(msg, obj1, obj2, obj3);
            }
        }

        /// <summary>
        /// The params form catches four or more loose values; the fixed-arity overloads take
        /// priority for up to three.
        /// </summary>
        internal void Entry(string msg, params object[] args)
        {
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(msg, args);
            }
        }

        /// <summary>
        /// Generic single value; for example Entry(42) binds here with T=int.
        /// </summary>
        internal void Entry<T>(T val)
        {
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(val);
            }
        }

        /// <summary>
        /// Generic message plus one value; Entry("x", 5) binds here rather than to Entry(string,
        /// object).
        /// </summary>
        internal void Entry<TArg>(string msg, TArg arg)
        {
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(msg, arg);
            }
        }

        /// <summary>
        /// Generic message plus two values; each value keeps its own inferred type.
        /// </summary>
        internal void Entry<TArg1, TArg2>(string msg, TArg1 arg1, TArg2 arg2)
        {
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(msg, arg1, arg2);
            }
        }

        /// <summary>
        /// Generic message plus three values; no value is checked for null.
        /// </summary>
        internal void Entry<TArg1, TArg2, TArg3>(string msg, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(msg, arg1, arg2, arg3);
            }
        }

        /// <summary>
        /// EntryArray Method
        /// 
        /// The EntryArray method figures out if logging is enabled or not. If the level is Entry, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// The following overloads accept there desired Message Resolver.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="msg"></param>
        /// <param name="msgFunc"></param>
        /// <returns></returns>
        internal void EntryArray(LogMessageGenerator msgFunc, IDictionary array)
        {
            // Gated by the Entry flag only; the generator and the dictionary are forwarded without
            // null checks.
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.EntryArray(msgFunc, array);
            }
        }

        /// <summary>
        /// Generic dictionary form of EntryArray; a typed dictionary binds here.
        /// </summary>
        internal void EntryArray<TKey, TValue>(LogMessageGenerator msgFunc, IDictionary<TKey, TValue> array)
        {
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.EntryArray(msgFunc, array);
            }
        }

        /// <summary>
        /// Non-generic sequence form, used only when the argument is statically IEnumerable.
        /// </summary>
        internal void EntryArray(LogMessageGenerator msgFunc, IEnumerable array)
        {
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.EntryArray(msgFunc, array);
            }
        }

        /// <summary>
        /// Generic sequence form; for a List&lt;string&gt;, T is string.
        /// </summary>
        internal void EntryArray<T>(LogMessageGenerator msgFunc, IEnumerable<T> array)
        {
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.EntryArray(msgFunc, array);
            }
        }

        /// <summary>
        /// String-message dictionary form; the dictionary is not enumerated unless the
        /// implementation does so.
        /// </summary>
        internal void EntryArray(string msg, IDictionary array)
        {
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.EntryArray(msg, array);
            }
        }

        /// <summary>
        /// String-message generic dictionary form with the same Entry gate.
        /// </summary>
        internal void EntryArray<TKey, TValue>(string msg, IDictionary<TKey, TValue> array)
        {
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.EntryArray(msg, array);
            }
        }

        /// <summary>
        /// String-message non-generic sequence form.
        /// </summary>
        internal void EntryArray(string msg, IEnumerable array)
        {
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.EntryArray(msg, array);
            }
        }

        /// <summary>
        /// String-message generic sequence form; disabled Entry means no resolution at all.
        /// </summary>
        internal void EntryArray<T>(string msg, IEnumerable<T> array)
        {
            if (this.IsEntryEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.EntryArray(msg, array);
            }
        }

        /// <summary>
        /// Exit Method
        /// 
        /// The Exit method figures out if logging is enabled or not. If the level is Exit, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// The following overloads accept there desired Message Resolver.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="val"></param>
        /// <param name="msg"></param>
        /// <param name="msgFunc"></param>
        /// <param name="arg"></param>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <param name="arg3"></param>
        /// <param name="args"></param>
        /// <param name="targ"></param>
        /// <param name="targ1"></param>
        /// <param name="targ2"></param>
        /// <param name="targ3"></param>
        /// <returns></returns>
        internal void Exit(LogMessageGenerator msgFunc)
        {
            // Requires the Exit flag, which is separate from Trace and Entry, plus a non-null
            // generator; otherwise the call returns before anything is resolved.
            if (this.IsExitEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(msgFunc);
            }
        }

        /// <summary>
        /// One-object generator form; arg may be null and is still forwarded.
        /// </summary>
        internal void Exit(LogMessageGenerator msgFunc, object arg)
        {
            if (this.IsExitEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(msgFunc, arg);
            }
        }

        /// <summary>
        /// Two-object generator form; both values go to the implementation unchanged.
        /// </summary>
        internal void Exit(LogMessageGenerator msgFunc, object arg1, object arg2)
        {
            if (this.IsExitEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(msgFunc, arg1, arg2);
            }
        }

        /// <summary>
        /// Three-object generator form, chosen when the values are typed object.
        /// </summary>
        internal void Exit(LogMessageGenerator msgFunc, object arg1, object arg2, object arg3)
        {
            if (this.IsExitEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(msgFunc, arg1, arg2, arg3);
            }
        }

        /// <summary>
        /// Explicit array form; the array reference is passed on as it is.
        /// </summary>
        internal void Exit(LogMessageGenerator msgFunc, object[] args)
        {
            if (this.IsExitEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(msgFunc, args);
            }
        }

        /// <summary>
        /// Generic one-argument generator form; a lambda plus an int binds here with TArgument=int.
        /// </summary>
        internal void Exit<TArgument>(LogMessageGenerator msgFunc, TArgument targ)
        {
            if (this.IsExitEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(msgFunc, targ);
            }
        }

        /// <summary>
        /// Generic two-argument generator form with the same two-part gate.
        /// </summary>
        internal void Exit<TArgument1, TArgument2>(LogMessageGenerator msgFunc, TArgument1 targ1, TArgument2 targ2)
        {
            if (this.IsExitEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(msgFunc, targ1, targ2);
            }
        }

        /// <summary>
        /// Generic three-argument generator form; the generator is only invoked inside the
        /// implementation.
        /// </summary>
        internal void Exit<TArgument1, TArgument2, TArgument3>(LogMessageGenerator msgFunc, TArgument1 targ1, TArgument2 targ2, TArgument3 targ3)
        {
            if (this.IsExitEnabled && msgFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(msgFunc, targ1, targ2, targ3);
            }
        }

        /// <summary>
        /// A string argument binds here rather than to Exit(object); the message is not
        /// null-checked.
        /// </summary>
        internal void Exit(string msg)
        {
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(msg);
            }
        }

        /// <summary>
        /// Chosen for arguments statically typed object; other reference and value types prefer
        /// Exit&lt;T&gt;.
        /// </summary>
        internal void Exit(object obj)
        {
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(obj);
            }
        }

        /// <summary>
        /// Message plus one object; used when arg is typed object, otherwise the generic form
        /// binds.
        /// </summary>
        internal void Exit(string msg, object arg)
        {
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(msg, arg);
            }
        }

        /// <summary>
        /// Message plus two objects, gated by IsExitEnabled alone.
        /// </summary>
        internal void Exit(string msg, object obj1, object obj2)
        {
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(msg, obj1, obj2);
            }
        }

        /// <summary>
        /// Message plus three objects; no argument is inspected before forwarding.
        /// </summary>
        internal void Exit(string msg, object obj1, object obj2, object obj3)
        {
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(msg, obj1, obj2, obj3);
            }
        }

        /// <summary>
        /// Declared without params, unlike the matching Entry overload, so callers pass an object[]
        /// explicitly.
        /// </summary>
        internal void Exit(string msg, object[] args)
        {
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(msg, args);
            }
        }

        /// <summary>
        /// Generic single value, typical for logging a return value; Exit(result) with an int
        /// result binds here.
        /// </summary>
        internal void Exit<T>(T val)
        {
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(val);
            }
        }

        /// <summary>
        /// Generic message plus one value; Exit("x", 5) binds here with TArg=int.
        /// </summary>
        internal void Exit<TArg>(string msg, TArg arg)
        {
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(msg, arg);
            }
        }

        /// <summary>
        /// Generic message plus two values, each forwarded with its inferred type.
        /// </summary>
        internal void Exit<TArg1, TArg2>(string msg, TArg1 arg1, TArg2 arg2)
        {
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(msg, arg1, arg2);
            }
        }

        /// <summary>
        /// Generic message plus three values; the gate is the only condition.
        /// </summary>
        internal void Exit<TArg1, TArg2, TArg3>(string msg, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(msg, arg1, arg2, arg3);
            }
        }

        /// <summary>
        /// ExitArray Method
        /// 
        /// The ExitArray method figures out if logging is enabled or not. If the level is Exit, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// The following overloads accept there desired Message Resolver.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="msg"></param>
        /// <param name="msgFunc"></param>
        /// <returns></returns>
        internal void ExitArray(LogMessageGenerator msgFunc, IDictionary array)
        {
            // Gated by the Exit flag only; the generator and the dictionary are forwarded without
            // null checks.
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.ExitArray(msgFunc, array);
            }
        }

        /// <summary>
        /// Generic dictionary form; typed dictionaries bind here.
        /// </summary>
        internal void ExitArray<TKey, TValue>(LogMessageGenerator msgFunc, IDictionary<TKey, TValue> array)
        {
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.ExitArray(msgFunc, array);
            }
        }

        /// <summary>
        /// Non-generic sequence form, used when the argument is statically IEnumerable.
        /// </summary>
        internal void ExitArray(LogMessageGenerator msgFunc, IEnumerable array)
        {
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.ExitArray(msgFunc, array);
            }
        }

        /// <summary>
        /// Generic sequence form; the element type is inferred from the argument.
        /// </summary>
        internal void ExitArray<T>(LogMessageGenerator msgFunc, IEnumerable<T> array)
        {
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.ExitArray(msgFunc, array);
            }
        }

        /// <summary>
        /// String-message dictionary form with the same Exit gate.
        /// </summary>
        internal void ExitArray(string msg, IDictionary array)
        {
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.ExitArray(msg, array);
            }
        }

        /// <summary>
        /// String-message generic dictionary form.
        /// </summary>
        internal void ExitArray<TKey, TValue>(string msg, IDictionary<TKey, TValue> array)
        {
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.ExitArray(msg, array);
            }
        }

        /// <summary>
        /// String-message non-generic sequence form.
        /// </summary>
        internal void ExitArray(string msg, IEnumerable array)
        {
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.ExitArray(msg, array);
            }
        }

        /// <summary>
        /// String-message generic sequence form; it resolves the implementation only when Exit is
        /// on.
        /// </summary>
        internal void ExitArray<T>(string msg, IEnumerable<T> array)
        {
            if (this.IsExitEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.ExitArray(msg, array);
            }
        }

        /// <summary>
        /// Fatal Method
        /// 
        /// The Fatal method figures out if logging is enabled or not. If the level is Fatal, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// </summary>
        /// <param name="msgKey"></param>
        /// <param name="args"></param>
        /// <param name="arg"></param>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <param name="arg3"></param>
        /// <returns></returns>
        internal void Fatal(MessageKey msgKey)
        {
            // Gated by the cached Fatal flag; the MessageKey is passed to the implementation,
            // which turns it into text.
            if (this.IsFatalEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Fatal(msgKey);
            }
        }

        /// <summary>
        /// Key plus one object; arg is not null-checked, unlike the string-message Fatal overloads
        /// further down.
        /// </summary>
        internal void Fatal(MessageKey msgKey, object arg)
        {
            if (this.IsFatalEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Fatal(msgKey, arg);
            }
        }

        /// <summary>
        /// Key plus two objects, chosen when both are typed object.
        /// </summary>
        internal void Fatal(MessageKey msgKey, object arg1, object arg2)
        {
            if (this.IsFatalEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Fatal(msgKey, arg1, arg2);
            }
        }

        /// <summary>
        /// Key plus three objects; for value-type arguments the generic overload binds instead.
        /// </summary>
        internal void Fatal(MessageKey msgKey, object arg1, object arg2, object arg3)
        {
            if (this.IsFatalEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Fatal(msgKey, arg1, arg2, arg3);
            }
        }

        /// <summary>
        /// Explicit array form; callers build the object[] themselves because there is no params
        /// modifier.
        /// </summary>
        internal void Fatal(MessageKey msgKey, object[] args)
        {
            if (this.IsFatalEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Fatal(msgKey, args);
            }
        }

        /// <summary>
        /// Generic key plus one value; Fatal(key, 5) binds here with TArg=int.
        /// </summary>
        internal void Fatal<TArg>(MessageKey msgKey, TArg arg)
        {
            if (this.IsFatalEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Fatal(msgKey, arg);
            }
        }

        /// <summary>
        /// Generic key plus two values, gated like the rest of the Fatal family.
        /// </summary>
        internal void Fatal<TArg1, TArg2>(MessageKey msgKey, TArg1 arg1, TArg2 arg2)
        {
            if (this.IsFatalEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Fatal(msgKey, arg1, arg2);
            }
        }

        /// <summary>
        /// Generic key plus three values; the values are forwarded with their inferred types.
        /// </summary>
        internal void Fatal<TArg1, TArg2, TArg3>(MessageKey msgKey, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (this.IsFatalEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Fatal(msgKey, arg1, arg2, arg3);
            }
        }

        /// <summary>
        /// FatalArray Method
        /// 
        /// The FatalArray method figures out if logging is enabled or not. If the level is Fatal, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// </summary>
        /// <param name="msgKey"></param>
        /// <param name="array"></param>
        /// <returns></returns>
        internal void FatalArray(MessageKey msgKey, IDictionary array)
        {
            // Fatal with a dictionary payload; no null check on the dictionary before forwarding.
            if (this.IsFatalEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FatalArray(msgKey, array);
            }
        }

        /// <summary>
        /// Generic dictionary form; typed dictionaries bind here rather than to IDictionary.
        /// </summary>
        internal void FatalArray<TKey, TValue>(MessageKey msgKey, IDictionary<TKey, TValue> array)
        {
            if (this.IsFatalEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FatalArray(msgKey, array);
            }
        }

        /// <summary>
        /// Non-generic sequence form, used for statically IEnumerable arguments.
        /// </summary>
        internal void FatalArray(MessageKey msgKey, IEnumerable array)
        {
            if (this.IsFatalEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FatalArray(msgKey, array);
            }
        }

        /// <summary>
        /// Generic sequence form with the same Fatal gate.
        /// </summary>
        internal void FatalArray<T>(MessageKey msgKey, IEnumerable<T> array)
        {
            if (this.IsFatalEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FatalArray(msgKey, array);
            }
        }

        /// <summary>
        /// FatalException Method
        /// 
        /// The FatalException method figures out if logging is enabled or not. If the level is Fatal, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// </summary>
        /// <param name="msgKey"></param>
        /// <param name="ex"></param>
        /// <returns></returns>
        internal void FatalException(MessageKey msgKey, Exception ex)
        {
            // The exception is forwarded as given; when Fatal is off, it is neither inspected nor
            // recorded.
            if (this.IsFatalEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FatalException(msgKey, ex);
            }
        }

        /// <summary>
        /// Error Method
        /// 
        /// The Error method figures out if logging is enabled or not. If the level is Error, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// </summary>
        /// <param name="msgKey"></param>
        /// <param name="args"></param>
        /// <param name="arg"></param>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <param name="arg3"></param>
        /// <returns></returns>
        internal void Error(MessageKey msgKey)
        {
            // Gated by the cached Error flag before any resolution; the key is resolved to text by
            // the implementation.
            if (this.IsErrorEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(msgKey);
            }
        }

        /// <summary>
        /// Key plus one object; arg may be null and is forwarded as it is.
        /// </summary>
        internal void Error(MessageKey msgKey, object arg)
        {
            if (this.IsErrorEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(msgKey, arg);
            }
        }

        /// <summary>
        /// Key plus two objects, for arguments typed object.
        /// </summary>
        internal void Error(MessageKey msgKey, object arg1, object arg2)
        {
            if (this.IsErrorEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(msgKey, arg1, arg2);
            }
        }

        /// <summary>
        /// Key plus three objects; the generic three-argument overload is preferred for value
        /// types.
        /// </summary>
        internal void Error(MessageKey msgKey, object arg1, object arg2, object arg3)
        {
            if (this.IsErrorEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(msgKey, arg1, arg2, arg3);
            }
        }

        /// <summary>
        /// Explicit array form without params.
        /// </summary>
        internal void Error(MessageKey msgKey, object[] args)
        {
            if (this.IsErrorEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(msgKey, args);
            }
        }

        /// <summary>
        /// Generic key plus one value; for example Error(key, 5) binds here.
        /// </summary>
        internal void Error<TArg>(MessageKey msgKey, TArg arg)
        {
            if (this.IsErrorEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(msgKey, arg);
            }
        }

        /// <summary>
        /// Generic key plus two values.
        /// </summary>
        internal void Error<TArg1, TArg2>(MessageKey msgKey, TArg1 arg1, TArg2 arg2)
        {
            if (this.IsErrorEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(msgKey, arg1, arg2);
            }
        }

        /// <summary>
        /// Generic key plus three values; a disabled Error level leaves the implementation
        /// unresolved.
        /// </summary>
        internal void Error<TArg1, TArg2, TArg3>(MessageKey msgKey, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (this.IsErrorEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(msgKey, arg1, arg2, arg3);
            }
        }

        /// <summary>
        /// ErrorArray Method
        /// 
        /// The ErrorArray method figures out if logging is enabled or not. If the level is Error, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// </summary>
        /// <param name="msgKey"></param>
        /// <param name="array"></param>
        /// <returns></returns>
        internal void ErrorArray(MessageKey msgKey, IDictionary array)
        {
            // Error with a dictionary payload; the dictionary is not checked or enumerated here.
            if (this.IsErrorEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.ErrorArray(msgKey, array);
            }
        }

        /// <summary>
        /// Generic dictionary form of ErrorArray.
        /// </summary>
        internal void ErrorArray<TKey, TValue>(MessageKey msgKey, IDictionary<TKey, TValue> array)
        {
            if (this.IsErrorEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.ErrorArray(msgKey, array);
            }
        }

        /// <summary>
        /// Non-generic sequence form, chosen for statically IEnumerable arguments.
        /// </summary>
        internal void ErrorArray(MessageKey msgKey, IEnumerable array)
        {
            if (this.IsErrorEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.ErrorArray(msgKey, array);
            }
        }

        /// <summary>
        /// Generic sequence form; the implementation is resolved only after IsErrorEnabled passes.
        /// </summary>
        internal void ErrorArray<T>(MessageKey msgKey, IEnumerable<T> array)
        {
            if (this.IsErrorEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.ErrorArray(msgKey, array);
            }
        }

        /// <summary>
        /// ErrorException Method
        /// 
        /// The ErrorException method figures out if logging is enabled or not. If the level is Error, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// </summary>
        /// <param name="msgKey"></param>
        /// <param name="ex"></param>
        /// <returns></returns>
        internal void ErrorException(MessageKey msgKey, Exception ex)
        {
            // Forwards the key and the exception when Error is enabled; neither is null-checked
            // here.
            if (this.IsErrorEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.ErrorException(msgKey, ex);
            }
        }

        /// <summary>
        /// Warn Method
        /// 
        /// The Warn method figures out if logging is enabled or not. If the level is Warn, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// </summary>
        /// <param name="msgKey"></param>
        /// <param name="args"></param>
        /// <param name="arg"></param>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <param name="arg3"></param>
        /// <returns></returns>
        internal void Warn(MessageKey msgKey)
        {
            // Gated by the cached Warn flag; the key is passed on as it is.
            if (this.IsWarnEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(msgKey);
            }
        }

        /// <summary>
        /// Key plus one object; there is no null check on arg.
        /// </summary>
        internal void Warn(MessageKey msgKey, object arg)
        {
            if (this.IsWarnEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(msgKey, arg);
            }
        }

        /// <summary>
        /// Key plus two objects, typed object.
        /// </summary>
        internal void Warn(MessageKey msgKey, object arg1, object arg2)
        {
            if (this.IsWarnEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(msgKey, arg1, arg2);
            }
        }

        /// <summary>
        /// Key plus three objects; value-type arguments bind to the generic form instead.
        /// </summary>
        internal void Warn(MessageKey msgKey, object arg1, object arg2, object arg3)
        {
            if (this.IsWarnEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(msgKey, arg1, arg2, arg3);
            }
        }

        /// <summary>
        /// Unlike the Fatal, Error and Info key overloads, this one has params, so Warn(key, a, b,
        /// c, d) compiles with four loose values.
        /// </summary>
        internal void Warn(MessageKey msgKey, params object[] args)
        {
            if (this.IsWarnEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(msgKey, args);
            }
        }

        /// <summary>
        /// Generic key plus one value; Warn(key, 5) binds here with TArg=int.
        /// </summary>
        internal void Warn<TArg>(MessageKey msgKey, TArg arg)
        {
            if (this.IsWarnEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(msgKey, arg);
            }
        }

        /// <summary>
        /// Generic key plus two values.
        /// </summary>
        internal void Warn<TArg1, TArg2>(MessageKey msgKey, TArg1 arg1, TArg2 arg2)
        {
            if (this.IsWarnEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(msgKey, arg1, arg2);
            }
        }

        /// <summary>
        /// Generic key plus three values, gated by IsWarnEnabled.
        /// </summary>
        internal void Warn<TArg1, TArg2, TArg3>(MessageKey msgKey, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (this.IsWarnEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(msgKey, arg1, arg2, arg3);
            }
        }

        /// <summary>
        /// WarnArray Method
        /// 
        /// The WarnArray method figures out if logging is enabled or not. If the level is Warn, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// </summary>
        /// <param name="msgKey"></param>
        /// <param name="array"></param>
        /// <returns></returns>
        internal void WarnArray(MessageKey msgKey, IDictionary array)
        {
            // Warn with a dictionary payload; no null check before forwarding.
            if (this.IsWarnEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.WarnArray(msgKey, array);
            }
        }

        /// <summary>
        /// Generic dictionary form of WarnArray.
        /// </summary>
        internal void WarnArray<TKey, TValue>(MessageKey msgKey, IDictionary<TKey, TValue> array)
        {
            if (this.IsWarnEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.WarnArray(msgKey, array);
            }
        }

        /// <summary>
        /// Non-generic sequence form.
        /// </summary>
        internal void WarnArray(MessageKey msgKey, IEnumerable array)
        {
            if (this.IsWarnEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.WarnArray(msgKey, array);
            }
        }

        /// <summary>
        /// Generic sequence form; resolution only happens after the Warn gate passes.
        /// </summary>
        internal void WarnArray<T>(MessageKey msgKey, IEnumerable<T> array)
        {
            if (this.IsWarnEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.WarnArray(msgKey, array);
            }
        }

        /// <summary>
        /// WarnException Method
        /// 
        /// The WarnException method figures out if logging is enabled or not. If the level is Warn, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// </summary>
        /// <param name="msgKey"></param>
        /// <param name="ex"></param>
        /// <returns></returns>
        internal void WarnException(MessageKey msgKey, Exception ex)
        {
            // Forwards the key and the exception once Warn is enabled; both are passed unchecked.
            if (this.IsWarnEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.WarnException(msgKey, ex);
            }
        }

        /// <summary>
        /// Info Method
        /// 
        /// The Info method figures out if logging is enabled or not. If the level is Info, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// </summary>
        /// <param name="msgKey"></param>
        /// <param name="args"></param>
        /// <param name="arg"></param>
        /// <param name="arg1"></param>
        /// <param name="arg2"></param>
        /// <param name="arg3"></param>
        /// <returns></returns>
        internal void Info(MessageKey msgKey)
        {
            // Gated by the cached Info flag; the key is resolved to text by the implementation.
            if (this.IsInfoEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Info(msgKey);
            }
        }

        /// <summary>
        /// Key plus one object, forwarded even when arg is null.
        /// </summary>
        internal void Info(MessageKey msgKey, object arg)
        {
            if (this.IsInfoEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Info(msgKey, arg);
            }
        }

        /// <summary>
        /// Key plus two objects, typed object.
        /// </summary>
        internal void Info(MessageKey msgKey, object arg1, object arg2)
        {
            if (this.IsInfoEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Info(msgKey, arg1, arg2);
            }
        }

        /// <summary>
        /// Key plus three objects; value types prefer the generic form.
        /// </summary>
        internal void Info(MessageKey msgKey, object arg1, object arg2, object arg3)
        {
            if (this.IsInfoEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Info(msgKey, arg1, arg2, arg3);
            }
        }

        /// <summary>
        /// Explicit array form without params.
        /// </summary>
        internal void Info(MessageKey msgKey, object[] args)
        {
            if (this.IsInfoEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Info(msgKey, args);
            }
        }

        /// <summary>
        /// Generic key plus one value; Info(key, 5) binds here.
        /// </summary>
        internal void Info<TArg>(MessageKey msgKey, TArg arg)
        {
            if (this.IsInfoEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Info(msgKey, arg);
            }
        }

        /// <summary>
        /// Generic key plus two values.
        /// </summary>
        internal void Info<TArg1, TArg2>(MessageKey msgKey, TArg1 arg1, TArg2 arg2)
        {
            if (this.IsInfoEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Info(msgKey, arg1, arg2);
            }
        }

        /// <summary>
        /// Generic key plus three values, with the same Info gate.
        /// </summary>
        internal void Info<TArg1, TArg2, TArg3>(MessageKey msgKey, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (this.IsInfoEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Info(msgKey, arg1, arg2, arg3);
            }
        }

        /// <summary>
        /// InfoArray Method
        /// 
        /// The InfoArray method figures out if logging is enabled or not. If the level is Info, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// </summary>
        /// <param name="msgKey"></param>
        /// <param name="array"></param>
        /// <returns></returns>
        internal void InfoArray(MessageKey msgKey, IDictionary array)
        {
            // Info with a dictionary payload; the dictionary is forwarded unchecked.
            if (this.IsInfoEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.InfoArray(msgKey, array);
            }
        }

        /// <summary>
        /// Generic dictionary form of InfoArray.
        /// </summary>
        internal void InfoArray<TKey, TValue>(MessageKey msgKey, IDictionary<TKey, TValue> array)
        {
            if (this.IsInfoEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.InfoArray(msgKey, array);
            }
        }

        /// <summary>
        /// Non-generic sequence form.
        /// </summary>
        internal void InfoArray(MessageKey msgKey, IEnumerable array)
        {
            if (this.IsInfoEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.InfoArray(msgKey, array);
            }
        }

        /// <summary>
        /// Generic sequence form; it does nothing when Info is off.
        /// </summary>
        internal void InfoArray<T>(MessageKey msgKey, IEnumerable<T> array)
        {
            if (this.IsInfoEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.InfoArray(msgKey, array);
            }
        }

        /// <summary>
        /// InfoException Method
        /// 
        /// The InfoException method figures out if logging is enabled or not. If the level is Info, 
        /// then the ClientLogger of the same method name and same parameters is called. 
        /// </summary>
        /// <param name="msgKey"></param>
        /// <param name="ex"></param>
        /// <returns></returns>
        internal void InfoException(MessageKey msgKey, Exception ex)
        {
            // Forwards the key and the exception once Info is enabled.
            if (this.IsInfoEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.InfoException(msgKey, ex);
            }
        }

        /// <summary>
        /// Shares the Info gate, so turning Info off also suppresses these event entries.
        /// </summary>
        internal void InfoWinEvent(MessageKey msgKey)
        {
            if (this.IsInfoEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.InfoWinEvent(msgKey);
            }
        }

        /// <summary>
        /// One generic value for the event message; it is forwarded without a null check.
        /// </summary>
        internal void InfoWinEvent<TArg>(MessageKey msgKey, TArg arg)
        {
            if (this.IsInfoEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.InfoWinEvent(msgKey, arg);
            }
        }

        /// <summary>
        /// Two generic values; each keeps its inferred type.
        /// </summary>
        internal void InfoWinEvent<TArg1, TArg2>(MessageKey msgKey, TArg1 arg1, TArg2 arg2)
        {
            if (this.IsInfoEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.InfoWinEvent(msgKey, arg1, arg2);
            }
        }

        /// <summary>
        /// Three generic values; the implementation is resolved only when Info is enabled.
        /// </summary>
        internal void InfoWinEvent<TArg1, TArg2, TArg3>(MessageKey msgKey, TArg1 arg1, TArg2 arg2, TArg3 arg3)
        {
            if (this.IsInfoEnabled)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.InfoWinEvent(msgKey, arg1, arg2, arg3);
            }
        }

        #endregion

        #region NLog Compatible Methods of Client Logger

        /// <summary>
        /// NLog-style overload: a null value drops the statement silently. For a non-nullable value
        /// type the comparison with null is always false, so Debug(42) is never dropped by this
        /// check.
        /// </summary>
        public void Debug<T>(T value)
        {
            if (this.IsDebugEnabled && value != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Debug(value);
            }
        }

        /// <summary>
        /// Both the provider and the value must be non-null, or nothing is logged and nothing is
        /// resolved.
        /// </summary>
        public void Debug<T>(IFormatProvider formatProvider, T value)
        {
            if (this.IsDebugEnabled && value != null && formatProvider != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }    
                ((Logger)this._ClientLoggerImpl).Debug(formatProvider, value);
            }
        }    

        /// <summary>
        /// Both message and exception must be non-null; passing a null exception silently
        /// suppresses the whole statement.
        /// </summary>
        public void DebugException([Localizable(false)] String message, Exception exception)
        {
            if (this.IsDebugEnabled && message != null && exception != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.DebugException(message, exception);
            }
        }

        /// <summary>
        /// All of the provider, message and args must be non-null. An empty args array passes the
        /// check, while a null array drops the call.
        /// </summary>
        public void Debug(IFormatProvider formatProvider, [Localizable(false)] String message, params object[] args)
        {
            if (this.IsDebugEnabled && formatProvider != null && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                ((Logger)this._ClientLoggerImpl).Debug(formatProvider, message, args);
            }
        }

        /// <summary>
        /// A string argument binds here rather than to Debug&lt;T&gt;; a null message is dropped
        /// before resolution.
        /// </summary>
        public void Debug([Localizable(false)] String message)
        {
            if (this.IsDebugEnabled && message != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Debug(message);
            }
        }

        /// <summary>
        /// Message plus a params array; Debug("x {0}", 5) binds to the generic one-argument
        /// overload instead, because identity beats boxing into the array.
        /// </summary>
        public void Debug([Localizable(false)] String message, params object[] args)
        {
            if (this.IsDebugEnabled && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Debug(message, args);
            }
        }    

        /// <summary>
        /// Every input must be non-null. A Nullable&lt;int&gt; argument without a value compares
        /// equal to null and is dropped.
        /// </summary>
        public void Debug<TArgument>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument argument)
        {
            if (this.IsDebugEnabled && formatProvider != null && message != null && argument != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Debug(formatProvider, message, argument);
            }
        }    

        /// <summary>
        /// Message plus one generic argument; a null reference argument suppresses the statement
        /// rather than being logged as empty.
        /// </summary>
        public void Debug<TArgument>([Localizable(false)] String message, TArgument argument)
        {
            if (this.IsDebugEnabled && message != null && argument != null )
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Debug(message, argument);
            }
        }

        /// <summary>
        /// Provider, message and both arguments must all be non-null before the implementation is
        /// resolved.
        /// </summary>
        public void Debug<TArgument1, TArgument2>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsDebugEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Debug(formatProvider, message, argument1, argument2);
            }
        }

        /// <summary>
        /// Message plus two generic arguments; if either argument is null, the whole call is
        /// skipped.
        /// </summary>
        public void Debug<TArgument1, TArgument2>([Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsDebugEnabled && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Debug(message, argument1, argument2);
            }
        }

        /// <summary>
        /// Provider, message and all three arguments must be non-null.
        /// </summary>
        public void Debug<TArgument1, TArgument2, TArgument3>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsDebugEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Debug(formatProvider, message, argument1, argument2, argument3);
            }
        }

        /// <summary>
        /// Message plus three generic arguments; all must be non-null for anything to be logged.
        /// </summary>
        public void Debug<TArgument1, TArgument2, TArgument3>([Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsDebugEnabled && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Debug(message, argument1, argument2, argument3);
            }
        }

        /// <summary>
        /// Entry-gated; both the provider and the value must be non-null before resolution.
        /// </summary>
        public void Entry<T>(IFormatProvider formatProvider, T value)
        {
            if (this.IsEntryEnabled && value != null && formatProvider != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }    
                ((ClientLoggerBase)this._ClientLoggerImpl).Entry(formatProvider, value);
            }
        }

        /// <summary>
        /// Requires the Entry flag plus a non-null message and exception.
        /// </summary>
        public void EntryException([Localizable(false)] String message, Exception exception)
        {
            if (this.IsEntryEnabled && message != null && exception != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.EntryException(message, exception);
            }
        }

        /// <summary>
        /// All of the provider, message and args must be non-null; an empty array still passes.
        /// </summary>
        public void Entry(IFormatProvider formatProvider, [Localizable(false)] String message, params object[] args)
        {
            if (this.IsEntryEnabled && formatProvider != null && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                ((ClientLoggerBase)this._ClientLoggerImpl).Entry(formatProvider, message, args);
            }
        }

        /// <summary>
        /// Provider, message and one argument, all required to be non-null.
        /// </summary>
        public void Entry<TArgument>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument argument)
        {
            if (this.IsEntryEnabled && formatProvider != null && message != null && argument != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(formatProvider, message, argument);
            }
        }

        /// <summary>
        /// Provider, message and two arguments; one null value drops the statement.
        /// </summary>
        public void Entry<TArgument1, TArgument2>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsEntryEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(formatProvider, message, argument1, argument2);
            }
        }

        /// <summary>
        /// Provider, message and three arguments, each checked for null before the Entry statement
        /// is forwarded.
        /// </summary>
        public void Entry<TArgument1, TArgument2, TArgument3>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsEntryEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Entry(formatProvider, message, argument1, argument2, argument3);
            }
        }    

        /// <summary>
        /// Exit-gated; both the provider and the value must be non-null.
        /// </summary>
        public void Exit<T>(IFormatProvider formatProvider, T value)
        {
            if (this.IsExitEnabled && value != null && formatProvider != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                ((ClientLoggerBase)this._ClientLoggerImpl).Exit(formatProvider, value);
            }
        }

        /// <summary>
        /// Requires the Exit flag plus a non-null message and exception.
        /// </summary>
        public void ExitException([Localizable(false)] String message, Exception exception)
        {
            if (this.IsExitEnabled && message != null && exception != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.ExitException(message, exception);
            }
        }

        /// <summary>
        /// All of the provider, message and args must be non-null before the call is forwarded.
        /// </summary>
        public void Exit(IFormatProvider formatProvider, [Localizable(false)] String message, params object[] args)
        {
            if (this.IsExitEnabled && formatProvider != null && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                ((ClientLoggerBase)this._ClientLoggerImpl).Exit(formatProvider, message, args);
            }
        }

        /// <summary>
        /// Provider, message and one argument, all non-null.
        /// </summary>
        public void Exit<TArgument>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument argument)
        {
            if (this.IsExitEnabled && formatProvider != null && message != null && argument != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(formatProvider, message, argument);
            }
        }

        /// <summary>
        /// Provider, message and two arguments; any null suppresses the call.
        /// </summary>
        public void Exit<TArgument1, TArgument2>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsExitEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(formatProvider, message, argument1, argument2);
            }
        }

        /// <summary>
        /// Provider, message and three arguments, each required to be non-null.
        /// </summary>
        public void Exit<TArgument1, TArgument2, TArgument3>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsExitEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Exit(formatProvider, message, argument1, argument2, argument3);
            }
        }    

        /// <summary>
        /// Uses the dedicated FFDC flag, not the Info flag, and drops null values. For value types
        /// the null test never rejects.
        /// </summary>
        public void FFDC<T>(T value)
        {
            if (this.IsFFDCEnabled && value != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FFDC(value);
            }
        }

        /// <summary>
        /// FFDC with a provider; both the provider and the value must be non-null.
        /// </summary>
        public void FFDC<T>(IFormatProvider formatProvider, T value)
        {
            if (this.IsFFDCEnabled && value != null && formatProvider != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FFDC(formatProvider, value);
            }
        }

        /// <summary>
        /// Generator form; a null generator is rejected, so the implementation only receives a
        /// delegate it can invoke.
        /// </summary>
        public void FFDC(LogMessageGenerator messageFunc)
        {
            if (this.IsFFDCEnabled && messageFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FFDC(messageFunc);
            }
        }

        /// <summary>
        /// Both message and exception must be non-null for the FFDC entry to be written.
        /// </summary>
        public void FFDCException([Localizable(false)] String message, Exception exception)
        {
            if (this.IsFFDCEnabled && message != null && exception != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FFDCException(message, exception);
            }
        }

        /// <summary>
        /// All of the provider, message and args must be non-null.
        /// </summary>
        public void FFDC(IFormatProvider formatProvider, [Localizable(false)] String message, params object[] args)
        {
            if (this.IsFFDCEnabled && formatProvider != null && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FFDC(formatProvider, message, args);
            }
        }

        /// <summary>
        /// Plain message; null is dropped before the implementation is created.
        /// </summary>
        public void FFDC([Localizable(false)] String message)
        {
            if (this.IsFFDCEnabled && message != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FFDC(message);
            }
        }

        /// <summary>
        /// Message plus a params array; a null array drops the statement, while an empty one
        /// passes.
        /// </summary>
        public void FFDC([Localizable(false)] String message, params object[] args)
        {
            if (this.IsFFDCEnabled && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FFDC(message, args);
            }
        }

        /// <summary>
        /// Provider, message and one argument, all required to be non-null.
        /// </summary>
        public void FFDC<TArgument>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument argument)
        {
            if (this.IsFFDCEnabled && formatProvider != null && message != null && argument != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FFDC(formatProvider, message, argument);
            }
        }

        /// <summary>
        /// Message plus one argument; for example FFDC("x", 5) binds here with TArgument=int.
        /// </summary>
        public void FFDC<TArgument>([Localizable(false)] String message, TArgument argument)
        {
            if (this.IsFFDCEnabled && message != null && argument != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FFDC(message, argument);
            }
        }

        /// <summary>
        /// Provider, message and two arguments, all non-null.
        /// </summary>
        public void FFDC<TArgument1, TArgument2>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsFFDCEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FFDC(formatProvider, message, argument1, argument2);
            }
        }

        /// <summary>
        /// Message plus two arguments; any null suppresses the call.
        /// </summary>
        public void FFDC<TArgument1, TArgument2>([Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsFFDCEnabled && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FFDC(message, argument1, argument2);
            }
        }

        /// <summary>
        /// Provider, message and three arguments, all checked for null.
        /// </summary>
        public void FFDC<TArgument1, TArgument2, TArgument3>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsFFDCEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FFDC(formatProvider, message, argument1, argument2, argument3);
            }
        }

        /// <summary>
        /// Message plus three arguments; the implementation is resolved only when all are present
        /// and FFDC is on.
        /// </summary>
        public void FFDC<TArgument1, TArgument2, TArgument3>([Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsFFDCEnabled && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FFDC(message, argument1, argument2, argument3);
            }
        }

        /// <summary>
        /// Uses IsEnabled(level), so before resolution a custom level is judged by the built-in
        /// flag sharing its ordinal. For example, a level with ordinal 0 is judged by the Trace
        /// flag, not the Entry flag.
        /// </summary>
        public void Log<T>(LogLevel level, T value)
        {
            if (this.IsEnabled(level) && value != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Log(level, value);
            }
        }

        /// <summary>
        /// Level-driven form with a provider; a null level makes IsEnabled return false, so nothing
        /// is forwarded.
        /// </summary>
        public void Log<T>(LogLevel level, IFormatProvider formatProvider, T value)
        {
            if (this.IsEnabled(level) && value != null && formatProvider != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Log(level, formatProvider, value);
            }
        }
    
        /// <summary>
        /// Generator form of Log; the level check runs before the null test on the generator.
        /// </summary>
        public void Log(LogLevel level, LogMessageGenerator messageFunc)
        {
            if (this.IsEnabled(level) && messageFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Log(level, messageFunc);
            }
        }
    
        /// <summary>
        /// Level-driven exception logging; a null message or exception drops the call.
        /// </summary>
        public void LogException(LogLevel level, [Localizable(false)] String message, Exception exception)
        {
            if (this.IsEnabled(level) && message != null && exception != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.LogException(level, message, exception);
            }
        }

        /// <summary>
        /// All of the provider, message and args must be non-null, and the level must map to an
        /// enabled flag.
        /// </summary>
        public void Log(LogLevel level, IFormatProvider formatProvider, [Localizable(false)] String message, params object[] args)
        {
            if (this.IsEnabled(level) && formatProvider != null && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Log(level, formatProvider, message, args);
            }
        }

        /// <summary>
        /// Plain message at an arbitrary level; NLog's Off level maps to the default case of
        /// IsEnabled and never logs before resolution.
        /// </summary>
        public void Log(LogLevel level, [Localizable(false)] String message)
        {
            if (this.IsEnabled(level) && message != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Log(level, message);
            }
        }

        /// <summary>
        /// Message plus a params array; a null array suppresses the call.
        /// </summary>
        public void Log(LogLevel level, [Localizable(false)] String message, params object[] args)
        {
            if (this.IsEnabled(level) && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Log(level, message, args);
            }
        }

        /// <summary>
        /// Provider, message and one argument at a given level; all must be non-null.
        /// </summary>
        public void Log<TArgument>(LogLevel level, IFormatProvider formatProvider, [Localizable(false)] String message, TArgument argument)
        {
            if (this.IsEnabled(level) && formatProvider != null && message != null && argument != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Log(level, formatProvider, message, argument);
            }
        }

        /// <summary>
        /// Message plus one argument at a given level; the level check comes first.
        /// </summary>
        public void Log<TArgument>(LogLevel level, [Localizable(false)] String message, TArgument argument)
        {
            if (this.IsEnabled(level) && message != null && argument != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Log(level, message, argument);
            }
        }    

        /// <summary>
        /// Provider, message and two arguments; all inputs must be non-null.
        /// </summary>
        public void Log<TArgument1, TArgument2>(LogLevel level, IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsEnabled(level) && formatProvider != null && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Log(level, formatProvider, message, argument1, argument2);
            }
        }

        /// <summary>
        /// Message plus two arguments at a given level.
        /// </summary>
        public void Log<TArgument1, TArgument2>(LogLevel level, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsEnabled(level) && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Log(level, message, argument1, argument2);
            }
        }

        /// <summary>
        /// Provider, message and three arguments; all must be non-null and the level enabled.
        /// </summary>
        public void Log<TArgument1, TArgument2, TArgument3>(LogLevel level, IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsEnabled(level) && formatProvider != null && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Log(level, formatProvider, message, argument1, argument2, argument3);
            }
        }    

        /// <summary>
        /// Message plus three arguments at a given level; the implementation is resolved only after
        /// every check passes.
        /// </summary>
        public void Log<TArgument1, TArgument2, TArgument3>(LogLevel level, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsEnabled(level) && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Log(level, message, argument1, argument2, argument3);
            }
        }

        /// <summary>
        /// Trace-gated single value; a null reference value is dropped, while value types always
        /// pass the null test.
        /// </summary>
        public void Trace<T>(T value)
        {
            if (this.IsTraceEnabled && value != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Trace(value);
            }
        }

        /// <summary>
        /// Provider and value must both be non-null before resolution.
        /// </summary>
        public void Trace<T>(IFormatProvider formatProvider, T value)
        {
            if (this.IsTraceEnabled && value != null && formatProvider != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                ((Logger)this._ClientLoggerImpl).Trace(formatProvider, value);
            }
        }    

        /// <summary>
        /// Requires the Trace flag plus a non-null message and exception.
        /// </summary>
        public void TraceException([Localizable(false)] String message, Exception exception)
        {
            if (this.IsTraceEnabled && message != null && exception != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.TraceException(message, exception);
            }
        }

        /// <summary>
        /// All of the provider, message and args must be non-null.
        /// </summary>
        public void Trace(IFormatProvider formatProvider, [Localizable(false)] String message, params object[] args)
        {
            if (this.IsTraceEnabled && formatProvider != null && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                ((Logger)this._ClientLoggerImpl).Trace(formatProvider, message, args);
            }
        }

        /// <summary>
        /// A string binds here rather than to Trace&lt;T&gt;; a null message is dropped.
        /// </summary>
        public void Trace([Localizable(false)] String message)
        {
            if (this.IsTraceEnabled && message != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Trace(message);
            }
        }

        /// <summary>
        /// Message plus a params array. For a single int argument, the generic
        /// Trace&lt;TArgument&gt; is chosen instead because it needs no boxing.
        /// </summary>
        public void Trace([Localizable(false)] String message, params object[] args)
        {
            if (this.IsTraceEnabled && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Trace(message, args);
            }
        }    

        /// <summary>
        /// Provider, message and one argument, all non-null.
        /// </summary>
        public void Trace<TArgument>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument argument)
        {
            if (this.IsTraceEnabled && formatProvider != null && message != null && argument != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Trace(formatProvider, message, argument);
            }
        }    

        /// <summary>
        /// Message plus one argument; a null argument suppresses the statement.
        /// </summary>
        public void Trace<TArgument>([Localizable(false)] String message, TArgument argument)
        {
            if (this.IsTraceEnabled && message != null && argument != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Trace(message, argument);
            }
        }    

        /// <summary>
        /// Provider, message and two arguments, all non-null.
        /// </summary>
        public void Trace<TArgument1, TArgument2>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsTraceEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Trace(formatProvider, message, argument1, argument2);
            }
        }    

        /// <summary>
        /// Message plus two arguments; any null drops the call before resolution.
        /// </summary>
        public void Trace<TArgument1, TArgument2>([Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsTraceEnabled && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Trace(message, argument1, argument2);
            }
        }    

        /// <summary>
        /// Provider, message and three arguments, all checked.
        /// </summary>
        public void Trace<TArgument1, TArgument2, TArgument3>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsTraceEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Trace(formatProvider, message, argument1, argument2, argument3);
            }
        }    

        /// <summary>
        /// Message plus three arguments; all must be non-null.
        /// </summary>
        public void Trace<TArgument1, TArgument2, TArgument3>([Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsTraceEnabled && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Trace(message, argument1, argument2, argument3);
            }
        }

        /// <summary>
        /// Info-gated single value; null reference values are dropped.
        /// </summary>
        public void Info<T>(T value)
        {
            if (this.IsInfoEnabled && value != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }    
                this._ClientLoggerImpl.Info(value);
            }
        }

        /// <summary>
        /// Provider and value must both be non-null.
        /// </summary>
        public void Info<T>(IFormatProvider formatProvider, T value)
        {
            if (this.IsInfoEnabled && formatProvider != null && value != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                ((Logger)this._ClientLoggerImpl).Info(formatProvider, value);
            }
        }

        /// <summary>
        /// Generator form; a null generator is rejected before resolution.
        /// </summary>
        public void Info(LogMessageGenerator messageFunc) 
        {
            if (this.IsInfoEnabled && messageFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Info(messageFunc);
            }
        }    

        /// <summary>
        /// Requires the Info flag plus a non-null message and exception.
        /// </summary>
        public void InfoException([Localizable(false)] String message, Exception exception)
        {
            if (this.IsInfoEnabled && message != null && exception != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.InfoException(message, exception);
            }
        }

        /// <summary>
        /// All of the provider, message and args must be non-null.
        /// </summary>
        public void Info(IFormatProvider formatProvider, [Localizable(false)] String message, params object[] args)
        {
            if (this.IsInfoEnabled && formatProvider != null && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                ((Logger)this._ClientLoggerImpl).Info(formatProvider, message, args);
            }
        }

        /// <summary>
        /// Plain message; null is dropped.
        /// </summary>
        public void Info([Localizable(false)] String message)
        {
            if (this.IsInfoEnabled && message != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Info(message);
            }
        }

        /// <summary>
        /// Message plus a params array; an empty array passes, a null one does not.
        /// </summary>
        public void Info([Localizable(false)] String message, params object[] args)
        {
            if (this.IsInfoEnabled && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Info(message, args);
            }
        }

        /// <summary>
        /// Provider, message and one argument, all non-null.
        /// </summary>
        public void Info<TArgument>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument argument)
        {
            if (this.IsInfoEnabled && formatProvider != null && message != null && argument != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Info(formatProvider, message, argument);
            }
        }

        /// <summary>
        /// Message plus one argument; Info("x", 5) binds here with TArgument=int.
        /// </summary>
        public void Info<TArgument>([Localizable(false)] String message, TArgument argument)
        {
            if (this.IsInfoEnabled && message != null && argument != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Info(message, argument);
            }
        }

        /// <summary>
        /// Provider, message and two arguments.
        /// </summary>
        public void Info<TArgument1, TArgument2>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsInfoEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Info(formatProvider, message, argument1, argument2);
            }
        }

        /// <summary>
        /// Message plus two arguments; any null suppresses the call.
        /// </summary>
        public void Info<TArgument1, TArgument2>([Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsInfoEnabled && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Info(message, argument1, argument2);
            }
        }

        /// <summary>
        /// Provider, message and three arguments, all checked for null.
        /// </summary>
        public void Info<TArgument1, TArgument2, TArgument3>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsInfoEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Info(formatProvider, message, argument1, argument2, argument3);
            }
        }

        /// <summary>
        /// Message plus three arguments; resolution happens only when all are present.
        /// </summary>
        public void Info<TArgument1, TArgument2, TArgument3>([Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsInfoEnabled && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Info(message, argument1, argument2, argument3);
            }
        }

        /// <summary>
        /// Warn-gated single value; null reference values are dropped.
        /// </summary>
        public void Warn<T>(T value)
        {
            if (this.IsWarnEnabled && value != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(value);
            }
        }

        /// <summary>
        /// Provider and value must both be non-null.
        /// </summary>
        public void Warn<T>(IFormatProvider formatProvider, T value)
        {
            if (this.IsWarnEnabled && formatProvider != null && value != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                ((Logger)this._ClientLoggerImpl).Warn(formatProvider, value);
            }
        }

        /// <summary>
        /// Generator form; a null generator ends the call before resolution.
        /// </summary>
        public void Warn(LogMessageGenerator messageFunc)
        {
            if (this.IsWarnEnabled && messageFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(messageFunc);
            }
        }   

        /// <summary>
        /// Requires the Warn flag plus a non-null message and exception.
        /// </summary>
        public void WarnException([Localizable(false)] String message, Exception exception)
        {
            if (this.IsWarnEnabled && message != null && exception != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.WarnException(message, exception);
            }
        }
    
        /// <summary>
        /// All of the provider, message and args must be non-null.
        /// </summary>
        public void Warn(IFormatProvider formatProvider, [Localizable(false)] String message, params object[] args)
        {    
            if (this.IsWarnEnabled && formatProvider != null && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                ((Logger)this._ClientLoggerImpl).Warn(formatProvider, message, args);
            }
        }

        /// <summary>
        /// Plain message; null is dropped.
        /// </summary>
        public void Warn([Localizable(false)] String message)
        {
            if (this.IsWarnEnabled && message != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(message);
            }
        }

        /// <summary>
        /// Message plus a params array; a null array drops the statement.
        /// </summary>
        public void Warn([Localizable(false)] String message, params object[] args)
        {
            if (this.IsWarnEnabled && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(message, args);
            }
        }

        /// <summary>
        /// Provider, message and one argument, all non-null.
        /// </summary>
        public void Warn<TArgument>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument argument)
        {
            if (this.IsWarnEnabled && formatProvider != null && message != null && argument != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(formatProvider, message, argument);
            }
        }

        /// <summary>
        /// Message plus one argument; a null argument suppresses the call.
        /// </summary>
        public void Warn<TArgument>([Localizable(false)] String message, TArgument argument)
        {
            if (this.IsWarnEnabled && message != null && argument != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(message, argument);
            }
        }

        /// <summary>
        /// Provider, message and two arguments.
        /// </summary>
        public void Warn<TArgument1, TArgument2>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsWarnEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(formatProvider, message, argument1, argument2);
            }
        }

        /// <summary>
        /// Message plus two arguments, each required to be non-null.
        /// </summary>
        public void Warn<TArgument1, TArgument2>([Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsWarnEnabled && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(message, argument1, argument2);
            }
        }

        /// <summary>
        /// Provider, message and three arguments, all checked.
        /// </summary>
        public void Warn<TArgument1, TArgument2, TArgument3>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsWarnEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(formatProvider, message, argument1, argument2, argument3);
            }
        }

        /// <summary>
        /// Message plus three arguments; the implementation is created only when all pass.
        /// </summary>
        public void Warn<TArgument1, TArgument2, TArgument3>([Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsWarnEnabled && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Warn(message, argument1, argument2, argument3);
            }
        }

        /// <summary>
        /// Error-gated single value; null reference values are dropped.
        /// </summary>
        public void Error<T>(T value)
        {
            if (this.IsErrorEnabled && value != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(value);
            }
        }

        /// <summary>
        /// Provider and value must both be non-null.
        /// </summary>
        public void Error<T>(IFormatProvider formatProvider, T value)
        {
            if (this.IsErrorEnabled && formatProvider != null && value != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                ((Logger)this._ClientLoggerImpl).Error(formatProvider, value);
            }
        }

        /// <summary>
        /// Generator form; a null generator is rejected.
        /// </summary>
        public void Error(LogMessageGenerator messageFunc)
        {
            if (this.IsErrorEnabled && messageFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(messageFunc);
            }
        }

        /// <summary>
        /// Requires the Error flag plus a non-null message and exception; a null exception drops
        /// the whole entry.
        /// </summary>
        public void ErrorException([Localizable(false)] String message, Exception exception)
        {
            if (this.IsErrorEnabled && message != null && exception != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.ErrorException(message, exception);
            }
        }

        /// <summary>
        /// All of the provider, message and args must be non-null.
        /// </summary>
        public void Error(IFormatProvider formatProvider, [Localizable(false)] String message, params object[] args)
        {
            if (this.IsErrorEnabled && formatProvider != null && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                ((Logger)this._ClientLoggerImpl).Error(formatProvider, message, args);
            }
        }

        /// <summary>
        /// Plain message; a string binds here rather than to Error&lt;T&gt;.
        /// </summary>
        public void Error([Localizable(false)] String message)
        {
            if (this.IsErrorEnabled && message != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(message);
            }
        }

        /// <summary>
        /// Message plus a params array; an empty array still passes the check.
        /// </summary>
        public void Error([Localizable(false)] String message, params object[] args)
        {
            if (this.IsErrorEnabled && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(message, args);
            }
        }
    
        /// <summary>
        /// Provider, message and one argument, all non-null.
        /// </summary>
        public void Error<TArgument>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument argument)
        {
            if (this.IsErrorEnabled && formatProvider != null && message != null && argument != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(formatProvider, message, argument);
            }
        }

        /// <summary>
        /// Message plus one argument; Error("x", 5) binds here with TArgument=int.
        /// </summary>
        public void Error<TArgument>([Localizable(false)] String message, TArgument argument)
        {
            if (this.IsErrorEnabled && message != null && argument != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(message, argument);
            }
        }

        /// <summary>
        /// Provider, message and two arguments.
        /// </summary>
        public void Error<TArgument1, TArgument2>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsErrorEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(formatProvider, message, argument1, argument2);
            }
        }

        /// <summary>
        /// Message plus two arguments, each checked for null.
        /// </summary>
        public void Error<TArgument1, TArgument2>([Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsErrorEnabled && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(message, argument1, argument2);
            }
        }

        /// <summary>
        /// Provider, message and three arguments, all non-null.
        /// </summary>
        public void Error<TArgument1, TArgument2, TArgument3>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsErrorEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(formatProvider, message, argument1, argument2, argument3);
            }
        }

        /// <summary>
        /// Message plus three arguments; the Error gate runs first, then the null tests.
        /// </summary>
        public void Error<TArgument1, TArgument2, TArgument3>([Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsErrorEnabled && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Error(message, argument1, argument2, argument3);
            }
        }

        /// <summary>
        /// Fatal-gated single value; null reference values are dropped.
        /// </summary>
        public void Fatal<T>(T value)
        {
            if (this.IsFatalEnabled && value != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Fatal(value);
            }
        }    

        /// <summary>
        /// Provider and value must both be non-null.
        /// </summary>
        public void Fatal<T>(IFormatProvider formatProvider, T value)
        {
            if (this.IsFatalEnabled && formatProvider != null && value != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                ((Logger)this._ClientLoggerImpl).Fatal(formatProvider, value);
            }
        }

        /// <summary>
        /// Generator form; a null generator is rejected before resolution.
        /// </summary>
        public void Fatal(LogMessageGenerator messageFunc)
        {
            if (this.IsFatalEnabled && messageFunc != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Fatal(messageFunc);
            }
        }

        /// <summary>
        /// Requires the Fatal flag plus a non-null message and exception.
        /// </summary>
        public void FatalException([Localizable(false)] String message, Exception exception)
        {
            if (this.IsFatalEnabled && message != null && exception != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.FatalException(message, exception);
            }
        }

        /// <summary>
        /// All of the provider, message and args must be non-null.
        /// </summary>
        public void Fatal(IFormatProvider formatProvider, [Localizable(false)] String message, params object[] args)
        {
            if (this.IsFatalEnabled && formatProvider != null && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                ((Logger)this._ClientLoggerImpl).Fatal(formatProvider, message, args);
            }
        }

        /// <summary>
        /// Plain message; null is dropped.
        /// </summary>
        public void Fatal([Localizable(false)] String message)
        {
            if (this.IsFatalEnabled && message != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }    
                this._ClientLoggerImpl.Fatal(message);
            }
        }

        /// <summary>
        /// Message plus a params array; a null array suppresses the call.
        /// </summary>
        public void Fatal([Localizable(false)] String message, params object[] args)
        {
            if (this.IsFatalEnabled && message != null && args != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Fatal(message, args);
            }
        }

        /// <summary>
        /// Provider, message and one argument, all non-null.
        /// </summary>
        public void Fatal<TArgument>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument argument)
        {
            if (this.IsFatalEnabled && formatProvider != null && message != null && argument != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }    
                this._ClientLoggerImpl.Fatal(formatProvider, message, argument);
            }
        }

        /// <summary>
        /// Message plus one argument; a null argument drops the statement.
        /// </summary>
        public void Fatal<TArgument>([Localizable(false)] String message, TArgument argument)
        {
            if (this.IsFatalEnabled && message != null && argument != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Fatal(message, argument);
            }
        }
    
        /// <summary>
        /// Provider, message and two arguments.
        /// </summary>
        public void Fatal<TArgument1, TArgument2>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsFatalEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Fatal(formatProvider, message, argument1, argument2);
            }
        }

        /// <summary>
        /// Message plus two arguments, both required to be non-null.
        /// </summary>
        public void Fatal<TArgument1, TArgument2>([Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2)
        {
            if (this.IsFatalEnabled && message != null && argument1 != null && argument2 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Fatal(message, argument1, argument2);
            }
        }

        /// <summary>
        /// Provider, message and three arguments, all checked.
        /// </summary>
        public void Fatal<TArgument1, TArgument2, TArgument3>(IFormatProvider formatProvider, [Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsFatalEnabled && formatProvider != null && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Fatal(formatProvider, message, argument1, argument2, argument3);
            }
        }

        /// <summary>
        /// Message plus three arguments; like every overload here, the implementation is resolved
        /// only after all checks pass.
        /// </summary>
        public void Fatal<TArgument1, TArgument2, TArgument3>([Localizable(false)] String message, TArgument1 argument1, TArgument2 argument2, TArgument3 argument3)
        {
            if (this.IsFatalEnabled && message != null && argument1 != null && argument2 != null && argument3 != null)
            {
                if (this._ClientLoggerImpl == null)
                {
                    this.GetClientLoggerImpl();
                }
                this._ClientLoggerImpl.Fatal(message, argument1, argument2, argument3);
            }
        }
        #endregion

        /// <summary>
        /// Null until the first passing gated call, an ungated member or an eager factory resolves
        /// it. Every property and method branches on it to choose between the cached flags and
        /// forwarding.
        /// </summary>
        private ClientLoggerImpl _ClientLoggerImpl;
        /// <summary>
        /// Read by both the fallback ProcessConfig call and the ClientLoggerImpl lookup.
        /// </summary>
        private string _loggerConfigFileName;
        /// <summary>
        /// Kept separate from the combined name because ClientLoggerImpl is resolved from the two
        /// parts.
        /// </summary>
        private string _loggerGroupName;
        private string _loggerClassName;
        /// <summary>
        /// Matched against each LoggingRule pattern and returned by Name.
        /// </summary>
        private string _loggerComboName;
        /// <summary>
        /// Number of ConfigurationReloaded subscriptions this instance still holds, changed only
        /// under _EventLock; at zero, deregistration leaves that event alone.
        /// </summary>
        private int _RegisteredEventHandlerConfigReloadedCount;
        /// <summary>
        /// Counterpart counter for ConfigurationChanged, read and decremented under the same lock
        /// by DeregisterEventHandlers.
        /// </summary>
        private int _RegisteredEventHandlerConfigChangedCount;
        /// <summary>
        /// The cached level flags are written by DetermineIfLogLevelEnabled, possibly on the thread
        /// that raises the reload event, and read by logging calls on other threads. Volatile makes
        /// each write visible to later reads without a lock.
        /// </summary>
        private volatile bool _IsFatalEnabled;
        private volatile bool _IsErrorEnabled;
        private volatile bool _IsWarnEnabled;
        private volatile bool _IsInfoEnabled;
        /// <summary>
        /// Flag for the custom FFDC level, computed independently of the Info flag.
        /// </summary>
        private volatile bool _IsFFDCEnabled;
        private volatile bool _IsDebugEnabled;
        private volatile bool _IsTraceEnabled;
        /// <summary>
        /// Flags for the custom Entry and Exit levels, each computed from its own level so they can
        /// differ from the Trace flag.
        /// </summary>
        private volatile bool _IsEntryEnabled;
        private volatile bool _IsExitEnabled;

        /// <summary>
        /// Static, so every instance serializes its changes to the static LogManager events, and to
        /// its counters, through one monitor.
        /// </summary>
        private static readonly object _EventLock = new object();
    } // ClientLogger
} // IBM.Ws.Caching.Logging
