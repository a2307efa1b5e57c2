using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Velvetec.CustomControls
{
    /// <summary>
    /// A row of tabs, one per string in Children, with a line under the selected one. Tapping a
    /// tab or setting ItemSelected selects it and raises ValueChanged; setting Children keeps the
    /// selection if it is among the new tabs, else selects the first tab and raises ValueChanged.
    /// </summary>
    public class SegmentedBarControl : ContentView
    {
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SegmentedBarControl), Color.Black);
        public static readonly BindableProperty SelectedTextColorProperty = BindableProperty.Create(nameof(SelectedTextColor), typeof(Color), typeof(SegmentedBarControl), Color.Black);
        public static readonly BindableProperty SelectedLineColorProperty = BindableProperty.Create(nameof(SelectedLineColor), typeof(Color), typeof(SegmentedBarControl), Color.Black);
        public static readonly BindableProperty AutoScrollProperty = BindableProperty.Create(nameof(AutoScroll), typeof(bool), typeof(SegmentedBarControl), false);

        public event EventHandler ValueChanged;

        readonly StackLayout tabs = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        readonly ScrollView scroll;
        List<string> children;
        string itemSelected;

        public SegmentedBarControl()
        {
            scroll = new ScrollView { Orientation = ScrollOrientation.Horizontal, HorizontalScrollBarVisibility = ScrollBarVisibility.Never, Content = tabs };
            Content = scroll;
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public Color SelectedTextColor
        {
            get { return (Color)GetValue(SelectedTextColorProperty); }
            set { SetValue(SelectedTextColorProperty, value); }
        }

        public Color SelectedLineColor
        {
            get { return (Color)GetValue(SelectedLineColorProperty); }
            set { SetValue(SelectedLineColorProperty, value); }
        }

        public bool AutoScroll
        {
            get { return (bool)GetValue(AutoScrollProperty); }
            set { SetValue(AutoScrollProperty, value); }
        }

        public new List<string> Children
        {
            get { return children; }
            set
            {
                children = value;
                bool changed = children != null && children.Count > 0 && !children.Contains(itemSelected);
                if (changed)
                    itemSelected = children[0];
                tabs.Children.Clear();
                foreach (var name in children ?? new List<string>())
                {
                    var button = new Button { Text = name, BackgroundColor = Color.Transparent, Padding = new Thickness(15, 0) };
                    button.Clicked += (s, e) => ItemSelected = name;
                    tabs.Children.Add(new StackLayout { Spacing = 0, Children = { button, new BoxView { HeightRequest = 2 } } });
                }
                ShowSelection();
                if (changed)
                    ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string ItemSelected
        {
            get { return itemSelected; }
            set
            {
                itemSelected = value;
                ShowSelection();
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        void ShowSelection()
        {
            foreach (StackLayout tab in tabs.Children)
            {
                var button = (Button)tab.Children[0];
                bool selected = button.Text == itemSelected;
                button.TextColor = selected ? SelectedTextColor : TextColor;
                tab.Children[1].BackgroundColor = selected ? SelectedLineColor : Color.Transparent;
                if (selected && AutoScroll)
                    scroll.ScrollToAsync(tab, ScrollToPosition.MakeVisible, false);
            }
        }
    }
}
