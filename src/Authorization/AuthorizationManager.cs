/*
 * Decides whether the principal on the current thread may use a member marked with
 * AuthorizeAttribute, taking the attribute either from the calling method or from a named member
 * of a type. A marker with no roles only requires an authenticated identity. Otherwise any one
 * listed role is enough, and an unmarked member is refused.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace Obmetra.PlexNet.Core.Security.Authorization
{
    public class AuthorizationManager : IAuthorizationManager
    {
        public bool CheckPermission()
        {
            // Frame 1 is the method that called CheckPermission, so the attribute is read from the
            // caller, not from this method.
            var stackFrame = new StackFrame(1);
            var methodBase = stackFrame.GetMethod();

            var attribute = methodBase?.GetCustomAttribute(typeof(AuthorizeAttribute));
            if (attribute is AuthorizeAttribute authorizeAttribute)
            {
                if (string.IsNullOrWhiteSpace(authorizeAttribute.Roles))
                    return Thread.CurrentPrincipal?.Identity?.IsAuthenticated == true;

                // Roles is split on commas only, and each piece, spaces included, is passed to
                // IsInRole unchanged.
                foreach (string role in authorizeAttribute.Roles.Split(','))
                    if (Thread.CurrentPrincipal?.IsInRole(role) == true) return true;
            }

            return false;
        }

        public bool HasPermission<T>(string resourceName)
        {
            // Takes the first member with this name; when no member has it, indexing the empty
            // array throws.
            var attribute = typeof(T).GetMember(resourceName)[0].
                GetCustomAttribute(typeof(AuthorizeAttribute));

            if (attribute is AuthorizeAttribute authorizeAttribute)
            {
                if (string.IsNullOrWhiteSpace(authorizeAttribute.Roles))
                    return Thread.CurrentPrincipal?.Identity?.IsAuthenticated == true;

                foreach (string role in authorizeAttribute.Roles.Split(','))
                    if (Thread.CurrentPrincipal?.IsInRole(role) == true) return true;
            }

            return false;
        }

        public bool IsInRole(string role)
        {
            return Thread.CurrentPrincipal?.IsInRole(role) ?? false;
        }
    }
}
