/*
 * Speaker-rename message carrying old and new names plus a request id; parseReciveJson
 * deserializes it and passes it to the voice callback.
 */
using System.Runtime.Serialization;
namespace AsrProvider
{
    [DataContract]
    public class VoiceRecongizeModel
    {
        [DataMember(Name = "msgType")]
        public string MsgType { get; set; }
        [DataMember(Name = "oldName")]
        public string OldName { get; set; }

        [DataMember(Name = "newName")]
        public string NewName { get; set; }
        [DataMember(Name = "requestId")]
        public string RequestId { get; set; }


    }

}
