/*
 * Builds an identity from the command line, where the first argument is the name and the second is
 * a comma-separated role list, and installs it as the thread's principal. It then prints what the
 * authorization manager answers. Ask runs the same three checks twice: once for that identity, and
 * again after the principal's identity is swapped for a name-only "guest". Each answer therefore
 * depends on whichever identity the thread principal holds at that call.
 */
using Obmetra.PlexNet.Core.Security.Authorization;
using Obmetra.PlexNet.Core.Security.Claims;
using Obmetra.PlexNet.Core.Security.Principals;
using System;
using System.Runtime.CompilerServices;
using System.Security.Claims;
using System.Threading;

namespace Obmetra.PlexNet.Core.Security.Example
{
    /// <summary>
    /// Signs in the user and roles given as arguments (none: anonymous) and prints what the
    /// library answers for them.
    /// </summary>
    public class Program
    {
        private static readonly IAuthorizationManager Manager = new AuthorizationManager();

        [Authorize("Auditor")]
        public string AuditLog { get; set; }

        // Not inlined, so CheckPermission finds this method as its caller in any build.
        [Authorize, MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ReadReport() => Manager.CheckPermission();

        [Authorize("Admin,Auditor"), MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ApproveReport() => Manager.CheckPermission();

        public static void Main(string[] args)
        {
            // RemoveEmptyEntries drops blank entries but does not trim: "Admin,,Auditor" gives two
            // roles, while "Admin, Auditor" gives "Admin" and " Auditor".
            string[] roles = args.Length > 1
                ? args[1].Split(',', StringSplitOptions.RemoveEmptyEntries)
                : new string[0];
            // Roles need a second argument, so any identity with roles also has a name; with no
            // arguments the parameterless constructor gives the anonymous identity.
            var identity = args.Length > 0
                ? new ApplicationIdentity(new[] { new Claim(ClaimTypes.Name, args[0]) }, "Example")
                : new ApplicationIdentity();
            foreach (var role in roles) identity.AddClaim(new Claim(ClaimTypes.Role, role));

            var principal = new ApplicationPrincipal(identity);
            // This must come before the checks, because the manager reads Thread.CurrentPrincipal
            // and not this local.
            Thread.CurrentPrincipal = principal;
            Console.WriteLine($"Name: {identity.Name ?? "(none)"}");
            Console.WriteLine($"IsAuthenticated: {identity.IsAuthenticated}");
            Console.WriteLine($"IsAnonymous: {identity.IsAnonymous}");
            foreach (var role in roles) Console.WriteLine($"IsInRole({role}): {Manager.IsInRole(role)}");
            Ask();

            // The handler is subscribed after the first Ask, so only the swap below is reported.
            principal.IdentityChanged += (sender, changed) =>
                Console.WriteLine($"IdentityChanged: {changed.Name}, IsAuthenticated: {changed.IsAuthenticated}");
            // The same principal object stays on the thread, so the second Ask sees this role-less
            // identity without Thread.CurrentPrincipal being reassigned.
            principal.SetIdentity(new ApplicationIdentity(new[] { new Claim(ClaimTypes.Name, "guest") }, "Example"));
            Ask();
        }

        private static void Ask()
        {
            Console.WriteLine($"ReadReport [Authorize]: {ReadReport()}");
            Console.WriteLine($"ApproveReport [Authorize(\"Admin,Auditor\")]: {ApproveReport()}");
            Console.WriteLine($"HasPermission<Program>(\"AuditLog\") [Authorize(\"Auditor\")]: "
                + Manager.HasPermission<Program>(nameof(AuditLog)));
        }
    }
}
