using System;
using System.IO;
using System.Linq;
using System.Threading;
using AsrProvider;
using AsrProvider.Model;
using CommonTools;
using CommonTools.Provider;
using Xunit;

/// <summary>
/// What the tests through AsrNamePipe share: a program's AppDomain to run in, a folder of what is "said"
/// for the host stand-in, its log, and waiting.
/// </summary>
public static class Asr
{
    //xunit's AppDomain under Mono has BaseDirectory without the trailing separator that a program's has
    private static readonly AppDomain program = AppDomain.CreateDomain("program", null, new AppDomainSetup
    {
        ApplicationBase = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/",
        ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile,
    });

    public class Runner : MarshalByRefObject
    {
        public string Run(CrossAppDomainDelegate test)
        {
            try
            {
                test();
                return null;
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
            finally
            {
                //a failed test leaves nothing started for the next one
                Stop();
            }
        }
    }

    public static void InProgram(CrossAppDomainDelegate test)
    {
        var runner = (Runner)program.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
        string error = runner.Run(test);
        Assert.True(error == null, error);
    }

    public static void Stop()
    {
        AsrNamePipe.stop().Wait(20000);
        WebsocketSend.Instance.StopWebsocket();
    }

    public static readonly string HostLog = AppDomain.CurrentDomain.BaseDirectory + "AsrService/AsrPrivateCommon.log";

    public static StartConfig Config(bool remote, bool ws, bool subtitle, params string[] said)
    {
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        File.WriteAllLines(Path.Combine(folder, "said.txt"), said);
        File.Delete(HostLog);
        return new StartConfig(new Author("app", "pub", "pri", "lic", "hw"), ClientType.AddIn,
            new AsrExeConfig("", folder, "127.0.0.1:3336", true), new AsrFeaturesConfig(subtitle, remote, "127.0.0.1:9000", ws));
    }

    /// <summary>
    /// Starts and waits until messages are read: start drops what comes before its reading begins
    /// </summary>
    public static void StartReading(StartConfig config)
    {
        bool reading = false;
        config.m_originMsg = m => reading = true;
        AsrNamePipe.start(config).Wait();
        WaitFor(() =>
        {
            AsrNamePipe.enqueOriginMsg("{\"msgType\":\"volume\"}");
            return reading;
        });
    }

    //the host runs under mono: find it by its command line, which holds the test's own audio folder
    public static int[] Hosts(StartConfig config)
    {
        return Directory.GetDirectories("/proc").Where(d => File.Exists(d + "/cmdline") && File.ReadAllText(d + "/cmdline").Contains(config.asrExeConfig.audioPath))
            .Select(d => int.Parse(Path.GetFileName(d))).ToArray();
    }

    /// <summary>
    /// Starts and waits until the host is connected, so that commands reach it
    /// </summary>
    public static void StartWithHost(StartConfig config)
    {
        AsrNamePipe.start(config).Wait();
        WaitFor(() => AsrNamePipe.sw != null && AsrNamePipe.pipeSendMsgServer.IsConnected);
    }

    public static string Log()
    {
        return File.Exists(HostLog) ? File.ReadAllText(HostLog) : "";
    }

    /// <summary>
    /// The .txt record as the upload stand-in got it
    /// </summary>
    public static string UploadedRecord()
    {
        return File.ReadAllText(Path.Combine(Upload.UploadPath, Path.GetFileName(AsrNamePipe.asrContentPath.Replace('\\', '/'))));
    }

    public static void WaitFor(Func<bool> done)
    {
        var until = DateTime.Now.AddSeconds(20);
        while (!done())
        {
            Assert.True(DateTime.Now < until, "timed out");
            Thread.Sleep(50);
        }
    }
}
