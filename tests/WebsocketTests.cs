using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using AsrProvider;
using AsrProvider.Model;
using CommonTools;
using WebSocketSharp;
using Xunit;

public class WebsocketTests
{
    private static WebSocket connect(List<string> received)
    {
        // Port is read after the server has started, so the client connects to whatever port was
        // picked.
        var client = new WebSocket("ws://127.0.0.1:" + WebsocketSend.Instance.Port + "/");
        client.OnMessage += (s, e) => { lock (received) received.Add(e.Data); };
        client.Connect();
        return client;
    }

    [Fact]
    public void PortFollowsStartByAndMovesTenLowerWhileTaken()
    {
        Asr.InProgram(() =>
        {
            WebsocketSend.Instance.StartWebSocketServer(ClientType.Subtitle);
            // Type Subtitle takes 8200.
            Assert.Equal(8200, WebsocketSend.Instance.Port);
            WebsocketSend.Instance.StopWebsocket();

            // Holding 8199, the port Spirit would take first, makes the server move ten lower, to
            // 8189.
            var taken = new TcpListener(IPAddress.Loopback, 8199);
            taken.Start();
            WebsocketSend.Instance.StartWebSocketServer(ClientType.Spirit);
            // Released only after start has picked the port.
            taken.Stop();
            Assert.Equal(8189, WebsocketSend.Instance.Port);
            WebsocketSend.Instance.StopWebsocket();
        });
    }

    [Fact]
    public void RemoteModeTakesAThirdPartysResultToHandlerRecordsClientsAndUpload()
    {
        Asr.InProgram(() =>
        {
            // Remote mode with the websocket on and no subtitle: no host starts (Hosts is empty
            // below), and results come from a client.
            var config = Asr.Config(true, true, false);
            var got = new List<string>();
            config.setHandle(m => got.Add(m.Name + ":" + m.CurrentWord));
            Asr.StartReading(config);
            var received = new List<string>();
            connect(received).Send("{\"msgType\":\"success\",\"code\":2300,\"name\":\"证人\",\"text\":\"我看见了\",\"status_code\":0,\"sentence_id\":1}");
            // The result reaches both the handler and websocket clients, the sender included.
            Asr.WaitFor(() => got.Count == 1 && received.Count == 1);
            Assert.Empty(Asr.Hosts(config));
            Asr.Stop();

            Assert.Equal("证人:我看见了", got[0]);
            Assert.Equal("我看见了", (string)Newtonsoft.Json.Linq.JObject.Parse(received[0])["text"]);
            // The record is written and uploaded during Asr.Stop.
            Assert.Contains("证人:我看见了", Asr.UploadedRecord());
        });
    }

    [Fact]
    public void NlpResultGoesToHandlerAndClients()
    {
        Asr.InProgram(() =>
        {
            var config = Asr.Config(true, true, false);
            var focus = new List<string>();
            config.m_nlpHandle = list => focus.AddRange(list.Select(a => a.focus_label + a.sentences[0].sentence));
            Asr.StartReading(config);
            var received = new List<string>();
            // Code 2400 carries a semantics list in place of text.
            connect(received).Send("{\"msgType\":\"success\",\"code\":2400,\"semantics\":[{\"focus_label\":\"借款\",\"focus_name\":\"事实\",\"sentences\":[{\"index\":1,\"role\":\"原告\",\"sentence\":\"借了五万\"}]}]}");
            Asr.WaitFor(() => focus.Count == 1 && received.Count == 1);
            Asr.Stop();

            Assert.Equal("借款借了五万", focus[0]);
            var message = Newtonsoft.Json.Linq.JObject.Parse(received[0]);
            // Clients get the NLP result wrapped as type 2001, with the semantics under body.
            Assert.Equal(2001, (int)message["type"]);
            Assert.Equal("借款", (string)message["body"]["semantics"][0]["focus_label"]);
        });
    }

    [Fact]
    public void SubtitlesGetFifteenCharacterPiecesAndAChannelPerSpeakerChange()
    {
        Asr.InProgram(() =>
        {
            var screen = new StringWriter();
            System.Console.SetOut(System.IO.TextWriter.Synchronized(screen));
            Asr.StartReading(Asr.Config(true, false, true));
            // This text is 17 characters long. It is shown as the first 15, "一二三四五六七八九十一二三四五", and
            // then the remaining 2, "六七", both under id 甲1.
            AsrNamePipe.enqueOriginMsg("{\"msgType\":\"success\",\"name\":\"甲\",\"text\":\"一二三四五六七八九十一二三四五六七\",\"status_code\":0,\"sentence_id\":1}");
            AsrNamePipe.enqueOriginMsg("{\"msgType\":\"success\",\"name\":\"甲\",\"text\":\"好\",\"status_code\":0,\"sentence_id\":2}");
            AsrNamePipe.enqueOriginMsg("{\"msgType\":\"success\",\"name\":\"乙\",\"text\":\"是\",\"status_code\":0,\"sentence_id\":3}");
            // "乙3" is written with the last sentence, so every earlier line is on screen by then.
            Asr.WaitFor(() => screen.ToString().Contains("乙3"));
            AsrNamePipe.stop().Wait();

            var shown = Regex.Matches(screen.ToString(), "^subtitle .*$", RegexOptions.Multiline).Cast<Match>().Select(a => a.Value.TrimEnd());
            // A channel name is given only when the speaker changes: [甲] at the start, [] for 甲's
            // later pieces, and [乙] at the change.
            Assert.Equal(new[]
            {
                "subtitle start ws://127.0.0.1:9000",
                "subtitle [甲] 甲1 一二三四五六七八九十一二三四五 start end",
                "subtitle [] 甲1 六七 start end",
                "subtitle [] 甲2 好 start end",
                "subtitle [乙] 乙3 是 start end",
                "subtitle stop",
            }, shown);
        });
    }

