/*
 * Pairs a subject id and name with an integer question count and an index string; the setters are
 * plain, so changes are not announced through PropertyChanged.
 */
using System.ComponentModel;

namespace Velvetec.Models
{
    public class NumberofQuestionsModel : INotifyPropertyChanged
    {
        public string IdOfSubject { get; set; }
        public string NameOfSubject { get; set; }
        public int NumberOfQuestions { get; set; }

        public string ItemIndex { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
