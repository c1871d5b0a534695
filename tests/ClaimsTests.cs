/*
 * Tests ApplicationIdentity and ApplicationPrincipal directly, without the thread principal. The
 * tests cover reading the name and authentication state from claims, adding and removing claims,
 * and swapping a principal's identity through SetIdentity and IdentityChanged. They also cover
 * choosing which claim types mean name and role, and argument checks. The principal's answers are
 * expected to follow whichever identity was set last.
 */
using Obmetra.PlexNet.Core.Security.Claims;
using Obmetra.PlexNet.Core.Security.Principals;
using System;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;
using Xunit;

namespace Obmetra.PlexNet.Core.Security.Tests
{
    public class ClaimsTests
    {
        [Fact]
        public void Identity_ReadsItsClaimsAndChangesThem()
        {
            var identity = new ApplicationIdentity(new[] { new Claim(ClaimTypes.Name, "ann") }, "Password");
            Assert.Equal("ann", identity.Name);
            Assert.True(identity.IsAuthenticated);
            Assert.False(identity.IsAnonymous);

            var admin = new Claim(ClaimTypes.Role, "Admin");
            identity.AddClaim(admin);
            identity.AddClaims(new[] { new Claim(ClaimTypes.Role, "Auditor") });
            // The final count expects this result to still hold both roles after Admin is removed,
            // so FindAll's result is a snapshot and not a live view.
            var roles = identity.FindAll(c => c.Type == ClaimTypes.Role);
            Assert.Equal(new[] { "Admin", "Auditor" }, roles.Select(c => c.Value));
            Assert.True(identity.HasClaim(ClaimTypes.Role, "Admin"));

            // Given the instance that was added, RemoveClaim reports success with true.
            Assert.True(identity.RemoveClaim(admin));
            Assert.False(identity.HasClaim(c => c.Value == "Admin"));
            Assert.Equal(2, roles.Count());
        }

        [Fact]
        public void Principal_ChecksTheIdentitySetLast()
        {
            var principal = new ApplicationPrincipal(
                new ApplicationIdentity(new[] { new Claim(ClaimTypes.Role, "Admin") }, "Password"));
            Assert.True(principal.IsInRole("Admin"));
            Assert.True(principal.HasClaim(ClaimTypes.Role, "Admin"));
            Assert.False(principal.HasClaim(c => c.Value == "Auditor"));

            var next = new ApplicationIdentity(new[] { new Claim(ClaimTypes.Role, "Auditor") }, "Password");
            IIdentity received = null;
            principal.IdentityChanged += (sender, identity) => received = identity;
            // SetIdentity is expected to raise IdentityChanged with the new identity object
            // itself, which Assert.Same checks by reference.
            principal.SetIdentity(next);
            Assert.Same(next, received);
            // Admin came only from the replaced identity, so it no longer counts.
            Assert.False(principal.IsInRole("Admin"));
            Assert.True(principal.HasClaim(c => c.Value == "Auditor"));
        }

        [Fact]
        public void CustomClaimTypes_DecideNameAndRoles()
        {
            // The last two arguments name the claim types for the name and for roles, so "group"
            // supplies the roles and a standard ClaimTypes.Role claim is ignored by IsInRole.
            var identity = new ApplicationIdentity(new[]
            {
                new Claim("sub", "ann"), new Claim("group", "Admin"), new Claim(ClaimTypes.Role, "Auditor")
            }, "Token", "sub", "group");
            var principal = new ApplicationPrincipal(identity);
            Assert.Equal("ann", identity.Name);
            Assert.True(principal.IsInRole("Admin"));
            Assert.False(principal.IsInRole("Auditor"));
        }

        [Fact]
        public void ArgumentChecks_Throw()
        {
            var identity = new ApplicationIdentity();
            var principal = new ApplicationPrincipal(identity);
            Assert.Throws<ArgumentNullException>(() => new ApplicationPrincipal(null));
            Assert.Throws<ArgumentNullException>(() => identity.AddClaim(null));
            Assert.Throws<ArgumentNullException>(() => identity.AddClaims(null));
            Assert.Throws<ArgumentNullException>(() => identity.RemoveClaim(null));
            // Assert.Throws matches the exact type, so empty strings must throw ArgumentException
            // itself and not a subclass.
            Assert.Throws<ArgumentException>(() => identity.HasClaim("", "Admin"));
            Assert.Throws<ArgumentException>(() => principal.HasClaim(ClaimTypes.Role, ""));
            Assert.Throws<ArgumentNullException>(() => principal.HasClaim(null));
            Assert.Throws<ArgumentNullException>(() => principal.IsInRole(null));
            Assert.Throws<ArgumentException>(() => principal.IsInRole(""));
        }
    }
}
