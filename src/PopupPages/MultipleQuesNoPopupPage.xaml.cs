/*
 * Builds a popup where the user picks, for one chapter of one subject, how many questions of each
 * type "O-1" to "O-4" to include in a blueprint. The constructor reads the available count per
 * type from the subject's database and pre-fills each selection from the blueprint detail rows
 * passed in. The plus and minus handlers keep each counter field and its selected-count label in
 * step. The OK handler reads those labels back, turns them into blueprint_detail_master rows,
 * publishes the list through MessagingCenter under the caller's message string and closes the
 * popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Velvetec.DBModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultipleQuesNoPopupPage : PopupPage
    {
        /// <summary>
        /// Chapter, subject and blueprint ids are copied onto every row the OK handler builds.
        /// </summary>
        int chpid;
        int subjectid;
        int qType;
        /// <summary>
        /// Each per-type counter is the current selection for that type; it never goes below 0 and
        /// only grows while it is under that type's total label.
        /// </summary>
        int oneMarkquestions;
        int twoMarksquestions;
        int threeMarksquestions;
        int fourMarksquestions;
        /// <summary>
        /// Per-type available question counts as returned by the data layer; question_count is a
        /// string and goes straight into a label.
        /// </summary>
        List<QuestionCount> QuesitontypeList;
        /// <summary>
        /// Blueprint detail rows already saved for this chapter; they seed the counters and supply
        /// ids so rows of the same type can be sent back with their existing id.
        /// </summary>
        List<blueprint_detail_master> bpdetail;
        /// <summary>
        /// Message name under which the result list is published; the opener must subscribe to the
        /// same string to receive it.
        /// </summary>
        readonly String _subscribedMessage;
        int bpId;

        /// <summary>
        /// bpDetailForQcount may be empty, which starts every shown type at 0; subscribedString is
        /// stored as is and only used when OK is tapped.
        /// </summary>
        public MultipleQuesNoPopupPage(string subscribedString, int chpId, List<blueprint_detail_master> bpDetailForQcount, int subjectId, int bpId)
        {
            InitializeComponent();
            chpid = chpId;
            subjectid = subjectId;
            this.bpId = bpId;
            bpdetail = bpDetailForQcount;
            _subscribedMessage = subscribedString;
            // Shows the subject name in the header before the counts are loaded.
            lblSubjectName.Text = App.DAUtil.FetchSubjectName(subjectid);
            QuesitontypeList = new List<QuestionCount>();
            // The database file name is built from the subject id, so subject 12 reads from
            // "12.sqlite".
            QuesitontypeList = App.DAUtil.GetQuestionTypeWithTotalQuestions(subjectId, chpid, false, subjectId + ".sqlite");
            // Only the types returned here have their container made visible; a type missing from
            // the list keeps its counter at 0 and its XAML defaults.
            for (int i = 0; i < QuesitontypeList.Count; i++)
            {
                if (QuesitontypeList[i].question_type == "O-1")
                {
                    lblOneMarkTotalQuestions.Text = QuesitontypeList[i].question_count;
                    OneMarkContainer.IsVisible = true;
                    // With no saved details every shown type starts at 0 selected.
                    if (bpDetailForQcount.Count == 0)
                    {
                        oneMarkquestions = 0;
                        lblOneMarkSelectedQuestions.Text = "0";
                    }
                    else
                    {
                        // SingleOrDefault throws InvalidOperationException if two saved rows share
                        // this question type; no matching row falls through to the 0 branch below.
                        var item = bpdetail.SingleOrDefault(t => t.question_type.Equals(QuesitontypeList[i].question_type));
                        if (item != null)
                        {
                            // The saved count is taken without checking it against the available
                            // total, so it can start above it; the plus handler then stays blocked
                            // until minus brings it below the total.
                            oneMarkquestions = item.total_question;
                            lblOneMarkSelectedQuestions.Text = item.total_question.ToString();
                        }
                        else
                        {
                            oneMarkquestions = 0;
                            lblOneMarkSelectedQuestions.Text = "0";
                        }
                    }
                    qType = 1;
                }
                else if (QuesitontypeList[i].question_type == "O-2")
                {
                    lbltwoMarksTotalQuestions.Text = QuesitontypeList[i].question_count;
                    twoMarksContainer.IsVisible = true;
                    if (bpDetailForQcount.Count == 0)
                    {
                        twoMarksquestions = 0;
                        lbltwoMarksSelectedQuestions.Text = "0";
                    }
                    else
                    {
                        var item = bpdetail.SingleOrDefault(t => t.question_type.Equals(QuesitontypeList[i].question_type));
                        if (item != null)
                        {
                            twoMarksquestions = item.total_question;
                            lbltwoMarksSelectedQuestions.Text = item.total_question.ToString();
                        }
                        else
                        {
                            twoMarksquestions = 0;
                            lbltwoMarksSelectedQuestions.Text = "0";
                        }
                    }
                    qType = 2;
                }
                else if (QuesitontypeList[i].question_type == "O-3")
                {
                    lblthreeMarksTotalQuestions.Text = QuesitontypeList[i].question_count;
                    threeMarksContainer.IsVisible = true;
                    if (bpDetailForQcount.Count == 0)
                    {
                        threeMarksquestions = 0;
                        lblthreeMarksSelectedQuestions.Text = "0";
                    }
                    else
                    {
                        var item = bpdetail.SingleOrDefault(t => t.question_type.Equals(QuesitontypeList[i].question_type));
                        if (item != null)
                        {
                            threeMarksquestions = item.total_question;
                            lblthreeMarksSelectedQuestions.Text = item.total_question.ToString();
                        }
                        else
                        {
                            threeMarksquestions = 0;
                            lblthreeMarksSelectedQuestions.Text = "0";
                        }
                    }
                    qType = 3;
                }
                else if (QuesitontypeList[i].question_type == "O-4")
                {
                    lblfourMarksTotalQuestions.Text = QuesitontypeList[i].question_count;
                    fourMarksContainer.IsVisible = true;
                    if (bpDetailForQcount.Count == 0)
                    {
                        fourMarksquestions = 0;
                        lblfourMarksSelectedQuestions.Text = "0";
                    }
                    else
                    {
                        var item = bpdetail.SingleOrDefault(t => t.question_type.Equals(QuesitontypeList[i].question_type));
                        if (item != null)
                        {
                            fourMarksquestions = item.total_question;
                            lblfourMarksSelectedQuestions.Text = item.total_question.ToString();
                        }
                        else
                        {
                            fourMarksquestions = 0;
                            lblfourMarksSelectedQuestions.Text = "0";
                        }
                    }
                    qType = 4;
                }
            }

        }
        /// <summary>
        /// Lowers the selection by one but never below 0, and rewrites the label either way so it
        /// always shows the field's value.
        /// </summary>
        void oneMarkMinus_Tapped(System.Object sender, System.EventArgs e)
        {
            if (oneMarkquestions != 0)
            {
                oneMarkquestions--;
            }
            lblOneMarkSelectedQuestions.Text = oneMarkquestions.ToString();
        }
        /// <summary>
        /// The cap is read from the total label on every tap; int.Parse throws FormatException if
        /// that text is not an integer. With a total of 5 and 5 selected, a tap leaves the count at
        /// 5.
        /// </summary>
        void oneMarkPlus_Tapped(System.Object sender, System.EventArgs e)
        {
            int totalOneMarkQuestions = int.Parse(lblOneMarkTotalQuestions.Text);
            if (oneMarkquestions < totalOneMarkQuestions)
            {
                oneMarkquestions++;
            }
            lblOneMarkSelectedQuestions.Text = oneMarkquestions.ToString();
        }
        /// <summary>
        /// Same floor-at-zero rule as the one-mark minus handler, for type "O-2".
        /// </summary>
        void twoMarksMinus_Tapped(System.Object sender, System.EventArgs e)
        {
            if (twoMarksquestions != 0)
            {
                twoMarksquestions--;
            }
            lbltwoMarksSelectedQuestions.Text = twoMarksquestions.ToString();
        }
        /// <summary>
        /// Caps the "O-2" selection at its total label, as the one-mark plus handler does.
        /// </summary>
        void twoMarksPlus_Tapped(System.Object sender, System.EventArgs e)
        {
            int twoMarks = int.Parse(lbltwoMarksTotalQuestions.Text);
            if (twoMarksquestions < twoMarks)
            {
                twoMarksquestions++;
            }
            lbltwoMarksSelectedQuestions.Text = twoMarksquestions.ToString();
        }
        /// <summary>
        /// Floor-at-zero decrement for type "O-3".
        /// </summary>
        void threeMarksMinus_Tapped(System.Object sender, System.EventArgs e)
        {
            if (threeMarksquestions != 0)
            {
                threeMarksquestions--;
            }
            lblthreeMarksSelectedQuestions.Text = threeMarksquestions.ToString();
        }
        /// <summary>
        /// Increment for type "O-3", capped at its total label.
        /// </summary>
        void threeMarksPlus_Tapped(System.Object sender, System.EventArgs e)
        {
            int threeMarks = int.Parse(lblthreeMarksTotalQuestions.Text);
            if (threeMarksquestions < threeMarks)
            {
                threeMarksquestions++;
            }
            lblthreeMarksSelectedQuestions.Text = threeMarksquestions.ToString();
        }
        /// <summary>
        /// Floor-at-zero decrement for type "O-4".
        /// </summary>
        void fourMarksMinus_Tapped(System.Object sender, System.EventArgs e)
        {
            if (fourMarksquestions != 0)
            {
                fourMarksquestions--;
            }
            lblfourMarksSelectedQuestions.Text = fourMarksquestions.ToString();
        }
        /// <summary>
        /// Increment for type "O-4", capped at its total label.
        /// </summary>
        void fourMarksPlus_Tapped(System.Object sender, System.EventArgs e)
        {
            int fourMarks = int.Parse(lblfourMarksTotalQuestions.Text);
            if (fourMarksquestions < fourMarks)
            {
                fourMarksquestions++;
            }
            lblfourMarksSelectedQuestions.Text = fourMarksquestions.ToString();
        }
        /// <summary>
        /// Counts are parsed from the four selected-count labels, not from the counter fields, so
        /// all four labels must hold integer text even for types whose container is hidden.
        /// </summary>
        void OkButtonTapped(System.Object sender, System.EventArgs e)
        {
            int oneMarksQuestions_1 = int.Parse(lblOneMarkSelectedQuestions.Text);
            int twoMarksQuestions_2 = int.Parse(lbltwoMarksSelectedQuestions.Text);
            int threeMarksQuestions_3 = int.Parse(lblthreeMarksSelectedQuestions.Text);
            int fourMarksQuestions_4 = int.Parse(lblfourMarksSelectedQuestions.Text);
            List<blueprint_detail_master> bpdetailList = new List<blueprint_detail_master>();

            // Stays 0 when no saved "O-1" row exists, so a new row carries id 0.
            int bpdetail_id_qone = 0;

            // Where with [0] takes the first saved row of this type and, unlike the constructor's
            // SingleOrDefault, does not throw on duplicates.
            var bpdList = bpdetail.Where(x => x.question_type.Equals("O-1")).ToList();
            if(bpdList.Count > 0)
            {
                bpdetail_id_qone = bpdList[0].id;
            }

            // A row is sent when the count is non-zero or a saved row of this type exists, so a
            // saved type reduced to 0 is still sent with its id and a zero count, while an unsaved
            // type at 0 is left out.
            if (oneMarksQuestions_1 != 0 || bpdList.Count > 0)
            {
                blueprint_detail_master bpDetailModelData_1 = new blueprint_detail_master();
                bpDetailModelData_1.id = bpdetail_id_qone;
                bpDetailModelData_1.bp_id = bpId;
                bpDetailModelData_1.subject_id = subjectid;
                bpDetailModelData_1.chapter_id = chpid;
                bpDetailModelData_1.question_type = ("O-1");
                bpDetailModelData_1.total_question = oneMarksQuestions_1;
                // Standard id is fixed at 0 and both date fields are sent as empty strings for
                // every row built here.
                bpDetailModelData_1.standard_id = 0;
                // Marks equal the count for "O-1"; the later blocks multiply by 2, 3 and 4, so for
                // example 3 questions of "O-3" give marks 9.
                bpDetailModelData_1.marks =oneMarksQuestions_1;
                bpDetailModelData_1.created_date = "";
                bpDetailModelData_1.modified_date = "";
                bpdetailList.Add(bpDetailModelData_1);
            }

            int bpdetail_id_qtwo = 0;

            // Same lookup and inclusion rule as "O-1", applied to "O-2".
            var bpdList2 = bpdetail.Where(x => x.question_type.Equals("O-2")).ToList();
            if (bpdList2.Count > 0)
            {
                bpdetail_id_qtwo = bpdList2[0].id;
            }

            if (twoMarksQuestions_2 != 0 || bpdList2.Count > 0)
            {
                blueprint_detail_master bpDetailModelData_2 = new blueprint_detail_master();
                bpDetailModelData_2.id = bpdetail_id_qtwo;
                bpDetailModelData_2.bp_id = bpId;
                bpDetailModelData_2.subject_id = subjectid;
                bpDetailModelData_2.chapter_id = chpid;
                bpDetailModelData_2.question_type = ("O-2");
                bpDetailModelData_2.total_question = twoMarksQuestions_2;
                bpDetailModelData_2.standard_id = 0;
                // Two marks per "O-2" question: 4 selected gives marks 8.
                bpDetailModelData_2.marks = twoMarksQuestions_2 * 2; ;
                bpDetailModelData_2.created_date = "";
                bpDetailModelData_2.modified_date = "";
                bpdetailList.Add(bpDetailModelData_2);
            }

            int bpdetail_id_qthree = 0;

            // Same lookup and inclusion rule, applied to "O-3".
            var bpdList3 = bpdetail.Where(x => x.question_type.Equals("O-3")).ToList();
            if (bpdList3.Count > 0)
            {
                bpdetail_id_qthree = bpdList3[0].id;
            }
            if (threeMarksQuestions_3 != 0 || bpdList3.Count > 0)
            {
                blueprint_detail_master bpDetailModelData_3 = new blueprint_detail_master();
                bpDetailModelData_3.id = bpdetail_id_qthree;
                bpDetailModelData_3.bp_id = bpId;
                bpDetailModelData_3.subject_id = subjectid;
                bpDetailModelData_3.chapter_id = chpid;
                bpDetailModelData_3.question_type = ("O-3");
                bpDetailModelData_3.total_question = threeMarksQuestions_3;
                bpDetailModelData_3.standard_id = 0;
                bpDetailModelData_3.marks =  threeMarksQuestions_3 * 3;
                bpDetailModelData_3.created_date = "";
                bpDetailModelData_3.modified_date = "";
                bpdetailList.Add(bpDetailModelData_3);
            }

            int bpdetail_id_qfour = 0;

            // Same lookup and inclusion rule, applied to "O-4".
            var bpdList4 = bpdetail.Where(x => x.question_type.Equals("O-4")).ToList();
            if (bpdList4.Count > 0)
            {
                bpdetail_id_qfour = bpdList4[0].id;
            }
            if (fourMarksQuestions_4 != 0 || bpdList4.Count > 0)
            {
                blueprint_detail_master bpDetailModelData_4 = new blueprint_detail_master();
                bpDetailModelData_4.id = bpdetail_id_qfour;
                bpDetailModelData_4.bp_id = bpId;
                bpDetailModelData_4.subject_id = subjectid;
                bpDetailModelData_4.chapter_id = chpid;
                bpDetailModelData_4.question_type = ("O-4");
                bpDetailModelData_4.total_question = fourMarksQuestions_4;
                bpDetailModelData_4.standard_id = 0;
                // Four marks per "O-4" question: 2 selected gives marks 8.
                bpDetailModelData_4.marks =  fourMarksQuestions_4 * 4;
                bpDetailModelData_4.created_date = "";
                bpDetailModelData_4.modified_date = "";
                bpdetailList.Add(bpDetailModelData_4);
            }

            // The list is published with this page as sender, and it can be empty when every type
            // is at 0 with no saved rows, so subscribers should handle an empty list.
            MessagingCenter.Send(this, _subscribedMessage, bpdetailList);
            // The popup closes only after the message is sent; PopAsync is not awaited, so the
            // handler returns before the close animation ends.
            PopupNavigation.PopAsync(true);
        }
        /// <summary>
        /// Closing here sends no message, so the opener receives nothing and the counter changes
        /// are discarded.
        /// </summary>
        void imgClose_Tapped(System.Object sender, System.EventArgs e)
        {
            PopupNavigation.PopAsync(true);
        }
    }
}
