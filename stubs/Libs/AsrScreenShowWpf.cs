// Stand-in for the maker's WPF subtitle screen AsrScreenShowWpf: WPF doesn't run here and it is not rebuilt;
// this plain stand-in writes what it is told to the console.
using System;

namespace AsrScreenShowWpf
{
    using AsrScreenShowWpf.Model;

    public class AsrScreenShowProvider
    {
        public static AsrScreenShowProvider Instance { get; } = new AsrScreenShowProvider();

        public void StartControl(string uri) { Console.WriteLine("subtitle start " + uri); }

        public void SetShowContent(Channel channel, Sentence sentence)
        {
            Console.WriteLine("subtitle [" + (channel == null ? "" : channel.name) + "] " + sentence.id + " " + sentence.text
                + (sentence.isStart ? " start" : "") + (sentence.isEnd ? " end" : ""));
        }

        public void StopControl() { Console.WriteLine("subtitle stop"); }
    }
}

namespace AsrScreenShowWpf.Model
{
    public class Channel
    {
        public string id;
        public string name;
        public Channel(string id, string name) { this.id = id; this.name = name; }
    }

    public class Sentence
    {
        public string id;
        public string text;
        public bool isStart;
        public bool isEnd;
        public Sentence(string id, string text, bool isStart, bool isEnd)
        {
            this.id = id; this.text = text; this.isStart = isStart; this.isEnd = isEnd;
        }
    }
}
