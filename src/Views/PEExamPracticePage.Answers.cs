/*
 * Grades the answer picked for the current practice question and colours the four option circles
 * and labels to show the result. checkForAnswer reads the question at selectedIndex in
 * questionsList, stores the chosen option, the correct flag and the marks earned, then paints the
 * chosen option red or green. When the choice is wrong, it also paints the correct option green.
 * The small set…Manage helpers each set fill colours, stroke widths or text colours from the
 * application's resource dictionary, and the switch branches call them in fixed combinations.
 * Separate helpers highlight a selected option, or reset all four options and re-enable their
 * grids. The back button is routed to doneManage.
 */
using System;
using TK.CustomMap;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Velvetec.DBModels;
using FFImageLoading.Transformations;

namespace Velvetec.Views
{
    public partial class PEExamPracticePage : ContentPage
    {

        //To set item selctedANd Normal manage
        void checkForAnswer(int buttonIndex)
        {
            // The stored answer is the 1-based option number held as text; Int32.Parse throws on
            // text that is not a whole number, and on null, before any field is touched.
            int correctAns = -1;
            correctAns = Int32.Parse(questionsList[selectedIndex].answer);

            // The choice is recorded before grading, so ans_given holds the tapped option whether
            // or not it is right.
            questionsList[selectedIndex].ans_given = buttonIndex;

            // A right answer earns the question's full marks and a wrong one earns zero, so
            // getmarks can be summed directly; for example, marks 2 and a right answer give
            // is_correct 1 and getmarks 2.
            if (correctAns == buttonIndex)
            {
                questionsList[selectedIndex].is_correct = 1;
                questionsList[selectedIndex].getmarks = questionsList[selectedIndex].marks;
            }

            else
            {
                questionsList[selectedIndex].is_correct = 0;
                questionsList[selectedIndex].getmarks = 0;
            }

            // Only options 1 to 4 have a branch; any other buttonIndex still updates the question
            // record above but leaves every circle and label unchanged.
            switch (buttonIndex)
            {
                case 1:
                    {
                        // The tapped option's text turns white in both outcomes, because its
                        // circle is about to be filled solid green or red.
                        setLabelRedGreenManage(lblOption1);
                        // Correct choice: only this circle is green, and the other three circles
                        // and labels go back to the neutral look.
                        if (correctAns == buttonIndex)
                        {
                            setGreenCircleColorManage(circle1);

                            setNormalCircleColorManage(circle2, circle3, circle4);

                            setNormalLabelColorManage(lblOption2, lblOption3, lblOption4);
                        }
                        else
                        {
                            // Wrong choice: the tapped circle turns red, and the inner switch
                            // finds the correct option and turns it green. For example, answer "3"
                            // and a tap on 1 give circle1 red, circle3 green, white text on both,
                            // and neutral options 2 and 4. If correctAns is not 2, 3 or 4, only
                            // the red circle changes.
                            setRedCircleColorManage(circle1);
                            switch (correctAns)
                            {
                                case 2:
                                    {
                                        setGreenCircleColorManage(circle2);

                                        setLabelRedGreenManage(lblOption2);

                                        // With two options already coloured, just two remain
                                        // neutral, so the third argument is null and the helper
                                        // skips it.
                                        setNormalCircleColorManage(circle3, circle4, null);

                                        setNormalLabelColorManage(lblOption3, lblOption4, null);
                                    }
                                    break;
                                case 3:
                                    {
                                        setGreenCircleColorManage(circle3);
                                        setLabelRedGreenManage(lblOption3);

                                        setNormalCircleColorManage(circle2, circle4, null);
                                        setNormalLabelColorManage(lblOption2, lblOption4, null);
                                    }
                                    break;
                                case 4:
                                    {
                                        setGreenCircleColorManage(circle4);
                                        setLabelRedGreenManage(lblOption4);

                                        setNormalCircleColorManage(circle2, circle3, null);

                                        setNormalLabelColorManage(lblOption2, lblOption3, null);
                                    }
                                    break;
                            }
                        }
                    }
                    break;
                // Same layout as option 1, with option 2 as the tapped one and the inner cases
                // covering options 1, 3 and 4.
                case 2:
                    {

                        setLabelRedGreenManage(lblOption2);
                        if (correctAns == buttonIndex)
                        {
                            setGreenCircleColorManage(circle2);

                            setNormalCircleColorManage(circle1, circle3, circle4);

                            setNormalLabelColorManage(lblOption1, lblOption3, lblOption4);
                        }
                        else
                        {
                            setRedCircleColorManage(circle2);

                            switch (correctAns)
                            {
                                case 1:
                                    {
                                        setGreenCircleColorManage(circle1);

                                        setLabelRedGreenManage(lblOption1);

                                        setNormalCircleColorManage(circle3, circle4, null);

                                        setNormalLabelColorManage(lblOption3, lblOption4, null);
                                    }
                                    break;
                                case 3:
                                    {
                                        setGreenCircleColorManage(circle3);

                                        setLabelRedGreenManage(lblOption3);

                                        setNormalCircleColorManage(circle1, circle4, null);

                                        setNormalLabelColorManage(lblOption1, lblOption4, null);
                                    }
                                    break;
                                case 4:
                                    {
                                        setGreenCircleColorManage(circle4);

                                        setLabelRedGreenManage(lblOption4);

                                        setNormalCircleColorManage(circle1, circle3, null);

                                        setNormalLabelColorManage(lblOption1, lblOption3, null);
                                    }
                                    break;
                            }
                        }
                    }
                    break;
                // Mirrors the other branches for option 3; the inner cases cover options 1, 2 and
                // 4.
                case 3:
                    {
                        setLabelRedGreenManage(lblOption3);

                        if (correctAns == buttonIndex)
                        {
                            setGreenCircleColorManage(circle3);

                            setNormalCircleColorManage(circle1, circle2, circle4);

                            setNormalLabelColorManage(lblOption1, lblOption2, lblOption4);
                        }
                        else
                        {


                            setRedCircleColorManage(circle3);

                            switch (correctAns)
                            {
                                case 1:
                                    {
                                        setGreenCircleColorManage(circle1);

                                        setLabelRedGreenManage(lblOption1);

                                        setNormalCircleColorManage(circle2, circle4, null);

                                        setNormalLabelColorManage(lblOption2, lblOption4, null);
                                    }
                                    break;
                                case 2:
                                    {
                                        setGreenCircleColorManage(circle2);

                                        setLabelRedGreenManage(lblOption2);

                                        setNormalCircleColorManage(circle1, circle4, null);

                                        setNormalLabelColorManage(lblOption1, lblOption4, null);
                                    }
                                    break;
                                case 4:
                                    {
                                        setGreenCircleColorManage(circle4);

                                        setLabelRedGreenManage(lblOption4);

                                        setNormalCircleColorManage(circle1, circle2, null);

                                        setNormalLabelColorManage(lblOption1, lblOption2, null);
                                    }
                                    break;
                            }
                        }
                    }
                    break;
                // Mirrors the other branches for option 4; the inner cases cover options 1, 2 and
                // 3.
                case 4:
                    {

                        setLabelRedGreenManage(lblOption4);
                        if (correctAns == buttonIndex)
                        {
                            setGreenCircleColorManage(circle4);

                            setNormalCircleColorManage(circle1, circle2, circle3);

                            setNormalLabelColorManage(lblOption1, lblOption2, lblOption3);
                        }
                        else
                        {
                            setRedCircleColorManage(circle4);

                            switch (correctAns)
                            {
                                case 1:
                                    {
                                        setGreenCircleColorManage(circle1);

                                        setLabelRedGreenManage(lblOption1);

                                        setNormalCircleColorManage(circle2, circle3, null);

                                        setNormalLabelColorManage(lblOption2, lblOption3, null);
                                    }
                                    break;
                                case 2:
                                    {
                                        setGreenCircleColorManage(circle2);

                                        setLabelRedGreenManage(lblOption2);

                                        setNormalCircleColorManage(circle1, circle3, null);

                                        setNormalLabelColorManage(lblOption1, lblOption3, null);
                                    }
                                    break;
                                case 3:
                                    {
                                        setGreenCircleColorManage(circle3);

                                        setLabelRedGreenManage(lblOption3);

                                        setNormalCircleColorManage(circle1, circle2, null);

                                        setNormalLabelColorManage(lblOption1, lblOption2, null);
                                    }
                                    break;
                            }
                        }
                    }
                    break;
            }
        }


