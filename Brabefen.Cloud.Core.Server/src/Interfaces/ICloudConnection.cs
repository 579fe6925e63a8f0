/*
 * Describes a stored cloud connection: its owner, tenant, issuer Guid, tokens with expiry, state
 * flags, free-form string properties and the role Guids it is shared with. SharedWith has only a
 * getter, so roles change through the add, remove and clear methods. Created and LastModified are
 * nullable, so they can be unset.
 */
using System;
using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface ICloudConnection
    {
        string Name { get; set; }

        string Tenant { get; set; }

        bool IsExpired { get; }

        string AccessToken { get; set; }

        DateTime ExpiryDate { get; set; }

        Guid Id { get; set; }

        Guid Issuer { get; set; }

        string Note { get; set; }

        string RefreshToken { get; set; }

        string ResourceUri { get; set; }

        int Platform { get; set; }

        string Owner { get; set; }

        bool TenantScoped { get; set; }

        bool SharedConnection { get; set; }

        IEnumerable<Guid> SharedWith { get; }

        bool Inactive { get; set; }

        bool Incomplete { get; set; }

        IDictionary<string,string> Properties { get; set; }

        DateTime? Created { get; set; }

        DateTime? LastModified { get; set; }

        string GetRootUrl();

        void AddSharedRole(Guid role);

        void RemoveSharedRole(Guid role);

        void ClearSharedRoles();
    }
}
