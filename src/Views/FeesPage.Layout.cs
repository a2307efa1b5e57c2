/*
 * Builds the fees page's view tree in code. The tree has a two-column Paid/Unpaid tab grid, a list
 * of history cells, a hidden no-records container and a rounded Fee Structure button, and each tap
 * is wired to a page handler. InitializeComponent first asks the resource and XAML file providers
 * for markup, and if either returns some it loads that instead. Otherwise it registers named
 * elements in one shared name scope and resolves keyed styles and colours through
 * CreateServiceProvider.
 */
using Xamarin.Forms.Xaml;
namespace Velvetec.Views
{
	[global::Xamarin.Forms.Xaml.XamlFilePathAttribute("D:\\a\\1\\s\\Velvetec\\Velvetec\\Velvetec\\Views\\FeesPage.xaml")]
	public partial class FeesPage : global::Xamarin.Forms.ContentPage
	{
		/// <summary>
		/// Fields such as PaidUnpaidListview and noRecordsContainer receive their elements only
		/// partway through this method.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
		private void InitializeComponent()
		{
			if (global::Xamarin.Forms.Internals.ResourceLoader.ResourceProvider != null && global::Xamarin.Forms.Internals.ResourceLoader.ResourceProvider(typeof(FeesPage).Assembly.GetName(), "Velvetec.Droid.Views.FeesPage.xaml") != null)
			{
				__InitComponentRuntime();
				return;
			}
			if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider(GetType()) != null)
			{
				__InitComponentRuntime();
				return;
			}
			string resourceID = Helpers.Constants.fees;
			global::Xamarin.Forms.Xaml.StaticResourceExtension __b_color_f3f7f9 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
			global::Xamarin.Forms.RowDefinition rd = new global::Xamarin.Forms.RowDefinition();
			global::Xamarin.Forms.ColumnDefinition cd0 = new global::Xamarin.Forms.ColumnDefinition();
			global::Xamarin.Forms.ColumnDefinition cd1 = new global::Xamarin.Forms.ColumnDefinition();
			global::Xamarin.Forms.TapGestureRecognizer tbg_paid_container = new global::Xamarin.Forms.TapGestureRecognizer();
			global::Xamarin.Forms.Xaml.StaticResourceExtension __b_montserrat_regular_13_14 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
			global::Xamarin.Forms.Xaml.StaticResourceExtension __b_theme_primary = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
			global::Xamarin.Forms.Label label_paid = new global::Xamarin.Forms.Label();
			global::Xamarin.Forms.Xaml.StaticResourceExtension __b_theme_primary1 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
			global::Xamarin.Forms.BoxView line_paid_selection = new global::Xamarin.Forms.BoxView();
			global::Xamarin.Forms.StackLayout paid_selection_stack = new global::Xamarin.Forms.StackLayout();
			global::Xamarin.Forms.StackLayout paid_content_inner_stack = new global::Xamarin.Forms.StackLayout();
			global::Xamarin.Forms.StackLayout paid_content_stack = new global::Xamarin.Forms.StackLayout();
			global::Xamarin.Forms.TapGestureRecognizer tbg_unpaid_container = new global::Xamarin.Forms.TapGestureRecognizer();
			global::Xamarin.Forms.Xaml.StaticResourceExtension __b_color_bbcedc = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
			global::Xamarin.Forms.BoxView line_middle = new global::Xamarin.Forms.BoxView();
			global::Xamarin.Forms.Xaml.StaticResourceExtension __b_montserrat_regular_13_141 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
			global::Xamarin.Forms.Xaml.StaticResourceExtension __b_color_1f2327 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
			global::Xamarin.Forms.Label lbl_unpaid = new global::Xamarin.Forms.Label();
			global::Xamarin.Forms.BoxView line_unpaid = new global::Xamarin.Forms.BoxView();
			global::Xamarin.Forms.StackLayout unpaid_selection_stack = new global::Xamarin.Forms.StackLayout();
			global::Xamarin.Forms.StackLayout unpaid_content_inner_stack = new global::Xamarin.Forms.StackLayout();
			global::Xamarin.Forms.StackLayout unpaid_content_stack = new global::Xamarin.Forms.StackLayout();
			global::Xamarin.Forms.Grid middle_grid = new global::Xamarin.Forms.Grid();
			global::Velvetec.CustomControls.CustomStackLayout bottomLayout = new global::Velvetec.CustomControls.CustomStackLayout();
			global::Xamarin.Forms.DataTemplate __ListviewPaid_ItemTemplate1 = new global::Xamarin.Forms.DataTemplate();
			global::Xamarin.Forms.ListView PaidUnpaidListview = new global::Xamarin.Forms.ListView();
			global::Velvetec.Views.NoDataFoundPage no_data_found_page = new global::Velvetec.Views.NoDataFoundPage();
			global::Xamarin.Forms.StackLayout noRecordsContainer = new global::Xamarin.Forms.StackLayout();
			global::Xamarin.Forms.Xaml.StaticResourceExtension __b_theme_primary2 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
			global::Xamarin.Forms.TapGestureRecognizer tbg_frame_fees_structure = new global::Xamarin.Forms.TapGestureRecognizer();
			global::Xamarin.Forms.Xaml.StaticResourceExtension __b_montserrat_regular_13_142 = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
			global::Xamarin.Forms.Label label_fees_structure = new global::Xamarin.Forms.Label();
			global::Xamarin.Forms.StackLayout label_fees_structure_inner_stack = new global::Xamarin.Forms.StackLayout();
			global::Xamarin.Forms.Frame frame_fees_structure = new global::Xamarin.Forms.Frame();
			global::Xamarin.Forms.StackLayout fees_structure_content_frame_stack = new global::Xamarin.Forms.StackLayout();
			global::Xamarin.Forms.StackLayout scroll_content_stack = new global::Xamarin.Forms.StackLayout();
			FeesPage __root;
			global::Xamarin.Forms.Internals.INameScope scroll_content = new global::Xamarin.Forms.Internals.NameScope();
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(__root = this,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(scroll_content_stack,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(bottomLayout,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(middle_grid,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(rd,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(cd0,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(cd1,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(paid_content_inner_stack,scroll_content);
			scroll_content.RegisterName("paid_container", paid_content_inner_stack);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(tbg_paid_container,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(paid_selection_stack,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(paid_content_stack,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(label_paid,scroll_content);
			scroll_content.RegisterName ("lblPaid_selection", label_paid);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(line_paid_selection,scroll_content);
			scroll_content.RegisterName ("line_paid_selection", line_paid_selection);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(unpaid_content_inner_stack,scroll_content);
			scroll_content.RegisterName("unpaid_container", unpaid_content_inner_stack);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(tbg_unpaid_container,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(line_middle,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(unpaid_content_stack,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(unpaid_selection_stack,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(lbl_unpaid,scroll_content);
			scroll_content.RegisterName ("lbl_unpaid", lbl_unpaid);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(line_unpaid,scroll_content);
			scroll_content.RegisterName ("line_unpaid", line_unpaid);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(PaidUnpaidListview,scroll_content);
			scroll_content.RegisterName ("PaidUnpaidListview", PaidUnpaidListview);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(noRecordsContainer,scroll_content);
			scroll_content.RegisterName ("noRecordsContainer", noRecordsContainer);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(no_data_found_page,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(fees_structure_content_frame_stack,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(frame_fees_structure,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(tbg_frame_fees_structure,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(label_fees_structure_inner_stack,scroll_content);
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(label_fees_structure,scroll_content);

			paid_container = paid_content_inner_stack;
			lblPaid_selection = label_paid;
			this.line_paid_selection = line_paid_selection;
			unpaid_container = unpaid_content_inner_stack;
			this.lbl_unpaid = lbl_unpaid;
			this.line_unpaid = line_unpaid;
			this.PaidUnpaidListview = PaidUnpaidListview;
			this.noRecordsContainer = noRecordsContainer;
			__root.SetValue(global::Xamarin.Forms.Page.TitleProperty, resourceID);
			__b_color_f3f7f9.Key = "color_f3f7f9";
			var __b_color_f3f7f9_Value = CreateServiceProvider(new object[]{ __root, }, global::Xamarin.Forms.VisualElement.BackgroundColorProperty, scroll_content, 10, 14);
			__root.BackgroundColor = (global::Xamarin.Forms.Color)__b_color_f3f7f9.ProvideValue(__b_color_f3f7f9_Value);
			scroll_content_stack.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			scroll_content_stack.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			scroll_content_stack.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Vertical);
			bottomLayout.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			bottomLayout.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
			bottomLayout.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(1, 1, 1, 1));
			bottomLayout.SetValue(global::Xamarin.Forms.Element.ClassIdProperty, "TakeAttendanceBottomLayout");
			middle_grid.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			middle_grid.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Start);
			middle_grid.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.White);
			middle_grid.SetValue(global::Xamarin.Forms.Grid.RowSpacingProperty, 0.0);
			middle_grid.SetValue(global::Xamarin.Forms.Grid.ColumnSpacingProperty, 0.0);
			rd.SetValue(global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("auto"));
			middle_grid.RowDefinitions.Add(rd);
			cd0.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("1*"));
			middle_grid.ColumnDefinitions.Add(cd0);
			cd1.SetValue(global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("1*"));
			middle_grid.ColumnDefinitions.Add(cd1);
			paid_content_inner_stack.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
			paid_content_inner_stack.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
			paid_content_inner_stack.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			paid_content_inner_stack.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			paid_content_inner_stack.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Horizontal);
			tbg_paid_container.Tapped += 
paid_container_Tapped;
			paid_content_inner_stack.GestureRecognizers.Add(tbg_paid_container);
			paid_selection_stack.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
			paid_selection_stack.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			paid_content_stack.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
			paid_content_stack.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			paid_content_stack.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Vertical);
			paid_content_stack.SetValue(global::Xamarin.Forms.StackLayout.SpacingProperty, 0.0);
			label_paid.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
			label_paid.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			label_paid.SetValue(global::Xamarin.Forms.Label.TextProperty, "Paid");
			label_paid.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Center);
			label_paid.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 12, 0, 12));
			__b_montserrat_regular_13_14.Key = "montserrat_regular_13_14";
			var __b_montserrat_regular_13_14_Value = CreateServiceProvider(new object[]{ label_paid, paid_content_stack, paid_selection_stack, paid_content_inner_stack, middle_grid, bottomLayout, scroll_content_stack, __root, }, global::Xamarin.Forms.VisualElement.StyleProperty, scroll_content, 49, 40);
			label_paid.Style = (global::Xamarin.Forms.Style)__b_montserrat_regular_13_14.ProvideValue(__b_montserrat_regular_13_14_Value);
			__b_theme_primary.Key = "theme_primary";
			var __b_theme_primary_Value = CreateServiceProvider(new object[]{ label_paid, paid_content_stack, paid_selection_stack, paid_content_inner_stack, middle_grid, bottomLayout, scroll_content_stack, __root, }, global::Xamarin.Forms.Label.TextColorProperty, scroll_content, 50, 40);
			label_paid.TextColor = (global::Xamarin.Forms.Color)__b_theme_primary.ProvideValue(__b_theme_primary_Value);
			paid_content_stack.Children.Add(label_paid);
			line_paid_selection.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 1.0);
			line_paid_selection.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 1.0);
			__b_theme_primary1.Key = "theme_primary";
			var __b_theme_primary1_Value = CreateServiceProvider(new object[]{ line_paid_selection, paid_content_stack, paid_selection_stack, paid_content_inner_stack, middle_grid, bottomLayout, scroll_content_stack, __root, }, global::Xamarin.Forms.VisualElement.BackgroundColorProperty, scroll_content, 51, 106);
			line_paid_selection.BackgroundColor = (global::Xamarin.Forms.Color)__b_theme_primary1.ProvideValue(__b_theme_primary1_Value);
			paid_content_stack.Children.Add(line_paid_selection);
			paid_selection_stack.Children.Add(paid_content_stack);
			paid_content_inner_stack.Children.Add(paid_selection_stack);
			middle_grid.Children.Add(paid_content_inner_stack);
			unpaid_content_inner_stack.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
			unpaid_content_inner_stack.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
			unpaid_content_inner_stack.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			unpaid_content_inner_stack.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			unpaid_content_inner_stack.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Horizontal);
			tbg_unpaid_container.Tapped += 
unpaid_container_Tapped;
			unpaid_content_inner_stack.GestureRecognizers.Add(tbg_unpaid_container);
			line_middle.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 1.0);
			line_middle.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 1.0);
			line_middle.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 8, 0, 8));
			__b_color_bbcedc.Key = "color_bbcedc";
			var __b_color_bbcedc_Value = CreateServiceProvider(new object[]{ line_middle, unpaid_content_inner_stack, middle_grid, bottomLayout, scroll_content_stack, __root, }, global::Xamarin.Forms.VisualElement.BackgroundColorProperty, scroll_content, 62, 86);
			line_middle.BackgroundColor = (global::Xamarin.Forms.Color)__b_color_bbcedc.ProvideValue(__b_color_bbcedc_Value);
			unpaid_content_inner_stack.Children.Add(line_middle);
			unpaid_selection_stack.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
			unpaid_selection_stack.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			unpaid_content_stack.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
			unpaid_content_stack.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			unpaid_content_stack.SetValue(global::Xamarin.Forms.StackLayout.SpacingProperty, 0.0);
			unpaid_content_stack.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Vertical);
			lbl_unpaid.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
			lbl_unpaid.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
			lbl_unpaid.SetValue(global::Xamarin.Forms.Label.TextProperty, "Unpaid");
			lbl_unpaid.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Center);
			lbl_unpaid.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 12, 0, 12));
			__b_montserrat_regular_13_141.Key = "montserrat_regular_13_14";
			var __b_montserrat_regular_13_141_Value = CreateServiceProvider(new object[]{ lbl_unpaid, unpaid_content_stack, unpaid_selection_stack, unpaid_content_inner_stack, middle_grid, bottomLayout, scroll_content_stack, __root, }, global::Xamarin.Forms.VisualElement.StyleProperty, scroll_content, 71, 40);
			lbl_unpaid.Style = (global::Xamarin.Forms.Style)__b_montserrat_regular_13_141.ProvideValue(__b_montserrat_regular_13_141_Value);
			__b_color_1f2327.Key = "color_1f2327";
			var __b_color_1f2327_Value = CreateServiceProvider(new object[]{ lbl_unpaid, unpaid_content_stack, unpaid_selection_stack, unpaid_content_inner_stack, middle_grid, bottomLayout, scroll_content_stack, __root, }, global::Xamarin.Forms.Label.TextColorProperty, scroll_content, 72, 40);
			lbl_unpaid.TextColor = (global::Xamarin.Forms.Color)__b_color_1f2327.ProvideValue(__b_color_1f2327_Value);
			unpaid_content_stack.Children.Add(lbl_unpaid);
			line_unpaid.SetValue(global::Xamarin.Forms.VisualElement.HeightRequestProperty, 1.0);
			line_unpaid.SetValue(global::Xamarin.Forms.VisualElement.WidthRequestProperty, 1.0);
			unpaid_content_stack.Children.Add(line_unpaid);
			unpaid_selection_stack.Children.Add(unpaid_content_stack);
			unpaid_content_inner_stack.Children.Add(unpaid_selection_stack);
			middle_grid.Children.Add(unpaid_content_inner_stack);
			bottomLayout.Children.Add(middle_grid);
			scroll_content_stack.Children.Add(bottomLayout);
			PaidUnpaidListview.SetValue(global::Xamarin.Forms.ListView.SeparatorVisibilityProperty, global::Xamarin.Forms.SeparatorVisibility.None);
			PaidUnpaidListview.SetValue(global::Xamarin.Forms.ListView.SeparatorColorProperty, global::Xamarin.Forms.Color.Transparent);
			PaidUnpaidListview.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
			PaidUnpaidListview.SetValue(global::Xamarin.Forms.ListView.HasUnevenRowsProperty, true);
			PaidUnpaidListview.ItemTapped += 
