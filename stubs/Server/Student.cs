// Stand-in for the school server (see Program.cs): the Student endpoints.
namespace Velvetec.Server
{
    public static partial class Routes
    {
        public static void Student(WebApplication app, Store store)
        {
        }
    }
}
