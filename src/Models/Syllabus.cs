using System.Collections.ObjectModel;

namespace Velvetec.Models
{
    /// <summary>
    /// One subject of an online exam's syllabus: a list group headed by subject_name whose items
    /// are its chapters.
    /// </summary>
    public class Syllabus : ObservableCollection<SyllabusChildModel>
    {
        public string subject_name { get; set; }
    }

    /// <summary>
    /// A chapter of an online exam's syllabus.
    /// </summary>
    public class SyllabusChildModel
    {
        public string chapter_name { get; set; }
        public string language { get; set; }
    }
}
