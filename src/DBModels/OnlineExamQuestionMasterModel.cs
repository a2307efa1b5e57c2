using Xamarin.Forms;

namespace Velvetec.DBModels
{
    /// <summary>
    /// An online-exam question as the server sends it, with the student's answer state
    /// (ans_given is the chosen option 1-4, 0 for none) and what the result pages show for it.
    /// </summary>
    public class OnlineExamQuestionMasterModel
    {
        public string exam_id { get; set; }
        public string question_id { get; set; }
        public string subject_id { get; set; }
        public string subject_name { get; set; }
        public string question { get; set; }
        public string option1 { get; set; }
        public string option2 { get; set; }
        public string option3 { get; set; }
        public string option4 { get; set; }
        public string answer { get; set; }
        public string description { get; set; }
        public string help { get; set; }
        public string marks { get; set; }
        public int getmarks { get; set; }
        public int ans_given { get; set; }
        public int is_correct { get; set; }
        public int is_bookmarked { get; set; }
        public int is_attampted { get; set; }
        public int is_skip { get; set; }
        public int is_reported { get; set; }
        public int time_taken { get; set; }
        public string SrNo { get; set; }
        public string status { get; set; }
        public Color setColor { get; set; }
        public HtmlWebViewSource question_title { get; set; }
        public HtmlWebViewSource Qdescription { get; set; }
        public HtmlWebViewSource correctAnswer { get; set; }
        public HtmlWebViewSource GivenAnswer { get; set; }
    }
}
