using Velvetec.Helpers;

namespace Velvetec
{
    public partial class App
    {
        /// <summary>The offline practice-exam queries over the question banks.</summary>
        public static ExamHelper ExamDAUtil = new ExamHelper();
    }
}
