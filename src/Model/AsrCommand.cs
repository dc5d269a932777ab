/*
 * Data contracts for commands sent to the recognition side. AsrCommand pairs a command code with
 * an untyped payload, and ChangeMicNameCommand and ExtensionCommand hold per-microphone details
 * that such a payload can carry. The DataMember names fix the JSON keys, so renaming a C# property
 * leaves the wire format as it is, while editing a Name string changes it for every reader.
 */
using System.Runtime.Serialization;

namespace AsrProvider.Model
{
    [DataContract]
    public class AsrCommand
    {
        /// <summary>
        /// Members take values in declaration order, close = 0 through extension = 4, so inserting
        /// a member shifts every later value wherever the code travels as a number.
        /// </summary>
        public enum code
        {
            close,
            /// <summary>
            /// 更新术语
            /// </summary>
            reloadHotword,
            restart,
            changeMicName,

            /// <summary>
            /// 针对某个话筒发送完整的命令类
            /// </summary>
            extension,
        }

        [DataMember(Name = "commnadType")]
        public code CommnadType { get; set; }

        /// <summary>
        /// Typed as object, so any payload shape is accepted and nothing here checks that it fits
        /// CommnadType.
        /// </summary>
        [DataMember(Name = "data")]
        public object Data { get; set; }


        public AsrCommand(code commandCode, object data)
        {
            this.CommnadType = commandCode;
            this.Data = data;
        }
    }

    [DataContract]
    public class ChangeMicNameCommand
    {
        [DataMember(Name = "deviceName")]
        public string DeviceName { get; set; }

        [DataMember(Name = "newMicName")]
        public string NewMicName { get; set; }

        [DataMember(Name = "micType")]
        public micType MicType { get; set; }

        public ChangeMicNameCommand(string deviceName, string newMicName, micType micType)
        {
            this.DeviceName = deviceName;
            this.NewMicName = newMicName;
            this.MicType = micType;
        }
    }

    [DataContract]
    public class ExtensionCommand
    {
        [DataMember(Name = "deviceName")]
        public string DeviceName { get; set; }

        /// <summary>
        /// 具体的功能json字符串
        /// </summary>
        [DataMember(Name = "extensionMsg")]
        public string ExtensionMsg { get; set; }

        [DataMember(Name = "micType")]
        public micType MicType { get; set; }

        [DataMember(Name = "userName")]
        public string UserName { get; set; }

        public ExtensionCommand(string deviceName, string extensionMsg, micType micType)
        {
            DeviceName = deviceName;
            ExtensionMsg = extensionMsg;
            MicType = micType;
            this.UserName = "";
        }

        /// <summary>
        /// Chains to the full constructor with an empty device name and micType.left, which sets
        /// UserName to "", and then overwrites UserName; for ("{}", "bob") the result is DeviceName
        /// "", ExtensionMsg "{}", UserName "bob".
        /// </summary>
        public ExtensionCommand(string extensionMsg, string userName) : this("", extensionMsg, micType.left)
        {
            UserName = userName;
        }
    }
}
