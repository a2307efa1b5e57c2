/*
 * Builds the blueprint list each time the page appears. It first loads all packages into an
 * id-to-name map, then loads the blueprints and keeps only those whose every comma-separated
 * package id is in that map, labelling each one with its title and joined package names. A loading
 * popup stays up during the load, and either the list or the empty-state view is shown depending
 * on the result. Tapping a row or the add button opens PECreateBlueprintPage, with the tapped
 * blueprint or in create mode.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Velvetec.Helpers;
using Velvetec.DBModels;
using Velvetec.PopupPages;
using Rg.Plugins.Popup.Services;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PEBlueprintListPage : ContentPage
    {
        List<blueprint_master> blueprint_List;
        List<bluprintMasterModel> blueprint_List_master;
        /// <summary>
        /// Maps package id to package name, and is rebuilt from scratch on every appearance.
        /// </summary>
        Dictionary<string, string> allPackageList = new Dictionary<string, string>();
        public PEBlueprintListPage()
        {
            InitializeComponent();
            NavigationPage.SetBackButtonTitle(this, "");
            blueprint_List = new List<blueprint_master>();
            blueprint_List_master = new List<bluprintMasterModel>();
        }
        int SelectedIndex = 0;
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            Utility.SetMasterDetailsGesture(false);
            await PopupNavigation.PushAsync(new LoadingPopupPage());
            var packageList = App.DAUtil.GetAllSubjects();
            // Cleared before refilling because Dictionary.Add throws on a key already present, so
            // a repeated pkg_id from GetAllSubjects would also throw here.
            allPackageList.Clear();
            for (int i = 0; i < packageList.Count; i++)
            {
                allPackageList.Add(packageList[i].pkg_id, packageList[i].pkg_name);
            }
            blueprint_List = App.DAUtil.GetBluePrintList(0);
            blueprint_List_master.Clear();
            BlueprintListview.ItemsSource = null;
            TimetablePage timetablePage = new TimetablePage();
            for (int i = 0; i < blueprint_List.Count; i++)
            {
                blueprint_master blue = blueprint_List[i];
                string bluePackName = "";
                // pkg_id holds comma-separated ids, so "3,7" with names "Maths" and "Physics"
                // gives "Maths, Physics". One unknown id drops the whole blueprint from the list.
                string[] packID_SplitArr = blue.pkg_id.Split(',');
                bool proceedBool = false;
                for (int j = 0; j < packID_SplitArr.Length; j++)
                {
                    if (allPackageList.ContainsKey(packID_SplitArr[j]))
                    {
                        // The loop breaks on the first unknown id, so reaching j > 0 means every
                        // earlier id was found, and only the first name goes in without a leading
                        // separator.
                        if (j == 0)
                        {
                            bluePackName = allPackageList[packID_SplitArr[j]];
                        }
                        else
                        {
                            bluePackName = bluePackName + ", " + allPackageList[packID_SplitArr[j]];
                        }
                    }
                    else
                    {
                        // It is irrevalent as the package is not available on the device
                        proceedBool = true;
                        break;
                    }
                }
                if (!proceedBool)
                {
                    bluprintMasterModel masmodel = new bluprintMasterModel();
                    masmodel.BgColor = Utility.RandomColorGenerator();
                    // The row text reads "<title> - <package names>".
                    masmodel.CustomBPTile = blue.bp_title + " - " + bluePackName;
                    masmodel.bluePrint_Master_obj = blue;
                    blueprint_List_master.Add(masmodel);
                }
            }
            // ItemsSource was set to null earlier and is now set to the same refilled list
            // instance, so the ListView reads the new contents.
            BlueprintListview.ItemsSource = blueprint_List_master;
            if (blueprint_List_master.Count == 0)
            {
                BlueprintListview.IsVisible = false;
                NoBplistFound.IsVisible = true;
            }
            else
            {
                BlueprintListview.IsVisible = true;
                NoBplistFound.IsVisible = false;
            }
            CloseLoadingIndicator();
            PECreateBlueprintPage.IsQueryFired = true;
        }
        public async void CloseLoadingIndicator()
        {
            // Pops only when a popup is on the stack, so a call with nothing pending does nothing.
            if (PopupNavigation.PopupStack.Count > 0)
            {
                await PopupNavigation.PopAsync(true);
            }
        }
        void addBlueprint_Clicked(object sender, EventArgs e)
        {
            // Both branches open the page with false as the first argument. When any row is
            // listed, the first entry of the unfiltered blueprint_List is passed; otherwise null
            // is passed.
            if (blueprint_List_master.Count != 0)
            {
                Navigation.PushAsync(new PECreateBlueprintPage(false, blueprint_List[0]));
            }
            else
            {
                Navigation.PushAsync(new PECreateBlueprintPage(false, null));
            }
        }

        void BlueprintListview_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection raises ItemSelected again with a null item, which this check
            // ignores, so rows never stay highlighted.
            if (e.SelectedItem != null)
            {
                ((ListView)sender).SelectedItem = null;
            }
        }

        void SubjectCheck_Tapped(object sender, EventArgs e)
        {
        }

        void BlueprintListview_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            bluprintMasterModel clickeditem = e.Item as bluprintMasterModel;
            SelectedIndex = blueprint_List_master.IndexOf(clickeditem);
            // Passes true along with the blueprint held in the tapped row's wrapper.
            Navigation.PushAsync(new PECreateBlueprintPage(true, clickeditem.bluePrint_Master_obj));
        }
    }
}
