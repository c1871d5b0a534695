/*
 * Marks a method, property or field for checks, with Roles holding a comma-separated role list
 * that stays empty when the parameterless constructor is used.
 */
using System;

namespace Obmetra.PlexNet.Core.Security.Authorization
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property
      | AttributeTargets.Field, AllowMultiple = false)]
    public class AuthorizeAttribute : Attribute
    {
        public AuthorizeAttribute() { }

        public AuthorizeAttribute(string role)
        {
            Roles = role;
        }

        public string Roles { get; } = string.Empty;
    }
}
