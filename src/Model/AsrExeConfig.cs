/*
 * Holds the settings needed to start the recognition executable: microphone config folder, audio
 * scheme root, engine host, device type and a punctuation flag.
 */
using AsrScreenShowWpf.Model;

namespace AsrProvider.Model
{
    public class AsrExeConfig
    {
        /// <summary>
        /// 话筒配置文件的路径目录
        /// </summary>
        public string micConfigPath;

        /// <summary>
        /// 语音方案的根目录
        /// </summary>
        public string audioPath;

        /// <summary>
        /// "127.0.0.1:3336";
        /// </summary>
        public string IpHost;

        /// <summary>
        /// 话筒设备类型 WSD = 0, ASIO = 1
        /// </summary>
        public MicTypeEnum micType;

        public bool enableFlowPunctuation;

        /// <summary>
        /// micType is optional and falls back to WSD; the IpHost parameter shares the field's name,
        /// hence the explicit this.
        /// </summary>
        public AsrExeConfig(string micConfigPath, string audioPath, string IpHost, bool enableFlowPunctuation, MicTypeEnum micType = MicTypeEnum.WSD)
        {
            this.micConfigPath = micConfigPath;
            this.audioPath = audioPath;
            this.IpHost = IpHost;
            this.micType = micType;
            this.enableFlowPunctuation = enableFlowPunctuation;
        }
    }
}
