// Stand-in for the PTM.Atapi telephony library: a call on a line of the switch in TapiManager.cs.
using System;
using System.Threading.Tasks;

namespace PTM.Atapi
{
    /// <summary>
    /// A call on one line; Peer is the call at its other end. Every act needs owner privilege and
    /// a state whose features allow it.
    /// </summary>
    public class TapiCall
    {
        private readonly TapiLine _line;
        private CallState _state = CallState.Idle;

        internal TapiCall(TapiLine line, Privilege privilege, string callerId, string calledId)
        {
            _line = line;
            Privilege = privilege;
            CallerId = callerId;
            CalledId = calledId;
            Id = line.Manager.NextCallId();
        }

        public int Id { get; private set; }

        public string CallerId { get; private set; }

        public string CalledId { get; private set; }

        public Privilege Privilege { get; set; }

        /// <summary>
        /// What the call's state allows, whatever its privilege.
        /// </summary>
        public CallFeatureSet Features
        {
            get { return new CallFeatureSet(_state); }
        }

        internal TapiCall Peer { get; set; }

        public void Accept()
        {
            lock (_line.Manager)
            {
                Check(Features.CanAccept, "accept");
                SetState(CallState.Accepted);
            }
        }

        public void Answer()
        {
            lock (_line.Manager)
            {
                Check(Features.CanAnswer, "answer");
                SetState(CallState.Connected);
                Peer?.SetState(CallState.Connected);
            }
        }

        public void Drop()
        {
            lock (_line.Manager)
            {
                Check(Features.CanDrop, "drop");
                TapiCall peer = Peer;
                Disconnect();
                peer?.Disconnect();
            }
        }

        /// <summary>
        /// Hands the other end to the line named number, where it is offered anew, and ends this
        /// call. The country code is not used by the switch.
        /// </summary>
        public void BlindTransfer(string number, int countryCode)
        {
            lock (_line.Manager)
            {
                Check(Features.CanBlindTransfer, "transfer");
                TapiLine target = _line.Manager.FindLine(number);
                if (target == null)
                {
                    throw new TapiException(number + " is not a line");
                }

                target.Offer(Peer);
                Disconnect();
            }
        }

        public IAsyncResult BeginAccept(AsyncCallback callback, object state)
        {
            return Begin(Accept, callback, state);
        }

        public void EndAccept(IAsyncResult result)
        {
            Finish(result);
        }

        public IAsyncResult BeginAnswer(AsyncCallback callback, object state)
        {
            return Begin(Answer, callback, state);
        }

        public void EndAnswer(IAsyncResult result)
        {
            Finish(result);
        }

        internal void SetState(CallState state)
        {
            CallState oldState = _state;
            _state = state;
            _line.RaiseCallState(this, state, oldState);
        }

        /// <summary>
        /// Goes Disconnected, then Idle, and leaves its other end.
        /// </summary>
        internal void Disconnect()
        {
            SetState(CallState.Disconnected);
            SetState(CallState.Idle);
            Peer = null;
        }

        private void Check(bool allowed, string act)
        {
            if (Privilege != Privilege.Owner)
            {
                throw new TapiException("Call " + Id + " is not owned");
            }
            if (!allowed)
            {
                throw new TapiException("Call " + Id + " can't " + act + " when " + _state);
            }
        }

        private static IAsyncResult Begin(Action act, AsyncCallback callback, object state)
        {
            Task task = Task.Factory.StartNew(s => act(), state);
            if (callback != null)
            {
                task.ContinueWith(done => callback(done));
            }
            return task;
        }

        private static void Finish(IAsyncResult result)
        {
            ((Task)result).GetAwaiter().GetResult();
        }
    }
}
