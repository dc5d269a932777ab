using System.Collections;
using System.Collections.Generic;
using System.IO;
using AsrProvider;
using AsrProvider.Model;
using CommonTools.Provider;
using Xunit;

public class AsrNamePipeTests
{
    [Fact]
    public void StartFiltersToneWordsAndForbiddenSpeakers()
    {
        Asr.InProgram(() =>
        {
            var config = Asr.Config(false, false, false, "旁听人:不该记录", "审判长:嗯现在开庭");
            var complete = new List<string>();
            config.setHandle(m => { if (m.StatusCode == Status.Complete) lock (complete) complete.Add(m.Name + ":" + m.CurrentWord); });
            AsrNamePipe.setFobindenTone(new FilterWord(new[] { "嗯" }));
            AsrNamePipe.setFobidenNames(new ArrayList { "旁听人" });
            AsrNamePipe.start(config).Wait();
            // The wait is for exactly one result: if the forbidden speaker's line also got
            // through, the count would pass 1 and the wait would time out, or the assertion below
            // would fail.
            Asr.WaitFor(() => complete.Count == 1);
            AsrNamePipe.stop().Wait();

            // The tone filter removed "嗯" from "嗯现在开庭".
            Assert.Equal(new[] { "审判长:现在开庭" }, complete);
            string record = File.ReadAllText(AsrNamePipe.asrContentPath);
            Assert.Contains("审判长:现在开庭", record);
            Assert.DoesNotContain("旁听人", record);
        });
    }

    [Fact]
    public void VolumeVoiceAndErrorReachTheirHandlers()
    {
        Asr.InProgram(() =>
        {
            var config = Asr.Config(false, false, false,
                "{\"msgType\":\"volume\",\"value\":\"35\",\"micName\":\"原告话筒\"}",
                "{\"msgType\":\"voiceRecongize\",\"oldName\":\"话筒1\",\"newName\":\"原告\"}",
                "{\"msgType\":\"error\",\"errorCode\":\"-5\",\"errorMsg\":\"麦克风没有插入\"}");
            var got = new List<string>();
            var raw = new List<string>();
            // By position: no result handler, then the error, volume and raw-message handlers. The
            // raw handler gets each message's original text, so three said lines give three.
            config.setHandle(null, e => got.Add("error " + e.ErrorCode), v => got.Add("volume " + v.micName + v.value), m => raw.Add(m));
            config.m_voiceHandle = v => got.Add("voice " + v.NewName);
            AsrNamePipe.start(config).Wait();
            Asr.WaitFor(() => got.Count == 3);
            AsrNamePipe.stop().Wait();

            Assert.Equal(new[] { "volume 原告话筒35", "voice 原告", "error -5" }, got);
            Assert.Equal(3, raw.Count);
        });
    }

    [Fact]
    public void MicNameChangeReachesTheHost()
    {
        Asr.InProgram(() =>
        {
            Asr.StartWithHost(Asr.Config(false, false, false));
            AsrNamePipe.sendAsrChangeMicName(new ChangeMicNameCommand("设备", "新话筒", micType.right));
            Asr.WaitFor(() => Asr.Log().Contains("\"newMicName\":\"新话筒\""));
            AsrNamePipe.stop().Wait();
        });
    }

    [Fact]
    public void StopClosesTheHostAndRecordsAndUploadsThem()
    {
        Asr.InProgram(() =>
        {
            var config = Asr.Config(false, false, false, "原告:请求归还借款");
            AsrNamePipe.start(config).Wait();
            // The record file is reread until the said line has been written to it.
            Asr.WaitFor(() => File.ReadAllText(AsrNamePipe.asrContentPath).Contains("原告:请求归还借款"));
            AsrNamePipe.stop("guid").Wait();

            Asr.WaitFor(() => Asr.Log().Contains("{\"commnadType\":0,\"data\":\"\"}") && Asr.Hosts(config).Length == 0);
            //a record still open for writing can't be appended to: both were closed
            File.AppendAllText(AsrNamePipe.asrContentPath, "");
            File.AppendAllText(AsrNamePipe.jsonContentPath, "");
            Assert.Contains("原告:请求归还借款", Asr.UploadedRecord());
        });
    }

    [Fact]
    public void HostExitingWhileStartedIsAnError()
    {
        Asr.InProgram(() =>
        {
            var config = Asr.Config(false, false, false);
            var errors = new List<string>();
            config.setHandle(null, e => errors.Add(e.ErrorCode));
            AsrNamePipe.start(config).Wait();
            Asr.WaitFor(() => Asr.Hosts(config).Length == 1);
            // The host is found by its /proc command line and killed by process id.
            System.Diagnostics.Process.GetProcessById(Asr.Hosts(config)[0]).Kill();
            Asr.WaitFor(() => errors.Count == 1);
            //the host may die before it connects to the pipes: stop must still end
            Assert.True(AsrNamePipe.stop().Wait(20000));

            // The host exiting while started is reported with code "-1".
            Assert.Equal("-1", errors[0]);
        });
    }
}
