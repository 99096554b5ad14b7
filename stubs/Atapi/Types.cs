// Stand-in for the PTM.Atapi telephony library: the small types the program reads.
using System;

namespace PTM.Atapi
{
    public enum CallState
    {
        Idle,
        Offering,
        Accepted,
        Dialing,
        Ringback,
        Connected,
        Disconnected
    }

    public enum Privilege
    {
        Owner,
        Monitor
    }

    public enum LineInfoChange
    {
        Opened,
        Closed
    }

    /// <summary>
    /// The acts a call's state allows.
    /// </summary>
    public class CallFeatureSet
    {
        /// <summary>
        /// Here the features come only from the call's state, so CanAnswer is true just in Offering
        /// or Accepted; the real library takes them from what the telephony provider reports.
        /// </summary>
        internal CallFeatureSet(CallState state)
        {
            CanAccept = state == CallState.Offering;
            CanAnswer = state == CallState.Offering || state == CallState.Accepted;
            CanDrop = state != CallState.Disconnected && state != CallState.Idle;
            CanBlindTransfer = state == CallState.Connected;
        }

        public bool CanAccept { get; private set; }

        public bool CanAnswer { get; private set; }

        public bool CanDrop { get; private set; }

        public bool CanBlindTransfer { get; private set; }
    }

    public class CallStateEventArgs : EventArgs
    {
        internal CallStateEventArgs(TapiCall call, CallState callState, CallState oldCallState)
        {
            Call = call;
            CallState = callState;
            OldCallState = oldCallState;
        }

        public TapiCall Call { get; private set; }

        public CallState CallState { get; private set; }

        public CallState OldCallState { get; private set; }
    }

    public class LineInfoChangeEventArgs : EventArgs
    {
        internal LineInfoChangeEventArgs(LineInfoChange change)
        {
            Change = change;
        }

        public LineInfoChange Change { get; private set; }
    }

    public class TapiException : Exception
    {
        public TapiException(string message)
            : base(message)
        {
        }
    }
}
