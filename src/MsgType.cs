/*
 * The msgType strings parseReciveJson compares against to choose a handler.
 */
namespace AsrProvider
{
    public class MsgType
    {
        public const string success = "success";
        public const string error = "error";
        public const string voiceRecongize = "voiceRecongize";
        public const string volume = "volume";
     
    }
}
