// Stand-in for the maker's shared library CommonTools (not to be had): only what AsrProvider calls.
// Settings live in an ini file beside the program (through ini-parser); the upload server can't be had,
// so Upload copies the record files into an Upload folder beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using IniParser;
using IniParser.Model;

namespace CommonTools
{
    public static class AllSections
    {
        public const string courtInfo_ab = "courtInfo";
        public const string hotwordSetting_g = "hotwordSetting";
        public const string model_z = "model";
    }

    public static class AllKeys
    {
        public const string ab_nlpModel = "nlpModel";
        public const string ab_caseNo = "caseNo";
        public const string g_hotwordId = "hotwordId";
        public const string z_modelId = "modelId";
    }

    public static class ClientType
    {
        public const string AddIn = "AddIn";
        public const string Spirit = "Spirit";
        public const string Subtitle = "Subtitle";
    }

    public static class ClientLogger
    {
        public static string CurrentLogType = "asr";
    }

    public static class IniRelations
    {
        public static readonly string IniPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini");
        private static readonly object locker = new object();

        private static IniData read()
        {
            return File.Exists(IniPath) ? new FileIniDataParser().ReadFile(IniPath) : new IniData();
        }

        public static string getValueBySecKey(string section, string key)
        {
            lock (locker)
            {
                return read()[section][key] ?? "";
            }
        }

        public static void writeValueBySecKey(string section, string key, string value)
        {
            lock (locker)
            {
                IniData data = read();
                data[section][key] = value;
                new FileIniDataParser().WriteFile(IniPath, data);
            }
        }
    }
}

namespace CommonTools.Provider
{
    public static class Upload
    {
        public static readonly string UploadPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Upload");

        public static void uploadFile(string txtPath, string jsonPath, string startBy, string logType, string guid)
        {
            Directory.CreateDirectory(UploadPath);
            foreach (var path in new[] { txtPath, jsonPath })
            {
                File.Copy(path, Path.Combine(UploadPath, path.Substring(path.LastIndexOfAny(new[] { '\\', '/' }) + 1)), true);
            }
            MyLog.Log4.Log.Info("uploaded", txtPath, jsonPath, startBy, logType, guid);
        }
    }

    /// <summary>
    /// 语气词过滤：去掉调用方给定的语气词
    /// </summary>
    public class FilterWord
    {
        private readonly List<string> tones;

        public FilterWord(IEnumerable<string> tones)
        {
            this.tones = new List<string>(tones);
        }

        public string removeTone(string text)
        {
            foreach (var tone in tones)
            {
                text = text.Replace(tone, "");
            }
            return text;
        }
    }
}
