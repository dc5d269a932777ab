namespace AsrProvider
{
    public enum AsrType
    {
        XunFei = 0,
        JTong = 2,
        ALi = 4
    }

    /// <summary>
    /// 语音的状态
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// 完成
        /// </summary>
        Complete = 0,
        /// <summary>
        /// 进行中
        /// </summary>
        Process = 1,
    }
}
