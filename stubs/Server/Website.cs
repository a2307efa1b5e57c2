// Stand-in for the school server (see Program.cs): the Website endpoints.
namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void Website(WebApplication app, Store store)
        {
        }
    }
}
