/*
 * Defines the NLog layout renderer WebSiteName, which appends the hosting environment's site name;
 * a null name appends nothing.
 */
using System.Text;
using NLog;
using NLog.LayoutRenderers;

namespace IBM.Ws.Caching.Logging
{
  [LayoutRenderer("WebSiteName")]
  internal sealed class WebSiteNameLayoutRenderer : LayoutRenderer
  {
    protected override void Append(StringBuilder builder, LogEventInfo ev)
    {
      builder.Append(System.Web.Hosting.HostingEnvironment.SiteName);
    }
  }
}
