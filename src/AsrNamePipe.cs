/*
 * Runs one speech-recognition session over two named pipes and an external recognizer process.
 * start creates both pipe servers under fresh GUID names and opens timestamped .txt and .json
 * record files. When not in remote mode, it also launches AsrService\AsrPrivateCommon.exe with the
 * pipe names in a JSON argument, then starts a reader task and a dequeue task. The reader joins
 * pipe lines into '$'-terminated JSON messages and pushes them onto orignMsgQue. The dequeue task
 * hands each message to parseReciveJson, which dispatches on msgType, records completed sentences,
 * and feeds waitLineQueue, whose handler LineMsgHandle drives subtitles and the success callback.
 * stop undoes this in a fixed order under the same lock.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AsrProvider.Model;
using CommonTools;
using CommonTools.Provider;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MyLog;
using AsrScreenShowWpf;
using AsrScreenShowWpf.Model;
using System.Diagnostics;
using System.ServiceModel;
using AsrProvider.Provider;
namespace AsrProvider
{
    public class AsrNamePipe
    {
        /// <summary>
        /// start sets this to true, and stop sets it to false, before their background work runs. A
        /// second start or stop call made straight after therefore returns an empty task. The loops
        /// in dequeOriginMsg and receiveMsg end once it turns false.
        /// </summary>
        public static volatile bool isStarted = false;
        /// <summary>
        /// Held for the whole body of the start and stop tasks, so a stop queued behind a start
        /// waits until the start's setup has finished.
        /// </summary>
        private static object lockLocker = new object();
        public static volatile NamedPipeServerStream pipeReceiveContentServer = null;//专门读取 识别系统传来的消息
        public static volatile NamedPipeServerStream pipeSendMsgServer = null;//发送 调控 相关的消息到 语音识别
        /// <summary>
        /// Created in receiveMsg only after both pipes are connected; sendMsg writes to it only
        /// while the send pipe reports IsConnected.
        /// </summary>
        public static volatile StreamWriter sw;
        /// <summary>
        /// Reader on the receive pipe; receiveMsg replaces it with a new reader on the same pipe
        /// after a read exception.
        /// </summary>
        public static volatile StreamReader sr;
        /// <summary>
        /// Both names are new 32-hex-digit GUIDs ("N" format) on every start and reach the
        /// recognizer through the Pipe argument.
        /// </summary>
        private static volatile string pipeReceiveContentServerName;
        private static volatile string pipeSendMsgServerName;
        public static readonly string stopCode = "00";
        public static readonly string postHotword = "01";
        public static readonly string changeRoleName = "03";
        public static readonly string RemoteClose = "0";
        public static readonly string RemoteOpen = "1";
        public static volatile string mAsrName = ""; //ASR 名字
        private static readonly string asrName = "AsrPrivateCommon";
        /// <summary>
        /// The recognizer process; its Exited handler queues an error message if the session is
        /// still running.
        /// </summary>
        private static volatile Process asrProcess = null;
        private static volatile StreamWriter asrContentWriter = null;
        /// <summary>
        /// start sets LineMsgHandle as its dequeue handler, and stop waits for it to drain before
        /// stopping subtitles.
        /// </summary>
        private static volatile WaitLineQueue waitLineQueue = new WaitLineQueue();
        private static volatile StreamWriter asrJsonWriter = null;
        /// <summary>
        /// Set on each start by getRecordPath and read again by stop to upload the finished files.
        /// </summary>
        public static volatile string asrContentPath = "";
        public static volatile string jsonContentPath = "";
        /// <summary>
        /// Supplies the feature flags and every callback (m_originMsg, m_successHandle,
        /// m_nlpHandle, m_voiceHandle, m_errorHandle, m_volumeHandle) used while messages are
        /// processed.
        /// </summary>
        public static volatile StartConfig config = null;
        /// <summary>
        /// True when debug.ini exists at start; it shows the recognizer window and keeps killAsrExe
        /// from killing the process.
        /// </summary>
        public static volatile bool isDebug = false;
        public static volatile Task queueMsgTask;
        public static volatile Task receiveMsgTask;
        private object lockOb = new object();
        /// <summary>
        /// Speaker names whose recognition results parseReciveJson drops before filtering,
        /// recording or queueing.
        /// </summary>
        private static volatile ArrayList forbidenNames = null;
        //调整敏感词处理
        private static volatile FilterWord filter = null;

        //用来比对上一个消息的持有者，如果是同一个人就用相同渠道，否则区分渠道
        private static volatile string previousName = "";

        /// <summary>
        /// Raw JSON strings from the pipe reader, the process-exit handler and enqueOriginMsg,
        /// consumed in order by dequeOriginMsg.
        /// </summary>
        private static volatile ConcurrentQueue<string> orignMsgQue = new ConcurrentQueue<string>();
        /// <summary>
        /// Keeps the given list itself; passing null turns name filtering off.
        /// </summary>
        public static void setFobidenNames(ArrayList list)
        {
            forbidenNames = list;
        }

        /// <summary>
        /// A null filter makes filterTone leave every sentence unchanged.
        /// </summary>
        public static void setFobindenTone(FilterWord filter_t)
        {
            filter = filter_t;
        }

        /// <summary>
        /// 该过滤
        /// </summary>
        /// <param name="successModel"></param>
        public static void filterNoUseWord(SuccessModel successModel)
        {
            //热词不过滤
            if (successModel.isContainHotword == false)
            {
                filterTone(successModel);
            }
        }

        /// <summary>
        /// 过滤 语气词
        /// </summary>
        /// <param name="message"></param>
        public static void filterTone(SuccessModel word)
        {
            //如果敏感词库为空
            if (filter != null)
            {
                var message = word.CurrentWord;
                // Empty or null text is left as it is without calling the filter.
                if (string.IsNullOrEmpty(message))
                {
                    return;
                }
                // If removeTone throws, the error is logged and CurrentWord keeps its unfiltered
                // text.
                try
                {
                    //过滤语气词
                    word.CurrentWord = filter.removeTone(message);
                }
                catch (Exception ex)
                {
                    MyLog.Log4.Log.Error(ex.ToString());
                }
            }
        }

        /// <summary>
        /// 开启语音识别
        /// </summary>
        public static Task start(StartConfig config_m)
        {
            // Returns a task that does nothing, so callers can await start whether or not a
            // session is already running.
            if (isStarted)
            {
                return Task.Factory.StartNew(() =>
                {
                    //如果正在开始，就退出！
                    return;
                });
            }
            // Set before the task is queued so that a second start call made immediately
            // afterwards sees it.
            isStarted = true;
            return Task.Factory.StartNew(() =>
            {
                MyLog.Log4.Log.Info("start in ");
                bool lockTaken = false;
                //当发送的时候上锁！保证不会发送上面的消息！
                try
                {
                    // lockTaken tells the finally block whether the monitor was actually entered
                    // and must be released.
                    Monitor.Enter(lockLocker, ref lockTaken);
                    MyLog.Log4.Log.Info("start locker in ");
                    //获取配置
                    config = config_m;
                    // The handler must be set before StartTick so that the first dequeued item
                    // goes to LineMsgHandle.
                    waitLineQueue.SetDequeHandler(LineMsgHandle);
                    waitLineQueue.StartTick();
                    // Clearing the last speaker makes the first subtitle of the session open a new
                    // channel.
                    previousName = "";
                    //管道生成+asr参数按队传
                    pipeReceiveContentServerName = Guid.NewGuid().ToString("N");
                    pipeSendMsgServerName = Guid.NewGuid().ToString("N");
                    mAsrName = asrName; //先只做 离线声库方式！
                    //如果存在debug文件，debug = true;

                    string debugFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\SpeechAddIn\\debug.ini";
                    // Resolves to SpeechAddIn\debug.ini under the user's Personal (Documents)
                    // folder.
                    if (File.Exists(debugFile))
                    {
                        isDebug = true;
                    }
                    else
                    {
                        isDebug = false;
                    }

                    // A failure to create the pipes is only logged; start carries on with file
                    // setup and the remaining steps.
                    try
                    {
                        // Both servers exist before the recognizer is launched, so it can open
                        // them by name.
                        pipeSendMsgServer = new NamedPipeServerStream(pipeSendMsgServerName, PipeDirection.InOut);
                        pipeReceiveContentServer = new NamedPipeServerStream(pipeReceiveContentServerName, PipeDirection.InOut);

                    }
                    catch (Exception ex)
                    {
                        MyLog.Log4.Log.Info("管道打开失败", ex.ToString());
                    }

                    //设置对应文字输出的本地文件存放路径
                    //确保文件文件名存在
                    asrContentPath = getRecordPath(".txt");
                    jsonContentPath = getRecordPath(".json");
                    //创建文件写入器
                    asrContentWriter = new StreamWriter(asrContentPath, false, Encoding.UTF8);
                    asrContentWriter.AutoFlush = true;
                    asrJsonWriter = new StreamWriter(jsonContentPath, false, Encoding.UTF8);
                    asrJsonWriter.AutoFlush = true;

                    // In remote mode no process or pipe reader is started, and messages have to
                    // arrive through enqueOriginMsg.
                    if (config.asrFeaturesConfig.isRemoteMode == false)
                    {
                        //拼装并发送启动asr的json数据
                        Pipe pipeMode = new Pipe(pipeSendMsgServerName, pipeReceiveContentServerName);
                        ExeStartAsrArgument argument = new ExeStartAsrArgument(pipeMode, config.authorInfo, config.asrExeConfig.micConfigPath, config.asrExeConfig.audioPath, config.asrExeConfig.IpHost, config.asrExeConfig.enableFlowPunctuation, config.asrExeConfig.micType);
                        // The argument is serialized with toJsonStr inside asrExeStart.
                        asrExeStart(asrName, argument);
                        //接受识别消息队的线程启动
                        receiveMsgTask = Task.Factory.StartNew(receiveMsg);
                    }
                    //配置Asr字幕
                    if (config.asrFeaturesConfig.isShowOnSubtitle)
                    {
                        var uri = "ws://" + config.asrFeaturesConfig.subTitlePath;
                        AsrScreenShowProvider.Instance.StartControl(uri);
                    }

                    //开启消息传输服务器    
                    if (config.asrFeaturesConfig.isStartWS)
                    {
                        WebsocketSend.Instance.StartWebSocketServer(config.startBy);
                    }
                    //消息队列处理线程启动
                    queueMsgTask = Task.Factory.StartNew(dequeOriginMsg);
                    MyLog.Log4.Log.Info("start locker end ");
                }
                finally
                {
                    if (lockTaken)
                    {
                        //任务结束
                        Monitor.Exit(lockLocker);
                    }
                }
            });
        }

        /// <summary>
        /// 从队列中取消息
        /// </summary>
        private static void dequeOriginMsg()
        {
            string msg;
            // Throws away messages left over from an earlier session before processing begins.
            while (orignMsgQue.TryDequeue(out msg))
            {

            }
            // Polls the queue, sleeping 10 ms whenever it is empty, until stop clears isStarted.
            while (isStarted)
            {
                if (!isStarted)
                {
                    return;
                }
                var success = orignMsgQue.TryDequeue(out msg);
                if (success)
                {
                    // The raw-message callback sees each message before it is parsed.
                    if (config.m_originMsg != null)
                    {
                        config.m_originMsg(msg);
                    }
                    parseReciveJson(msg);
                }
                else
                    Thread.Sleep(10);
            }
            MyLog.Log4.Log.Warn("dequeOriginMsg out");
        }


        /// <summary>
        /// 把消息扔进消息队列
        /// </summary>
        /// <param name="msg"></param>
        public static void enqueOriginMsg(string msg)
        {
            // Messages are dropped when no session is running or when the text is null or empty.
            if (isStarted == false || string.IsNullOrEmpty(msg))
            {
                return;
            }
            orignMsgQue.Enqueue(msg);
        }

        /// <summary>
        /// 消息传送
        /// </summary>
        /// <param name="msg"></param>
        private static void sendMsg(string msg)
        {
            //发送消息   //发$结尾，在 AsrPrivateCommon 分割消息逐一解析
            try
            {
                // The recognizer splits incoming commands on '$', so each command gets one
                // terminator.
                msg += "$";
                if (pipeSendMsgServer.IsConnected)
                {
                    sw.Write(msg);
                    sw.Flush();
                }
            }
            catch (Exception e)
            {
                MyLog.Log4.Log.Error(e.ToString());
            }
        }

        /// <summary>
        /// 开启线程 —— 连接管道，从管道接收信息
        /// </summary>
        public static void receiveMsg()
        {
            try
            {
                //等待客户端连接

                pipeReceiveContentServer.WaitForConnection();
                pipeSendMsgServer.WaitForConnection();
                //专门读取客户端传来的文本
                sr = new StreamReader(pipeReceiveContentServer, Encoding.UTF8);
                // Outgoing commands use Encoding.Default, while incoming text is read as UTF-8.
                sw = new StreamWriter(pipeSendMsgServer, Encoding.Default);

            }
            catch (Exception e)
            {
                MyLog.Log4.Log.Error("读取管道错误，可能是开关管道的时候线程执行一半，不管，直接退出。" + e.ToString());
                // killAsrExe waits one second and then kills the process unless in debug mode.
                killAsrExe();
                return;
            }

            // ReadLine strips line breaks, so one message can span several lines. The builder
            // joins them until a line ends with '$'; for example `{"msgType":` followed by
            // `"volume"}$` becomes `{"msgType":"volume"}`.
            StringBuilder builder = new StringBuilder();
            //持续接受消息
            while (isStarted && pipeReceiveContentServer.IsConnected && pipeReceiveContentServer.CanRead)
            {
                try
                {
                    string msg = sr.ReadLine();
                    // A null line (end of stream) appends nothing, and the loop keeps going while
                    // the pipe still reports connected and readable.
                    if (msg == null)
                    {
                    }
                    else
                    {
                        builder.Append(msg);
                        if (msg.Length > 0 && msg.EndsWith("$"))
                        {
                            //去掉结尾$
                            builder.Remove(builder.Length - 1, 1);
                            try
                            {
                                // Parsed only as a check; text that is not a JSON object is logged
                                // and dropped, and the builder is cleared either way.
                                JObject.Parse(builder.ToString());
                                enqueOriginMsg(builder.ToString());
                            }
                            catch (Exception ex)
                            {
                                //这种消息不应该有，如果有马上报告异常
                                MyLog.Log4.Log.Info("管道里收到的不是json消息,将被丢弃 ", builder.ToString(), ex.ToString());
                            }
                            finally
                            {
                                builder.Clear();
                            }

                        }

                    }




                }
                catch (Exception ex)
                {
                    //此处  sr 关闭异常的话，重新启动 sr
                    sr.Close();
                    // On a read exception the reader is rebuilt on the same pipe and the loop
                    // retries.
                    sr = new StreamReader(pipeReceiveContentServer, Encoding.UTF8);
                    MyLog.Log4.Log.Info("读取异常,将进行重试 ", ex.ToString());
                }
            }

        }


        /// <summary>
        /// 检查汉子是否超过15个，超过则切分消息
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static List<string> subStrPer15Len(string str)
        {
            // Splits text into 15-character pieces, e.g. 32 characters become 15, 15 and 2. Null
            // or whitespace-only input, and a whitespace-only tail, yield no piece.
            List<string> msgList = new List<string>();
            if (string.IsNullOrWhiteSpace(str) == false)
            {
                while (str.Length > 15)
                {
                    //把多的切成15汉字一段
                    var curMsg = str.Substring(0, 15);
                    msgList.Add(curMsg);
                    //截成剩余部分
                    str = str.Substring(15);
                }
                if (string.IsNullOrWhiteSpace(str) == false)
                {
                    msgList.Add(str);
                }
            }
            return msgList;
        }
        /// <summary>
        /// 语音队列出队时，处理消息用的
        /// </summary>
        /// <param name="model"></param>
        private static  void LineMsgHandle(SuccessModel model)
        {
            // Subtitles are only sent when enabled; the success callback further down runs in
            // either case.
            if (config.asrFeaturesConfig.isShowOnSubtitle)
            {
                //处理列队里的
                Channel channel = null;
                //假如是同一个名字的说话者，赋value 为null ，会沿用之前的加入channel，不再新建了。
                if (previousName != model.Name)
                {
                    // A new channel is created only when the speaker differs from the previous
                    // message; a null channel lets the provider keep the speaker's existing one.
                    channel = new Channel(model.Name, model.Name);
                }
                // The id joins the name and the sentence number, e.g. "A" and 3 give "A3". A
                // sentence counts as started while isHandle is false and as finished when the
                // status is Complete.
                Sentence sentence = new Sentence(
                            model.Name + model.SentenceId,
                            model.CurrentWord,
                            model.isHandle == false,
                            model.StatusCode == Status.Complete
                            );


                if (sentence.isStart)
                {


              
                    string text = sentence.text;
                    // A started sentence longer than 15 characters is sent as several one-line
                    // pieces. The same Sentence object is reused with its text swapped, e.g. 40
                    // characters go out as 15, 15 and 10.
                    if (text.Length > 15)
                    {
                        //字幕必须一句话！！
                        var subStrs = subStrPer15Len(text);
                        subStrs.ForEach(a =>
                        {
                            sentence.text = a;
                            // After the first piece the channel is set to null, so only the first
                            // piece can open a new channel.
                            if (a != subStrs.First())
                            {
                                channel = null;
                            }
                            AsrScreenShowProvider.Instance.SetShowContent(channel, sentence);
                        });
                    }
                    else
                    {
                        AsrScreenShowProvider.Instance.SetShowContent(channel, sentence);
                    }
                }
                else
                {
                    AsrScreenShowProvider.Instance.SetShowContent(channel, sentence);
                }
                
            }
            
            //配置Asr语音输出
            if (config.m_successHandle != null)
            {
                config.m_successHandle(model);
            }
            // Updated after the callbacks, so the next call compares against this speaker.
            previousName = model.Name;
        }

        /// <summary>
        /// 获取文件存取路径
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        private static string getRecordPath(string extension)
        {
            // Records go to WordRecord under the application base directory, created if missing.
            string recordBasePath = AppDomain.CurrentDomain.BaseDirectory + "WordRecord\\";
            if (Directory.Exists(recordBasePath) == false)
            {
                Directory.CreateDirectory(recordBasePath);
            }

            // File names have one-second resolution (yyyy-MM-dd-HH-mm-ss plus extension), and an
            // existing file of that name is reused.
            var date = DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss");
            var fileName = date + extension;
            var filePath = recordBasePath + fileName;
            if (File.Exists(filePath) == false)
            {
                File.Create(filePath).Close();
            }
            return filePath;
        }

        /// <summary>
        /// 解析管道传来的内容，并生成相关的消息
        /// </summary>
        /// <param name="ret"></param>
        public static void parseReciveJson(string json)
        {
            try
            {
                JObject jsonObj = JObject.Parse(json);
                // A message without msgType throws here, and the outer catch logs it; every other
                // failure in this method is caught the same way.
                var msgType = jsonObj["msgType"].ToString();
                // Volume messages are left out of the raw-result log.
                if (msgType != MsgType.volume)
                {
                    Log4.Log.Info("语音识别返回的原始结果:", json);
                }

                if (msgType == MsgType.success)
                {
                    // A missing code counts as 2300, so {"msgType":"success","text":"hi"} is
                    // handled as a recognition result.
                    int code = jsonObj["code"] == null ? 2300 : jsonObj["code"].Value<int>();
                    //识别是空白，意味着无声都转录了，也是一种有效的消息
                    if (code == 2300)
                    {
                        //转化成语音识别出来的结果类型
                        SuccessModel model = SuccessModel.getModelByJson(json);

                        if (forbidenNames != null && forbidenNames.Contains(model.Name))
                        {
                            return;
                        }
                        filterNoUseWord(model);

                        //保存到文件中去
                        if (model.StatusCode == Status.Complete)
                        {
                            asrContentWriter.WriteLine($"   {model.Name}:{model.CurrentWord}");
                            asrJsonWriter.WriteLine(json);
                            asrContentWriter.Flush();
                            asrJsonWriter.Flush();

                            if (config.asrFeaturesConfig.isStartWS)
                            {
                                WebsocketSend.Instance.Word_Completed(model);
                            }
                        }
                        waitLineQueue.AddAndLock(model, false);
                    }
                    //NLP语义
                    else if (code == 2400)
                    {
                        //NLP也发给第三方
                        if (config.asrFeaturesConfig.isStartWS)
                        {
                            // NLP JSON is forwarded when it has semantics or auto_content, while
                            // the handler is called only when semantics holds a non-empty list.
                            if (jsonObj["semantics"] != null || jsonObj["auto_content"] != null)
                            {
                                MyLog.Log4.Log.Info("发送nlp相关消息", json);
                                WebsocketSend.Instance.Nlp_Completed(json);
                            }
                           
                        }
                        if (config.m_nlpHandle != null && jsonObj["semantics"] != null)
                        {
                            List<NlpModel> nlpEntity = jsonObj["semantics"].ToObject<List<NlpModel>>();
                            if (nlpEntity.Count > 0)
                            {
                                config.m_nlpHandle(nlpEntity);
                            }

                        }

                    }
                }
                else if (msgType == MsgType.voiceRecongize)
                {
                    VoiceRecongizeModel voiceRec = JsonConvert.DeserializeObject<VoiceRecongizeModel>(json);
                    if (config.m_voiceHandle != null)
                    {
                        config.m_voiceHandle(voiceRec);
                    }
                }
                else if (msgType == MsgType.error)
                {
                    // Recognizer errors and the error queued by asrProcess_Exited both end up
                    // here.
                    ErrorModel errorMsg = JsonConvert.DeserializeObject<ErrorModel>(json);
                    config.m_errorHandle(errorMsg);
                }
                else if (msgType == MsgType.volume)
                {
                    if (config.m_volumeHandle != null)
                    {
                        VolumeMode volume = JsonConvert.DeserializeObject<VolumeMode>(json);
                        config.m_volumeHandle(volume);
                    }
                }
            }
            catch (Exception ex)
            {
                MyLog.Log4.Log.Error("语音识别内容解析失败", json, ex.ToString());
            }

        }
        /// <summary>
        /// 传入关闭的管道
        /// </summary>
        /// <param name="pipe"></param>
        private static void closePipe(NamedPipeServerStream pipe)
        {
            //可能出现的情况：asr进程都挂了（管道的另一端不存在），pipe.Disconnect（）和 Close 都会报错
            try
            {
                // Disconnect may throw when no client ever connected or it has already gone; the
                // finally still closes the pipe, which releases a thread blocked in
                // WaitForConnection.
                if (pipe != null)
                {
                    try
                    {
                        pipe.Disconnect();
                    }
                    finally
                    {
                        //没连上的管道也要关掉，否则等待连接的线程永远不会结束
                        pipe.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                MyLog.Log4.Log.Error("关闭管道出错！", ex.ToString());
            }

        }
        public static Task stop(string guid = "")
        {
            MyLog.Log4.Log.Warn("stop begin");
            // Mirrors start: when no session is running it returns an empty task.
            if (!isStarted)
            {
                return Task.Factory.StartNew(() =>
                {
                    //如果正在移除，且线程还在运行。就直接退出！
                    return;
                });
            }
            // Cleared first so that dequeOriginMsg and receiveMsg stop looping and start can be
            // called again once the lock is free.
            isStarted = false;
            return Task.Factory.StartNew(() =>
            {
                bool lockTaken = false;
                //当发送的时候上锁！保证不会发送上面的消息！
                try
                {
                    Monitor.Enter(lockLocker, ref lockTaken);
                    MyLog.Log4.Log.Warn("stop lockLocker in");
                    // The callback runs once everything queued for playback has been handled; only
                    // then are subtitles stopped.
                    waitLineQueue.Stop(() => {
                        //播放队列里所有东西播放完了之后的回调
                        if (config.asrFeaturesConfig.isShowOnSubtitle)
                        {
                            //停止字幕插件
                            AsrScreenShowProvider.Instance.StopControl();
                        }

                    });
                    //等待任务权限
                    queueMsgTask.Wait();
                    MyLog.Log4.Log.Warn("queueMsgTask exit");



                    
                    //这句话出来才能上传！
                    asrContentWriter.Close();
                    asrJsonWriter.Close();

                    //发送asr关闭消息到asr服务!
                    SendAsrCloseMsg();
                    MyLog.Log4.Log.Warn("SendAsrCloseMsg over");
                    closePipe(pipeReceiveContentServer);


                    closePipe(pipeSendMsgServer);
                    MyLog.Log4.Log.Warn("closePipe over");
                    // Closing the pipes ends the reader loop or breaks its WaitForConnection, so
                    // this wait can return. In remote mode this may be a task from an earlier
                    // session.
                    if (receiveMsgTask != null)
                    {
                        receiveMsgTask.Wait();
                    }
                    MyLog.Log4.Log.Warn("receiveMsgTask exit");

                    //无论asr是否已经退出，都尝试上传文件
                   
                    Upload.uploadFile(asrContentPath, jsonContentPath, config.startBy, ClientLogger.CurrentLogType,guid);
                    MyLog.Log4.Log.Warn("uploadFile over");
                    MyLog.Log4.Log.Warn("stop End");


                    
                }
                finally
                {
                    if (lockTaken)
                    {
                        //任务结束
                        Monitor.Exit(lockLocker);
                    }
                }
            });

        }

        /// <summary>
        /// 非调试模式下，结束仍在运行的Asr进程
        /// </summary>
        private static void killAsrExe()
        {
            // Waits one second before checking; in debug mode the process is left running, and a
            // failed kill is logged.
            Thread.Sleep(1000);
            try
            {
                if (isDebug == false)
                {
                    {
                        if (asrProcess != null && asrProcess.HasExited == false)
                        {
                            asrProcess.Kill();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MyLog.Log4.Log.Error("没能杀死Asr进程" + ex.ToString());
            }
        }
        /// <summary>
        /// 语音识别宿主exe启动配置
        /// </summary>
        /// <param name="sAsrName"></param>
        /// <param name="argument"></param>
        private static void asrExeStart(string sAsrName, ExeStartAsrArgument argument)
        {
            //初始化进程信息

            ProcessStartInfo asrStartInfo = new ProcessStartInfo();

            //设置工作路径
            asrStartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory + "AsrService" + Path.DirectorySeparatorChar;
            //设置exe路径
            asrStartInfo.FileName = asrStartInfo.WorkingDirectory + sAsrName + ".exe";
            //参数1:传入json参数，客户端用其中的管道名连接服务端
            asrStartInfo.Arguments = string.Format("\"{0}\"", argument.toJsonStr());
            //调试输出用的，debug模式 进程显示窗口，否则隐藏
            if (isDebug)
            {
                asrStartInfo.WindowStyle = ProcessWindowStyle.Normal;
            }
            else
            {
                asrStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            }

            try
            {
                // Detaching from the previous process keeps its later exit from posting an error
                // into the new session.
                if (asrProcess != null)
                {
                    asrProcess.Exited -= asrProcess_Exited;
                }
                asrProcess = Process.Start(asrStartInfo);
                // Exited is raised only when EnableRaisingEvents is true.
                asrProcess.EnableRaisingEvents = true;//启用onexited事件
                asrProcess.Exited += asrProcess_Exited;//进程结束事件
            }
            catch (Exception ex)
            {
                MyLog.Log4.Log.Error(ex.ToString());
            }
        }
        //监听进程终止状态
        private static void asrProcess_Exited(object sender, EventArgs e)
        {
            // After stop has cleared isStarted, a process exit is ignored. While running, it
            // queues an error-type JSON with errorCode "-1" that reaches m_errorHandle through
            // parseReciveJson.
            if (isStarted)
            {
                string errorMsg = "{\"errorMsg\":\"识别服务异常退出，请重新开启语音识别。\",\"errorCode\":\"-1\",\"msgType\":\"error\"}";
                orignMsgQue.Enqueue(errorMsg);

            }
        }
        /// <summary>
        /// Closes both pipes directly, without Disconnect, a close command or any change to
        /// isStarted.
        /// </summary>
        public static void CloseAllPipe()
        {
            if (pipeReceiveContentServer != null)
            {
                pipeReceiveContentServer.Close();
            }
            if (pipeSendMsgServer != null)
            {
                pipeSendMsgServer.Close();
            }
        }

        /// <summary>
        /// 拓展功能信息
        /// </summary>
        /// <param name="extensionCommand"></param>
        public static void sendExtension(ExtensionCommand extensionCommand)
        {
            // Commands are dropped when no session is running; sendMsg adds the '$' terminator.
            if (isStarted == false)
            {
                return;
            }
            AsrCommand asrCommand = new AsrCommand(AsrCommand.code.extension, extensionCommand);
            sendMsg(Newtonsoft.Json.JsonConvert.SerializeObject(asrCommand));
        }
        /// <summary>
        /// 更改正在使用的话筒
        /// </summary>
        /// <param name="micCommand"></param>
        public static void sendAsrChangeMicName(ChangeMicNameCommand micCommand)
        {
            if (isStarted == false)
            {
                return;
            }
            AsrCommand asrCommand = new AsrCommand(AsrCommand.code.changeMicName, micCommand);
            sendMsg(Newtonsoft.Json.JsonConvert.SerializeObject(asrCommand));
        }
        /// <summary>
        /// push 模式下 ，更改参数
        /// </summary>
        public static void sendAsrHotword()
        {
            if (isStarted == false)
            {
                return;
            }
            // The command carries an empty string as its payload.
            AsrCommand asrCommand = new AsrCommand(AsrCommand.code.reloadHotword, "");
            sendMsg(Newtonsoft.Json.JsonConvert.SerializeObject(asrCommand));
        }
        /// <summary>
        /// 关闭时，特殊情况下发送信息
        /// </summary>
        public static void SendAsrCloseMsg()
        {
            MyLog.Log4.Log.Warn("SendAsrCloseMsg begin");
            // Sent without checking isStarted, because stop calls it after isStarted is already
            // false.
            AsrCommand asrCommand = new AsrCommand(AsrCommand.code.close, "");
            sendMsg(Newtonsoft.Json.JsonConvert.SerializeObject(asrCommand));
        }
    }
}
