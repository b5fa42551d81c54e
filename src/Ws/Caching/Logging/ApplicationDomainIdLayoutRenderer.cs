/*
 * Defines the NLog layout renderer AppDomainId, which appends the current application domain's
 * integer id to the rendered message.
 */
using System;
using System.Text;
using NLog;
using NLog.LayoutRenderers;

namespace IBM.Ws.Caching.Logging
{
  [LayoutRenderer("AppDomainId")]
  internal sealed class ApplicationDomainIdLayoutRenderer : LayoutRenderer
  {
    protected override void Append(StringBuilder builder, LogEventInfo ev)
    {
      builder.Append(System.AppDomain.CurrentDomain.Id);
    }
  }
}
