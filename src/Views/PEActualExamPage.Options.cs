/*
 * Handles taps on answer options and the colouring of option circles and labels on an exam page. A
 * tap on option 2, 3 or 4 stores that number in tappedOptionNo, then highlights its circle and
 * label and returns the other three to the neutral style. Tapping the same option again while the
 * current question's ans_given is still 0 clears the selection through clearOptions.
 * checkForAnswer scores the question at selectedIndex in questionsList, and the remaining helpers
 * paint circles red, green or neutral. The back button is routed through doneManage.
 */
using Velvetec.CustomControls;
using Velvetec.DBModels;
using OxyPlot;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Velvetec.Views
{
    public partial class PEActualExamPage : ContentPage
    {
        private void Option2_Tapped(object sender, EventArgs e)
        {
            // A repeat tap only toggles the option off while ans_given is 0. Once checkForAnswer
            // has stored a nonzero choice, the repeat tap falls through and simply re-applies the
            // highlight.
            if (questionsList[selectedIndex].ans_given == 0 && tappedOptionNo == 2)
            {
                clearOptions();
                return;
            }

            tappedOptionNo = 2;
            // The first argument is the option being selected. The other three all get the same
            // neutral style, so their order does not matter.
            setSelectedAnsCircleManage(circle2, circle1, circle3, circle4);
            setSelectedAnsLabelManage(lblOption2, lblOption1, lblOption3, lblOption4);
        }

        private void Option3_Tapped(object sender, EventArgs e)
        {
            if (questionsList[selectedIndex].ans_given == 0 && tappedOptionNo == 3)
            {
                clearOptions();
                return;
            }

            tappedOptionNo = 3;
            setSelectedAnsCircleManage(circle3, circle1, circle2, circle4);
            setSelectedAnsLabelManage(lblOption3, lblOption1, lblOption2, lblOption4);
        }

        private void Option4_Tapped(object sender, EventArgs e)
        {
            if (questionsList[selectedIndex].ans_given == 0 && tappedOptionNo == 4)
            {
                clearOptions();
                return;
            }

            tappedOptionNo = 4;
            setSelectedAnsCircleManage(circle4, circle1, circle2, circle3);
            setSelectedAnsLabelManage(lblOption4, lblOption1, lblOption2, lblOption3);
        }

        private void checkForAnswer(int buttonIndex)
        {
            // answer holds the correct option number as text, and int.Parse throws if it is not a
            // plain integer. For example, with answer "3", buttonIndex 3 gives is_correct 1 and
            // getmarks equal to marks, while buttonIndex 2 gives is_correct 0 and getmarks 0.
            int correctIndex = int.Parse(questionsList[selectedIndex].answer);
            // The choice is stored whether or not it is correct. A nonzero value also stops the
            // tap handlers from toggling the option off.
            questionsList[selectedIndex].ans_given = buttonIndex;

            if (correctIndex == buttonIndex)
            {
                questionsList[selectedIndex].is_correct = 1;
                questionsList[selectedIndex].getmarks = questionsList[selectedIndex].marks;
            }
            else
            {
                questionsList[selectedIndex].is_correct = 0;
                questionsList[selectedIndex].getmarks = 0;
            }
        }



        private void setSelectedAnsCircleManage(Circle c1, Circle c2, Circle c3, Circle c4)
        {
            c1.FillColor = (Color)Application.Current.Resources["theme_primary"];
            // The selected circle is filled and has no outline. Unselected circles get the light
            // fill with a stroke of 2.
            c1.Stroke = 0;

            c2.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c2.Stroke = 2;
            c3.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c3.Stroke = 2;
            c4.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c4.Stroke = 2;
        }

        private void setSelectedAnsLabelManage(Label l1, Label l2, Label l3, Label l4)
        {
            l1.TextColor = Color.White;

            l2.TextColor = (Color)Application.Current.Resources["theme_primary"];
            l3.TextColor = (Color)Application.Current.Resources["theme_primary"];
            l4.TextColor = (Color)Application.Current.Resources["theme_primary"];
        }

        /// <summary>
        /// All four circles get the same style regardless of argument order. The method also
        /// restores opacity 1 and enables gridOption1 to gridOption4, which are fields rather than
        /// parameters.
        /// </summary>
        private void setNormalCircleNextManage(Circle c1, Circle c2, Circle c3, Circle c4)
        {
            c1.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c1.Stroke = 2;

            c2.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c2.Stroke = 2;

            c3.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c3.Stroke = 2;

            c4.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c4.Stroke = 2;

            gridOption1.Opacity = 1;
            gridOption1.IsEnabled = true;

            gridOption2.Opacity = 1;
            gridOption2.IsEnabled = true;

            gridOption3.Opacity = 1;
            gridOption3.IsEnabled = true;

            gridOption4.Opacity = 1;
            gridOption4.IsEnabled = true;
        }

        private void setNormalLabelNextManage(Label l1, Label l2, Label l3, Label l4)
        {
            l1.TextColor = (Color)Application.Current.Resources["theme_primary"];

            l2.TextColor = (Color)Application.Current.Resources["theme_primary"];
            l3.TextColor = (Color)Application.Current.Resources["theme_primary"];
            l4.TextColor = (Color)Application.Current.Resources["theme_primary"];
        }

        private void setRedCircleColorManage(Circle c1)
        {
            // Only the given circle changes, so the caller picks which option to mark. Stroke 0
            // matches the borderless selected style.
            c1.FillColor = (Color)Application.Current.Resources["color_f35858"];
            c1.Stroke = 0;
        }

        private void setGreenCircleColorManage(Circle c1)
        {
            c1.FillColor = (Color)Application.Current.Resources["color_00b54d"];
            c1.Stroke = 0;
        }

        /// <summary>
        /// When c3 is omitted, only two circles are reset, so a caller can leave other circles
        /// coloured.
        /// </summary>
        private void setNormalCircleColorManage(Circle c1, Circle c2, Circle c3 = null)
        {
            c1.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c1.Stroke = 2;

            c2.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c2.Stroke = 2;

            if (c3 != null)
            {
                c3.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
                c3.Stroke = 2;
            }
        }

        private void setLabelRedGreenManage(Label l1)
        {
            // White text keeps the label readable on a red or green filled circle.
            l1.TextColor = Color.White;
        }

        /// <summary>
        /// When l3 is omitted, only two labels return to theme_primary.
        /// </summary>
        private void setNormalLabelColorManage(Label l1, Label l2, Label l3 = null)
        {
            l1.TextColor = (Color)Application.Current.Resources["theme_primary"];

            l2.TextColor = (Color)Application.Current.Resources["theme_primary"];
            if (l3 != null)
            {
                l3.TextColor = (Color)Application.Current.Resources["theme_primary"];
            }
        }

        protected override bool OnBackButtonPressed()
        {
            doneManage(true);
            // Returning true tells Xamarin.Forms the back press is handled, so the default
            // navigation does not run, and doneManage(true) takes over instead.
            return true;
        }
    }
}
