/*
 * Runs a single WebSocket server, reached through Instance, that relays between local WebSocket
 * clients and the rest of the program. StartWebSocketServer picks a free port from the client type
 * and mounts Behavior at "/", which creates or stops NewClient objects and forwards focus
 * sentences or raw third-party text. Word_Completed and Nlp_Completed push results back to every
 * connected session. The isWebScoketStart flag, guarded by lockobj, makes repeated start or stop
 * calls no-ops until the opposite call runs.
 */
using AsrProvider.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security.Cryptography;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace AsrProvider
{
    public class WebsocketSend : IDisposable
    {
        static WebsocketSend instance = new WebsocketSend();

        public bool isWebScoketStart = false;

        public int Port = 0;

        private object lockobj = new object();

        /// <summary>
        /// Set when the singleton is built; Word_Completed measures its broadcast timestamps in
        /// milliseconds from this moment.
        /// </summary>
        public DateTime start = DateTime.Now;

        private WebSocketServer server;

        /// <summary>
        /// Copied into the static Behavior.OnShowFocus only when StartWebSocketServer runs, so
        /// assign it before starting; later changes do not reach Behavior.
        /// </summary>
        public Action<NlpSentence> OnShowFocus;

        public static WebsocketSend Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// websocket-sharp creates one Behavior per connected session, so newClients belongs to a
        /// single connection while OnShowFocus is shared by all of them.
        /// </summary>
        public class Behavior : WebSocketBehavior
        {
            List<NewClient> newClients = new List<NewClient>();
            public static Action<NlpSentence> OnShowFocus;

            protected override void OnMessage(MessageEventArgs e)
            {
                // Binary frames and empty text are ignored.
                if (e.IsText && !string.IsNullOrEmpty(e.Data))
                {
                    string str = e.Data;
                    var sendObj = JObject.Parse(str);
                    // Text that carries a "type" field is treated as a command; any other text is
                    // passed unchanged to AsrNamePipe.enqueOriginMsg.
                    if (sendObj["type"] != null)
                    {
                        //由我们发起的数据
                        MyLog.Log4.Log.Info("收到websocket消息 ", str);
                        int type = sendObj["type"].Value<int>();
                        var body = sendObj["body"];
                        switch ((Type)type)
                        {
                            case Type.Custom:
                                AsrNamePipe.sendExtension(new AsrProvider.Model.ExtensionCommand(body.ToString(),"法官"));
                                break;
                            case Type.Start:
                                string caseNo = body["caseNo"].ToString();
                                string nlpModel = body["nlpModel"].ToString();
                                CommonTools.IniRelations.writeValueBySecKey(CommonTools.AllSections.courtInfo_ab, CommonTools.AllKeys.ab_nlpModel, nlpModel);
                                CommonTools.IniRelations.writeValueBySecKey(CommonTools.AllSections.courtInfo_ab, CommonTools.AllKeys.ab_caseNo, caseNo);
                                // A new case stops every NewClient of this session and forgets
                                // them, so the next UserCome starts fresh ones.
                                newClients.ForEach(a => { a.Stop(); });
                                newClients.Clear();
                                break;
                            // Treats "users" as the complete current list: unknown ids get a
                            // started NewClient, known but stopped ones are restarted, and any
                            // client whose id is absent is stopped.
                            case Type.UserCome:
                                var users = JArray.FromObject(body["users"]);
                                foreach (var u in users)
                                {
                                    string name = u.Value<string>("name");
                                    string id = u.Value<string>("id");
                                    var userNlpModel = CommonTools.IniRelations.getValueBySecKey(CommonTools.AllSections.courtInfo_ab, CommonTools.AllKeys.ab_nlpModel);
                                    var userCaseNo = CommonTools.IniRelations.getValueBySecKey(CommonTools.AllSections.courtInfo_ab, CommonTools.AllKeys.ab_caseNo);
                                    var hotwordId = CommonTools.IniRelations.getValueBySecKey(CommonTools.AllSections.hotwordSetting_g, CommonTools.AllKeys.g_hotwordId);
                                    var modelId = CommonTools.IniRelations.getValueBySecKey(CommonTools.AllSections.model_z, CommonTools.AllKeys.z_modelId);
                                    var client = newClients.FirstOrDefault(a => a.Id == id);
                                    if (client == null)
                                    {
                                        var c = new NewClient(name, id);
                                        newClients.Add(c);
                                        c.Start();
                                    }
                                    else
                                    {
                                        if (!client.IsStart())
                                        {
                                            client.Start();
                                        }
                                    }
                                }
                                // Stopped clients stay in newClients, so if the same id comes
                                // back, the IsStart check restarts that object instead of adding a
                                // duplicate.
                                foreach (var item in newClients)
                                {
                                    if (users.Where(a => a.Value<string>("id") == item.Id).Count() == 0)
                                    {
                                        item.Stop();
                                    }
                                }
                                break;
                            case Type.Focus:
                                // The whole body is deserialized as an NlpSentence and handed to
                                // the handler copied in at server start, if any.
                                var commonSentence = sendObj["body"].ToObject<NlpSentence>();
                                if(OnShowFocus != null)
                                {
                                    OnShowFocus(commonSentence);
                                }
                                break;
                           default:
                                break;
                         }
                    }
                    else
                    {
                        //来自第三方的数据
                        AsrNamePipe.enqueOriginMsg(str);
                    }
                }
            }

            protected override void OnOpen()
            {
                base.OnOpen();
            }

            protected override void OnClose(CloseEventArgs e)
            {
                // Ends every NewClient this session created when its socket closes.
                newClients.ForEach(a => { a.Stop(); });
                base.OnClose(e);
            }

            protected override void OnError(ErrorEventArgs e)
            {
                base.OnError(e);
            }
        }

        /// <summary>
        /// Message codes in the "type" field; AutoQuestion is only sent outward by Nlp_Completed,
        /// so OnMessage ignores it.
        /// </summary>
        private enum Type
        {
            Start = 1001,
            Custom = 1002,
            UserCome = 1004,
            AutoQuestion = 2001,
            Focus = 1003,
            
        }

        /// <summary>
        /// Also stores the chosen port in Port as a side effect.
        /// </summary>
        private int getPortByStartBy(string startBy)
        {
            if (startBy == CommonTools.ClientType.AddIn) Port = 8198;
            else if (startBy == CommonTools.ClientType.Spirit) Port = 8199;
            else if (startBy == CommonTools.ClientType.Subtitle) Port = 8200;
            else Port = 8201;
            // Steps down by 10 while a TCP listener already holds the port; for example, Subtitle
            // starts at 8200 and, if 8200 and 8190 are taken, settles on 8180. The listener list
            // is re-read on each pass.
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            while (ipGlobalProperties.GetActiveTcpListeners().Where(a=>a.Port == Port).Count()>0)
            {
                Port = Port - 10;
            }
            MyLog.Log4.Log.Info("websocket 的端口为：", Port.ToString());
            return Port;
        }
        /// <summary>
        /// 启用WebSocket服务
        /// </summary>
        /// <param name="startBy">专用还是通用</param>
        public void StartWebSocketServer(string startBy)
        {
            try
            {
                // The flag is checked and set inside the lock so that, of two concurrent callers,
                // only one builds a server.
                lock (lockobj)
                {
                    if (isWebScoketStart)
                    {
                        return;
                    }
                    isWebScoketStart = true;
                }
                int port = getPortByStartBy(startBy);
                server = new WebSocketServer(port);
                // KeepClean lets websocket-sharp drop inactive sessions on its own.
                server.KeepClean = true;
                Behavior.OnShowFocus = OnShowFocus;
                server.AddWebSocketService<Behavior>("/");
                server.Start();
            }
            catch (Exception e)
            {
                // Clearing the flag after a failure allows a later call to try starting again.
                CloseWebsocketServer();
                MyLog.Log4.Log.Error(e.ToString());
            }
        }

        /// <summary>
        /// 停止WebSocket服务
        /// </summary>
        public void StopWebsocket()
        {
            lock (lockobj)
            {
                if (!isWebScoketStart)
                {
                    return;
                }
                isWebScoketStart = false;
            }
            // server is not nulled after Stop, which is why the broadcast methods also check
            // IsListening.
            if (server != null)
            {
                server.Stop();
            }
        }

        private void CloseWebsocketServer()
        {
            isWebScoketStart = false;
        }

        /// <summary>
        /// 处理主动连接时所出现的错误
        /// </summary>
        /// <param name="ex"></param>
        public void DealWebSocketException(SocketException ex)
        {
            MyLog.Log4.Log.Error(ex.ToString());
        }

        /// <summary>
        ///  广播语音识别的信息出去
        /// </summary>
        /// <param name="commonWord"></param>
        public void Word_Completed(SuccessModel commonWord)
        {
            // Works on a copy so the caller's SuccessModel keeps its original times.
            var word = commonWord.clone();
            int time = (int)(DateTime.Now - start).TotalMilliseconds;
            word.BeginTime = time;
            // Moves the word onto this object's clock while keeping its length: with BeginTime
            // 1000, EndTime 2500 and 60000 ms since start, the copy gets BeginTime 60000 and
            // EndTime 61500.
            word.EndTime = time + word.EndTime - commonWord.BeginTime;
            if (server != null && server.IsListening)
            {
                server.WebSocketServices.TryGetServiceHost("/", out WebSocketServiceHost host);
                if (host != null)
                {
                    // Sent as the bare serialized model with no type/body wrapper, unlike
                    // Nlp_Completed.
                    host.Sessions.Broadcast(JsonConvert.SerializeObject(word));
                }
                else
                {
                    MyLog.Log4.Log.Error("host 获取失败，无法发送语音识别内容！");
                }
            }
        }
        /// <summary>
        /// 广播nlp内容出去
        /// </summary>
        /// <param name="text"></param>
        public void Nlp_Completed(string text)
        {
            if(server !=null && server.IsListening)
            {
                server.WebSocketServices.TryGetServiceHost("/", out WebSocketServiceHost host);
                if(host !=null)
                {
                    JObject result = new JObject();
                    // Wraps the text as {"type":2001,"body":...}; text must parse as a JSON object
                    // or JObject.Parse throws.
                    result.Add("type", (int)Type.AutoQuestion);
                    result.Add("body", JObject.Parse(text));
                    host.Sessions.Broadcast(result.ToString());
                }
                else
                {
                    MyLog.Log4.Log.Error("host 获取失败，无法发送nlp内容！");
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// The finalizer passes false, which only marks the object disposed; the server is stopped
        /// only through an explicit Dispose call.
        /// </summary>
        ~WebsocketSend()
        {
            Dispose(false);
        }

        private bool disposed = false;

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;
            // Only the disposing path stops the server, and disposed makes any later call return
            // at once.
            if (disposing)
            {
                StopWebsocket();
            }
            disposed = true;
        }

    }
}
