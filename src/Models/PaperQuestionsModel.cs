/*
 * Shapes a paper's questions in a nested form. A root holds an int code, a total question count
 * and a list of per-subject groups, and each group holds question rows with text, four options,
 * language, type, and chapter and topic ids.
 */
using System.Collections.ObjectModel;

namespace Velvetec.Models
{
    public class PaperQuestionsModel
    {
        public PaperQuestionsModel()
        {
        }

        public class PaperQuestionRootObject
        {
            public ObservableCollection<SubjectResult> result { get; set; }
            public int total_questions { get; set; }
            public int code { get; set; }
        }

        public class SubjectResult
        {
            public string subject_id { get; set; }
            public ObservableCollection<QuestionData> data { get; set; }
        }

        public class QuestionData
        {
            public string id { get; set; }
            public string question { get; set; }
            public string option1 { get; set; }
            public string option2 { get; set; }
            public string option3 { get; set; }
            public string option4 { get; set; }
            public string language { get; set; }

            public string question_type { get; set; }
            public string chapter_id { get; set; }
            public string topic_id { get; set; }
            /// <summary>
            /// count is an int, unlike the string ids around it.
            /// </summary>
            public int count { get; set; }
        }
    }
}
