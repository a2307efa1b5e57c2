/*
 * Holds one timetable slot as plain strings: start and end time, a break marker, teacher, subject,
 * course, batch and weekday.
 */
namespace Velvetec.Models
{
    public class TimetableModel
    {
        public string start_time { get; set; }
        public string end_time { get; set; }
        public string is_break { get; set; }
        public string teacher_name { get; set; }
        public string subject_name { get; set; }
        public string course_name { get; set; }
        public string batch_name { get; set; }
        public string weekDay { get; set; }
    }
}
