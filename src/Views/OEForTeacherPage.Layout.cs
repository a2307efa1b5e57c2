/*
 * Builds the teacher online-exam page: a two-column standard/subject filter bar, the exam list,
 * and hidden refresh, performance-report and no-records sections. When a XAML resource or file
 * provider returns content, the page is loaded from it; otherwise InitializeComponent builds the
 * same views in code. Both paths set the same nine view fields.
 */
#pragma warning disable 1591

namespace Velvetec.Views {
    using Velvetec.CustomControls;
    using Velvetec.Helpers;
    using FFImageLoading.Forms;
    using SkiaRate;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Xamarin.Forms.Xaml.Internals;
    
    
    public partial class OEForTeacherPage : global::Xamarin.Forms.ContentPage {
        
        private Xamarin.Forms.StackLayout DownloadsFilterContainer;
        
        private Velvetec.CustomControls.CustomStackLayout SelectStandardContainer;
        
        private Xamarin.Forms.Label lblStandardFilter;
        
        private Velvetec.CustomControls.CustomStackLayout SelectSubjectContainer;
        
        private Xamarin.Forms.Label lblSubjectFilter;
        
        private Xamarin.Forms.ListView OETeacherListview;
        
        private Xamarin.Forms.StackLayout BottomLayout;
        
        private Xamarin.Forms.Label lblAttendantExam;
        
        private Xamarin.Forms.StackLayout noRecordsContainer;
        
        /// <summary>
        /// The resource provider is tried before the file provider; a non-null result from either
        /// loads XAML and returns early, so the coded layout below runs only when both yield
        /// nothing.
        /// </summary>
        private void InitializeComponent() {
            if ((global::Xamarin.Forms.Internals.ResourceLoader.ResourceProvider != null)) {
                if ((global::Xamarin.Forms.Internals.ResourceLoader.ResourceProvider(typeof(OEForTeacherPage).Assembly.GetName(), "Velvetec.Droid.Views.OEForTeacherPage.xaml") != null)) {
                    __InitComponentRuntime();
                    return;
                }
            }
            if ((global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null)) {
                if ((Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(this.GetType()) != null)) {
                    __InitComponentRuntime();
                    return;
                }
            }

            Title = Constants.OnlineExam;
            BackgroundColor = (Color)Application.Current.Resources["color_f3f7f9"];

            var createExamItem = new ToolbarItem {
                Icon = "ic_add_homework.png",
                Name = "Create Examination"
            };
            createExamItem.Clicked += Plus_Clicked;
            ToolbarItems.Add(createExamItem);

            var rootLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Vertical
            };

            DownloadsFilterContainer = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 51d,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = (Color)Application.Current.Resources["color_dee1e2"]
            };

