// Stand-in for OxyPlot.Xamarin.Forms' PlotView (the package is not served here): a view holding an
// OxyPlot.Core PlotModel. Nothing is drawn headless, but a new model is updated (axes and series
// laid out from the data) as the real view does before it renders.
using Xamarin.Forms;

namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : View
    {
        public static readonly BindableProperty ModelProperty = BindableProperty.Create(nameof(Model), typeof(PlotModel), typeof(PlotView),
            propertyChanged: (b, o, n) => ((IPlotModel)n)?.Update(true));

        public PlotModel Model { get => (PlotModel)GetValue(ModelProperty); set => SetValue(ModelProperty, value); }
    }
}
