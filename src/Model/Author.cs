/*
 * Holds licensing and key data, and converts it to and from compact JSON with Json.NET.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Runtime.Serialization;

namespace AsrProvider.Model
{
    /// <summary>
    /// 授权信息,所有需要验证用的都在这里
    /// </summary>
    [DataContract]
    public class Author
    {
        /// <summary>
        /// 每个产品等人对应都有用，软件加密专用
        /// </summary>
        [DataMember(Name = "app_id")]
        public string AppId { get; set; }

        [DataMember(Name = "pub_key")]
        public string PubKey { get; set; }

        /// <summary>
        /// 用rsa加密的私钥
        /// </summary>
        [DataMember(Name = "pri_key")]
        public string PriKey { get; set; }

        /// <summary>
        /// uuidx信息
        /// </summary>
        [DataMember(Name = "license_id")]
        public string LicenseId { get; set; }

        /// <summary>
        /// 硬件信息
        /// </summary>
        [DataMember(Name = "hardwareinfo")]
        public string HardwareInfo { get; set; }

        /// <summary>
        /// 备注信息
        /// </summary>
        [DataMember(Name = "remark")]
        public string Remark { get; set; }

        public Author(string appId, string pubKey, string prikey, string licenseId, string hardwareInfo)
        {
            this.AppId = appId;
            this.PubKey = pubKey;
            this.PriKey = prikey;
            this.LicenseId = licenseId;
            this.HardwareInfo = hardwareInfo;
        }

        /// <summary>
        /// The JSON keys come from the DataMember names; they are already lowercase, so camel
        /// casing leaves them as written, e.g. {"app_id":"a","pub_key":"p",...}. Null properties
        /// are still written, because the default settings include nulls.
        /// </summary>
        public string toJson()
        {
            JsonSerializerSettings config = new JsonSerializerSettings();
            config.ContractResolver = new CamelCasePropertyNamesContractResolver();
            return JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.None, config);
        }

        /// <summary>
        /// Author has no parameterless constructor, so Json.NET builds it through the public
        /// constructor and fills the remaining properties through their setters; Remark can only be
        /// set that way. Invalid JSON throws, and the literal text null returns null.
        /// </summary>
        public static Author jsonToAuthor(string json)
        {
            JsonSerializerSettings config = new JsonSerializerSettings();
            config.ContractResolver = new CamelCasePropertyNamesContractResolver();
            return JsonConvert.DeserializeObject<Author>(json, config);
        }
    }
}
