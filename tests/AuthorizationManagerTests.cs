/*
 * Exercises the authorization manager against Thread.CurrentPrincipal, with each test first
 * signing in through SignIn or SignInUnauthenticated. CheckPermission is expected to read the
 * [Authorize] roles of the method that calls it. HasPermission<T> reads those roles from a named
 * field or property. Every check reads the thread's principal, so each assertion depends on the
 * latest sign-in before it.
 */
using Obmetra.PlexNet.Core.Security.Authorization;
using Obmetra.PlexNet.Core.Security.Claims;
using Obmetra.PlexNet.Core.Security.Principals;
using System.Runtime.CompilerServices;
using System.Security.Claims;
using System.Threading;
using Xunit;

namespace Obmetra.PlexNet.Core.Security.Tests
{
    public class AuthorizationManagerTests
    {
        private static readonly IAuthorizationManager Manager = new AuthorizationManager();

        [Authorize]
        public string Report { get; set; }

        [Authorize("Admin,Auditor")]
        public string AuditLog;

        /// <summary>
        /// The space after the comma is kept, so the test below expects this member to accept "
        /// Auditor" but reject "Auditor".
        /// </summary>
        [Authorize("Admin, Auditor")]
        public string Spaced { get; set; }

        /// <summary>
        /// This is [Authorize] without roles: the tests expect it to pass an authenticated
        /// principal and fail an unauthenticated one.
        /// </summary>
        [Authorize, MethodImpl(MethodImplOptions.NoInlining)]
        private static bool Open() => Manager.CheckPermission();

        [Authorize("Admin,Auditor"), MethodImpl(MethodImplOptions.NoInlining)]
        private static bool Approve() => Manager.CheckPermission();

        /// <summary>
        /// This method has no attribute at all, so CheckPermission is expected to deny even a
        /// signed-in user who has roles.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool Unguarded() => Manager.CheckPermission();

        private static void SignIn(params string[] roles)
        {
            // Because it is given an authentication type, this identity is authenticated, unlike
            // the parameterless one in SignInUnauthenticated.
            var identity = new ApplicationIdentity(new[] { new Claim(ClaimTypes.Name, "ann") }, "Password");
            foreach (var role in roles) identity.AddClaim(new Claim(ClaimTypes.Role, role));
            Thread.CurrentPrincipal = new ApplicationPrincipal(identity);
        }

        private static void SignInUnauthenticated()
        {
            Thread.CurrentPrincipal = new ApplicationPrincipal(new ApplicationIdentity());
        }

        [Fact]
        public void CheckPermission_ReadsTheGuardedCallersRoles()
        {
            SignIn("Auditor");
            Assert.True(Approve());
            Assert.True(Open());
            // The Auditor principal is still signed in, but with nothing to read on the caller the
            // answer is false.
            Assert.False(Unguarded());

            SignIn("Guest");
            Assert.False(Approve());
        }

        [Fact]
        public void CheckPermission_DeniesBlankRolesToAnUnauthenticatedPrincipal()
        {
            SignInUnauthenticated();
            Assert.False(Open());
        }

        [Fact]
        public void HasPermission_ReadsTheNamedMembersRoles()
        {
            SignIn("Admin");
            // AuditLog is a field and Report a property, and HasPermission resolves both by name.
            Assert.True(Manager.HasPermission<AuthorizationManagerTests>(nameof(AuditLog)));
            Assert.True(Manager.HasPermission<AuthorizationManagerTests>(nameof(Report)));

            SignIn("Guest");
            Assert.False(Manager.HasPermission<AuthorizationManagerTests>(nameof(AuditLog)));
        }

        [Fact]
        public void HasPermission_DeniesBlankRolesToAnUnauthenticatedPrincipal()
        {
            SignInUnauthenticated();
            Assert.False(Manager.HasPermission<AuthorizationManagerTests>(nameof(Report)));
        }

        [Fact]
        public void Roles_AreSplitOnCommasWithoutTrimming()
        {
            SignIn("Auditor");
            Assert.False(Manager.HasPermission<AuthorizationManagerTests>(nameof(Spaced)));

            SignIn(" Auditor");
            Assert.True(Manager.HasPermission<AuthorizationManagerTests>(nameof(Spaced)));
        }

        [Fact]
        public void IsInRole_AsksTheThreadsPrincipal()
        {
            SignIn("Admin");
            Assert.True(Manager.IsInRole("Admin"));
            Assert.False(Manager.IsInRole("Auditor"));

            // A null thread principal gives false rather than an exception.
            Thread.CurrentPrincipal = null;
            Assert.False(Manager.IsInRole("Admin"));
        }
    }
}
