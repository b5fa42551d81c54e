using System.Text;
using NLog.LayoutRenderers;
using NLog;
using System.Web.Hosting;

namespace IBM.Ws.Caching.Logging
{
    /*
     * This attribute will allow us to specify the Web Application's physical path in the nlog.config file
     * i.e. to put: ${WebAppPhysicalPath}/../test/${date:format=yyyy.MM.dd}.log as the file name attribute of the target element
     */
    [LayoutRenderer("WebAppPhysicalPath")]
    internal sealed class WebAppPhysicalPathLayoutRenderer : LayoutRenderer
    {
        protected override void Append(StringBuilder builder, LogEventInfo ev)
        {
            // Nothing is appended if ApplicationPhysicalPath is null, so paths built from this
            // renderer depend on running under ASP.NET hosting.
            builder.Append(HostingEnvironment.ApplicationPhysicalPath);
        }
    }
}
