/*
 * Unit tests that need no pipes or processes. They check how error codes are split between the
 * serious and info handlers, how Author and the start argument are written as JSON, and how
 * SuccessModel parses, matches, merges updates and copies.
 */
using System.Collections.Generic;
using AsrProvider;
using AsrProvider.Model;
using AsrProvider.Provider;
using Newtonsoft.Json.Linq;
using Xunit;

public class ModelTests
{
    [Fact]
    public void CommonErrorHandleSortsSeriousInfoHeartbeatAndUnknownCodes()
    {
        var info = new List<string>();
        var serious = new List<string>();
        foreach (var code in new[] { "-5", "-4", "-7", "-99" })
        {
            // Of the four codes, "-5" goes to serious, "-4" and the unknown "-99" go to info, and
            // "-7" reaches neither list.
            AsrErrorProvider.Instace.commonErrorHandle(new ErrorModel { ErrorCode = code }, e => info.Add(e.ErrorCode), e => serious.Add(e.ErrorCode));
        }
        Assert.Equal(new[] { "-5" }, serious);
        Assert.Equal(new[] { "-4", "-99" }, info);
    }

    [Fact]
    public void AuthorAndStartArgumentJson()
    {
        var author = new Author("app", "pub", "pri", "lic", "hw");
        string json = author.toJson();
        Assert.Equal("lic", (string)JObject.Parse(json)["license_id"]);
        Assert.Equal("hw", Author.jsonToAuthor(json).HardwareInfo);

        string argument = new ExeStartAsrArgument(new Pipe("send", "receive"), author, "mic", "audio", "127.0.0.1:3336", true).toJsonStr();
        // The start argument carries its JSON with each quote escaped as \", so it is checked as
        // text here and unescaped before it is parsed.
        Assert.Contains("\\\"pipeName\\\":{\\\"sendPipe\\\":\\\"send\\\",\\\"receivePipe\\\":\\\"receive\\\"}", argument);
        var parsed = JObject.Parse(argument.Replace("\\\"", "\""));
        Assert.Equal("audio", (string)parsed["audioPath"]);
        Assert.Equal("app", (string)parsed["author"]["app_id"]);
    }

    [Fact]
    public void SuccessModelParsesComparesUpdatesAndClones()
    {
        var model = SuccessModel.getModelByJson("{\"name\":\"原告\",\"text\":\"我请求\",\"status_code\":1,\"sentence_id\":3}");
        Assert.Equal("原告", model.Name);
        Assert.Equal(Status.Process, model.StatusCode);

        var newer = SuccessModel.getModelByJson("{\"name\":\"原告\",\"text\":\"我请求归还\",\"semantics\":{\"focus\":[\"借款\"]},\"status_code\":0,\"sentence_id\":3}");
        Assert.True(model.HaveSame(newer));
        // The same sentence id under another name is not the same sentence.
        Assert.False(model.HaveSame(SuccessModel.getModelByJson("{\"name\":\"被告\",\"sentence_id\":3}")));

        // Each Update adds one to backTimes: it reads 3 after these two updates, just as one
        // update gives 2 in the queue tests.
        model.Update(newer);
        model.Update(newer);
        Assert.Equal("我请求归还", model.CurrentWord);
        Assert.Equal(Status.Complete, model.StatusCode);
        Assert.Equal(3, model.backTimes);

        var copy = model.clone();
        // Changing the copy leaves the original as it was, while the copy still holds the sentence
        // id and semantics.
        copy.CurrentWord = "改";
        Assert.Equal("我请求归还", model.CurrentWord);
        Assert.Equal(3, copy.SentenceId);
        Assert.Equal("借款", (string)copy.Semantics["focus"][0]);
    }
}
