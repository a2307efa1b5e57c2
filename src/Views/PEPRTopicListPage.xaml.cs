/*
 * Shows the topic-level report for one chapter. The constructor stores the subject and chapter ids
 * and shows the chapter name. Each time the page appears, it reloads the topics from
 * App.ChapterReportDAUtil, formats their percentages, and switches between the list and an
 * empty-state container.
 */
using Velvetec.DBModels;
using Velvetec.Helpers;
using Rg.Plugins.Popup.Services;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PEPRTopicListPage : ContentPage
    {
        string sub_id, chapterId;
        List<TopicReportModel> topicList;

        public PEPRTopicListPage(string sub_id, string chapter_name, string chapterId, string language)
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "");

            this.sub_id = sub_id;
            this.chapterId = chapterId;
            // The language value is carried on the chapter label's ClassId.
            lblChapterName.ClassId = language;
            lblChapterName.Text = chapter_name;

            topicList = new List<TopicReportModel>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            topicList.Clear();

            // Reloading here rather than in the constructor refreshes the data whenever the page
            // reappears.
            topicList = App.ChapterReportDAUtil.GetTopicList(sub_id, chapterId);

            foreach(TopicReportModel item in topicList)
            {
                // The display string must be built before scaling: 87.456 becomes "87.46%", and
                // then percentage becomes 0.87456.
                item.percentage_string = System.Math.Round(item.percentage, 2).ToString() + "%";
                item.percentage = item.percentage / 100;
            }

            topicsListview.ItemsSource = topicList;
            // With no topics, the list is hidden and noRecordsContainer shown instead.
            if (topicList.Count == 0)
            {
                topicsListview.IsVisible = false;
                noRecordsContainer.IsVisible = true;
            }
            else
            {
                topicsListview.IsVisible = true;
                noRecordsContainer.IsVisible = false;
            }
        }

        void topicsListview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

        }
    }
}
