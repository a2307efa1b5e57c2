using Xamarin.Forms;

namespace Velvetec.DBModels
{
    /// <summary>
    /// A row of the blueprint list: the blueprint, its title with subject names, and a strip colour.
    /// </summary>
    public class bluprintMasterModel
    {
        public blueprint_master bluePrint_Master_obj { get; set; }
        public Color BgColor { get; set; }
        public string CustomBPTile { get; set; }
    }
}
