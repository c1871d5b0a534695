/*
 * Holds an identity as a mutable list of claims and reads its name and roles from claims whose
 * type matches configurable claim types, which default to the standard name and role types.
 * Whether it counts as authenticated depends only on whether an authentication type was given, not
 * on the claims. The add, remove and query methods all work on the same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;

namespace Obmetra.PlexNet.Core.Security.Claims
{
    public class ApplicationIdentity : IIdentity
    {
        public ApplicationIdentity()
        {
        }

        public ApplicationIdentity(string authenticationType)
        {
            AuthenticationType = authenticationType;
        }

        public ApplicationIdentity(string authenticationType, string nameType, string roleType)
        {
            AuthenticationType = authenticationType;
            NameClaimType = nameType;
            RoleClaimType = roleType;
        }

        public ApplicationIdentity(IEnumerable<Claim> claims, string authenticationType)
        {
            // Copies the given claims into a new list, so later changes to the source sequence do
            // not reach this identity.
            Claims = new List<Claim>(claims);
            AuthenticationType = authenticationType;
        }

        public ApplicationIdentity(IEnumerable<Claim> claims, string authenticationType, string nameType, string roleType)
        {
            Claims = new List<Claim>(claims);
            AuthenticationType = authenticationType;
            NameClaimType = nameType;
            RoleClaimType = roleType;
        }

        public IList<Claim> Claims { get; } = new List<Claim>();

        public string AuthenticationType { get; }

        /// <summary>
        /// A blank or null authentication type, as left by the parameterless constructor, makes the
        /// identity unauthenticated.
        /// </summary>
        public bool IsAuthenticated => !string.IsNullOrWhiteSpace(AuthenticationType);

        /// <summary>
        /// True when no claim of NameClaimType exists or its value is blank, regardless of
        /// IsAuthenticated.
        /// </summary>
        public bool IsAnonymous => string.IsNullOrWhiteSpace(Name);

        public string Name =>
            Claims.FirstOrDefault(o => o.Type == NameClaimType)?.Value;

        public string NameClaimType { get; } = ClaimTypes.Name;

        public string RoleClaimType { get; } = ClaimTypes.Role;

        public void AddClaim(Claim claim)
        {
            if (claim == null)
            {
                throw new ArgumentNullException(nameof(claim));
            }

            Claims.Add(claim);
        }

        public void AddClaims(IEnumerable<Claim> claims)
        {
            if (claims == null)
            {
                throw new ArgumentNullException(nameof(claims));
            }

            foreach (var item in claims) Claims.Add(item);
        }

        public IEnumerable<Claim> FindAll(Predicate<Claim> match) =>
            (from p in Claims
             where match(p)
             select p).ToList().AsReadOnly();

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

            // Both type and value use ordinal, case-sensitive string equality, so a claim (Role,
            // "Admin") does not match "admin".
            return Claims.Any(p => p.Type == type && p.Value == value);
        }

        public bool HasClaim(Predicate<Claim> match)
        {
            if (match == null)
            {
                throw new ArgumentNullException(nameof(match));
            }

            return Claims.Any(p => match(p));
        }

        public bool RemoveClaim(Claim claim)
        {
            if (claim == null)
            {
                throw new ArgumentNullException(nameof(claim));
            }

            // Removes only the first equal entry and returns false when nothing was removed.
            return Claims.Remove(claim);
        }
    }
}
