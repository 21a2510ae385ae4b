/*
 * Streams a video file live over HTTP through Windows Media Encoder. The constructor loads three
 * encoder profiles once. Each Transcode call then builds a new encoder whose audio and video both
 * read the same file, picks a profile by aspect ratio, and sets the broadcast port. It starts
 * encoding and returns the stream address. IsTranscoding and StopTranscoding read the `_encoder`
 * that Transcode stores, so Transcode must run first or they hit a null reference.
 */
using System;
using System.Text;
using WMEncoderLib;
using Transcode360.Interface;

namespace Transcode360.WmeBroadcastTranscoder
{
    public class WmeBroadcastTranscoder : ITranscoder
    {
        private ITranscoderHost _host = null;
        private IWMEncProfile _profile_normal = null;
        private IWMEncProfile _profile_reduced_4by3 = null;
        private IWMEncProfile _profile_reduced_16by9 = null;

        // WME encoder object
        WMEncoder _encoder = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="host"></param>
        public WmeBroadcastTranscoder(ITranscoderHost host)
        {
            // The host must be set before the profile loads below, because GetProfile reads the
            // "Path" setting from it.
            _host = host;
            _host.WriteLog(String.Format("{0} loaded", GetName()), ErrorLevel.Information);

            // Each profile is loaded from disk now. If a file can't be loaded, the constructor
            // throws and the transcoder is not created.
            _profile_normal = GetProfile("Transcode360.prx");
            _profile_reduced_4by3 = GetProfile("Transcode360 4by3.prx");
            _profile_reduced_16by9 = GetProfile("Transcode360 16by9.prx");

            _host.WriteLog("Profiles initialized", ErrorLevel.Information);
        }

        /// <summary>
        /// Get the name of the transcoder
        /// </summary>
        /// <returns>The transcoder's name</returns>
        public string GetName()
        {
            return "WmeBroadcastTranscoder";
        }

        /// <summary>
        /// Transcode a file
        /// </summary>
        /// <param name="source">The source file</param>
        /// <param name="bufferFolderPath">The buffer folder</param>
        /// <param name="bufferFilePath">The buffer file name</param>
        /// <returns></returns>
        public bool Transcode(FileSource source, string bufferFolderPath, out string bufferFilePath)
        {
            _host.WriteLog(String.Format("{0} initializing", GetName()), ErrorLevel.Information);
            try
            {
                // Every call replaces `_encoder`, and IsTranscoding and StopTranscoding read
                // whichever encoder was made last.
                _encoder = new WMEncoderLib.WMEncoder();
                _encoder.Reset();
                IWMEncSourceGroupCollection sgc = _encoder.SourceGroupCollection;

                IWMEncSourceGroup2 sg = (IWMEncSourceGroup2)sgc.Add("SG_1");

                IWMEncSource src_Audio = sg.AddSource(WMENC_SOURCE_TYPE.WMENC_AUDIO);
                IWMEncVideoSource2 src_Video = (IWMEncVideoSource2)sg.AddSource(WMENC_SOURCE_TYPE.WMENC_VIDEO);

                src_Audio.SetInput(source._path, "", "");
                src_Video.SetInput(source._path,"","");

                // The profile must be chosen before it is assigned to the source group and before
                // PrepareToEncode runs.
                IWMEncProfile profile = GetProfileFromSource(source);

                _host.WriteLog(String.Format("Transcoding video to WMV using profile: {0}", profile.Name), ErrorLevel.Verbose);

                sg.Profile = profile;

                IWMEncBroadcast broadcast = _encoder.Broadcast;
                // The port comes from the same "BroadcastPort" setting, with the same default of
                // 8080, that builds the returned address, so the stream and the URL agree.
                broadcast.set_PortNumber(WMENC_BROADCAST_PROTOCOL.WMENC_PROTOCOL_HTTP,_host.GetTranscoderSettingAsInt("BroadcastPort",8080));

                try
                {
                    _encoder.PrepareToEncode(true);
                }
                catch (Exception e)
                {
                    // The original exception is dropped here. The outer catch then wraps this
                    // message together with the file path.
                    throw new Exception("Windows Media Encoder could not decode the file.");
                }

                _encoder.Start();
                _host.WriteLog(String.Format("{0} starting", GetName()), ErrorLevel.Verbose);

                // Polls every 100 ms until the run state leaves STOPPED, so the address is
                // returned only after the encoder has moved on.
                while (_encoder.RunState == WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED)
                {
                    System.Threading.Thread.Sleep(100);
                }
                _host.WriteLog(String.Format("{0} streaming", GetName()), ErrorLevel.Verbose);

                bufferFilePath = string.Format("http://{0}:{1}", _host.GetTranscoderSetting("BroadcastHost"), _host.GetTranscoderSettingAsInt("BroadcastPort", 8080));

                return true;

            }
            catch (Exception ex)
            {
                throw new Exception(String.Format("{0} failed to transcode {1}", GetName(), source._path), ex);
            }
        }

