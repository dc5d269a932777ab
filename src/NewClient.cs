/*
 * Fetches a remote participant's audio once per Start. Start sets the started flag and queues
 * sendAudio on the thread pool. sendAudio opens a channel to the configured transfer service, asks
 * for audio by Id, and sends a nonempty answer on as an extension command under the client's name.
 * One static lock runs the fetches of all clients one at a time, and Stop only clears the flag, so
 * a client stopped while it waits for the lock sends nothing.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using AsrProvider.AudioService;
using AsrProvider.Model;

namespace AsrProvider
{
    /// <summary>
    /// 远程参与人：按用户id从音频传输服务取得其音频，交给识别服务以其名字识别
    /// </summary>
    public class NewClient
    {
        //各远程用户依次取音频、写管道：同时读取服务配置或同时写同一个管道都会出错
        private static readonly object sendLocker = new object();
        private readonly string name;
        /// <summary>
        /// Volatile so that a Stop on another thread is seen by sendAudio's check without taking a
        /// lock.
        /// </summary>
        private volatile bool isStart = false;

        public string Id { get; private set; }

        public NewClient(string name, string id)
        {
            this.name = name;
            Id = id;
        }

        public void Start()
        {
            isStart = true;
            Task.Factory.StartNew(sendAudio);
        }

        private void sendAudio()
        {
            lock (sendLocker)
            {
                try
                {
                    // The string names an endpoint configuration in the application's config file;
                    // if that endpoint is missing, the constructor throws and the catch below logs
                    // it.
                    var factory = new ChannelFactory<ITransferService>("AudioService.ITransferService");
                    var audio = factory.CreateChannel().getAudioByUserId(new getAudioByUserId(Id)).@return;
                    factory.Close();
                    // The flag is checked after the service has answered, so a Stop that comes
                    // during the call still prevents the send.
                    if (isStart && !string.IsNullOrEmpty(audio))
                    {
                        AsrNamePipe.sendExtension(new ExtensionCommand(audio, name));
                    }
                }
                catch (Exception ex)
                {
                    MyLog.Log4.Log.Error("获取远程用户音频失败", Id, ex.ToString());
                }
            }
        }

        public void Stop()
        {
            isStart = false;
        }

        public bool IsStart()
        {
            return isStart;
        }
    }
}
