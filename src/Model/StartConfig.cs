/*
 * Gathers everything needed to start recognition: licensing data, the starter's version string,
 * executable settings, feature switches and the callbacks that receive results.
 */
using System;
using System.Collections.Generic;

namespace AsrProvider.Model
{
    /// <summary>
    /// 启动配置
    /// </summary>
    public class StartConfig
    {
        /// <summary>
        /// 授权信息,需要增加单点登录信息
        /// </summary>
        public Author authorInfo;

        /// <summary>
        /// 启动方式,如果是exe开启,传版本号，sdk开启传sdk的版本号
        /// </summary>
        public string startBy;

        /// <summary>
        /// Public delegate fields that may be null; any code that invokes them has to allow for a
        /// missing handler.
        /// </summary>
        public Action<SuccessModel> m_successHandle;
        public Action<ErrorModel> m_errorHandle;
        public Action<VolumeMode> m_volumeHandle;
        public Action<VoiceRecongizeModel> m_voiceHandle;
        public Action<List<NlpModel>> m_nlpHandle;
        public Action<string> m_originMsg;

        /// <summary>
        /// 启动exe所需要的参数
        /// </summary>
        
        public AsrExeConfig asrExeConfig;
        /// <summary>
        /// asr的一些启动特性
        /// </summary>
        public AsrFeaturesConfig asrFeaturesConfig;
        /// <summary>
        /// Each call overwrites all four handlers, so an omitted argument resets that handler to
        /// null: calling setHandle(onSuccess) after setHandle(onSuccess, onError) clears the error
        /// handler. m_voiceHandle and m_nlpHandle are not touched here and must be assigned
        /// directly.
        /// </summary>
        public void setHandle(Action<SuccessModel> m_successHandle = null,
         Action<ErrorModel> m_errorHandle = null,
         Action<VolumeMode> m_volumeHandle = null,
         Action<string> m_originMsg = null)
        {
            this.m_successHandle = m_successHandle;
            this.m_errorHandle = m_errorHandle;
            this.m_originMsg = m_originMsg;
            this.m_volumeHandle = m_volumeHandle;
        }

        public StartConfig(Author authorInfo, string startBy,
          AsrExeConfig asrExeConfig,AsrFeaturesConfig asrFeaturesConfig)
        {
            this.authorInfo = authorInfo;
            this.startBy = startBy;
            this.asrExeConfig = asrExeConfig;
            this.asrFeaturesConfig = asrFeaturesConfig;
        }

    }
}
