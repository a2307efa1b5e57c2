// Stand-in for the school server (see Program.cs): the Account endpoints.
namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void Account(WebApplication app, Store store)
        {
        }
    }
}
