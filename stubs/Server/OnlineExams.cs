// Stand-in for the school server (see Program.cs): the OnlineExams endpoints.
namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void OnlineExams(WebApplication app, Store store)
        {
        }
    }
}
