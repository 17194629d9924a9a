// Stand-in for Plugin.Permissions (not served here): every permission is granted unless a caller sets another status.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown,
    }
}

namespace Plugin.Permissions
{
    public class StoragePermission
    {
    }

    public class PermissionsImplementation
    {
        readonly Dictionary<Type, PermissionStatus> statuses = new Dictionary<Type, PermissionStatus>();

        /// <summary>The permissions requested from the user, in order.</summary>
        public List<Type> Requested { get; } = new List<Type>();

        /// <summary>What the user has granted (or would answer when asked) for permission T.</summary>
        public void SetStatus<T>(PermissionStatus status)
        {
            lock (statuses)
                statuses[typeof(T)] = status;
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : new()
        {
            lock (statuses)
                return Task.FromResult(statuses.TryGetValue(typeof(T), out var status) ? status : PermissionStatus.Granted);
        }

        public Task<PermissionStatus> RequestPermissionAsync<T>() where T : new()
        {
            lock (Requested)
                Requested.Add(typeof(T));
            return CheckPermissionStatusAsync<T>();
        }
    }

    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }
}
