// Stand-in for the school server (see Program.cs): the Guides endpoints.
namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void Guides(WebApplication app, Store store)
        {
        }
    }
}