        //If Option one Selected set selectedANdNormalManage
        void setSelectedAnsCircleManage(Velvetec.CustomControls.Circle c1, Velvetec.CustomControls.Circle c2,
                                        Velvetec.CustomControls.Circle c3, Velvetec.CustomControls.Circle c4)
        {
            // The first circle gets the theme fill with no outline, and the other three get the
            // neutral fill with a 2-unit outline. The caller chooses the argument order, so
            // whichever circle is passed first is highlighted. Each lookup throws if the key is
            // missing from the application resources or does not hold a Color.
            c1.FillColor = (Color)Application.Current.Resources["theme_primary"];
            c1.Stroke = 0;

            c2.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c2.Stroke = 2;

            c3.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c3.Stroke = 2;

            c4.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c4.Stroke = 2;
        }



        /// <summary>
        /// Text counterpart of setSelectedAnsCircleManage: the first label turns white to stand out
        /// on the theme-filled circle, and the other three use the theme colour.
        /// </summary>
        void setSelectedAnsLabelManage(Xamarin.Forms.Label l1, Xamarin.Forms.Label l2,
                                        Xamarin.Forms.Label l3, Xamarin.Forms.Label l4)
        {

            l1.TextColor = Color.White;

            l2.TextColor = (Color)Application.Current.Resources["theme_primary"];

            l3.TextColor = (Color)Application.Current.Resources["theme_primary"];

            l4.TextColor = (Color)Application.Current.Resources["theme_primary"];
        }


