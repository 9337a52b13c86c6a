/*
 * Carries a module's LatencyUSec reading and an optimal-pipeline flag, both fixed at construction.
 * ToString gives text such as "XmslLatencyStatEventArgs ModuleHandle=3, LatencyUSec=16000,
 * OptimalPipeline=True".
 */
using System;

namespace Device.QUALETRO
{
    public class XmslLatencyStatEventArgs : XMSLModuleEventArgs
    {
        public XmslLatencyStatEventArgs(
            ulong moduleHandle,
            uint latencyUsec, bool optimalPipeline
        )
            : base(moduleHandle)
        {
            this.LatencyUSec = latencyUsec;
            this.OptimalPipeline = optimalPipeline;
        }

        public uint LatencyUSec { get; }

        public bool OptimalPipeline { get; }

        public override string ToString()
        {
            return $"{nameof(XmslLatencyStatEventArgs)} {nameof(this.ModuleHandle)}={this.ModuleHandle}, "
                + $"{nameof(this.LatencyUSec)}={this.LatencyUSec}, {nameof(this.OptimalPipeline)}={this.OptimalPipeline}";
        }
    }
}
