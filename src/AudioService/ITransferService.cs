namespace AsrProvider.AudioService {
    using System;
    
    
    /// <summary>
    /// AudioService.ITransferService的接口。
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://webservice.dts.mixtrial.talredor.com/", ConfigurationName="AudioService.ITransferService")]
    public interface ITransferService {
        
        // CODEGEN: 正在生成消息协定，因为操作没有封装。
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        [return: System.ServiceModel.MessageParameterAttribute(Name="return")]
        getAudioByUserIdResponse getAudioByUserId(getAudioByUserId request);

        // CODEGEN: 正在生成消息协定，因为操作没有封装。
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        System.Threading.Tasks.Task<getAudioByUserIdResponse> getAudioByUserIdAsync(getAudioByUserId request);
    }
}
