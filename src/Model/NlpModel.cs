/*
 * Shapes natural-language results: a focus label and name plus the sentences, whose list the
 * constructor creates so that it starts empty rather than null.
 */
using System.Collections.Generic;

namespace AsrProvider.Model
{
    public class NlpModel
    {
        public string focus_label;
        public string focus_name;
        public List<NlpSentence> sentences;

        public NlpModel()
        {
            this.sentences = new List<NlpSentence>();
        }
    }

    public class NlpSentence
    {
        public int index;
        public string role;
        public string sentence;
        public string sentence_id;
    }
}
