/*
 * Builds by hand the element tree for one entry of the page's exam-list data template. The tree is
 * an outer vertical stack holding a list container (the exam list above a percentage footer) and a
 * separate no-records container. All elements share one name scope, so the four registered names
 * resolve from any of them. Which container shows is decided by bound flags on the binding
 * context. Row selection and taps are routed to handlers on the root page. Each list row is built
 * by an ExamItemTemplate whose ancestor chain extends this template's own.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExamListForStudentPage : ContentPage
    {
        private sealed partial class ExamListTemplate
        {
            /// <summary>
            /// Each call creates a fresh set of elements and returns the outer stack.
            /// `parentValues` and `root` must already be set, because this method reads both.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var pageLayout = new StackLayout();
                var listContainer = new StackLayout();
                var examsListView = new ListView();
                var percentageLayout = new StackLayout();
                var totalPercentageLabel = new Label();
                var valueLabel = new Label();
                var noRecordsContainer = new StackLayout();
                var noDataFoundView = new NoDataFoundPage();

                // One shared scope lets a name registered below resolve from any element in this
                // tree, not only from the element it names.
                var nameScope = new NameScope();
                foreach (BindableObject element in new BindableObject[]
                {
                    pageLayout, listContainer, examsListView, percentageLayout,
                    totalPercentageLabel, valueLabel, noRecordsContainer, noDataFoundView
                })
                {
                    NameScope.SetNameScope(element, nameScope);
                }
                ((INameScope)nameScope).RegisterName("ExamsForStudentsListview", examsListView);
                ((INameScope)nameScope).RegisterName("lblTotalPercentage", totalPercentageLabel);
                ((INameScope)nameScope).RegisterName("lblvalue", valueLabel);
                ((INameScope)nameScope).RegisterName("noRecordsContainer", noRecordsContainer);

                pageLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                pageLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                pageLayout.Orientation = StackOrientation.Vertical;

                listContainer.HorizontalOptions = LayoutOptions.FillAndExpand;
                listContainer.VerticalOptions = LayoutOptions.FillAndExpand;
                // The list area and the no-records area each bind their visibility to a separate
                // flag, so the binding context decides which one shows.
                listContainer.SetBinding(VisualElement.IsVisibleProperty, "IsListviewContainerVisible");
                listContainer.Orientation = StackOrientation.Vertical;

                examsListView.HasUnevenRows = true;
                examsListView.SeparatorVisibility = SeparatorVisibility.None;
                examsListView.SeparatorColor = Color.Transparent;
                examsListView.BackgroundColor = Color.Transparent;
                examsListView.SetBinding(ListView.ItemsSourceProperty, "subjects");
                // Both handlers are taken from `root`, so selection and taps on any row reach the
                // owning page.
                examsListView.ItemSelected += root.ExamsForStudentsListview_ItemSelected;
                examsListView.ItemTapped += root.ExamsForStudentsListview_ItemTapped;

                var examItemTemplate = new ExamItemTemplate();
                // Prepends the four nearest ancestors to the existing chain. For example, with 3
                // entries in `parentValues`, this creates 7 slots: 0 holds the item template, 1
                // the list view, 2 the list container and 3 the page layout, and slots 4–6 receive
                // the copied entries.
                var itemParentValues = new object[parentValues.Length + 4];
                Array.Copy(parentValues, 0, itemParentValues, 4, parentValues.Length);
                // Passing the method rather than a built tree lets the list create a new row tree
                // for each item.
                var itemTemplate = new DataTemplate(examItemTemplate.LoadDataTemplate);
                itemParentValues[0] = itemTemplate;
                itemParentValues[1] = examsListView;
                itemParentValues[2] = listContainer;
                itemParentValues[3] = pageLayout;
                // Assigned before the template is attached to the list, so rows built later see
                // the full ancestor chain.
                examItemTemplate.parentValues = itemParentValues;
                examItemTemplate.root = root;
                examsListView.ItemTemplate = itemTemplate;
                listContainer.Children.Add(examsListView);

                percentageLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
                percentageLayout.VerticalOptions = LayoutOptions.End;
                percentageLayout.HeightRequest = 45d;
                percentageLayout.Padding = new Thickness(16d, 0d, 16d, 0d);
                percentageLayout.Orientation = StackOrientation.Horizontal;
                percentageLayout.SetBinding(VisualElement.IsVisibleProperty, "IsShowPercentageLayout");
                // The cast needs the resource found under this key to be a Color. A resource of
                // another type causes an InvalidCastException.
                percentageLayout.BackgroundColor = (Color)FindResource("color_33b56a");

                totalPercentageLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                totalPercentageLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                totalPercentageLabel.Style = (Style)FindResource("montserrat_regular_12_13");
                totalPercentageLabel.TextColor = Color.White;
                totalPercentageLabel.Text = "Total Percentage";
                percentageLayout.Children.Add(totalPercentageLabel);

                valueLabel.HorizontalOptions = LayoutOptions.End;
                valueLabel.VerticalOptions = LayoutOptions.CenterAndExpand;
                valueLabel.Style = (Style)FindResource("montserrat_regular_15_16");
                valueLabel.TextColor = Color.White;
                valueLabel.SetBinding(Label.TextProperty, "percent");
                percentageLayout.Children.Add(valueLabel);

                // Adding the footer after the list places it below the rows inside the same
                // container.
                listContainer.Children.Add(percentageLayout);
                pageLayout.Children.Add(listContainer);

                noRecordsContainer.VerticalOptions = LayoutOptions.FillAndExpand;
                noRecordsContainer.HorizontalOptions = LayoutOptions.FillAndExpand;
                noRecordsContainer.SetBinding(VisualElement.IsVisibleProperty, "IsNoDataFound");
                noRecordsContainer.Spacing = 0d;
                noRecordsContainer.Margin = new Thickness(0d);
                noRecordsContainer.Children.Add(noDataFoundView);
                // The no-records view is a sibling of the list container, so hiding the list does
                // not hide it.
                pageLayout.Children.Add(noRecordsContainer);

                return pageLayout;
            }

            /// <summary>
            /// Walks `parentValues` in array order, nearest ancestor first, and returns the first
            /// match found in a VisualElement's resources. Entries that are not VisualElements,
            /// such as a DataTemplate, are skipped. If no ancestor has the key, the lookup falls
            /// back to the application-wide dictionary.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (object parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                    {
                        return value;
                    }
                }
                return Application.Current.Resources[key];
            }

            internal sealed partial class ExamItemTemplate
            {
                /// <summary>
                /// Ancestor chain, nearest first, that the row template searches for resources.
                /// </summary>
                internal object[] parentValues;
                internal ExamListForStudentPage root;
            }
        }
    }
}
