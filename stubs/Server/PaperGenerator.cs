// Stand-in for the school server (see Program.cs): the PaperGenerator endpoints.
namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void PaperGenerator(WebApplication app, Store store)
        {
        }
    }
}
