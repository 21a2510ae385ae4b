/*
 * Video codecs for a source; Unknown is first, so it is the default.
 */
namespace Transcode360.Interface
{
    public enum VideoType
    {
        Unknown,
        MPEG2,
        MPEG4,
        WMV
    }
}
