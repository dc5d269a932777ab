/*
 * Message contracts for one SOAP call that asks the audio transfer service for a user's audio by
 * user id. The request wraps the id, and the response wraps a single string in an element named
 * return; both wrappers share one namespace.
 */
namespace AsrProvider.AudioService {
    
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="getAudioByUserId", WrapperNamespace="http://webservice.dts.mixtrial.talredor.com/", IsWrapped=true)]
    public partial class getAudioByUserId {
        
        /// <summary>
        /// Form Unqualified with an empty Namespace puts the userId element in no namespace, unlike
        /// its wrapper element.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string userId;
        
        public getAudioByUserId() {
        }
        
        public getAudioByUserId(string userId) {
            this.userId = userId;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(WrapperName="getAudioByUserIdResponse", WrapperNamespace="http://webservice.dts.mixtrial.talredor.com/", IsWrapped=true)]
    public partial class getAudioByUserIdResponse {
        
        /// <summary>
        /// The @ prefix lets the C# keyword return serve as the field name, so the body element is
        /// named return.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(Form=System.Xml.Schema.XmlSchemaForm.Unqualified)]
        public string @return;
        
        public getAudioByUserIdResponse() {
        }
        
        public getAudioByUserIdResponse(string @return) {
            this.@return = @return;
        }
    }
}
