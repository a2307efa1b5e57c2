/*
 * Exposes a change event with no properties and no method that raises it.
 */
using System.ComponentModel;

namespace Velvetec.Models
{
    public class ExamFilterModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
