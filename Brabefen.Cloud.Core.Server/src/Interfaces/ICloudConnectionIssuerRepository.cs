/*
 * Finds issuers by name, optionally at tenant level, or by Guid, and adds one, getting an issuer
 * back, or updates one.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface ICloudConnectionIssuerRepository
    {
        ICloudConnectionIssuer FindIssuerByName(string issuerName, bool tenantLevel = false);

        ICloudConnectionIssuer FindIssuerById(Guid issuerId);

        ICloudConnectionIssuer AddIssuer(ICloudConnectionIssuer issuer);

        void UpdateIssuer(ICloudConnectionIssuer issuer);
    }
}
