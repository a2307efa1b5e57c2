namespace Velvetec.DBModels
{
    /// <summary>
    /// A question type of a chapter with how many questions the bank has (question_count) and
    /// how many the blueprint takes (Qcount); a row of the blueprint chapter list.
    /// </summary>
    public class QuestionCount
    {
        public string question_type { get; set; }
        public string question_count { get; set; }
        public string Qcount { get; set; }
        public bool IsChptNameVisible { get; set; }
        public bool IsChptQueCountVisible { get; set; }
        public bool IsQueTypeVisible { get; set; }

        public QuestionCount()
        {
        }

        /// <summary>
        /// A copy, so that putting it in place of the original makes a list redraw the row.
        /// </summary>
        public QuestionCount(QuestionCount other)
        {
            question_type = other.question_type;
            question_count = other.question_count;
            Qcount = other.Qcount;
            IsChptNameVisible = other.IsChptNameVisible;
            IsChptQueCountVisible = other.IsChptQueCountVisible;
            IsQueTypeVisible = other.IsQueTypeVisible;
        }
    }
}