            var filterGrid = new Grid {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                ColumnSpacing = 4d,
                RowSpacing = 0d,
                Margin = new Thickness(16d, 5d, 16d, 5d)
            };
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
            filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1d, GridUnitType.Star) });
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(39d) });

            double dropdownSize = Device.RuntimePlatform == Device.Android ? 15d : Device.RuntimePlatform == Device.iOS ? 13d : 0d;

            SelectStandardContainer = new CustomStackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
                ClassId = "AttendanceChildLayout"
            };
            Grid.SetColumn(SelectStandardContainer, 0);
            Grid.SetRow(SelectStandardContainer, 0);
            var standardTap = new TapGestureRecognizer();
            standardTap.Tapped += StandardFilter_Tapped;
            SelectStandardContainer.GestureRecognizers.Add(standardTap);

            lblStandardFilter = new Label {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "Select Standard",
                Margin = new Thickness(16d, 0d, 0d, 0d),
                Style = (Style)Application.Current.Resources["montserrat_regular_13_14"],
                TextColor = (Color)Application.Current.Resources["color_1f2327"]
            };
            SelectStandardContainer.Children.Add(lblStandardFilter);
            SelectStandardContainer.Children.Add(new CachedImage {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "ic_dropdown_grey.png",
                Margin = new Thickness(0d, 0d, 12d, 0d),
                HeightRequest = dropdownSize,
                WidthRequest = dropdownSize
            });
            filterGrid.Children.Add(SelectStandardContainer);

            SelectSubjectContainer = new CustomStackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                Orientation = StackOrientation.Horizontal,
                ClassId = "AttendanceChildLayout"
            };
            Grid.SetColumn(SelectSubjectContainer, 1);
            Grid.SetRow(SelectSubjectContainer, 0);
            var subjectTap = new TapGestureRecognizer();
            subjectTap.Tapped += SubjectFilter_Tapped;
            SelectSubjectContainer.GestureRecognizers.Add(subjectTap);

            lblSubjectFilter = new Label {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(16d, 0d, 0d, 0d),
                Text = "Select Subject",
                Style = (Style)Application.Current.Resources["montserrat_regular_13_14"],
                TextColor = (Color)Application.Current.Resources["color_1f2327"]
            };
            SelectSubjectContainer.Children.Add(lblSubjectFilter);
            SelectSubjectContainer.Children.Add(new CachedImage {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Source = "ic_dropdown_grey.png",
                Margin = new Thickness(0d, 0d, 12d, 0d),
                HeightRequest = dropdownSize,
                WidthRequest = dropdownSize
            });
            filterGrid.Children.Add(SelectSubjectContainer);

            DownloadsFilterContainer.Children.Add(filterGrid);
            rootLayout.Children.Add(DownloadsFilterContainer);

            OETeacherListview = new ListView {
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                SeparatorColor = Color.Transparent,
                BackgroundColor = Color.Transparent
            };
            OETeacherListview.ItemSelected += ExamsListview_ItemSelected;
            OETeacherListview.ItemTapped += ExamsListview_ItemTapped;
            var examTemplateLoader = new ExamListItemTemplate { root = this };
            var examTemplate = new DataTemplate(examTemplateLoader.LoadDataTemplate);
            examTemplateLoader.parentValues = new object[] { examTemplate, OETeacherListview, rootLayout, this };
            OETeacherListview.ItemTemplate = examTemplate;
            rootLayout.Children.Add(OETeacherListview);

            var refreshListLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = (Color)Application.Current.Resources["theme_primary"],
                Orientation = StackOrientation.Horizontal,
                IsVisible = false,
                Padding = new Thickness(15d, 15d, 15d, 15d)
            };
            var refreshTap = new TapGestureRecognizer();
            refreshTap.Tapped += RefreshList_Tapped;
            refreshListLayout.GestureRecognizers.Add(refreshTap);
            refreshListLayout.Children.Add(new Label {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Text = "Refresh List",
                Style = (Style)Application.Current.Resources["montserrat_regular_14_15"],
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White
            });
            rootLayout.Children.Add(refreshListLayout);

            BottomLayout = new StackLayout {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = (Color)Application.Current.Resources["color_33b56a"],
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(9d, 9d, 9d, 9d),
                IsVisible = false
            };
            var reportTap = new TapGestureRecognizer();
            reportTap.Tapped += performanceReport_Tapped;
            BottomLayout.GestureRecognizers.Add(reportTap);

            lblAttendantExam = new Label {
                Text = "PERFORMANCE REPORT",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)Application.Current.Resources["montserrat_regular_13_14"],
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White
            };
            BottomLayout.Children.Add(lblAttendantExam);
            rootLayout.Children.Add(BottomLayout);

            noRecordsContainer = new StackLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsVisible = false,
                Spacing = 0d,
                Margin = new Thickness(0d)
            };
            noRecordsContainer.Children.Add(new NoDataFoundPage());
            rootLayout.Children.Add(noRecordsContainer);

            Content = rootLayout;
        }

        /// <summary>Loads the page from the XAML a resource or file provider hands over, then finds its named views.</summary>
        private void __InitComponentRuntime() {
            // Loading must precede the lookups, since FindByName resolves names the loaded XAML
            // registered; a name missing from it leaves its field null.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(OEForTeacherPage));
            DownloadsFilterContainer = this.FindByName<StackLayout>("DownloadsFilterContainer");
            SelectStandardContainer = this.FindByName<CustomStackLayout>("SelectStandardContainer");
            lblStandardFilter = this.FindByName<Label>("lblStandardFilter");
            SelectSubjectContainer = this.FindByName<CustomStackLayout>("SelectSubjectContainer");
            lblSubjectFilter = this.FindByName<Label>("lblSubjectFilter");
            OETeacherListview = this.FindByName<ListView>("OETeacherListview");
            BottomLayout = this.FindByName<StackLayout>("BottomLayout");
            lblAttendantExam = this.FindByName<Label>("lblAttendantExam");
            noRecordsContainer = this.FindByName<StackLayout>("noRecordsContainer");
        }
    }
}

#pragma warning restore 1591
