/*
 * Exam listing grouped by course. Each group is an observable list of batch items and carries the
 * course id, the course name, the group index as text and a batch count. CourseAndBatch is a flat
 * triple of id, course name and batch name.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace Velvetec.Models
{
    public class ExamGroupModel : System.Collections.ObjectModel.ObservableCollection<ExamItemModel>, INotifyPropertyChanged
    {
        public string Id { get; set; }
        public string Course_Name { get; set; }
        public string GroupIndex { get; set; }
        /// <summary>
        /// BatchCount is set on its own, so it does not follow Count when items are added to or
        /// removed from the group.
        /// </summary>
        public int BatchCount { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class ExamItemModel
    {
        public Color ItemBGColor { get; set; }
        public string Batch_Name { get; set; }
        public string Id { get; set; }
        public string CourseBatchName { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class CourseAndBatch
    {
        public string Id { get; set; }
        public string Course_Name { get; set; }
        public string Batch_Name { get; set; }
    }
}
