/*
 * Builds an HLS bitrate ladder: a list of shrinking output sizes taken from the source frame size,
 * each paired with a bitrate scaled from the source bitrate by pixel area. BuildLadderSizes sorts
 * the source into 16:9, 4:3, 16:10 or non-standard. Standard ratios pick smaller sizes from a
 * fixed preset table. Non-standard ones shrink the frame again and again by about 1/√2. The list
 * always starts with the source size and is padded by repeating its last entry up to the requested
 * count. GetLadderLevels turns those sizes into settings objects, and GetLadderLevel returns one
 * of them by index.
 */
using ServiceStack;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QUALETRO.Types
{
    public class HLSLadderLevelsHelper
    {
        public enum AspectRatio
        {
            Aspect16by9,
            Aspect4by3,
            Aspect16by10,
            AspectNotStandard
        }

        /// <summary>
        /// Preset rungs as (aspect ratio, width, height), grouped by ratio and listed largest first
        /// within each group. BuildLadderSizes depends on that order: it treats the first matches
        /// as the biggest rungs and the last as the smallest.
        /// </summary>
        static List<Tuple<AspectRatio, int, int>> presetEncodingLevels;
        static HLSLadderLevelsHelper()
        {
            presetEncodingLevels = new List<Tuple<AspectRatio, int, int>>();

            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect16by9, 3840, 2160));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect16by9, 1920, 1080));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect16by9, 1280, 720));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect16by9, 960, 540));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect16by9, 640, 360));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect16by9, 480, 270));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect16by9, 416, 234));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect16by9, 256, 144));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect4by3, 3200, 2400));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect4by3, 1600, 1200));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect4by3, 1280, 960));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect4by3, 640, 480));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect4by3, 320, 240));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect4by3, 240, 180));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect4by3, 160, 120));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect16by10, 2560, 1600));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect16by10, 1680, 1050));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect16by10, 1280, 800));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect16by10, 960, 600));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect16by10, 768, 480));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect16by10, 640, 400));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect16by10, 480, 300));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect16by10, 320, 200));
            presetEncodingLevels.Add(Tuple.Create(AspectRatio.Aspect16by10, 240, 150));
        }

        /// <summary>
        /// Rebuilds the whole ladder on every call and returns one entry. An index at or past
        /// maxLadderCount is rejected up front, while a negative index reaches the list indexer,
        /// which throws ArgumentOutOfRangeException.
        /// </summary>
        public static HLSLadderLevelSettings GetLadderLevel(int requiredLadderLevelIndex, int maxLadderCount, Size sourceVideoSize, int sourceBitRate)
        {
            if (requiredLadderLevelIndex >= maxLadderCount)
            {
                throw new ArgumentOutOfRangeException(nameof(requiredLadderLevelIndex), $"{requiredLadderLevelIndex} exceeds {nameof(maxLadderCount)} which is {maxLadderCount}.");
            }

            var ladderLevels = HLSLadderLevelsHelper.GetLadderLevels(maxLadderCount, sourceVideoSize, sourceBitRate);
            var requiredLadderlevel = ladderLevels[requiredLadderLevelIndex];
            return requiredLadderlevel;
        }

        public static List<HLSLadderLevelSettings> GetLadderLevels(int maxLadderCount, Size sourceVideoSize, int sourceBitRate)
        {
            var videoSizes = BuildLadderSizes(maxLadderCount, sourceVideoSize);
            var ladderLevels = new List<HLSLadderLevelSettings>();

            // A private copy of the source size feeds every bitrate calculation in the loop.
            var getSourceVideoSize = sourceVideoSize?.DeepClone() as Size;

            var ladderIndex = 0;
            foreach (var videoSize in videoSizes)
            {
                // Each level gets a new Size because BuildLadderSizes puts the caller's own source
                // object first and repeats one object for padded entries. Copying keeps levels
                // from sharing a Size with each other or with the caller.
                var getVideoSize = new Size() { Width = videoSize.Width, Height = videoSize.Height };
                // LadderIndex counts up from 0 in ladder order, largest size first, and every
                // level records the same total count.
                ladderLevels.Add(new HLSLadderLevelSettings()
                {
                    LadderVideoSize = getVideoSize,
                    VideoBitRate = GetBitRate(getSourceVideoSize, getVideoSize, (uint)sourceBitRate),
                    LadderIndex = ladderIndex++,
                    LadderCount = maxLadderCount

                });
            }

            // Makes sure callers get at least maxLadderCount levels, so any index below that count
            // in GetLadderLevel is in range.
            if (ladderLevels.Count() < maxLadderCount)
            {
                throw new InvalidOperationException("Unable to generate ladder levels.");
            }

            return ladderLevels;
        }

        /// <summary>
        /// The result is never empty: the source size comes first, then smaller sizes, then repeats
        /// of the last entry until there are maxLadderStepCount entries. With a count of 1 or less
        /// it holds only the source size.
        /// </summary>
        public static List<Size> BuildLadderSizes(int maxLadderStepCount, Size sourceVideoSize)
        {
            var aspectRatio = CalculateAspectRatio(sourceVideoSize.Width, sourceVideoSize.Height);

            var videoSizes = new List<Size>();

            // Add source video size as first ladder level
            videoSizes.Add(sourceVideoSize);

            var requiredMatchingSizes = 0;

            switch (aspectRatio)
            {
                case AspectRatio.AspectNotStandard:
                    {
                        // 0.707107 squared is about 0.5, so each step roughly halves the pixel
                        // count, with width and height each rounded up to a multiple of 16.
                        // Example: 1000×500 gives 720×368, then 512×272.
                        var widthRatio = 0.707107;

                        var levelWidth = (int)Math.Ceiling(sourceVideoSize.Width * widthRatio / 16) * 16;
                        var levelHeight = (int)Math.Ceiling(sourceVideoSize.Height * widthRatio / 16) * 16;
                        // Stops at the requested count or once the next height is 120 or less, so
                        // rungs of 120 lines or fewer are never added; padding fills whatever is
                        // still missing.
                        while (videoSizes.Count() < maxLadderStepCount && levelHeight > 120)
                        {
                            videoSizes.Add(new Size() { Width = levelWidth, Height = levelHeight });

                            levelWidth = (int)Math.Ceiling(levelWidth * widthRatio / 16) * 16;
                            levelHeight = (int)Math.Ceiling(levelHeight * widthRatio / 16) * 16;
                        }
                    }
                    break;
                default:
                    {
                        // Only presets of the same ratio with a strictly lower height qualify, so
                        // the source size is never taken again from the table, and the order stays
                        // largest first. A 1920×1080 source yields 1280×720, 960×540, 640×360,
                        // 480×270, 416×234 and 256×144.
                        var matchingLevels = presetEncodingLevels.Where(i => i.Item1 == aspectRatio && i.Item3 < sourceVideoSize.Height).ToList();
                        var count = matchingLevels.Count();

                        // With fewer matches than steps, all of them fit: the source plus the
                        // matches comes to at most maxLadderStepCount entries.
                        if (matchingLevels.Count() < maxLadderStepCount)
                        {
                            foreach (var encodeLevel in matchingLevels)
                            {
                                videoSizes.Add(new Size() { Width = encodeLevel.Item2, Height = encodeLevel.Item3 });
                            }
                        }
                        else
                        {
                            // With enough matches, keep the largest few and the smallest one or
                            // two. Step counts below 2 add nothing here and are filled by
                            // the padding loop.
                            switch (maxLadderStepCount)
                            {
                                case 2:
                                    {
                                        videoSizes.Add(new Size() { Width = matchingLevels[0].Item2, Height = matchingLevels[0].Item3 });
                                    }
                                    break;
                                // Keeps the largest and smallest matches beside the source; when
                                // there are exactly three matches, the middle one is dropped.
                                case 3:
                                    {
                                        videoSizes.Add(new Size() { Width = matchingLevels[0].Item2, Height = matchingLevels[0].Item3 });
                                        videoSizes.Add(new Size() { Width = matchingLevels[count - 1].Item2, Height = matchingLevels[count - 1].Item3 });
                                    }
                                    break;
                                // Example: a 1920×1080 source with four steps gives 1920×1080,
                                // 1280×720, 960×540 and 256×144.
                                case 4:
                                    {
                                        videoSizes.Add(new Size() { Width = matchingLevels[0].Item2, Height = matchingLevels[0].Item3 });
                                        videoSizes.Add(new Size() { Width = matchingLevels[1].Item2, Height = matchingLevels[1].Item3 });
                                        videoSizes.Add(new Size() { Width = matchingLevels[count - 1].Item2, Height = matchingLevels[count - 1].Item3 });
                                    }
                                    break;
                                case 5:
                                    {
                                        videoSizes.Add(new Size() { Width = matchingLevels[0].Item2, Height = matchingLevels[0].Item3 });
                                        videoSizes.Add(new Size() { Width = matchingLevels[1].Item2, Height = matchingLevels[1].Item3 });
                                        videoSizes.Add(new Size() { Width = matchingLevels[count - 2].Item2, Height = matchingLevels[count - 2].Item3 });
                                        videoSizes.Add(new Size() { Width = matchingLevels[count - 1].Item2, Height = matchingLevels[count - 1].Item3 });
                                    }
                                    break;
                                case 6:
                                    {
                                        videoSizes.Add(new Size() { Width = matchingLevels[0].Item2, Height = matchingLevels[0].Item3 });
                                        videoSizes.Add(new Size() { Width = matchingLevels[1].Item2, Height = matchingLevels[1].Item3 });
                                        videoSizes.Add(new Size() { Width = matchingLevels[2].Item2, Height = matchingLevels[2].Item3 });
                                        videoSizes.Add(new Size() { Width = matchingLevels[count - 2].Item2, Height = matchingLevels[count - 2].Item3 });
                                        videoSizes.Add(new Size() { Width = matchingLevels[count - 1].Item2, Height = matchingLevels[count - 1].Item3 });
                                    }
                                    break;
                                default:
                                    {
                                        // Takes the first n − 3 matches plus the two smallest, for
                                        // 1 + (n − 3) + 2 = n entries. Because there are at least
                                        // n matches here, the top run never overlaps the two
                                        // smallest.
                                        if (maxLadderStepCount > 6)
                                        {
                                            for (int j = 0; j < maxLadderStepCount - 3; j++)
                                            {
                                                videoSizes.Add(new Size() { Width = matchingLevels[j].Item2, Height = matchingLevels[j].Item3 });
                                            }
                                            videoSizes.Add(new Size() { Width = matchingLevels[count - 2].Item2, Height = matchingLevels[count - 2].Item3 });
                                            videoSizes.Add(new Size() { Width = matchingLevels[count - 1].Item2, Height = matchingLevels[count - 1].Item3 });
                                        }
                                    }
                                    break;
                            }
                        }

                    }
                    break;
            }

            // Negative when the list already reaches the count, for example with a step count of
            // 0; the loop then adds nothing.
            requiredMatchingSizes = maxLadderStepCount - videoSizes.Count;
            for (int i = 0; i < requiredMatchingSizes; i++)
            {
                // Appends the same Size object again, not a copy.
                videoSizes.Add(videoSizes[videoSizes.Count() - 1]);
            }

            return videoSizes;
        }

        /// <summary>
        /// Scales the video share of the source bitrate by pixel area, adds back the fixed audio
        /// share, and rounds up to a whole 1000. Example: 5,000,000 from 1920×1080 to 1280×720
        /// gives video 4,651,162, audio 348,838, scaled video 2,067,183, sum 2,416,021, result
        /// 2,417,000. At the source size the result is 5,000,000.
        /// </summary>
        private static int GetBitRate(Size sourceVideoSize, Size videoSize, uint sourceBitRate)
        {
            // Simple bitrate calculator
            double minBitRate = (uint)(sourceBitRate / 1.075); // 7% bitrate reserved for audio
            // Because minBitRate is already truncated to a whole number, video plus audio adds
            // back up to exactly the source bitrate.
            var audioBitRate = sourceBitRate - (uint)minBitRate;
            var pixelBitRate = minBitRate / (sourceVideoSize.Width * sourceVideoSize.Height);
            var estimatedBitRate = (uint)(pixelBitRate * videoSize.Height * videoSize.Width) + audioBitRate;

            return (int)(Math.Ceiling(estimatedBitRate / 1000.0) * 1000.0);
        }

        /// <summary>
        /// Cross-multiplies instead of dividing, so only exact ratios match. 1920×1080 is 16:9,
        /// 1280×800 is 16:10 and 640×480 is 4:3, while 1366×768 falls through to non-standard.
        /// </summary>
        private static AspectRatio CalculateAspectRatio(int width, int height)
        {
            if (width * 9 == height * 16)
            {
                return AspectRatio.Aspect16by9;
            }
            else if (width * 10 == height * 16)
            {
                return AspectRatio.Aspect16by10;
            }
            else if (width * 3 == height * 4)
            {
                return AspectRatio.Aspect4by3;
            }

            return AspectRatio.AspectNotStandard;
        }
    }
}
