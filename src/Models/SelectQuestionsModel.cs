/*
 * Holds one question for a selection list: raw string fields for title, four options, language,
 * type and ids, plus matching HtmlWebViewSource fields so each part can be shown in a web view.
 */
namespace Velvetec.Models
{
    public class SelectQuestionsModel
    {
		public SelectQuestionsModel()
		{

		}

        public string topicId { get; set; }
        public string chapterId { get; set; }
        public string QuestionTitle { get; set; }
        public string Option1 { get; set; }
        public string Option2 { get; set; }
        public string Option3 { get; set; }
        public string Option4 { get; set; }
        public string language { get; set; }
        public string question_type { get; set; }

        /// <summary>
        /// Count is an int while total_questions is a string.
        /// </summary>
        public int Count { get; set; }
        public string Qid { get; set; }
        public Xamarin.Forms.HtmlWebViewSource  webQtitle { get; set; }
        public Xamarin.Forms.HtmlWebViewSource  webOp1 { get; set; }
        public Xamarin.Forms.HtmlWebViewSource  webOp2 { get; set; }
        public Xamarin.Forms.HtmlWebViewSource  webOp3 { get; set; }
        public Xamarin.Forms.HtmlWebViewSource  webOp4 { get; set; }
        public string total_questions { get; set; }
        public bool IsSelected { get; set; }
        public string ItemIndex { get; set; }
    }
}
