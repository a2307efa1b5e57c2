/*
 * Builds an exam preview table inside a popup and reports the user's choice back through
 * MessagingCenter. The constructor fills everything: subject names go across row 0, and each
 * question group gets a column of four counts in rows 1 to 4. Subject i and group j are both
 * placed at column index + 1, so a subject heads a group's counts only when the two lists share
 * the same order. Column 0 is never filled here. Closing and finishing both send on the
 * caller-supplied message key, with payload "0" and "1" respectively.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using Velvetec.DBModels;
using Rg.Plugins.Popup.Pages;
using Velvetec.Models;

namespace Velvetec.PopupPages
{
    public partial class OEPreviewPopupPage : PopupPage
    {
        /// <summary>
        /// Message key supplied by the caller and used for both the close and the finish sends.
        /// </summary>
        string subscribeMessage;
        List<IGrouping<string, OnlineExamQuestionMasterModel>> Grouplist;
        ObservableCollection<SelectionFromListModel> SubjectsPopupList;

        public OEPreviewPopupPage(string SubscribedMessage, List<IGrouping<string, OnlineExamQuestionMasterModel>> grouplist, ObservableCollection<SelectionFromListModel> subjectsPopupList)
        {
            InitializeComponent();

            subscribeMessage = SubscribedMessage;
            Grouplist = grouplist;
            SubjectsPopupList = subjectsPopupList;
            // Builds the header row. Subject i lands in column i + 1.
            for (int i = 0; i < SubjectsPopupList.Count; i++)
            {
                AddSubjectListInFirstRow(SubjectsPopupList[i].Text, i);
            }
            for (int j = 0; j < Grouplist.Count; j++)
            {
                // Grouplist is a List, so ElementAt(j) reads index j directly.
                List<OnlineExamQuestionMasterModel> _singleGroup = Grouplist.ElementAt(j).ToList();
                // i is the grid row from 1 to 4, and each value selects one count for that row.
                for (int i = 1; i < 5; i++)
                {
                    if (i == 1) /* attempted*/
                    {
                        // Answered questions that are also bookmarked are excluded here and
                        // counted only under bookmarked. Example: 3 answered (1 of them
                        // bookmarked), 1 unanswered bookmarked and 2 unanswered give attempted 2,
                        // bookmarked 2, not visited 2 and total 6.
                        int total = _singleGroup.Where(x => x.ans_given != 0 && x.is_bookmarked == 0).ToList().Count;
                        AddLabelInGrid(i, j, total.ToString());
                    }
                    else if (i == 2)/* bookmarked*/
                    {
                        int total = _singleGroup.Where(x => x.is_bookmarked == 1).ToList().Count;
                        AddLabelInGrid(i, j, total.ToString());
                    }
                    else if (i == 3)/* not visited*/
                    {
                        // When is_bookmarked is always 0 or 1, rows 1 to 3 split the group with no
                        // overlap and add up to the total in row 4.
                        int total = _singleGroup.Where(x => x.ans_given == 0 && x.is_bookmarked == 0).ToList().Count;
                        AddLabelInGrid(i, j, total.ToString());
                    }
                    else /*total*/
                    {
                        int total = _singleGroup.Count;
                        AddLabelInGrid(i, j, total.ToString());
                    }
                }
            }
        }

        private void AddLabelInGrid(int row, int column, string total)
        {
            StackLayout _stkMain = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = GetBackgroundColorForParticularRow(row)
            };
            Label _lblTotal = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["montserrat_regular_13_14"],
                Text = total,
                TextColor = GetTextColorForParticularRow(row)
            };
            _stkMain.Children.Add(_lblTotal);
            // The + 1 shift keeps each count under its subject header, which
            // AddSubjectListInFirstRow places the same way.
            grid.Children.Add(_stkMain, column + 1, row);
        }

        private void AddSubjectListInFirstRow(string subjectName, int column)
        {
            StackLayout _stkMain = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = (Color)Application.Current.Resources["theme_primary"]
            };
            Label _lblTotal = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Fill,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Application.Current.Resources["montserrat_regular_13_14"],
                Text = subjectName,
                TextColor = (Color)Application.Current.Resources["color_ffffff"]
            };
            _stkMain.Children.Add(_lblTotal);
            // Row 0 holds the subject headings, styled with the theme colour and white text.
            grid.Children.Add(_stkMain, column + 1, 0);
        }

        Color GetBackgroundColorForParticularRow(int row)
        {
            // Row 4 (total) gets its own background and theme-coloured text to set it apart from
            // the three breakdown rows.
            if (row == 4)
                return (Color)Application.Current.Resources["color_eceeef"];
            else
                return (Color)Application.Current.Resources["color_ffffff"];
        }

        Color GetTextColorForParticularRow(int row)
        {
            if (row == 4)
                return (Color)Application.Current.Resources["theme_primary"];
            else
                return (Color)Application.Current.Resources["color_99a8b1"];
        }

        private void imgClose_Tapped(object sender, EventArgs e)
        {
            // Payload "0" tells the subscriber the popup was closed without finishing, while
            // FinishButtonTapped sends "1".
            MessagingCenter.Send(this, subscribeMessage, "0");
        }

        private void FinishButtonTapped(object sender, EventArgs e)
        {
            MessagingCenter.Send(this, subscribeMessage, "1");
        }
    }
}
