/*
 * Lets the user name a blueprint, pick subjects and set an all-chapters flag, then validates the
 * input and opens PECreateBlueprintSubChaptsPage with the chosen subjects. In create mode, tapping
 * a row toggles its IsPresent flag. In edit mode, the chosen subjects come from the stored
 * blueprint's comma-separated pkg_id and cannot be changed. OnAppearing reloads subjects through
 * App.DAUtil while the static IsQueryFired is true, then sets it back to true. This page never
 * sets it false, so the rebind-only branch runs only after outside code clears it. A loading popup
 * is pushed before the reload and popped when the list is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvetec.CustomControls;
using Velvetec.DBModels;
using Velvetec.Helpers;
using Velvetec.PopupPages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PECreateBlueprintPage : ContentPage
    {
        /// <summary>
        /// One wrapper per subject, cleared and refilled on each reload and read by the tap
        /// handler, IsValidate and Next_Tapped.
        /// </summary>
        List<PackageMasterModel> subjectList;
        bool isEdit = false;
        public static bool IsQueryFired = true;
        blueprint_master bpList;
        bool _isForAllChapters;
        /// <summary>
        /// The setter also updates the checkbox image, showing the gray checked image in edit mode,
        /// where the flag cannot be toggled.
        /// </summary>
        bool IsForAllChapters
        {
            get
            {
                return _isForAllChapters;
            }
            set
            {
                _isForAllChapters = value;
                if (value)
                {
                    if (isEdit)
                        imgForAllChapters.Source = "ic_check_gray.png";
                    else
                        imgForAllChapters.Source = "ic_check.png";
                }
                else
                {
                    imgForAllChapters.Source = "ic_check_box.png";
                }
            }
        }

        /// <summary>
        /// In edit mode, bpModel supplies the title, the all-chapters flag, the assigned subjects,
        /// the totals and the id passed on by Next; in create mode it is not read here.
        /// </summary>
        public PECreateBlueprintPage(bool isedit, blueprint_master bpModel)
        {
            InitializeComponent();
            lblErrBPtitle.Text = " ";
            lblErrSubjectSelection.Text = " ";
            NavigationPage.SetBackButtonTitle(this, "");
            subjectList = new List<PackageMasterModel>();

            isEdit = isedit;


            if (isEdit)
            {
                Title = Constants.EditBluePrint;

                ToolbarItems.Add(new ToolbarItem("Delete", "ic_delete.png", async () =>
                {
                    var answer = await DisplayAlert(Constants.DeleteBlueprint, "Are you sure you want to delete?", "Yes", "No");

                    if (answer)
                    {
                        // Detail rows for this bp_id are deleted before the master row, and the
                        // page closes only when the user confirms.
                        App.DAUtil.DeleteBluePrintFromDetailMaster(bpModel.bp_id);
                        App.DAUtil.DeleteBluePrint(bpModel);
                        await Navigation.PopAsync();
                    }
                }));

                bpList = new blueprint_master();
                bpList = bpModel;
                etBluePrintTitle.Text = bpList.bp_title;

                if (bpList.is_forallchapter)
                {
                    IsForAllChapters = true;
                }
                else
                {
                    IsForAllChapters = false;
                }
            }
            // Both lists stay collapsed until Get_BluprintListSubjects sizes them to the loaded
            // rows.
            ListviewContainer.HeightRequest = 0;
            SubjectnameListview.HeightRequest = 0;

        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();

            if (IsQueryFired)
            {
                // In create mode, each reload also resets the all-chapters flag.
                if (!isEdit)
                {
                    IsForAllChapters = false;
                }
                // This popup is removed by CloseLoadingIndicator at the end of
                // Get_BluprintListSubjects.
                await PopupNavigation.PushAsync(new LoadingPopupPage(), true);
                Get_BluprintListSubjects();
            }
            else
            {
                // Setting the source to null and then back to the same list makes the ListView
                // re-read the items.
                SubjectnameListview.ItemsSource = null;
                SubjectnameListview.ItemsSource = subjectList;
            }

            // bpList is assigned only in edit mode, so the totals are shown only when editing.
            if (bpList != null)
            {
                lblGtotal.Text = bpList.grand_total.ToString();
                lbltotalmark.Text = bpList.total_questions.ToString();
            }

            IsQueryFired = true;
        }

        void Get_BluprintListSubjects()
        {
            var packageMasterTable = App.DAUtil.GetAllSubjects();
            subjectList.Clear();
            for (int i = 0; i < packageMasterTable.Count; i++)
            {
                PackageMasterModel packageMasterModel = new PackageMasterModel();
                packageMasterModel.packageMaster = packageMasterTable[i];
                packageMasterModel.ItemIndex = i.ToString();

                if (isEdit)
                {
                    packageMasterModel.isEnableChekcBox = false;
                    packageMasterModel.IsPresent = false;
                    // Trims each part of the stored id list, so "3, 7" becomes "3" and "7". The
                    // subject whose pkg_id is "7" is then marked isEditPresent.
                    var AssignedItems = bpList.pkg_id.Split(',').Select(sValue => sValue.Trim()).ToArray();

                    for (int ab = 0; ab < AssignedItems.Count(); ab++)
                    {
                        if (packageMasterModel.packageMaster.pkg_id == AssignedItems[ab])
                        {
                            packageMasterModel.isEditPresent = true;
                        }
                    }
                }
                else
                {
                    // In create mode, every subject starts unselected with its checkbox enabled.
                    packageMasterModel.isEnableChekcBox = true;
                    packageMasterModel.isEditPresent = false;
                    packageMasterModel.IsPresent = false;
                }
                subjectList.Add(packageMasterModel);
            }

            SubjectnameListview.ItemsSource = subjectList;
            // Each row gets 46 units of height, so 5 subjects give 230.
            ListviewContainer.HeightRequest = 46 * (subjectList.Count);
            SubjectnameListview.HeightRequest = 46 * (subjectList.Count);
            CloseLoadingIndicator();
        }


        /// <summary>
        /// Pops only when a popup is open, so a call with no open popup does nothing.
        /// </summary>
        public async void CloseLoadingIndicator()
        {
            if (PopupNavigation.PopupStack.Count > 0)
            {
                await PopupNavigation.PopAsync(true);
            }
        }

        /// <summary>
        /// The flag can be toggled only in create mode.
        /// </summary>
        void ForAllChapterContainer_Tapped(object sender, System.EventArgs e)
        {
            if (!isEdit)
                IsForAllChapters = !IsForAllChapters;
        }


        /// <summary>
        /// Clears the selection so the same row can be tapped again. Selection is used only to
        /// clear error text; toggling is done in ItemTapped.
        /// </summary>
        private void SubjectnameListview_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            lblErrSubjectSelection.Text = " ";
            if (e.SelectedItem != null)
            {
                if (!string.IsNullOrWhiteSpace(etBluePrintTitle.Text))
                {
                    lblErrBPtitle.Text = " ";
                }
                ((ListView)sender).SelectedItem = null;
            }

        }

        private void SubjectnameListview_ItemTapped(System.Object sender, ItemTappedEventArgs e)
        {
            lblErrSubjectSelection.Text = " ";
            // In edit mode a tap only clears the subject error and changes nothing.
            if (!isEdit)
            {
                if (!string.IsNullOrWhiteSpace(etBluePrintTitle.Text))
                {
                    lblErrBPtitle.Text = " ";
                }
                PackageMasterModel item = (PackageMasterModel)e.Item;
                if (item == null)
                    return;
                int index = subjectList.IndexOf(item);
                // Flips the tapped subject between selected and unselected.
                subjectList[index].IsPresent = !subjectList[index].IsPresent;
            }

        }

        /// <summary>
        /// Checks run in order and stop at the first failure, each writing its own error label: the
        /// title must be present; in create mode it must not exactly match (case-sensitive) a title
        /// from GetBluePrintList(0); and at least one subject must be chosen.
        /// </summary>
        private bool IsValidate()
        {
            if (String.IsNullOrWhiteSpace(etBluePrintTitle.Text))
            {
                lblErrBPtitle.Text = Constants.BPTitleErrorMsg;
                return false;
            }
            else if (!isEdit)
            {
                var list = App.DAUtil.GetBluePrintList(0);
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].bp_title == etBluePrintTitle.Text)
                    {
                        lblErrBPtitle.Text = Constants.BPTitleErroAlreadtExist;
                        return false;
                    }
                }
            }

            List<PackageMasterModel> newList = new List<PackageMasterModel>();
            if (!isEdit)
            {
                // Create mode counts subjects the user tapped; edit mode counts those taken from
                // the stored pkg_id.
                newList = subjectList.Where(x => x.IsPresent).ToList();
            }
            else
            {
                newList = subjectList.Where(x => x.isEditPresent).ToList();

            }

            if (newList.Count == 0)
            {
                lblErrSubjectSelection.Text = Constants.BPSubjectSelectionErrMsg;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the same subject list as IsValidate, joins its ids and passes the title, flag,
        /// mode and blueprint id to the next page.
        /// </summary>
        async void Next_Tapped(object sender, System.EventArgs e)
        {
            if (IsValidate())
            {
                lblErrBPtitle.Text = "";
                lblErrSubjectSelection.Text = "";
                string pkgIds = "";

                List<PackageMasterModel> newList = new List<PackageMasterModel>();
                if (!isEdit)
                    newList = subjectList.Where(x => x.IsPresent).ToList();
                else
                    newList = subjectList.Where(x => x.isEditPresent).ToList();


                Console.WriteLine(newList.Count());

                // Joins ids with commas and no spaces, so "3" and "7" become "3,7".
                for (int i = 0; i < newList.Count; i++)
                {
                    if (i == 0)
                    {
                        pkgIds = newList[i].packageMaster.pkg_id;
                    }
                    else
                    {
                        pkgIds = pkgIds + "," + newList[i].packageMaster.pkg_id;
                    }
                }

                // The blueprint id when editing, otherwise 0.
                int attCount = 0;
                if (bpList != null)
                    attCount = bpList.bp_id;

                if (IsForAllChapters)
                {
                    await Navigation.PushAsync(new PECreateBlueprintSubChaptsPage(IsForAllChapters, newList, etBluePrintTitle.Text, pkgIds, isEdit, attCount));
                }
                else
                {
                    await Navigation.PushAsync(new PECreateBlueprintSubChaptsPage(IsForAllChapters, newList, etBluePrintTitle.Text, pkgIds, isEdit, attCount));
                }
            }
        }
    }
}
