namespace Velvetec.CustomControls
{
    /// <summary>A page that hears which segment of a SegmentedBarControl was selected.</summary>
    public interface SegmentSelectnterface
    {
        void onSegmentSelect(string selected);
    }
}
