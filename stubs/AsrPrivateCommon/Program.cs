// Stand-in for the maker's speech-recognition host program AsrPrivateCommon, which can't be had.
// It can't recognise speech: it reads the .txt files in audioPath as what was said and sends them to
// AsrProvider over the pipes named in its argument, and logs each command it is sent.
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace AsrPrivateCommon
{
    public static class Program
    {
        private const int closeCommand = 0;
        private static readonly string logPath = AppDomain.CurrentDomain.BaseDirectory + "AsrPrivateCommon.log";

        public static void Main(string[] args)
        {
            JObject argument = JObject.Parse(args[0]);
            var receivePipe = new NamedPipeClientStream(".", (string)argument["pipeName"]["receivePipe"], PipeDirection.InOut);
            receivePipe.Connect();
            var sendPipe = new NamedPipeClientStream(".", (string)argument["pipeName"]["sendPipe"], PipeDirection.InOut);
            sendPipe.Connect();
            new Thread(() => readCommands(sendPipe)) { IsBackground = true }.Start();

            var writer = new StreamWriter(receivePipe, new UTF8Encoding(false));
            string audioPath = (string)argument["audioPath"];
            var files = Directory.Exists(audioPath) ? Directory.GetFiles(audioPath, "*.txt").OrderBy(a => a) : Enumerable.Empty<string>();
            int sentenceId = 0;
            var clock = DateTime.Now;
            Thread.Sleep(500);
            foreach (var line in files.SelectMany(a => File.ReadAllLines(a, Encoding.UTF8)).Select(a => a.Trim()).Where(a => a.Length > 0))
            {
                if (line.StartsWith("{"))
                {
                    send(writer, line);
                    continue;
                }
                int colon = line.IndexOf(':');
                string name = line.Substring(0, Math.Max(colon, 0)), text = line.Substring(colon + 1);
                long begin = (long)(DateTime.Now - clock).TotalMilliseconds;
                sentenceId++;
                foreach (var status in new[] { 1, 0 })
                {
                    var success = new JObject
                    {
                        ["msgType"] = "success", ["code"] = 2300, ["name"] = name,
                        ["text"] = status == 1 ? text.Substring(0, (text.Length + 1) / 2) : text,
                        ["status_code"] = status, ["sentence_id"] = sentenceId,
                        ["begin_time"] = begin, ["end_time"] = begin + 200 * text.Length,
                    };
                    send(writer, success.ToString(Newtonsoft.Json.Formatting.None));
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }

        private static void send(StreamWriter writer, string message)
        {
            writer.Write(message + "$\n");
            writer.Flush();
            Thread.Sleep(200);
        }

        /// <summary>
        /// 读取以$结尾的命令，写到控制台和日志；收到关闭命令就退出
        /// </summary>
        private static void readCommands(Stream pipe)
        {
            var reader = new StreamReader(pipe, Encoding.UTF8);
            var command = new StringBuilder();
            int c;
            while ((c = reader.Read()) >= 0)
            {
                if (c != '$')
                {
                    command.Append((char)c);
                    continue;
                }
                string text = command.ToString();
                command.Clear();
                Console.WriteLine(text);
                File.AppendAllText(logPath, text + Environment.NewLine);
                if ((int)JObject.Parse(text)["commnadType"] == closeCommand)
                {
                    Environment.Exit(0);
                }
            }
            Environment.Exit(0);
        }
    }
}
