// Stand-in for the PTM.Atapi telephony library (the machine's TAPI service and the switch behind
// it), written from the program's own calls. One TapiManager is one switch.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PTM.Atapi
{
    /// <summary>
    /// The switch: its lines are read from AtapiLines.txt beside Atapi.dll, one line name a row,
    /// the name also being the number that rings the line.
    /// </summary>
    public class TapiManager
    {
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private Task _events = Task.FromResult(0);
        private TapiLine[] _lines = new TapiLine[0];
        private int _lastCallId;

        public TapiManager(string appName)
        {
        }

        public IEnumerable<TapiLine> Lines
        {
            get { return _lines; }
        }

        /// <summary>
        /// Reads the line list; false when the file is missing or names no line.
        /// </summary>
        public bool Initialize()
        {
            string path = Path.Combine(Path.GetDirectoryName(typeof(TapiManager).Assembly.Location), "AtapiLines.txt");
            if (!File.Exists(path))
            {
                return false;
            }

            _lines = File.ReadAllLines(path)
                .Select(name => name.Trim())
                .Where(name => name.Length > 0)
                .Select(name => new TapiLine(this, name))
                .ToArray();
            return _lines.Length > 0;
        }

        /// <summary>
        /// Closes every open line.
        /// </summary>
        public void Shutdown()
        {
            foreach (TapiLine line in _lines)
            {
                line.Close();
            }
        }

        internal TapiLine FindLine(string number)
        {
            return _lines.FirstOrDefault(line => line.Name == number);
        }

        internal int NextCallId()
        {
            return ++_lastCallId;
        }

        /// <summary>
        /// Raises an event after the call that caused it, in order: on the SynchronizationContext
        /// that was current when the manager was made, else on a worker thread. Callers hold the
        /// manager's lock.
        /// </summary>
        internal void Post(Action raise)
        {
            if (_context != null)
            {
                _context.Post(state => raise(), null);
            }
            else
            {
                _events = _events.ContinueWith(done => raise());
            }
        }
    }
}
