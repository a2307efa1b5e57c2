/*
 * A Xamarin.Forms view whose list shows the subjects handed to OnlineExamData.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Velvetec.Models.SPPersonalinfo;
using Velvetec.Views;

namespace Velvetec.DataTemplates
    {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SPOnlineExamView : ContentView
	{
        public SPOnlineExamView()
        {
            InitializeComponent();

        }

        public void OnlineExamData(string selectedExam, List<Subject> subjectList )
        {
            // Replaces the list's items with the given subjects, so the constructor's
            // InitializeComponent call must have run first to create ExamResultListView.
            ExamResultListView.ItemsSource = subjectList;
        }
    }
}