    [Fact]
    public void CustomStartAndFocusMessagesFromClients()
    {
        Asr.InProgram(() =>
        {
            var focus = new List<string>();
            WebsocketSend.Instance.OnShowFocus = s => focus.Add(s.role + ":" + s.sentence);
            Asr.StartWithHost(Asr.Config(false, true, false));
            var client = connect(new List<string>());
            // Type 1002 sends its text body to the host as an extension for 法官, which the host log
            // shows with micType 2.
            client.Send("{\"type\":1002,\"body\":\"打开话筒\"}");
            // Type 1001 stores the case number and NLP model in the ini settings, which are
            // checked below.
            client.Send("{\"type\":1001,\"body\":{\"caseNo\":\"(2026)民初1号\",\"nlpModel\":\"民事\"}}");
            // Type 1003 reaches the OnShowFocus handler with the sentence's role and text.
            client.Send("{\"type\":1003,\"body\":{\"index\":1,\"role\":\"原告\",\"sentence\":\"借了五万\",\"sentence_id\":\"3\"}}");
            Asr.WaitFor(() => focus.Count == 1);
            Asr.WaitFor(() => Asr.Log().Contains("\"extensionMsg\":\"打开话筒\",\"micType\":2,\"userName\":\"法官\""));
            Asr.Stop();

            Assert.Equal("原告:借了五万", focus[0]);
            Assert.Equal("(2026)民初1号", IniRelations.getValueBySecKey(AllSections.courtInfo_ab, AllKeys.ab_caseNo));
            Assert.Equal("民事", IniRelations.getValueBySecKey(AllSections.courtInfo_ab, AllKeys.ab_nlpModel));
        });
    }

    [Fact]
    public void UserComeStartsANewClientPerUserThatHandsItsAudioToTheHost()
    {
        Asr.InProgram(() =>
        {
            var audio = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "audio" + System.Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(audio, "u1.wav"), "");
            File.WriteAllText(Path.Combine(audio, "u2.wav"), "");
            var service = TransferService.TransferService.Open("http://127.0.0.1:8732/TransferService", audio);
            Asr.StartWithHost(Asr.Config(false, true, false));
            var client = connect(new List<string>());
            System.Func<string, int> handedOn = user => Regex.Matches(Asr.Log(), Regex.Escape(Path.Combine(audio, user) + "\",\"micType\":2,\"userName\":\"" + (user == "u1.wav" ? "张三" : "李四"))).Count;

            // Type 1004 lists the users present; each one gets a client that fetches once.
            client.Send("{\"type\":1004,\"body\":{\"users\":[{\"name\":\"张三\",\"id\":\"u1\"},{\"name\":\"李四\",\"id\":\"u2\"}]}}");
            Asr.WaitFor(() => handedOn("u1.wav") == 1 && handedOn("u2.wav") == 1);
            //李四 leaves and comes back: only his client starts again
            client.Send("{\"type\":1004,\"body\":{\"users\":[{\"name\":\"张三\",\"id\":\"u1\"}]}}");
            // 李四's return starts only his client again; 张三's count stays 1.
            client.Send("{\"type\":1004,\"body\":{\"users\":[{\"name\":\"张三\",\"id\":\"u1\"},{\"name\":\"李四\",\"id\":\"u2\"}]}}");
            Asr.WaitFor(() => handedOn("u2.wav") == 2);
            //a new start stops every client
            client.Send("{\"type\":1001,\"body\":{\"caseNo\":\"2\",\"nlpModel\":\"刑事\"}}");
            client.Send("{\"type\":1004,\"body\":{\"users\":[{\"name\":\"张三\",\"id\":\"u1\"}]}}");
            // After the new start, listing 张三 starts him again, so his count reaches 2.
            Asr.WaitFor(() => handedOn("u1.wav") == 2);
            //a session that closes stops its clients: one still waiting for its turn hands nothing on
            var sendLocker = typeof(NewClient).GetField("sendLocker", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Holding NewClient's private static lock makes every fetch wait, so the leaving
            // session's client cannot fetch before the close stops it.
            lock (sendLocker)
            {
                var leaving = connect(new List<string>());
                leaving.Send("{\"type\":1004,\"body\":{\"users\":[{\"name\":\"张三\",\"id\":\"u1\"}]}}");
                leaving.Close();
                // Gives the server time to handle the close while the fetch is held back.
                Thread.Sleep(500);
            }
            client.Send("{\"type\":1004,\"body\":{\"users\":[{\"name\":\"张三\",\"id\":\"u1\"},{\"name\":\"李四\",\"id\":\"u2\"}]}}");
            Asr.WaitFor(() => handedOn("u2.wav") == 3);
            // Taking the lock once lets any fetch still queued finish before the count is read.
            lock (sendLocker) { }
            // 张三 stays at 2: the client of the closed session was stopped while it waited and sent
            // nothing.
            Assert.Equal(2, handedOn("u1.wav"));
            Asr.Stop();
            service.Close();

            Assert.Equal(3, handedOn("u2.wav"));
        });
    }
}
