/*
 * One class period: start and end times as strings, plus a string break flag.
 */
namespace Velvetec.Models
{
    public class ClassTimingsModel
    {
        public string start_time { get; set; }
        public string end_time { get; set; }
        public string is_break { get; set; }
    }
}
