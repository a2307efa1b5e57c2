/*
 * Popup for setting how many questions of one question type a blueprint row gets. The constructor
 * fills the labels from the passed QuestionCount and keeps the count in the questions field. The
 * plus and minus taps change that field and copy it into lblSelectedQuestions. OK reads the label
 * back and builds a new blueprint_detail_master from it. It sends that object through
 * MessagingCenter under the message name the caller gave, then closes the popup.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Velvetec.DBModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TotalNumbersOfQuestionsPage : PopupPage
    {
        int questions = 0;
        int questions_type = 0;
        int subid = 0;
        int bpId = 0;
        QuestionCount QuesitontypeListFromCreateBp = null;
        readonly string _subscribedMessage = null;
        blueprint_detail_master selectedObj = null;
        public TotalNumbersOfQuestionsPage(string subscribedMessage, int subId, QuestionCount QuestionTypeList ,int bpid, blueprint_detail_master selectedObj)
        {
            InitializeComponent();
            subid = subId;
            bpId = bpid;
            this.selectedObj = selectedObj;
            QuesitontypeListFromCreateBp = new QuestionCount();
            _subscribedMessage = subscribedMessage;
            QuesitontypeListFromCreateBp = QuestionTypeList;
            lblSubjectName.Text = App.DAUtil.FetchSubjectName(subId);
            lblQuestiontype.Text = QuesitontypeListFromCreateBp.question_type;
            // Skips the first two characters and parses the rest as the per-question value: "O-3"
            // gives 3. OK later rebuilds the type as "O-" plus this number.
            questions_type = Int32.Parse(QuesitontypeListFromCreateBp.question_type.Substring(2));
            // A null Qcount shows "0", so the parse on the next line starts the counter at zero.
            lblSelectedQuestions.Text = QuesitontypeListFromCreateBp.Qcount == null ? "0" : QuesitontypeListFromCreateBp.Qcount;
            questions = Int32.Parse(lblSelectedQuestions.Text);
        }

        private void imgMinus_Tapped(object sender, EventArgs e)
        {
            // Stops the count at zero, so it never goes negative.
            if(questions != 0)
            {
                questions--;
                lblSelectedQuestions.Text = questions.ToString();
            }
        }

        private void imgPlus_Tapped(object sender, EventArgs e)
        {
            questions++;
            lblSelectedQuestions.Text = questions.ToString();
        }

        private void OkButtonTapped(object sender, EventArgs e)
        {
            
            // The label always holds the current count, so this equals questions.
            var qcount = Int32.Parse(lblSelectedQuestions.Text);
            // Marks are count times the parsed type number: 4 questions of "O-3" give 12.
            var obj = new blueprint_detail_master()
            {
                id = selectedObj.id,
                bp_id = bpId,
                subject_id = subid,
                chapter_id = selectedObj.chapter_id,
                question_type = string.Format("O-{0}",questions_type),
                total_question = qcount,
                standard_id = selectedObj.standard_id,
                marks = qcount * questions_type,
                created_date = selectedObj.created_date,
                modified_date = selectedObj.modified_date
            };
            if(lblSelectedQuestions.Text != null )
            {               
                MessagingCenter.Send<TotalNumbersOfQuestionsPage, blueprint_detail_master>(this, _subscribedMessage, obj);
            }
            // Closes the popup after building the result.
            PopupNavigation.PopAsync();
        }

        private void imgClose_Tapped(object sender, EventArgs e)
        {
            // Closes without sending any message, so subscribers keep their old value.
            PopupNavigation.PopAsync();
        }
    }
}
