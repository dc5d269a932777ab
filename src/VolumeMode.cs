/*
 * Volume message in which value and micName are kept as strings; parseReciveJson passes it to the
 * volume callback.
 */
using System.Runtime.Serialization;
namespace AsrProvider
{
    [DataContract]
    public class VolumeMode
    {
        [DataMember(Name = "msgType")]
        public string MsgType { get; set; }
        [DataMember(Name = "value")]
        public string value { get; set; }
        [DataMember(Name = "micName")]
        public string micName { get; set; }
    }

}
