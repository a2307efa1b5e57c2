namespace Velvetec.DBModels
{
    /// <summary>
    /// A chapter row of the blueprint chapter list, with the number of questions the blueprint
    /// takes from it (Qcount).
    /// </summary>
    public class ChapterMasterModel
    {
        public chapter_master chapterMaster { get; set; }
        public QuestionCount question { get; set; }
        public string Qcount { get; set; }
        public bool IsChptNameVisible { get; set; }
        public bool IsChptQueCountVisible { get; set; }
        public bool IsQueTypeVisible { get; set; }

        public ChapterMasterModel()
        {
        }

        /// <summary>
        /// A copy, so that putting it in place of the original makes a list redraw the row.
        /// </summary>
        public ChapterMasterModel(ChapterMasterModel other)
        {
            chapterMaster = other.chapterMaster;
            question = other.question;
            Qcount = other.Qcount;
            IsChptNameVisible = other.IsChptNameVisible;
            IsChptQueCountVisible = other.IsChptQueCountVisible;
            IsQueTypeVisible = other.IsQueTypeVisible;
        }
    }
}
