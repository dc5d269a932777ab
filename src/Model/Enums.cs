namespace AsrProvider.Model
{
    public enum errorCode
    {
        /// <summary>
        /// 缓冲区已经满了
        /// </summary>
        bufferFull = -2,

        /// <summary>
        /// 不能打开语音
        /// </summary>
        cannotOpenAsr = -3,

        /// <summary>
        /// 音量太小
        /// </summary>
        volumeTooSmall = -4,

        /// <summary>
        /// 未插麦克风
        /// </summary>
        noMicrophone = -5,

        /// <summary>
        /// 与服务器连接失败
        /// </summary>
        connectFailWithServer = -6,

        heartbeat = -7,

        audioCollectionError = -8,

        /// <summary>
        /// 未录音
        /// </summary>
        NoAsioMic = -9,
        /// <summary>
        /// Asio声卡启动失败
        /// </summary>
        AsioMicOpenFailed = -10,

        asrUnExpectedExit = -1,
        noConfigOpenMic = -11,
    }

    public enum micType
    {

        /// <summary>
        /// 左声道音频
        /// </summary>
        left = 2,

        /// <summary>
        /// 右声道的音频
        /// </summary>
        right = 3,
    }

    public enum MicTypeEnum
    {
        ASIO = 1,
        WSD = 2,
        EMEET = 3,
        TRANSCRIBER = 4,
        MARS = 5
    }
}
