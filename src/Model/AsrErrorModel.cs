/*
 * Maps each error code to a fixed Chinese message shown to the user, through a static dictionary
 * built once when the type is first used.
 */
using System.Collections.Generic;

namespace AsrProvider.Model
{
    public static class AsrErrorModel
    {
        public static readonly string defaultSeriousErrorMsg;

        public static readonly string bufferFullMsg = "网络连接过慢。";
        public static readonly string cannotOpenAsrMsg = "部分麦克风打开失败。";
        public static readonly string volumeTooSmallMsg = "说话声音过小。";
        public static readonly string noMicrophoneMsg = "麦克风没有插入，无法开启语音识别。";
        public static readonly string connectFailWithServerMsg = "无法连接服务器,请检查引擎地址。";
        public static readonly string heartbeatMsg = "心跳";
        public static readonly string audioCollectionError = "音频采集错误,请检查麦克风。";

        public static readonly string asrUnExpectedExitMsg = "识别服务异常退出，请重新开启语音识别。";

        public static readonly string NoAsioMicMsg = "设备不支持防串音设置，或没有插入麦克风。";
        public static readonly string AsioMicOpenFailedMsg = "设备打开失败，不支持防串音模式。";
        public static readonly string noConfigOpenMicMsg = "设置中没有打开麦克风。";


        /// <summary>
        /// Static initializers run in textual order, so the message fields above are already set
        /// when this dictionary is built; moving it above them would store nulls. It has 11
        /// entries, and looking up a code that is not listed through the indexer throws
        /// KeyNotFoundException, so use TryGetValue for codes that may be missing.
        /// </summary>
        public static Dictionary<errorCode, string> errorDictionary = new Dictionary<errorCode, string>(15)
        {
            { errorCode.bufferFull, bufferFullMsg },
            { errorCode.cannotOpenAsr, cannotOpenAsrMsg },
            { errorCode.volumeTooSmall, volumeTooSmallMsg },
            { errorCode.noMicrophone, noMicrophoneMsg },
            { errorCode.connectFailWithServer, connectFailWithServerMsg },
            { errorCode.heartbeat, heartbeatMsg },
            { errorCode.audioCollectionError, audioCollectionError },
            { errorCode.AsioMicOpenFailed, AsioMicOpenFailedMsg },
            { errorCode.NoAsioMic, NoAsioMicMsg },
            { errorCode.asrUnExpectedExit, asrUnExpectedExitMsg },
             { errorCode.noConfigOpenMic, noConfigOpenMicMsg },
        };
    }
}
