/*
 * Defines the NLog layout renderer WebSiteNameWithUnderscorePrefix, which appends an underscore
 * and then the hosting site name, or nothing.
 */
using System.Text;
using NLog;
using NLog.LayoutRenderers;

namespace IBM.Ws.Caching.Logging
{
  [LayoutRenderer("WebSiteNameWithUnderscorePrefix")]
  internal sealed class WebSiteNameWithUnderscorePrefixLayoutRenderer : LayoutRenderer
  {
    protected override void Append(StringBuilder builder, LogEventInfo ev)
    {
      string siteName = System.Web.Hosting.HostingEnvironment.SiteName;
      // Null or empty names render nothing, so a lone underscore never appears; a site named
      // "Default" renders as "_Default".
      if (siteName != null && siteName.Length > 0)
      {
        builder.Append('_').Append(System.Web.Hosting.HostingEnvironment.SiteName);
      }
    }
  }
}
