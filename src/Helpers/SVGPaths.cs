/*
 * Gathers named string constants for icons into a single class, so callers read each one through
 * the type name, as in SVGPaths.ic_home. Every member after the constructor is a compile-time
 * constant. Nothing computes or changes them at run time, so no state is shared and no call order
 * applies.
 */
namespace Velvetec.Helpers
{
    public partial class SVGPaths
    {
        /// <summary>
        /// The constructor does nothing. Reading a constant never needs an instance, since C#
        /// constants are static members reached through the class name.
        /// </summary>
        public SVGPaths()
        {
        }

        // The icons' SVG path data is not here: each is a blank placeholder.
        public const string AboutSchool = "";
        public const string Attendance = "";
        public const string Complain = "";
        public const string Events = "";
        public const string ExamAssessment = "";
        public const string Homework = "";
        public const string LessonPlan = "";
        public const string Notification = "";
        public const string PEBluePrint = "";
        public const string PEDownloadAndUpdate = "";
        public const string PEExam = "";
        public const string PEExaminationEvolution = "";
        public const string PracticeExam = "";
        public const string Student_Profile = "";
        public const string StudyMaterials = "";
        public const string Syllabus = "";
        public const string Time_Table = "";
        /// <summary>
        /// Names here mix styles, such as PascalCase above and the ic_ prefix with underscores
        /// below. Callers must spell each identifier exactly as declared.
        /// </summary>
        public const string ic_academic_activities_s = "";
        public const string ic_academicresults_s = "";
        public const string ic_add = "";
        public const string ic_addimage = "";
        public const string ic_admission_s = "";
        public const string ic_app_usage = "";
        public const string ic_attendance = "";
        public const string ic_cal = "";
        public const string ic_calendar = "";
        public const string ic_call = "";
        public const string ic_complain = "";
        public const string ic_contactus_s = "";
        public const string ic_degree = "";
        public const string ic_done = "";
        public const string ic_downarrow = "";
        public const string ic_dropdown_triangle = "";
        /// <summary>
        /// ic_event and ic_events are separate constants despite the near-identical names, as are
        /// pairs like Attendance and ic_attendance. Editing one never affects the other.
        /// </summary>
        public const string ic_event = "";
        public const string ic_events = "";
        public const string ic_exam_assessment = "";
        public const string ic_faculty_s = "";
        public const string ic_fee_structure_s = "";
        public const string ic_file = "";
        public const string ic_flag_b = "";
        public const string ic_gallery_s = "";
        public const string ic_guide = "";
        public const string ic_home = "";
        public const string ic_homework = "";
        public const string ic_inquiry_s = "";
        public const string ic_keypersons_s = "";
        public const string ic_lession_plan = "";
        public const string ic_mail = "";
        public const string ic_newsevents_s = "";
        public const string ic_next = "";
        public const string ic_notifications = "";
        public const string ic_online_exam = "";
        public const string ic_paper_generator = "";
        public const string ic_pe_next = "";
        public const string ic_practice_exam = "";
        public const string ic_previous = "";
        public const string ic_record = "";
        public const string ic_recruitment_s = "";
        public const string ic_standard = "";
        public const string ic_students = "";
        public const string ic_study_material = "";
        public const string ic_subject = "";
        public const string ic_syllabus = "";
        public const string ic_time = "";
        public const string ic_timetable = "";
        public const string ic_uparrow = "";
        /// <summary>
        /// To add an icon, declare another const string here; its value must be a compile-time
        /// constant expression.
        /// </summary>
        public const string ic_vision_and_mission_s = "";
    }
}
