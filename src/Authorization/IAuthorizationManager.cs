/*
 * Contract for permission and role checks against the current thread's principal.
 */
namespace Obmetra.PlexNet.Core.Security.Authorization
{
    public interface IAuthorizationManager
    {
        bool CheckPermission();

        bool HasPermission<T>(string resourceName);

        bool IsInRole(string role);
    }
}
