// Stand-in for FFImageLoading.Transformations' CircleTransformation (the package is not served
// here): the settings of a round crop with a border, added to CachedImage.Transformations.
namespace FFImageLoading.Transformations
{
    public class CircleTransformation
    {
        public double BorderSize { get; set; }
        public string BorderHexColor { get; set; }
    }
}
