/*
 * Describes one source video as a plain mutable record. Its public fields hold the path,
 * subtitles, frame size and rate, audio and video kinds, the buffering start timestamp and a
 * cookie owned by the caller, and each starts empty, zero or Unknown.
 */
namespace Transcode360.Interface
{
    public class FileSource
    {
        public string _path = null;
        
        public string _subtitles = null;
        
        public int _width = 0;
        
        public int _height = 0;
        
        public float _framerate = 0f;
        
        public int _pixels = 0;
        
        public float _ratio = 0f;

        public bool _threshold_exceeded = false;
        
        public AudioType _audio_type = AudioType.Unknown;
        
        public VideoType _video_type = VideoType.Unknown;

        // timestamp of buffering start
        public long _timestamp_offset = 0;

        //user defined contact object
        public object _cookie = null;
    }
}
