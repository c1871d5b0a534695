/*
 * Wraps an ApplicationIdentity as an IPrincipal and answers role and claim questions by delegating
 * to that identity's claim list. The identity can be replaced later, and subscribers to
 * IdentityChanged are notified each time.
 */
using Obmetra.PlexNet.Core.Security.Claims;
using System;
using System.Security.Claims;
using System.Security.Principal;

namespace Obmetra.PlexNet.Core.Security.Principals
{
    public class ApplicationPrincipal : IPrincipal
    {
        private ApplicationIdentity _identity;

        public ApplicationPrincipal(ApplicationIdentity identity)
        {
            _identity = identity ?? throw new ArgumentNullException(nameof(identity));
        }

        public IIdentity Identity => _identity;

        public event EventHandler<IIdentity> IdentityChanged;

        public void SetIdentity(ApplicationIdentity identity)
        {
            _identity = identity;
            // Raised after the field is assigned, so handlers reading Identity already see the new
            // value.
            IdentityChanged?.Invoke(this, _identity);
        }

        public bool IsInRole(string role)
        {
            if (role == null)
            {
                throw new ArgumentNullException(nameof(role));
            }

            // Roles are claims whose type is the identity's RoleClaimType. An empty role passes
            // the null check here but makes HasClaim throw ArgumentException.
            return _identity.HasClaim(_identity.RoleClaimType, role);
        }

        public bool HasClaim(string type, string value)
        {
            if (string.IsNullOrEmpty(type))
            {
                throw new ArgumentException("'type' cannot be null or empty.", nameof(type));
            }

            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("'value' cannot be null or empty.", nameof(value));
            }

            return _identity.HasClaim(type, value);
        }

        public bool HasClaim(Predicate<Claim> match)
        {
            if (match == null)
            {
                throw new ArgumentNullException(nameof(match));
            }

            return _identity.HasClaim(match);
        }
    }
}
