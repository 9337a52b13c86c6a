/*
 * Internal audio-link contract that adds disposal to the shared IXAudioLink and exposes both link
 * ends as IXModule.
 */
using ValvoRo.JalriTia;
using System;

namespace ValvoRo.Device.QUALETRO.JalriTia.Interfaces
{
    internal interface IXAudioLink : ValvoRo.JalriTia.IXAudioLink, IDisposable
    {
        ValvoRo.JalriTia.IXModule SourceBase { get; }
        ValvoRo.JalriTia.IXModule DestinationBase { get; }
    }
}