        /// <summary>
        /// Returns all four circles to the neutral fill and outline, whatever colour grading gave
        /// them.
        /// </summary>
        void setNormalCircleNextManage(Velvetec.CustomControls.Circle c1, Velvetec.CustomControls.Circle c2,
                                        Velvetec.CustomControls.Circle c3, Velvetec.CustomControls.Circle c4)
        {
            c1.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c1.Stroke = 2;

            c2.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c2.Stroke = 2;

            c3.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c3.Stroke = 2;

            c4.FillColor = (Color)Application.Current.Resources["color_f2f4f5"];
            c4.Stroke = 2;

            // Every option grid is made fully opaque and tappable again, so any dimming or
            // disabling set elsewhere is undone by this call.
            gridOption1.Opacity = 1;
            gridOption1.IsEnabled = true;

            gridOption2.Opacity = 1;
            gridOption2.IsEnabled = true;

            gridOption3.Opacity = 1;
            gridOption3.IsEnabled = true;

            gridOption4.Opacity = 1;
            gridOption4.IsEnabled = true;
        }


        /// <summary>
        /// Sets all four option labels back to the theme text colour, undoing the white text set
        /// for selected or graded options.
        /// </summary>
        void setNormalLabelNextManage(Xamarin.Forms.Label l1, Xamarin.Forms.Label l2,
                                        Xamarin.Forms.Label l3, Xamarin.Forms.Label l4)
        {

            l1.TextColor = (Color)Application.Current.Resources["theme_primary"];

            l2.TextColor = (Color)Application.Current.Resources["theme_primary"];

            l3.TextColor = (Color)Application.Current.Resources["theme_primary"];

            l4.TextColor = (Color)Application.Current.Resources["theme_primary"];
        }



        /// <summary>
        /// Marks a wrong choice: red fill and no outline, so the circle reads as a solid marker.
        /// </summary>
        void setRedCircleColorManage(Velvetec.CustomControls.Circle c1)
        {
            c1.FillColor = (Color)Application.Current.Resources["color_f35858"];
            c1.Stroke = 0;
        }
        /// <summary>
        /// Marks the correct option: green fill and no outline, used both for a right choice and to
        /// reveal the answer after a wrong one.
        /// </summary>
        void setGreenCircleColorManage(Velvetec.CustomControls.Circle c1)
        {
            c1.FillColor = (Color)Application.Current.Resources["color_00b54d"];
            c1.Stroke = 0;
        }
        /// <summary>
        /// The first two circles must not be null. The third may be null, because the wrong-answer
        /// branches have only two circles left to reset, while the right-answer branches pass
        /// three.
        /// </summary>
        void setNormalCircleColorManage(Velvetec.CustomControls.Circle c1, Velvetec.CustomControls.Circle c2,
                                        Velvetec.CustomControls.Circle c3)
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


        /// <summary>
        /// Only the text colour changes; whether the option shows as red or green is set by the
        /// circle helpers.
        /// </summary>
        void setLabelRedGreenManage(Xamarin.Forms.Label l1)
        {
            l1.TextColor = Color.White;
        }
        /// <summary>
        /// As with the circle version, l3 may be null when only two labels need resetting; l1 and
        /// l2 are always set.
        /// </summary>
        void setNormalLabelColorManage(Xamarin.Forms.Label l1, Xamarin.Forms.Label l2,
                                        Xamarin.Forms.Label l3)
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
            // The hardware back press is handed to doneManage with true, rather than leaving the
            // page directly.
            doneManage(true);
            // Returning true tells Xamarin.Forms the press was handled, so the default pop of this
            // page does not happen.
            return true;
        }
    }
}
