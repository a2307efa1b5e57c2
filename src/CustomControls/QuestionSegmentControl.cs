using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Velvetec.CustomControls
{
    /// <summary>
    /// The question-number bar of the exam pages: one tab per string in Children, each with its own
    /// text colour (TextColor) and tappable only where IsTabEnabled says so. Tapping an enabled tab
    /// or setting ItemSelected selects it and raises ValueChanged.
    /// </summary>
    public class QuestionSegmentControl : ContentView
    {
        public event EventHandler ValueChanged;

        readonly StackLayout tabs = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
        List<string> children = new List<string>();
        List<bool> isTabEnabled = new List<bool>();
        List<Color> textColor = new List<Color>();
        string itemSelected;

        public QuestionSegmentControl()
        {
            Content = new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = tabs };
        }

        public List<string> Children { get => children; set { children = value ?? new List<string>(); Draw(); } }
        public List<bool> IsTabEnabled { get => isTabEnabled; set { isTabEnabled = value ?? new List<bool>(); Draw(); } }
        public List<Color> TextColor { get => textColor; set { textColor = value ?? new List<Color>(); Draw(); } }

        public string ItemSelected
        {
            get => itemSelected;
            set
            {
                itemSelected = value;
                Draw();
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        void Draw()
        {
            if (itemSelected == null && children.Count > 0)
                itemSelected = children[0];
            tabs.Children.Clear();
            for (int i = 0; i < children.Count; i++)
            {
                var name = children[i];
                var button = new Button
                {
                    Text = name,
                    BackgroundColor = name == itemSelected ? (Color)Application.Current.Resources["theme_primary"] : Color.Transparent,
                    TextColor = name == itemSelected ? Color.White : i < textColor.Count ? textColor[i] : Color.Default,
                    IsEnabled = i >= isTabEnabled.Count || isTabEnabled[i]
                };
                button.Clicked += (s, e) => ItemSelected = name;
                tabs.Children.Add(button);
            }
        }
    }
}
