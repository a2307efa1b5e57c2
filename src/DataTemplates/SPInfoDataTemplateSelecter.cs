/*
 * Chooses the view a student-profile tab item shows from its templateSelector text, reusing one
 * template per view.
 */
using Velvetec.Models.SPPersonalinfo;
using Xamarin.Forms;

namespace Velvetec.DataTemplates
{
    /// <summary>Picks the student-profile tab's view by RootObject.templateSelector.</summary>
    public class SPInfoDataTemplateSelecter : DataTemplateSelector
    {
        readonly DataTemplate personalInfo = new DataTemplate(typeof(SPPersonalinfoView));
        readonly DataTemplate calendar = new DataTemplate(typeof(SPCalendarView));
        readonly DataTemplate examResult = new DataTemplate(typeof(SPExamResultView));
        readonly DataTemplate onlineExam = new DataTemplate(typeof(SPOnlineExamView));

        /// <summary>
        /// The item must be a RootObject, or the cast throws. "2", "3" and "4" pick calendar, exam
        /// result and online exam. Any other value, null included, gives personal info.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            switch (((RootObject)item).templateSelector)
            {
                case "2": return calendar;
                case "3": return examResult;
                case "4": return onlineExam;
                default: return personalInfo;
            }
        }
    }
}
