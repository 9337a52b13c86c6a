/*
 * Contracts for a module graph: every module has a Guid and can test a connection, and
 * sub-interfaces add one or many inbound or outbound links.
 */
using System;

namespace QUALETRO.Types
{
    public interface IModule : IDeepCloneable, IEquatable<IModule>
    {
        Guid ModuleID { get; set; }
        /// <summary>
        /// Receives the endpoint and the other module's type, so an implementation can accept or
        /// refuse a link by type.
        /// </summary>
        bool CanConnect(ModuleEndpoint endPoint, Type moduleType);
    }

    public interface IInModule : IModule, IDeepCloneable, IEquatable<IModule>
    {
        IModule In { get; set; }
    }

    public interface IInModules : IModule, IDeepCloneable, IEquatable<IModule>
    {
        /// <summary>
        /// A List setter lets callers replace the whole link set rather than only edit it.
        /// </summary>
        System.Collections.Generic.List<IModule> Ins { get; set; }
    }

    public interface IOutModule : IModule, IDeepCloneable, IEquatable<IModule>
    {
        IModule Out { get; set; }
    }

    public interface IOutModules : IModule, IDeepCloneable, IEquatable<IModule>
    {
        System.Collections.Generic.List<IModule> Outs { get; set; }
    }
}
