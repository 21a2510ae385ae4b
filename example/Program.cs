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

                FileSource source = CreateSource(args[1], Int32.Parse(args[2]), Int32.Parse(args[3]), host.GetGlobalSettingAsInt("PixelThreshold", Int32.MaxValue));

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

        /// <summary>
        /// Fills a source from its path and frame size; the pixel threshold is exceeded only by a
        /// frame of more pixels than pixelThreshold.
        /// </summary>
        public static FileSource CreateSource(string path, int width, int height, int pixelThreshold)
        {
            FileSource source = new FileSource();
            source._path = path;
            source._width = width;
            source._height = height;
            source._pixels = width * height;
            source._ratio = (float)width / height;
            source._threshold_exceeded = source._pixels > pixelThreshold;
            return source;
        }
    }
}
