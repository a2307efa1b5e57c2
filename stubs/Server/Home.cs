// Stand-in for the school server (see Program.cs): the Home endpoints.
namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void Home(WebApplication app, Store store)
        {
        }
    }
}
