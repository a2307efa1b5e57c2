/*
 * Holds the student-profile reply and the per-page state its carousel binds to. RootObject carries
 * the personal, attendance, exam and online-exam blocks, plus four bindable properties. Each of
 * those four setters stores the value and then calls OnPropertyChanged, so a bound view refreshes.
 * Every other member is a plain auto-property that raises nothing, so setting it after binding
 * does not update the view. The two ObservableCollection properties report items added or removed,
 * but assigning a new collection to either one is not announced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using XamForms.Controls;

namespace Velvetec.Models.SPPersonalinfo
{
    /// <summary>
    /// The reply of /user/studentdetail, and one page of the student-profile carousel:
    /// templateSelector picks its view ("1" personal info, "2" attendance, "3" exam results,
    /// "4" online exams).
    /// </summary>
    public class RootObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields of the four notifying properties; writing these directly skips the
        /// PropertyChanged event.
        /// </summary>
        string examName, examPercentage;
        bool isListviewVisible, isNoRecordsFound;

        public string templateSelector { get; set; }
        public PersonalDetails personal_details { get; set; }
        public AttendenceDetails attendence_details { get; set; }
        public List<ExamDetail> exam_details { get; set; }
        /// <summary>
        /// An ObservableCollection, so the bound list follows adds and removes; replacing the whole
        /// collection is not announced.
        /// </summary>
        public ObservableCollection<OnlineExamDetail> online_exam_details { get; set; }
        public ObservableCollection<ExamDetailDTO> exam_details_dto { get; set; }
        /// <summary>
        /// The setter raises PropertyChanged even when the new value equals the old, since it makes
        /// no comparison.
        /// </summary>
        public string ExamName { get => examName; set { examName = value; OnPropertyChanged(); } }
        public string ExamPercentage { get => examPercentage; set { examPercentage = value; OnPropertyChanged(); } }
        public bool IsListviewVisible { get => isListviewVisible; set { isListviewVisible = value; OnPropertyChanged(); } }
        public bool IsNoRecordsFound { get => isNoRecordsFound; set { isNoRecordsFound = value; OnPropertyChanged(); } }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so a call from ExamName's setter
        /// reports "ExamName".
        /// </summary>
        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional call makes this a no-op while nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class PersonalDetails
    {
        public string course_name { get; set; }
        public string batch_name { get; set; }
        public string class_roll_no { get; set; }
        public string blood_group { get; set; }
    }

    public class AttendenceDetails
    {
        /// <summary>"dd/MM/yyyy" texts from the server; startDate and endDate are parsed from them.</summary>
        public string start_date { get; set; }
        public string end_date { get; set; }
        /// <summary>
        /// Nullable, so either date can be left unset.
        /// </summary>
        public DateTime? startDate { get; set; }
        public DateTime? endDate { get; set; }
        /// <summary>
        /// Calendar marks from XamForms.Controls for the attendance view.
        /// </summary>
        public List<SpecialDate> selectedDates { get; set; }
    }

    /// <summary>One subject row of an exam in exam_details.</summary>
    public class Subject
    {
        public string subject_name { get; set; }
        public string date { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }
        public string examMarks { get; set; }
        public string obtMarks { get; set; }
        /// <summary>
        /// persent and absent are strings here, as they come in the reply.
        /// </summary>
        public string persent { get; set; }
        public string absent { get; set; }
    }

    /// <summary>A subject row as the exam-results tab shows it.</summary>
    public class ExamDetailDTO
    {
        public string subject_name { get; set; }
        public string date { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }
        public string time { get; set; }
        public string examMarks { get; set; }
        public string obtMarks { get; set; }
        public string persent { get; set; }
        public string absent { get; set; }
        public bool IsStudentAbsent { get; set; }
        public bool IsPercentLayout { get; set; }
    }

    public class OnlineExamDetail
    {
        public string course { get; set; }
        public string batch { get; set; }
        public string examDate { get; set; }
        public string startTime { get; set; }
        public string endTime { get; set; }
        public string get_marks { get; set; }
        public string totalMarks { get; set; }
        public string persent { get; set; }
        public string flag { get; set; }
        /// <summary>
        /// Unlike the string absent of Subject and ExamDetailDTO, this one is an int.
        /// </summary>
        public int absent { get; set; }
        /// <summary>
        /// IsExamCompleted and IsExamNotCompleted are separate flags; nothing here keeps them
        /// opposite, so code that sets one must set the other.
        /// </summary>
        public bool IsExamCompleted { get; set; }
        public bool IsExamNotCompleted { get; set; }
        public bool IsPercentLayout { get; set; }
        public bool IsStudentAbsent { get; set; }
        public bool IsStartedVisible { get; set; }
        public bool IsDraftedVisible { get; set; }
        public bool IsPublishedVisible { get; set; }
    }
}
