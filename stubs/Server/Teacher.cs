// Stand-in for the school server (see Program.cs): the Teacher endpoints.
namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void Teacher(WebApplication app, Store store)
        {
        }
    }
}
