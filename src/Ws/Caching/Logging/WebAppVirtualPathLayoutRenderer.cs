/*
 * Defines the NLog layout renderer WebAppVirtualPath, which appends the hosting environment's
 * application virtual path.
 */
using System.Text;
using NLog;
using NLog.LayoutRenderers;

namespace IBM.Ws.Caching.Logging
{
  [LayoutRenderer("WebAppVirtualPath")]
  internal sealed class WebAppVirtualPathLayoutRenderer : LayoutRenderer
  {
    protected override void Append(StringBuilder builder, LogEventInfo ev)
    {
      // A null path appends nothing.
      builder.Append(System.Web.Hosting.HostingEnvironment.ApplicationVirtualPath);
    }
  }
}
