using SQLite;

namespace Velvetec.DBModels
{
    /// <summary>
    /// A chapter of a subject's question bank ({pkg_id}.sqlite), listed by orderNo.
    /// </summary>
    public class chapter_master
    {
        [PrimaryKey]
        public int _id { get; set; }
        public string chapter_name { get; set; }
        public string language { get; set; }
        public int orderNo { get; set; }
    }
}
