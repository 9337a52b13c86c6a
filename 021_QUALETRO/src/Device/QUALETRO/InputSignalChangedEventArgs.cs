/*
 * Describes a signal change on one input port, including which detection ran (video, audio or
 * both) and, for each kind, a presence flag and its parameters. The two short constructors each
 * set DetectionPerformed to a single kind and reset the other kind's fields to false and null. The
 * full constructor stores every value as given. ToString reports only the kinds whose bit is set
 * in DetectionPerformed, so fields for a kind that was not detected never show up in the text.
 */
using System;
using QUALETRO;
using QUALETRO.Types;

namespace Device.QUALETRO
{
    public class InputSignalChangedEventArgs : EventArgs
        {
            /// <summary>
            /// This is the video-only result, and the audio flag and parameters are left false and
            /// null.
            /// </summary>
            public InputSignalChangedEventArgs(int inputPortIndex, bool isVideoSignalPresent, VideoParameters videoParameters)
            {
                this.InputPortIndex = inputPortIndex;
                this.DetectionPerformed = AVCombination.Video;
                this.IsVideoSignalPresent = isVideoSignalPresent;
                this.VideoParameters = videoParameters;
                this.IsAudioSignalPresent = default;
                this.AudioParameters = null;
            }

            /// <summary>
            /// This overload differs from the video one only by its third parameter type, so a call
            /// passing a bare null there won't compile until the null is cast to AudioParameters or
            /// VideoParameters.
            /// </summary>
            public InputSignalChangedEventArgs(int inputPortIndex, bool isAudioSignalPresent, AudioParameters audioParameters)
            {
                this.InputPortIndex = inputPortIndex;
                this.DetectionPerformed = AVCombination.Audio;
                this.IsVideoSignalPresent = default;
                this.VideoParameters = null;
                this.IsAudioSignalPresent = isAudioSignalPresent;
                this.AudioParameters = audioParameters;
            }

            /// <summary>
            /// Nothing checks here that the flags and parameters agree with detectionPerformed, and
            /// ToString ignores the fields of any kind whose bit is not set.
            /// </summary>
            public InputSignalChangedEventArgs(int inputPortIndex, AVCombination detectionPerformed, bool isVideoSignalPresent, VideoParameters videoParameters, bool isAudioSignalPresent, AudioParameters audioParameters)
            {
                this.InputPortIndex = inputPortIndex;
                this.DetectionPerformed = detectionPerformed;
                this.IsVideoSignalPresent = isVideoSignalPresent;
                this.VideoParameters = videoParameters;
                this.IsAudioSignalPresent = isAudioSignalPresent;
                this.AudioParameters = audioParameters;
            }

            public int InputPortIndex { get; private set; }

            public AVCombination DetectionPerformed { get; private set; }

            public bool IsVideoSignalPresent { get; private set; }

            public VideoParameters VideoParameters { get; private set; }

            public bool IsAudioSignalPresent { get; private set; }

            public AudioParameters AudioParameters { get; private set; }

            public override string ToString()
            {
                var signalStatus = $"Input {this.InputPortIndex}: detected {this.DetectionPerformed} ";

                // Each section is tested with HasFlag on its own, so a value carrying both the
                // Video and Audio bits prints both sections in that order.
                if (this.DetectionPerformed.HasFlag(AVCombination.Video))
                {
                    // Parameters are needed to describe the signal, so a present flag with null
                    // VideoParameters still prints "No video", for example "Input 2: detected
                    // Video No video ".
                    if (this.IsVideoSignalPresent && this.VideoParameters != null)
                    {
                        signalStatus += $"Video: [{this.VideoParameters.ToString()}] ";
                    }
                    else
                    {
                        signalStatus += "No video ";
                    }
                }

                if (this.DetectionPerformed.HasFlag(AVCombination.Audio))
                {
                    if (this.IsAudioSignalPresent && this.AudioParameters != null)
                    {
                        signalStatus += $"Audio: [{this.AudioParameters.ToString()}]";
                    }
                    else
                    {
                        signalStatus += "No audio";
                    }
                }

                return signalStatus;
            }
        }
}
