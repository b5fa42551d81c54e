// Stand-in for the members a vendor fork of NLog 2 added to LogLevel and Logger: the levels Entry,
// Exit and FFDC, their Is...Enabled flags and the Entry/Exit/FFDC overloads with ...Exception forms.
// NLog 4.7's LogLevel is sealed, so Entry and Exit log at Trace and FFDC logs at Info with the event
// property FF="FF" (as ClientLoggerImpl.FirstFail does); configs route first failures by that property.
using System;
using NLog;

namespace IBM.Ws.Caching.Logging
{
    internal static class ClientLogLevel
    {
        internal static readonly LogLevel Entry = LogLevel.Trace;
        internal static readonly LogLevel Exit = LogLevel.Trace;
        internal static readonly LogLevel FFDC = LogLevel.Info;
    }

    internal class ClientLoggerBase : Logger
    {
        public bool IsEntryEnabled { get { return IsEnabled(ClientLogLevel.Entry); } }
        public bool IsExitEnabled { get { return IsEnabled(ClientLogLevel.Exit); } }
        public bool IsFFDCEnabled { get { return IsEnabled(ClientLogLevel.FFDC); } }

        public void Entry(String message, params Object[] args) { Write(ClientLogLevel.Entry, null, message, args, null); }
        public void Entry(IFormatProvider formatProvider, String message, params Object[] args) { Write(ClientLogLevel.Entry, formatProvider, message, args, null); }
        public void Entry<T>(IFormatProvider formatProvider, T value) { Write(ClientLogLevel.Entry, formatProvider, "{0}", new Object[] { value }, null); }
        public void EntryException(String message, Exception exception) { Write(ClientLogLevel.Entry, null, message, null, exception); }

        public void Exit(String message, params Object[] args) { Write(ClientLogLevel.Exit, null, message, args, null); }
        public void Exit(IFormatProvider formatProvider, String message, params Object[] args) { Write(ClientLogLevel.Exit, formatProvider, message, args, null); }
        public void Exit<T>(IFormatProvider formatProvider, T value) { Write(ClientLogLevel.Exit, formatProvider, "{0}", new Object[] { value }, null); }
        public void ExitException(String message, Exception exception) { Write(ClientLogLevel.Exit, null, message, null, exception); }

        public void FFDC(String message, params Object[] args) { Write(null, null, message, args, null); }
        public void FFDC(IFormatProvider formatProvider, String message, params Object[] args) { Write(null, formatProvider, message, args, null); }
        public void FFDC<T>(T value) { Write(null, null, "{0}", new Object[] { value }, null); }
        public void FFDC<T>(IFormatProvider formatProvider, T value) { Write(null, formatProvider, "{0}", new Object[] { value }, null); }
        public void FFDC(LogMessageGenerator messageFunc) { if (IsFFDCEnabled) Write(null, null, messageFunc(), null, null); }
        public void FFDCException(String message, Exception exception) { Write(null, null, message, null, exception); }

        // A null level means FFDC: logged at ClientLogLevel.FFDC and marked FF="FF".
        private void Write(LogLevel level, IFormatProvider formatProvider, String message, Object[] args, Exception exception)
        {
            if (!IsEnabled(level ?? ClientLogLevel.FFDC))
            {
                return;
            }
            LogEventInfo li = new LogEventInfo(level ?? ClientLogLevel.FFDC, Name, formatProvider, message, args, exception);
            if (level == null)
            {
                li.Properties["FF"] = "FF";
            }
            Log(li);
        }
    }
}
