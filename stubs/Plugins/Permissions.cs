// Stand-in for the Plugin.Permissions plug-in (not served here): the phone's permission dialog,
// which grants what is asked.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Storage }

    public enum PermissionStatus { Unknown, Granted }
}

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        private readonly HashSet<Permission> _granted = new HashSet<Permission>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(_granted.Contains(permission) ? PermissionStatus.Granted : PermissionStatus.Unknown);
        }

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Every permission asked for is granted with no dialog. Each one is remembered, so
        /// CheckPermissionStatusAsync reports it as Granted from then on.
        /// </summary>
        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            _granted.UnionWith(permissions);
            return Task.FromResult(permissions.ToDictionary(p => p, p => PermissionStatus.Granted));
        }
    }
}
