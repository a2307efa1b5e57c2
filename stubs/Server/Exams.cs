// Stand-in for the school server (see Program.cs): the Exams endpoints.
namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void Exams(WebApplication app, Store store)
        {
        }
    }
}
