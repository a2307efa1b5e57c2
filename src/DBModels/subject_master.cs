namespace Velvetec.DBModels
{
    /// <summary>
    /// Row of subject_master; it is only read with "select *" and no column is used.
    /// </summary>
    public class subject_master
    {
    }
}
