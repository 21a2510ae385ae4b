/*
 * Host-facing contract for querying and controlling conversions by file path. Both status queries
 * with a timestamp and Transcode return a buffer path through an out parameter, which every
 * implementation must assign before returning normally, even when it returns false.
 */
namespace Transcode360.Interface
{
    public interface ITranscode360
    {
        /// <summary>
        /// Returns whether or not the Transcoding is finished for a given media file.
        /// If not, returns optionally the path that should be used for playing.
        /// </summary>
        
        bool IsMediaTranscodeComplete(string filePath, long timestamp, out string bufferPath);
        
        /// <summary>
        /// Used to determine whether or not a media file should be passed through Transcode360.
        /// </summary>
        
        bool IsMediaTranscoding(string filePath, long timestamp, out string bufferPath);
        
        /// <summary>
        /// Used to determine whether or not a media file should be passed through Transcode360.
        /// </summary>
        
        bool IsMediaTranscoding(string filePath);
        
        /// <summary>
        /// Here the timestamp follows the out parameter, unlike in the query overloads.
        /// </summary>
        bool Transcode(string filePath, out string bufferPath, long timestamp);
        
        /// <summary>
        /// Takes only the path, so the implementation must find the running job from that path
        /// alone.
        /// </summary>
        void StopTranscoding(string filePath);
    }
}
