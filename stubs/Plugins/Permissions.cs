// Stand-in for Plugin.Permissions (the package is not served here): there is no device to ask, so
// every permission is granted and a request completes at once.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Camera, Location, Storage }

    public enum PermissionStatus { Granted }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current => PermissionsImplementation.Current;
    }

    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(PermissionStatus.Granted);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
            Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => PermissionStatus.Granted));

        /// <summary>The activity forwards the system's answer here (grantResults: Android's
        /// Permission[]). No request waits for one, so there is nothing to complete.</summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults) { }
    }
}
