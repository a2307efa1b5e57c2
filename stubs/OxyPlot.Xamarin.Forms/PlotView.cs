// Stand-in for OxyPlot.Xamarin.Forms' PlotView (the package is not served here): a view holding an
// OxyPlot.Core PlotModel. A new model is updated and laid out on a 400 x 300 plot with nothing drawn,
// as the real view does before it renders; each column of its column series then shows as a button
// with its category and a label with its value. Tapping the button touches the plot at the middle of
// that column, which the model hands to the series under it (TouchStarted) as a touch on the screen would.
using System.Linq;
using OxyPlot.Axes;
using OxyPlot.Series;
using Xamarin.Forms;

namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : ContentView
    {
        public static readonly BindableProperty ModelProperty = BindableProperty.Create(nameof(Model), typeof(PlotModel), typeof(PlotView),
            propertyChanged: (b, o, n) => ((PlotView)b).Show((PlotModel)n));

        public PlotModel Model { get => (PlotModel)GetValue(ModelProperty); set => SetValue(ModelProperty, value); }

        void Show(PlotModel model)
        {
            var columns = new StackLayout();
            Content = columns;
            if (model == null)
                return;
            ((IPlotModel)model).Update(true);
            ((IPlotModel)model).Render(new NoDrawing(), 400, 300);
            foreach (var series in model.Series.OfType<ColumnSeries>())
                for (int i = 0; i < series.Items.Count; i++)
                {
                    var item = series.Items[i];
                    var labels = (series.XAxis as CategoryAxis)?.ActualLabels;
                    var middle = series.Transform(item.CategoryIndex < 0 ? i : item.CategoryIndex, item.Value / 2);
                    var button = new Button { Text = labels != null && i < labels.Count ? labels[i] : (i + 1).ToString() };
                    button.Clicked += (s, e) => model.HandleTouchStarted(this, new OxyTouchEventArgs { Position = middle });
                    var value = new Label { Text = string.Format(series.LabelFormatString ?? "{0}", item.Value) };
                    columns.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { button, value } });
                }
        }

        /// <summary>Lays a plot out without drawing it: text is measured at a fixed size a character.</summary>
        sealed class NoDrawing : RenderContextBase
        {
            public override void DrawLine(System.Collections.Generic.IList<ScreenPoint> points, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased) { }
            public override void DrawPolygon(System.Collections.Generic.IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, double[] dashArray, LineJoin lineJoin, bool aliased) { }
            public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotate, HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize) { }
            public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight) => new OxySize((text?.Length ?? 0) * fontSize * 0.6, fontSize);
        }
    }
}
