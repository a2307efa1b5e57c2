// Stand-in for the school server (see Program.cs): the PracticeExams endpoints.
namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void PracticeExams(WebApplication app, Store store)
        {
        }
    }
}
