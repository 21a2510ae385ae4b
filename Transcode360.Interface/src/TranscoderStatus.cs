/*
 * State an ITranscoder reports from IsTranscoding; Unknown is the default.
 */
namespace Transcode360.Interface
{
    public enum TranscoderStatus
    {
        Unknown,
        Stopped,
        Running
    }
}
