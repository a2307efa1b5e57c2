/*
 * Shows a popup with an expandable list of syllabus groups and closes it on request. The
 * constructor sets header and item cell templates for the groups and their entries, then binds the
 * caller's collection. The close handler pops the top popup only when the popup stack holds at
 * least one page.
 */
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Velvetec.Models;
using Velvetec.CustomViewCells;
using Velvetec.Helpers;

namespace Velvetec.PopupPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ManageExamPopupPage : PopupPage
    {        
        #region declartation
        /// <summary>
        /// Holds the same collection instance the caller passed in, so the bound list shows the
        /// caller's later additions and removals.
        /// </summary>
        public ObservableCollection<Syllabus> syllabusList;
        Syllabus syllabus = null;
        #endregion

        #region contructor
        public ManageExamPopupPage(ObservableCollection<Syllabus> _SyllabusList)
        {
            InitializeComponent();
            syllabusList = _SyllabusList;
            // Group headers and items use separate cell types, and both templates are set before
            // the items source is bound.
            this.ManageExamExpandableListView.GroupHeaderTemplate = new DataTemplate(typeof(SyllabusGroupHeaderViewCell));
            this.ManageExamExpandableListView.ItemTemplate = new DataTemplate(typeof(SyllabusItemViewCell));
            this.ManageExamExpandableListView.ItemsSource = syllabusList;

        }
        #endregion

        #region button click

        private void btnClose_Tapped(object sender, EventArgs e)
        {
            // The count check keeps the pop from running when no popup is on the stack.
            if (PopupNavigation.PopupStack.Count > 0)
                PopupNavigation.PopAsync();
        }
        #endregion
    }
}
