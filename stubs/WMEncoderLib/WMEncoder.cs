/*
 * Stand-in for Windows Media Encoder, which is Windows-only COM. It encodes nothing: Start serves
 * the input file of the first source group, unchanged, to each HTTP request on the broadcast
 * port of localhost, in the background, until Stop closes the listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace WMEncoderLib
{
    public class WMEncoder : IWMEncSourceGroupCollection, IWMEncBroadcast
    {
        private readonly List<SourceGroup> _groups = new List<SourceGroup>();
        private int _port = 0;
        private string _input = null;
        private HttpListener _listener = null;
        private volatile WMENC_ENCODER_STATE _state = WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED;

        public IWMEncSourceGroupCollection SourceGroupCollection
        {
            get { return this; }
        }

        public IWMEncBroadcast Broadcast
        {
            get { return this; }
        }

        public WMENC_ENCODER_STATE RunState
        {
            get { return _state; }
        }

        /// <summary>
        /// Drops the source groups.
        /// </summary>
        public void Reset()
        {
            _groups.Clear();
        }

        IWMEncSourceGroup2 IWMEncSourceGroupCollection.Add(string name)
        {
            SourceGroup group = new SourceGroup();
            _groups.Add(group);
            return group;
        }

        void IWMEncBroadcast.set_PortNumber(WMENC_BROADCAST_PROTOCOL protocol, int port)
        {
            _port = port;
        }

        /// <summary>
        /// Throws when a source group has no profile or an input file doesn't exist.
        /// </summary>
        public void PrepareToEncode(bool prepare)
        {
            _input = null;
            foreach (SourceGroup group in _groups)
            {
                if (group.Profile == null)
                {
                    throw new InvalidOperationException("A source group has no profile.");
                }
                foreach (Source source in group.Sources)
                {
                    if (!File.Exists(source.Input))
                    {
                        throw new FileNotFoundException("The input file doesn't exist.", source.Input);
                    }
                    _input = _input ?? source.Input;
                }
            }
        }

        /// <summary>
        /// Listens on the broadcast port and serves the input file in the background.
        /// </summary>
        public void Start()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(String.Format("http://localhost:{0}/", _port));
            listener.Start();
            _listener = listener;
            _state = WMENC_ENCODER_STATE.WMENC_ENCODER_RUNNING;
            string input = _input;
            Task.Run(() => Serve(listener, input));
        }

        /// <summary>
        /// Closes the listener.
        /// </summary>
        public void Stop()
        {
            _listener.Close();
            _state = WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED;
        }

        private static void Serve(HttpListener listener, string input)
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    byte[] bytes = File.ReadAllBytes(input);
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }
            catch (Exception) when (!listener.IsListening)
            {
                // Stop closed the listener.
            }
        }

        private class SourceGroup : IWMEncSourceGroup2
        {
            public readonly List<Source> Sources = new List<Source>();

            public IWMEncProfile Profile { get; set; }

            public IWMEncSource AddSource(WMENC_SOURCE_TYPE type)
            {
                Source source = new Source();
                Sources.Add(source);
                return source;
            }
        }

        private class Source : IWMEncVideoSource2
        {
            public string Input = null;

            public void SetInput(string path, string scheme, string streamName)
            {
                Input = path;
            }
        }
    }
}
