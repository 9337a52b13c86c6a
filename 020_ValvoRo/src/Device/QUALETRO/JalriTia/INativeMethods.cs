using System.Threading;
using ValvoRo.JalriTia;
using ValvoRo.JalriTia.Modules;
using static ValvoRo.Device.QUALETRO.Native.NativeMethods;

namespace ValvoRo.Device.QUALETRO.JalriTia
{
    /// <summary>
    /// The JalriTia's platform-dependent interface, reached from the module extension methods.
    /// </summary>
    internal interface INativeMethods
    {
        void GetDisplayVideoParameters(IXDisplayInformable module, out Xmsl_VideoParameters videoParameters);

        void GetVideoFrameInfo(IXVideoFrameInformable module, out Xmsl_Size frameSize, out Xmsl_FrameRate frameRate, out Xmsl_PixelFormat pixelFormat);

        void GetAudioParameters(IXAudioInformable module, out Xmsl_AudioParameters audioParameters);

        void GetAudioDecoderHistogram(IXAudioDecoder module, byte[] audioData);

        void PauseModule(IXPausable module, bool enable);

        void StartModule(IXStartable module, bool waitForData, CancellationToken cancelToken);

        void WaitForStartableModuleData(IXStartable module, CancellationToken cancelToken);

        bool CheckForStartableModuleData(IXStartable module);

        void WaitStartableModuleForAudioData(IXStartable module, CancellationToken cancelToken);

        bool CheckForStartableModuleAudioData(IXStartable module);

        void StopModule(IXStartable module);

        void GetAudioModuleVolume(IXVolumeControl module, out Xmsl_AudioVolumeInfo audioVolume);

        void SetAudioModuleVolume(IXVolumeControl module, int gain);

        void MuteAudioModule(IXVolumeControl module, bool muteState);

        void GetModuleStatsEx(IXModule module, out Xmsl_ModuleStatsEx videoModuleStats, out Xmsl_ModuleStatsEx audioModuleStats);

        void GetNetClientContentInfo(IXModule module, out Xmsl_VideoContentInfo videoInformation, out Xmsl_AudioContentInfo audioInformation);

        void SetExtendedParametersBeforeStart<TParamEx>(IXHasExtendedParams<TParamEx> module, TParamEx paramEx) where TParamEx : struct;
    }
}
