/*
 * Records one stream's state transition: its index and address, the state it left and entered, and
 * the return code reported with the change. All values are set once in the constructor and are
 * read-only from outside the class.
 */
using Garvevik.Types;

namespace Garvevik.LowLevel
{
    public class StateChangeEntry
    {
        public StateChangeEntry(uint streamIndex, GarvevikTypes.State oldState, GarvevikTypes.State newState, GarvevikTypes.ReturnCode returnCode, string streamAddress)
        {
            StreamIndex = streamIndex;
            OldState = oldState;
            NewState = newState;
            ReturnCode = returnCode;
            StreamAddress = streamAddress;
        }
        public uint StreamIndex { get; private set; }
        public GarvevikTypes.State OldState { get; private set; }
        public GarvevikTypes.State NewState { get; private set; }
        public GarvevikTypes.ReturnCode ReturnCode { get; private set; }
        public string StreamAddress { get; private set; }
    }
}
