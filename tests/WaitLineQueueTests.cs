/*
 * Tests WaitLineQueue directly, with its real timer. The tests cover merging versions of one
 * sentence, marking a later version as a continuation, keeping arrival order across speakers, and
 * Stop draining the line before a single callback.
 */
using System.Collections.Generic;
using System.Linq;
using AsrProvider;
using AsrProvider.Provider;
using Xunit;

public class WaitLineQueueTests
{
    private static SuccessModel said(string name, int id, string text, Status status = Status.Process)
    {
        return new SuccessModel { Name = name, SentenceId = id, CurrentWord = text, StatusCode = status };
    }

    [Fact]
    public void UpdatesOfOneSentenceGoOutAsStartThenContinuation()
    {
        var queue = new WaitLineQueue();
        var got = new List<SuccessModel>();
        queue.SetDequeHandler(m => { lock (got) got.Add(m); });
        queue.AddAndLock(said("甲", 1, "一"), false);
        // Added before StartTick, so both versions meet in the line and merge into one "一二" entry.
        queue.AddAndLock(said("甲", 1, "一二"), false);
        queue.StartTick();
        Asr.WaitFor(() => got.Count == 1);
        // Arrives Complete after "一二" went out as Process, so it goes out with isHandle true.
        queue.AddAndLock(said("甲", 1, "一二三", Status.Complete), false);
        Asr.WaitFor(() => got.Count == 2);
        queue.Stop(null);

        Assert.Equal(new[] { "一二", "一二三" }, got.Select(a => a.CurrentWord));
        Assert.Equal(new[] { false, true }, got.Select(a => a.isHandle));
        // One merge took backTimes from 1 to 2.
        Assert.Equal(2, got[0].backTimes);
    }

    [Fact]
    public void SpeakersKeepOrderAndStopHandsOnWhatWaitsThenCallsBackOnce()
    {
        var queue = new WaitLineQueue();
        var got = new List<string>();
        var handedAtCallback = new List<int>();
        queue.SetDequeHandler(m => { lock (got) got.Add(m.Name + m.SentenceId); });
        queue.AddAndLock(said("甲", 1, "一"), false);
        queue.AddAndLock(said("乙", 1, "二"), false);
        queue.AddAndLock(said("甲", 2, "三"), false);
        // No tick was started, so Stop alone hands out all three, in order, before the callback
        // sees a count of 3.
        queue.Stop(() => handedAtCallback.Add(got.Count));

        Assert.Equal(new[] { "甲1", "乙1", "甲2" }, got);
        Assert.Equal(new[] { 3 }, handedAtCallback);

        // After Stop, the queue can tick again.
        queue.StartTick();
        queue.AddAndLock(said("丙", 1, "四"), false);
        Asr.WaitFor(() => got.Count == 4);
        queue.Stop(null);
    }
}
