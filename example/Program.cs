/*
 * Runs one console session of the recognition pipeline. It builds a StartConfig from the arguments
 * and sets handlers that print results, errors, volume, voice renames, NLP focus and websocket
 * focus. It sets the tone words and forbidden speaker names, then starts and waits. Each nonempty
 * input line becomes a command; an empty line or the end of input stops the pipeline under a fresh
 * guid, stops the websocket server, and prints the record paths and the upload folder.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using AsrProvider;
using AsrProvider.Model;
using AsrProvider.Provider;
using CommonTools;
using CommonTools.Provider;

namespace Example
{
    /// <summary>
    /// 最短的调用程序：Example.exe 音频目录 [--subtitle=主机:端口] [--remote] [--ws]
    /// 每行输入发一条命令（hotword、mic:新话筒名、其余为拓展信息），空行或输入结束时停止
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string subtitle = args.Where(a => a.StartsWith("--subtitle=")).Select(a => a.Substring(11)).FirstOrDefault();
            // The audio folder is the first argument that does not start with "--", or the current
            // directory when there is none; Path.GetFullPath makes it absolute.
            var config = new StartConfig(new Author("appId", "pubKey", "priKey", "licenseId", "hardwareInfo"), ClientType.AddIn,
                new AsrExeConfig("", Path.GetFullPath(args.FirstOrDefault(a => !a.StartsWith("--")) ?? "."), "127.0.0.1:3336", true),
                new AsrFeaturesConfig(subtitle != null, args.Contains("--remote"), subtitle, args.Contains("--ws")));
            config.setHandle(
                m => Console.WriteLine($"{m.Name}: {m.CurrentWord} ({m.StatusCode})"),
                e => AsrErrorProvider.Instace.commonErrorHandle(e,
                    info => Console.WriteLine("info error " + info.ErrorCode + " " + info.ErrorMsg),
                    serious => Console.WriteLine("serious error " + serious.ErrorCode + " " + serious.ErrorMsg)),
                v => Console.WriteLine("volume " + v.micName + " " + v.value));
            config.m_voiceHandle = v => Console.WriteLine("voice " + v.OldName + " -> " + v.NewName);
            config.m_nlpHandle = list => list.ForEach(n => Console.WriteLine("nlp " + n.focus_label + " " + n.focus_name));
            WebsocketSend.Instance.OnShowFocus = s => Console.WriteLine("focus " + s.role + ": " + s.sentence);
            AsrNamePipe.setFobindenTone(new FilterWord(new[] { "嗯", "啊", "呃" }));
            AsrNamePipe.setFobidenNames(new ArrayList { "旁听人" });
            // Wait blocks until start has finished, so input is only read once the pipeline is up.
            AsrNamePipe.start(config).Wait();

            string line;
            // Each pass reads one line. ReadLine gives null at the end of input, and IsNullOrEmpty
            // ends the loop on that as it does on an empty line.
            while (!string.IsNullOrEmpty(line = Console.ReadLine()))
            {
                if (line == "hotword")
                    AsrNamePipe.sendAsrHotword();
                else if (line.StartsWith("mic:"))
                    AsrNamePipe.sendAsrChangeMicName(new ChangeMicNameCommand("", line.Substring(4), micType.left));
                else
                    AsrNamePipe.sendExtension(new ExtensionCommand(line, "法官"));
            }
            // The "N" format gives 32 hex digits without dashes.
            AsrNamePipe.stop(Guid.NewGuid().ToString("N")).Wait();
            WebsocketSend.Instance.StopWebsocket();
            Console.WriteLine("records: " + AsrNamePipe.asrContentPath + " " + AsrNamePipe.jsonContentPath + ", uploaded to " + Upload.UploadPath);
        }
    }
}
