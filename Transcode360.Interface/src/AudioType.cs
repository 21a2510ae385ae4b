/*
 * Audio kinds for a source; Unknown is first, so it is the default.
 */
namespace Transcode360.Interface
{
    public enum AudioType
    {
        Unknown,
        MP2,
        MP3,
        AC3
    }
}
