/*
 * Fixed Guid identifiers for three metrics: tenancy users, bytes written and files written. Being
 * static readonly, each is parsed once when the type initializes.
 */
using System;

namespace Brabefen.Cloud.Core.Server.Constants
{
    public class WellKnownMetricIds
    {
        public static readonly Guid TenancyUsers = new Guid("277bccec-f304-49ad-aa64-6b8bc3d59351");

        public static readonly Guid BytesWritten = new Guid("80cb8363-5162-46bc-87e6-c8378e5c5ab9");

        public static readonly Guid FilesWritten = new Guid("321f20fb-0100-4924-a590-fc12a89978d5");
    }
}
