/*
 * Example start, standing in for the host program that loads the transcoder. Arguments: settings
 * file, video file, width, height. It streams the file until Enter, or the end of standard input,
 * then stops the stream.
 */
using System;
using Transcode360.Interface;

namespace Transcode360.Example
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                ConsoleHost host = new ConsoleHost(args[0], "WmeBroadcastTranscoder");
                ITranscoder transcoder = new WmeBroadcastTranscoder.WmeBroadcastTranscoder(host);

                FileSource source = new FileSource();
                source._path = args[1];
                source._width = Int32.Parse(args[2]);
                source._height = Int32.Parse(args[3]);
                source._pixels = source._width * source._height;
                source._ratio = (float)source._width / source._height;
                source._threshold_exceeded = source._pixels > host.GetGlobalSettingAsInt("PixelThreshold", Int32.MaxValue);

                string address;
                transcoder.Transcode(source, host.GetGlobalSetting("BufferPath"), out address);
                Console.WriteLine(address);
                Console.WriteLine(transcoder.IsTranscoding());

                Console.ReadLine();
                transcoder.StopTranscoding(source);
                Console.WriteLine(transcoder.IsTranscoding());
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                if (ex.InnerException != null)
                {
                    Console.Error.WriteLine(ex.InnerException.Message);
                }
                return 1;
            }
        }
    }
}
