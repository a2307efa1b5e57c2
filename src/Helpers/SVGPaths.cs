namespace Velvetec.Helpers
{
    public partial class SVGPaths
    {
        /// <summary>
        /// Parameterless with an empty body; this part sets no state.
        /// </summary>
        public SVGPaths()
        {
        }
    }
}
