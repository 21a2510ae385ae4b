/*
 * Services the host gives plug-ins: logging at an ErrorLevel, and settings lookup in two scopes,
 * global and per-transcoder. Each scope offers a plain string getter, a string getter with a
 * fallback, and int and boolean getters that take a default value. The summaries say any
 * transcoder may call these methods.
 */
namespace Transcode360.Interface
{
    public interface ITranscoderHost
    {
        /// <summary>
        /// This method can be called from any transcoder.
        /// </summary>
        
        void WriteLog(string message, ErrorLevel level);
        
        /// <summary>
        /// This method can be called from any transcoder.
        /// </summary>
        
        string GetGlobalSetting(string key);

        /// <summary>
        /// This method can be called from any transcoder.
        /// </summary>
 
        string GetGlobalSetting(string key, string defaultValue);

        /// <summary>
        /// This method can be called from any transcoder.
        /// </summary>
         
        int GetGlobalSettingAsInt(string key, int defaultValue);

        /// <summary>
        /// This method can be called from any transcoder.
        /// </summary>
        
        bool GetGlobalSettingAsBoolean(string key, bool defaultValue);
        
        /// <summary>
        /// This method can be called from any transcoder.
        /// </summary>
        
        string GetTranscoderSetting(string key);

        /// <summary>
        /// This method can be called from any transcoder.
        /// </summary>
        
        string GetTranscoderSetting(string key, string defaultValue);

        /// <summary>
        /// This method can be called from any transcoder.
        /// </summary>
        
        int GetTranscoderSettingAsInt(string key, int defaultValue);

        /// <summary>
        /// This method can be called from any transcoder.
        /// </summary>
        
        bool GetTranscoderSettingAsBoolean(string key, bool defaultValue);

        /// <summary>
        /// Launches an executable with all arguments in one string and returns a boolean result.
        /// The interface leaves to the host how the process is tracked and ended.
        /// </summary>
        bool SpawnAndManageProcess(
            string executablePath,
            string arguments);
    }
}
