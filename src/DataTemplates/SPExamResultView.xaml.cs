/*
 * Shows a selected exam name and a list of subjects. Callers push both through updateFilteredData,
 * and tapping the filter label broadcasts the label's current text as "UpdateExamResults" so a
 * subscriber can respond.
 */
using System;
using System.Collections.Generic;
using Velvetec.Models.SPPersonalinfo;
using Velvetec.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SPExamResultView : ContentView
    {
        public SPExamResultView()
        {
            InitializeComponent();
            subscribeMessagingCenter();
        }

        /// <summary>
        /// Subscribes to the filter value message <c>subscribeMessagingCenter</c>
        /// </summary>
        private void subscribeMessagingCenter()
        {
            MessagingCenter.Subscribe<SPProfileInfoPage, string>(this, "setvalueforfilter", (sender, arg) =>
            {
            });
        }

        /// <summary>
        /// Updates the filtered data <c>updateFilteredData</c>
        /// </summary>
        /// <param name="selectedExam">Selected exam.</param>
        /// <param name="subjectList">Subject list.</param>
        public void updateFilteredData(string selectedExam, List<Subject> subjectList)
        {
            lblExamFilter.Text = selectedExam;
            // Assigning a new list replaces the displayed items rather than merging with the
            // previous subjects.
            ExamResultListView.ItemsSource = subjectList;
        }

        void ExamFilter_Tapped(object sender, EventArgs e)
        {
            // Sends the label text, which is the exam name last passed to updateFilteredData.
            MessagingCenter.Send(this, "UpdateExamResults", lblExamFilter.Text);
        }
    }
}
