using Xamarin.Forms;

namespace Velvetec.DBModels
{
    /// <summary>
    /// A practice-exam question joined with its text and options from the question bank, plus
    /// what the result pages show for it.
    /// </summary>
    public class ExamQuestionMasterModel : exam_questions_master
    {
        public string question { get; set; }
        public string answer { get; set; }
        public string option1 { get; set; }
        public string option2 { get; set; }
        public string option3 { get; set; }
        public string option4 { get; set; }
        public string help { get; set; }
        public string SrNo { get; set; }
        public string status { get; set; }
        public Color setColor { get; set; }
        public HtmlWebViewSource question_title { get; set; }
        public HtmlWebViewSource Qdescription { get; set; }
        public HtmlWebViewSource correctAnswer { get; set; }
        public HtmlWebViewSource GivenAnswer { get; set; }
    }
}
