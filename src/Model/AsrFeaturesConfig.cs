/*
 * Carries feature switches for a recognition session: subtitle display, remote mode, subtitle path
 * and the built-in web subtitle service.
 */
namespace AsrProvider.Model
{
    public class AsrFeaturesConfig
    {

        public bool isShowOnSubtitle;
        public bool isRemoteMode;
        public string subTitlePath;

        /// <summary>
        /// 是否开启内置的网页字幕服务
        /// </summary>
        public bool isStartWS;


        /// <summary>
        /// isStartWS defaults to false, so the web subtitle service stays off unless a caller asks
        /// for it.
        /// </summary>
        public AsrFeaturesConfig(bool isShowOnSubtitle, bool isRemoteMode, string subTitlePath,bool isStartWS=false)
        {
            this.isShowOnSubtitle = isShowOnSubtitle;
            this.isRemoteMode = isRemoteMode;
            this.subTitlePath = subTitlePath;
            this.isStartWS = isStartWS;
        }
    }
}