        /// <summary>
        /// See if the encoder is still transcoding
        /// </summary>
        /// <returns></returns>
        public TranscoderStatus IsTranscoding()
        {
            // STOPPING counts as Stopped. Any state not listed, such as an error state, reports
            // Unknown.
            switch(_encoder.RunState)
            {
                case WMENC_ENCODER_STATE.WMENC_ENCODER_STARTING:
                case WMENC_ENCODER_STATE.WMENC_ENCODER_RUNNING:
                case WMENC_ENCODER_STATE.WMENC_ENCODER_PAUSED:
                case WMENC_ENCODER_STATE.WMENC_ENCODER_PAUSING:
                    return TranscoderStatus.Running;
                case WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPING:
                case WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED:
                    return TranscoderStatus.Stopped;
                default:
                    return TranscoderStatus.Unknown;
            }

        }

        /// <summary>
        /// Stop the transcoding process
        /// </summary>
        /// <param name="source">The source file</param>
        public void StopTranscoding(FileSource source)
        {
            // Stop is called only if the encoder isn't already stopped, and the loop waits for
            // STOPPED. Reset at the end runs in both cases.
            if (_encoder.RunState != WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED)
            {
                _host.WriteLog(String.Format("{0} stopping", GetName()), ErrorLevel.Information);
                _encoder.Stop();
                while (_encoder.RunState != WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
            _encoder.Reset();
            _host.WriteLog(String.Format("{0} stopped", GetName()), ErrorLevel.Verbose);
        }

        private IWMEncProfile2 GetProfile(string fileName)
        {
            // Joins the folder and file with a backslash. For example, Path "C:\Profiles" gives
            // "C:\Profiles\Transcode360.prx".
            string path = String.Format("{0}\\{1}", _host.GetTranscoderSetting("Path"), fileName);
            IWMEncProfile2 profile = new WMEncProfile2();
            profile.LoadFromFile(path);

            _host.WriteLog(String.Format("Loaded encoder profile: {0}", profile.Name), ErrorLevel.Information);

            return profile;
        }

        private IWMEncProfile GetProfileFromSource(FileSource source)
        {
            // The reduced profiles are used only when the source flags `_threshold_exceeded`. The
            // choice goes to whichever of 16:9 (1.7778) or 4:3 (1.3333) lies nearer. For example,
            // a ratio of 1.5 is 0.2778 from 16:9 and 0.1667 from 4:3, so it gets the 4by3 profile.
            // An exact tie also goes to 4by3, because the test uses a strict less-than.
            if (source._threshold_exceeded)
            {
                float AR_MIN = 1.7777778F;
                float AR_STANDARD = 1.3333334F;

                float diffMin = Math.Abs(AR_MIN - source._ratio);
                float diffStandard = Math.Abs(AR_STANDARD - source._ratio);

                if (diffMin < diffStandard) { return _profile_reduced_16by9; } else { return _profile_reduced_4by3; }
            }
            else { return _profile_normal; }
        }

        /// <summary>
        /// Uses the same nearest-ratio test, but only when `_pixels` is positive. Otherwise it
        /// reports false. For example, a ratio of 1.85 is nearer 16:9 and returns true.
        /// </summary>
        private bool IsWideScreen(FileSource source) 
        {
            if (source._pixels > 0)
            {
                float AR_MIN = 1.7777778F;
                float AR_STANDARD = 1.3333334F;

                float diffMin = Math.Abs(AR_MIN - source._ratio);
                float diffStandard = Math.Abs(AR_STANDARD - source._ratio);

                if (diffMin < diffStandard) { return true; } else { return false; }
            }
            else { return false; }
        }
    }
}