ListviewPaid_ItemTapped;
			PaidUnpaidListview.ItemSelected += 
ListviewPaid_ItemSelected;
			global::Xamarin.Forms.DataTemplate __ListviewPaid_ItemTemplate1_BindingContext = __ListviewPaid_ItemTemplate1;
			global::Xamarin.Forms.DataTemplate __ListviewPaid_ItemTemplate1_Scope0 = __ListviewPaid_ItemTemplate1;
			object[] __ListviewPaid_ItemTemplate1_parentValues = new object[]{ __ListviewPaid_ItemTemplate1_BindingContext, PaidUnpaidListview, scroll_content_stack, __root, };
			((global::Xamarin.Forms.Internals.IDataTemplate)__ListviewPaid_ItemTemplate1).LoadTemplate = 
() => {
global::Xamarin.Forms.Xaml.StaticResourceExtension xamlext = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
xamlext.Key = "theme_primary";
var service_provider = CreateServiceProvider(__ListviewPaid_ItemTemplate1_parentValues, global::Xamarin.Forms.VisualElement.BackgroundColorProperty, scroll_content, 403, 24);
var valueProvider = xamlext.ProvideValue(service_provider);
var __ListviewPaid_ItemTemplate1_content = new global::Velvetec.Views.HistoryItemCell() {};
__ListviewPaid_ItemTemplate1_Scope0.SetValue(global::Velvetec.CustomControls.CustomContentView.BackgroundColorProperty, (global::Xamarin.Forms.Color)valueProvider);
return __ListviewPaid_ItemTemplate1_content;
};
PaidUnpaidListview.ItemTemplate = __ListviewPaid_ItemTemplate1;
scroll_content_stack.Children.Add(PaidUnpaidListview);
noRecordsContainer.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
noRecordsContainer.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
noRecordsContainer.SetValue(global::Xamarin.Forms.VisualElement.IsVisibleProperty, false);
noRecordsContainer.SetValue(global::Xamarin.Forms.StackLayout.SpacingProperty, 0.0);
noRecordsContainer.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0));
noRecordsContainer.Children.Add(no_data_found_page);
scroll_content_stack.Children.Add(noRecordsContainer);
fees_structure_content_frame_stack.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Horizontal);
fees_structure_content_frame_stack.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
fees_structure_content_frame_stack.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.End);
fees_structure_content_frame_stack.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(10, 0, 10, 15));
fees_structure_content_frame_stack.SetValue(global::Xamarin.Forms.StackLayout.SpacingProperty, 0.0);
fees_structure_content_frame_stack.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0));
fees_structure_content_frame_stack.SetValue(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.Transparent);
frame_fees_structure.SetValue(global::Xamarin.Forms.Frame.HasShadowProperty, false);
frame_fees_structure.SetValue(global::Xamarin.Forms.Frame.CornerRadiusProperty, 22f);
frame_fees_structure.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.FillAndExpand);
frame_fees_structure.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
frame_fees_structure.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0, 10, 0, 10));
frame_fees_structure.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 5, 0, 0));
__b_theme_primary2.Key = "theme_primary";
var __b_theme_primary2_Value = CreateServiceProvider(new object[]{ frame_fees_structure, fees_structure_content_frame_stack, scroll_content_stack, __root, }, global::Xamarin.Forms.VisualElement.BackgroundColorProperty, scroll_content, 403, 24);
frame_fees_structure.BackgroundColor = (global::Xamarin.Forms.Color)__b_theme_primary2.ProvideValue(__b_theme_primary2_Value);
tbg_frame_fees_structure.Tapped += 
FeeStructure_Tapped;
frame_fees_structure.GestureRecognizers.Add(tbg_frame_fees_structure);
label_fees_structure_inner_stack.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
label_fees_structure_inner_stack.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
label_fees_structure_inner_stack.SetValue(global::Xamarin.Forms.StackLayout.OrientationProperty, global::Xamarin.Forms.StackOrientation.Horizontal);
label_fees_structure_inner_stack.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0));
label_fees_structure_inner_stack.SetValue(global::Xamarin.Forms.StackLayout.SpacingProperty, 0.0);
label_fees_structure_inner_stack.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0));
label_fees_structure.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(0, 0, 0, 0));
label_fees_structure.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
label_fees_structure.SetValue(global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.CenterAndExpand);
label_fees_structure.SetValue(global::Xamarin.Forms.Label.HorizontalTextAlignmentProperty, global::Xamarin.Forms.TextAlignment.Center);
label_fees_structure.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.White);
label_fees_structure.SetValue(global::Xamarin.Forms.Label.TextProperty, "Fee Structure");
__b_montserrat_regular_13_142.Key = "montserrat_regular_13_14";
var __b_montserrat_regular_13_142_Value = CreateServiceProvider(new object[]{ label_fees_structure, label_fees_structure_inner_stack, frame_fees_structure, fees_structure_content_frame_stack, scroll_content_stack, __root, }, global::Xamarin.Forms.VisualElement.StyleProperty, scroll_content, 414, 32);
label_fees_structure.Style = (global::Xamarin.Forms.Style)__b_montserrat_regular_13_142.ProvideValue(__b_montserrat_regular_13_142_Value);
label_fees_structure_inner_stack.Children.Add(label_fees_structure);
frame_fees_structure.Content = label_fees_structure_inner_stack;
fees_structure_content_frame_stack.Children.Add(frame_fees_structure);
scroll_content_stack.Children.Add(fees_structure_content_frame_stack);
__root.Content = scroll_content_stack;
		}

		/// <summary>
		/// Fills the page from XAML markup tied to FeesPage, replacing the manual build.
		/// </summary>
		private void __InitComponentRuntime()
		{
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(FeesPage));
		}

		/// <summary>
		/// Each StaticResourceExtension uses this provider to walk parentValues when looking up its
		/// key, and resolves names in the shared scope.
		/// </summary>
		private static global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider CreateServiceProvider(object[] parentValues, object targetProperty, global::Xamarin.Forms.Internals.INameScope nameScope, int lineNumber, int linePosition)
		{
			var serviceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
			serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(parentValues, targetProperty));
			serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.Internals.NameScopeProvider).GetInterface("INameScopeProvider"), new global::Xamarin.Forms.Xaml.Internals.NameScopeProvider { NameScope = nameScope });
			var namespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
			namespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
			namespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
			namespaceResolver.Add("helper", "clr-namespace:Velvetec.Helpers");
			namespaceResolver.Add("control", "clr-namespace:Velvetec.CustomControls");
			namespaceResolver.Add("reference", "clr-namespace:Velvetec.Views");
			namespaceResolver.Add("cache", "clr-namespace:FFImageLoading.Forms;assembly=FFImageLoading.Forms");
			namespaceResolver.Add("skiaRate", "clr-namespace:SkiaRate;assembly=SkiaRate.Forms");
			serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(namespaceResolver, typeof(FeesPage).Assembly));
			// Carries the caller's source position so resource lookup errors can report where they
			// occurred.
			serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(lineNumber, linePosition)));
			return serviceProvider;
		}
	}
}
