namespace Transcode360.Interface
{
    /// <summary>
    /// Once Transcode360 has determined that a media file based on the file name and path can be passed on the
    /// the transcoder. Transcode360 will call "Transcode".
    /// Transcode360 will only ever have one transcoding job on this instance of ITranscoder at anyone time.
    /// </summary>

    public interface ITranscoder
    {
        /// <summary>
        ///  Return the name of this transcoder.
        /// </summary>
        
        string GetName();

        /// <summary>
        /// This method is called when Transcode360 needs to start transcoding a given media file.
        /// If true is retruned, this method has started to transcode and will notific Transcode360 when the transcode
        /// job is complete via a call to ITranscoderHost.Report(). If true is returned, this method must also return
        /// the name of the buffer folder path and buffer file name.
        /// 
        /// The ITranscoder doesn't have to write the buffer in the specified buffer folder, it could write the buffer
        /// to a RAM disk and return the name of the file.
        /// 
        /// If false is returned this transcoder chose to not transcode this media file and no further interaction is
        /// expected from Transcode360 for this media file.
        /// </summary>

        bool Transcode(FileSource source, string bufferFolderPath, out string bufferFilePath);
        
        /// <summary>
        /// Stop transcoding.
        /// </summary>
        
        void StopTranscoding(FileSource source);

        /// <summary>
        /// Return the status of the current transcoding configuration.
        /// </summary>
        
        TranscoderStatus IsTranscoding();
    }
}
