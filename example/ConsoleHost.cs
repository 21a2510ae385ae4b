/*
 * Example host, standing in for the host program: it logs to the console and reads settings from
 * one plain key=value text file. Transcoder-scope keys carry the transcoder's name before them
 * ("WmeBroadcastTranscoder.Path"); global keys are bare.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Transcode360.Interface;

namespace Transcode360.Example
{
    /// <summary>
    /// Holds settings read once from a key=value file and logs each message to the console as
    /// "level: message". The transcoder-scope getters prefix the key with the transcoder's name and
    /// reuse the global getters, so both scopes share one dictionary. The typed getters fall back
    /// to the default when a key is absent or its value doesn't parse, and SpawnAndManageProcess
    /// reports a failed start as false instead of throwing.
    /// </summary>
    public class ConsoleHost : ITranscoderHost
    {
        /// <summary>
        /// Keys are compared case-sensitively, and a key that appears twice keeps the value of its
        /// last line.
        /// </summary>
        private readonly Dictionary<string, string> _settings = new Dictionary<string, string>();
        private readonly string _transcoderName = null;

        /// <summary>
        /// Reads the settings file; lines without "=" are skipped.
        /// </summary>
        public ConsoleHost(string settingsPath, string transcoderName)
        {
            _transcoderName = transcoderName;
            // A missing settings file throws here, so no host is built.
            foreach (string line in File.ReadAllLines(settingsPath))
            {
                int separator = line.IndexOf('=');
                // A separator at index 0 would leave an empty key, so a line such as "=x" is
                // skipped along with lines that have no "=".
                if (separator > 0)
                {
                    // Only the first "=" splits, so the value may hold more: "A.Path = x=y " gives
                    // key "A.Path" and value "x=y".
                    _settings[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
            }
        }

        public void WriteLog(string message, ErrorLevel level)
        {
            Console.WriteLine(String.Format("{0}: {1}", level, message));
        }

        public string GetGlobalSetting(string key)
        {
            string value;
            // An absent key gives null rather than throwing, which the typed getters below turn
            // into their default.
            return _settings.TryGetValue(key, out value) ? value : null;
        }

        public string GetGlobalSetting(string key, string defaultValue)
        {
            return GetGlobalSetting(key) ?? defaultValue;
        }

        public int GetGlobalSettingAsInt(string key, int defaultValue)
        {
            int value;
            // A null or unparsable value makes TryParse fail, so "abc" or a missing key both give
            // defaultValue.
            return Int32.TryParse(GetGlobalSetting(key), out value) ? value : defaultValue;
        }

        public bool GetGlobalSettingAsBoolean(string key, bool defaultValue)
        {
            bool value;
            // Boolean.TryParse accepts only "true" or "false" in any letter case; "1" or "yes"
            // gives defaultValue.
            return Boolean.TryParse(GetGlobalSetting(key), out value) ? value : defaultValue;
        }

        public string GetTranscoderSetting(string key)
        {
            return GetGlobalSetting(TranscoderKey(key));
        }

        public string GetTranscoderSetting(string key, string defaultValue)
        {
            return GetGlobalSetting(TranscoderKey(key), defaultValue);
        }

        public int GetTranscoderSettingAsInt(string key, int defaultValue)
        {
            return GetGlobalSettingAsInt(TranscoderKey(key), defaultValue);
        }

        public bool GetTranscoderSettingAsBoolean(string key, bool defaultValue)
        {
            return GetGlobalSettingAsBoolean(TranscoderKey(key), defaultValue);
        }

        /// <summary>
        /// Starts the executable with its arguments and returns whether it started.
        /// </summary>
        public bool SpawnAndManageProcess(string executablePath, string arguments)
        {
            try
            {
                // A null from Process.Start, which means no new process was started, also counts
                // as failure.
                return Process.Start(executablePath, arguments) != null;
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Win32Exception covers an executable that can't be found or run; other exceptions
                // still propagate.
                return false;
            }
        }

        private string TranscoderKey(string key)
        {
            // "Path" becomes "WmeBroadcastTranscoder.Path"; a null name gives ".Path", because
            // String.Format writes null as empty.
            return String.Format("{0}.{1}", _transcoderName, key);
        }
    }
}
