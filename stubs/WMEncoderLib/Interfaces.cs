/*
 * Stand-in for Windows Media Encoder's COM library: the interfaces and enums that the transcoder
 * calls, and only those. See WMEncoder.cs for what the stand-in does.
 */
namespace WMEncoderLib
{
    public enum WMENC_SOURCE_TYPE
    {
        WMENC_AUDIO,
        WMENC_VIDEO
    }

    public enum WMENC_BROADCAST_PROTOCOL
    {
        WMENC_PROTOCOL_HTTP
    }

    public enum WMENC_ENCODER_STATE
    {
        WMENC_ENCODER_STARTING,
        WMENC_ENCODER_RUNNING,
        WMENC_ENCODER_PAUSED,
        WMENC_ENCODER_STOPPING,
        WMENC_ENCODER_STOPPED,
        WMENC_ENCODER_PAUSING
    }

    public interface IWMEncProfile
    {
        string Name { get; }
    }

    public interface IWMEncProfile2 : IWMEncProfile
    {
        void LoadFromFile(string path);
    }

    public interface IWMEncSource
    {
        void SetInput(string path, string scheme, string streamName);
    }

    public interface IWMEncVideoSource2 : IWMEncSource
    {
    }

    public interface IWMEncSourceGroup2
    {
        IWMEncProfile Profile { get; set; }

        IWMEncSource AddSource(WMENC_SOURCE_TYPE type);
    }

    public interface IWMEncSourceGroupCollection
    {
        IWMEncSourceGroup2 Add(string name);
    }

    public interface IWMEncBroadcast
    {
        void set_PortNumber(WMENC_BROADCAST_PROTOCOL protocol, int port);
    }
}
