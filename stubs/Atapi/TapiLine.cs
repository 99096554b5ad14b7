// Stand-in for the PTM.Atapi telephony library: a line of the switch in TapiManager.cs.
using System;

namespace PTM.Atapi
{
    /// <summary>
    /// A line of the switch; only an open (monitored) line raises call-state events.
    /// </summary>
    public class TapiLine
    {
        private readonly TapiManager _manager;

        internal TapiLine(TapiManager manager, string name)
        {
            _manager = manager;
            Name = name;
        }

        public event EventHandler<CallStateEventArgs> CallStateChanged;

        public event EventHandler<LineInfoChangeEventArgs> Changed;

        public string Name { get; private set; }

        public bool IsOpen { get; private set; }

        internal TapiManager Manager
        {
            get { return _manager; }
        }

        /// <summary>
        /// Opens the line; a line already open throws.
        /// </summary>
        public void Monitor()
        {
            lock (_manager)
            {
                if (IsOpen)
                {
                    throw new TapiException("Line " + Name + " is already open");
                }

                IsOpen = true;
                RaiseChanged(LineInfoChange.Opened);
            }
        }

        public void Close()
        {
            lock (_manager)
            {
                if (IsOpen)
                {
                    IsOpen = false;
                    RaiseChanged(LineInfoChange.Closed);
                }
            }
        }

        /// <summary>
        /// Dials number from this line: a line of that number is offered the call, else the call
        /// fails at once.
        /// </summary>
        public TapiCall MakeCall(string number)
        {
            lock (_manager)
            {
                if (!IsOpen)
                {
                    throw new TapiException("Line " + Name + " is not open");
                }
                if (String.IsNullOrEmpty(number))
                {
                    throw new TapiException("No number to dial");
                }

                TapiCall call = new TapiCall(this, Privilege.Owner, Name, number);
                call.SetState(CallState.Dialing);
                TapiLine target = _manager.FindLine(number);
                if (target == null)
                {
                    call.Disconnect();
                }
                else
                {
                    call.SetState(CallState.Ringback);
                    target.Offer(call);
                }
                return call;
            }
        }

        /// <summary>
        /// Gives this line a new incoming call, in Offering, whose other end is from.
        /// </summary>
        internal void Offer(TapiCall from)
        {
            TapiCall call = new TapiCall(this, Privilege.Monitor, from.CallerId, Name);
            call.Peer = from;
            from.Peer = call;
            call.SetState(CallState.Offering);
        }

        internal void RaiseCallState(TapiCall call, CallState state, CallState oldState)
        {
            if (IsOpen)
            {
                _manager.Post(() => CallStateChanged?.Invoke(this, new CallStateEventArgs(call, state, oldState)));
            }
        }

        private void RaiseChanged(LineInfoChange change)
        {
            _manager.Post(() => Changed?.Invoke(this, new LineInfoChangeEventArgs(change)));
        }
    }
}
