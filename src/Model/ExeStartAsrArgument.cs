/*
 * Bundles pipe names, licensing data and executable settings into one object, then turns it into a
 * single escaped JSON string. Properties become camelCase keys, e.g. pipeName, ipHost, micType,
 * while the nested Author keeps its own DataMember keys.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace AsrProvider.Model
{
    public class ExeStartAsrArgument
    {
        public Pipe PipeName { get; set; }
        public Author Author { get; set; }
        public string MicConfigPath { get; set; }
        public string AudioPath { get; set; }
        public string IpHost { get; set; }
        public bool EnableFlowPunctuation { get; set; }
        public MicTypeEnum MicType { get; set; }

        public ExeStartAsrArgument(Pipe pipeName, Author authorInfo, string micConfigPath, string audioPath, string IpHost, bool EnableFlowPunctuation, MicTypeEnum micType = MicTypeEnum.WSD)
        {
            PipeName = pipeName;
            Author = authorInfo;
            MicConfigPath = micConfigPath;
            AudioPath = audioPath;
            this.IpHost = IpHost;
            this.EnableFlowPunctuation = EnableFlowPunctuation;
            MicType = micType;
        }

        public string toJsonStr()
        {
            JsonSerializerSettings config = new JsonSerializerSettings();
            config.ContractResolver = new CamelCasePropertyNamesContractResolver();
            string str = JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.None, config);
            // Each double quote gets a backslash before it, so {"ipHost":"h"} becomes
            // {\"ipHost\":\"h\"}. Whoever reads the string must remove that escaping before
            // parsing it as JSON.
            str = str.Replace("\"", "\\\"");

            return str;
        }
    }

    /// <summary>
    /// Names the two pipes; they serialize as sendPipe and receivePipe inside pipeName.
    /// </summary>
    public class Pipe
    {
        public string SendPipe { get; set; }
        public string ReceivePipe { get; set; }

        public Pipe(string sendPipe, string receivePipe)
        {
            this.SendPipe = sendPipe;
            this.ReceivePipe = receivePipe;
        }
    }
}
