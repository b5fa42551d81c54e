using System;
using System.Collections.Concurrent;
using System.Reflection;
using NLog.Conditions;
using NLog.Filters;
using NLog.Internal;
using NLog.Layouts;
using NLog.LayoutRenderers;
using NLog.Targets;
using NLog.Targets.Wrappers;
using NLog.Internal.FileAppenders;
using NLog.Internal.NetworkSenders;

namespace NLog.Config
{
    /// <summary>
    /// Delegate used to create instances of configuration items (targets/layouts/layout renderers/etc.)
    /// </summary>
    /// <param name="itemType">Item type.</param>
    /// <returns>Created item instance.</returns>
    public delegate object ConfigurationItemCreator(Type itemType);

    /// <summary>
    /// Provides registry of available configuration items.
    /// </summary>
    internal interface IFactory
    {
        void Clear();
        /// <summary>
        /// Assembly-wide counterpart of RegisterType; both take a name prefix for the registered
        /// items.
        /// </summary>
        void ScanAssembly(Assembly theAssembly, string prefix);
        void RegisterType(Type type, string itemNamePrefix);
    }
}
