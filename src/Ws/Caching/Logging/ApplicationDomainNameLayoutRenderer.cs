/*
 * Defines the NLog layout renderer AppDomainName, which appends the current application domain's
 * friendly name to the rendered message.
 */
using System;
using System.Text;
using NLog;
using NLog.LayoutRenderers;

namespace IBM.Ws.Caching.Logging
{
  [LayoutRenderer("AppDomainName")]
  internal sealed class ApplicationDomainNameLayoutRenderer : LayoutRenderer
  {
    protected override void Append(StringBuilder builder, LogEventInfo ev)
    {
      builder.Append(System.AppDomain.CurrentDomain.FriendlyName);
    }
  }
}
