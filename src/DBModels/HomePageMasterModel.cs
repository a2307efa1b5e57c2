namespace Velvetec.DBModels
{
    /// <summary>
    /// An entry of HomePageResultsModel.tests_list; no member of it is read.
    /// </summary>
    public class HomePageMasterModel
    {
    }
}
