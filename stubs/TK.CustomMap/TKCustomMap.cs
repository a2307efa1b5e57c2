// Stand-in for TK.CustomMap's TKCustomMap (the package is not served here): a map view holding its
// pins, the selected pin and the region it was moved to, drawn as text: a line a pin with its
// position and subtitle. Selecting a pin (SelectedPin set to one of the pins, as a tap does) raises
// PinSelected.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace TK.CustomMap
{
    public class TKCustomMap : ContentView
    {
        public static readonly BindableProperty IsShowingUserProperty = BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(TKCustomMap), false);
        public static readonly BindableProperty IsRegionChangeAnimatedProperty = BindableProperty.Create(nameof(IsRegionChangeAnimated), typeof(bool), typeof(TKCustomMap), false);
        public static readonly BindableProperty PinsProperty = BindableProperty.Create(nameof(Pins), typeof(IEnumerable<TKCustomMapPin>), typeof(TKCustomMap),
            propertyChanged: (b, o, n) => ((TKCustomMap)b).DrawPins());
        public static readonly BindableProperty SelectedPinProperty = BindableProperty.Create(nameof(SelectedPin), typeof(TKCustomMapPin), typeof(TKCustomMap),
            propertyChanged: (b, o, n) => { if (n != null) ((TKCustomMap)b).PinSelected?.Invoke(b, new TKGenericEventArgs<TKCustomMapPin>((TKCustomMapPin)n)); });

        public event EventHandler<TKGenericEventArgs<TKCustomMapPin>> PinSelected;

        public bool IsShowingUser { get => (bool)GetValue(IsShowingUserProperty); set => SetValue(IsShowingUserProperty, value); }
        public bool IsRegionChangeAnimated { get => (bool)GetValue(IsRegionChangeAnimatedProperty); set => SetValue(IsRegionChangeAnimatedProperty, value); }
        public IEnumerable<TKCustomMapPin> Pins { get => (IEnumerable<TKCustomMapPin>)GetValue(PinsProperty); set => SetValue(PinsProperty, value); }
        public TKCustomMapPin SelectedPin { get => (TKCustomMapPin)GetValue(SelectedPinProperty); set => SetValue(SelectedPinProperty, value); }

        /// <summary>The region the map shows, as last set by MoveToMapRegion.</summary>
        public MapSpan MapRegion { get; private set; }

        void DrawPins()
        {
            var lines = new StackLayout();
            foreach (var pin in (Pins ?? Enumerable.Empty<TKCustomMapPin>()).Where(p => p.IsVisible))
                lines.Children.Add(new Label { Text = string.Format(CultureInfo.InvariantCulture, "Pin {0}, {1}: {2}", pin.Position.Latitude, pin.Position.Longitude, pin.Subtitle?.Replace("\n", " ")) });
            Content = lines;
        }

        public void MoveToMapRegion(MapSpan region, bool animate = false) => MapRegion = region;
    }

    public class TKCustomMapPin
    {
        public Position Position { get; set; }
        public string Subtitle { get; set; }
        public bool ShowCallout { get; set; }
        public bool IsCalloutClickable { get; set; }
        public bool IsDraggable { get; set; }
        public bool IsVisible { get; set; } = true;
        public Color DefaultPinColor { get; set; }
    }

    public class TKGenericEventArgs<T> : EventArgs
    {
        public TKGenericEventArgs(T value) => Value = value;

        public T Value { get; }
    }
}
