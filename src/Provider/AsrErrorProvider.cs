/*
 * Routes one incoming error either to a serious-error callback or to an info callback, chosen by
 * its numeric code. The single shared instance holds no state.
 */
using AsrProvider.Model;
using System;

namespace AsrProvider.Provider
{
    public class AsrErrorProvider
    {

        private static AsrErrorProvider instance = new AsrErrorProvider();

        public static AsrErrorProvider Instace
        {
            get { return instance; }
        }

        /// <summary>
        /// 只要是语音识别后缀的,并且不导致其下线的业务都归为
        /// </summary>
        /// <param name="error"></param>
        public void commonErrorHandle(ErrorModel error,Action<ErrorModel> infoError, Action<ErrorModel>seriousError )
        {
            // The cast does not check that the number is a defined member of errorCode, so an
            // unknown value falls through to default and is reported as info.
            errorCode errorCode = (errorCode)Convert.ToInt32(error.ErrorCode);
            switch (errorCode)
            {
                //这些是非常严重的错误,语音识别即将自动退出
                case errorCode.noConfigOpenMic:
                case errorCode.AsioMicOpenFailed:
                case errorCode.NoAsioMic:
                case errorCode.audioCollectionError:
                case errorCode.connectFailWithServer:
                case errorCode.noMicrophone:
                case errorCode.cannotOpenAsr:
                case errorCode.asrUnExpectedExit:
                    //发布出去的错误信息报出去
                        seriousError(error);
                    // Only serious errors are logged, after the callback has run; if the callback
                    // throws, nothing is logged.
                    MyLog.Log4.Log.Error("myErrorHandle "+errorCode+"  "+error.ErrorMsg);
                    break;
                //这些是针对某些业务的错误,所以只输出
                case errorCode.bufferFull:
                case errorCode.volumeTooSmall:
                    //发布出去的错误信息报出去
                        infoError(error);
                    break;
                // Heartbeats reach neither callback, so they never show up as errors.
                case errorCode.heartbeat:
                    break;
                default:
                    infoError(error);
                    break;

            }
        }




    }
}
