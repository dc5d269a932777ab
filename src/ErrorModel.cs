/*
 * Error message from the recognizer; Newtonsoft maps the msgType, errorCode and errorMsg keys by
 * their DataMember names.
 */
using System.Runtime.Serialization;

namespace AsrProvider
{
    [DataContract]
    public class ErrorModel
    {
        /// <summary>
        /// 消息类型
        /// </summary>
        [DataMember(Name = "msgType")]
        public string MsgType { get; set; }
        [DataMember(Name = "errorCode")]
        public string ErrorCode { get; set; }
        [DataMember(Name = "errorMsg")]
        public string ErrorMsg { get; set; }
    }

}
