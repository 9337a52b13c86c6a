/*
 * Hands out compositor port indices from a 64-slot table: indices 0 to 7 are set aside for fixed
 * roles and 8 to 63 serve stream destinations. A BitArray records which slots are taken. The
 * constructor marks the eight fixed ports as taken, AcquireStreamDstPortIndex claims the lowest
 * free stream slot, and ReleaseStreamDstPortIndex frees one again. Each instance keeps its own
 * table, so an index must be released to the manager that issued it.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using QUALETRO.Types;

namespace RenvoNix.Device.QUALETRO.IO.LocalOutput
{
    public class CompositorPortsMgr
    {
        public static readonly uint FallbackMasterPortIndex = 0;    // 0
        public static readonly uint DwgBoardPortIndex = 1;          // 1
        public static readonly uint OutputLoopbackPortIndex = 2;    // 2
        public static readonly uint OSDViewPortIndex = 3;           // 3
        public static readonly uint OSDBorderPortIndex = 4;         // 4
        public static readonly uint[] FullscreenPortIndices = { 5, 6 }; // 5, 6
        public static readonly uint OSDSubMenuViewPortIndex = 7;    // 7
        public static readonly uint StreamDstPortIndexBase = 8;     // 8..63
        /// <summary>
        /// Sets the size of the bit table; with StreamDstPortIndexBase at 8 this leaves 56 stream
        /// destination slots.
        /// </summary>
        public static readonly int MaxPortIndices = 64;
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        

        BitArray portIndicesBitArray = new BitArray(MaxPortIndices, false);
        public CompositorPortsMgr()
        {
            portIndicesBitArray[(int)FallbackMasterPortIndex] = true;
            portIndicesBitArray[(int)DwgBoardPortIndex] = true;
            portIndicesBitArray[(int)OutputLoopbackPortIndex] = true;
            portIndicesBitArray[(int)OSDViewPortIndex] = true;
            portIndicesBitArray[(int)OSDBorderPortIndex] = true;
            portIndicesBitArray[(int)FullscreenPortIndices[0]] = true;
            portIndicesBitArray[(int)FullscreenPortIndices[1]] = true;
            portIndicesBitArray[(int)OSDSubMenuViewPortIndex] = true;
        }
        
        public uint AcquireStreamDstPortIndex()
        {
            // Scans upward from the stream base, so the lowest free slot wins: after acquiring 8,
            // 9 and 10 and releasing 9, the next call returns 9.
            for (int i = (int)StreamDstPortIndexBase; i < portIndicesBitArray.Count; ++i)
            {
                bool isIndexInUse = portIndicesBitArray.Get(i);
                if (false == isIndexInUse)
                {
                    portIndicesBitArray.Set(i, true);
                    return (uint)i;
                }
            }
            Log.Error("Exhausted Destination Port Indices!");

            // UInt32.MaxValue is returned once all 56 stream slots are taken; it is not a valid
            // index, so callers must check for it.
            return UInt32.MaxValue;
        }

        public void ReleaseStreamDstPortIndex(int index)
        {
            // Indices below the stream base or past the end of the table are ignored, so the fixed
            // ports 0 to 7 can never be freed here.
            if (index >= (int)StreamDstPortIndexBase
                && index < portIndicesBitArray.Count)
            {
                portIndicesBitArray.Set(index, false);
            }
        }
    }
}
