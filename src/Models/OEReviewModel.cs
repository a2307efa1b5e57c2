/*
 * Shapes a reviewed online exam. A root object carries a code, a percentage, the marks obtained
 * and a list of per-question results, and each result holds text fields alongside web-view sources
 * and a colour for display.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Velvetec.Models
{
    public class OEReviewModel
    {
        public OEReviewModel()
        {
        }

        public class OnlineExamResult
        {
            public string question { get; set; }
            public string answer { get; set; }
            public string ans_given { get; set; }
            public string description { get; set; }
            /// <summary>
            /// Numeric status and marks sit beside string forms, so each value is available both as
            /// a number and as ready-made display text.
            /// </summary>
            public int status { get; set; }
            public string statusString { get; set; }
            public double marks { get; set; }
            public string marksString { get; set; }
            public string SrNo { get; set; }
            public HtmlWebViewSource Qdescription { get; set; }
            public HtmlWebViewSource question_title { get; set; }
            public HtmlWebViewSource correctAnswer { get; set; }
            public HtmlWebViewSource GivenAnswer { get; set; }
            public Color setColor { get; set; }

        }

 

        public class OEReviewRootObject
        {
            
            public int code { get; set; }
            /// <summary>
            /// An ObservableCollection lets a bound list react when results are added or removed.
            /// </summary>
            public ObservableCollection<OnlineExamResult> result { get; set; }
            public string percentage { get; set; }
            public string get_marks { get; set; }


        }

    }
}
