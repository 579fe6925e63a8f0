/*
 * Carries a user's context as a data contract (tenant, session, user, role ids, correlation id and
 * language), with two helpers that read it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Brabefen.CloudHelper.AuthenticationService.Models
{
    /// <summary>UserContextDTO</summary>
    [DataContract]
    public class UserContextDTO
    {
        /// <summary>CurrentTenant</summary>
        [DataMember]
        public string CurrentTenant { get; set; }
        /// <summary>SessionId</summary>
        [DataMember]
        public System.Guid SessionId { get; set; }
        /// <summary>UserId</summary>
        [DataMember]
        public System.Guid UserId { get; set; }
        /// <summary>UserName</summary>
        [DataMember]
        public string UserName { get; set; }
        /// <summary>UserRoles</summary>
        [DataMember]
        public List<System.Guid> UserRoles { get; set; }
        /// <summary>CorrelationId</summary>
        [DataMember]
        public string CorrelationId { get; set; }
        /// <summary>Language</summary>
        [DataMember]
        public string Language { get; set; }

        /// <summary>
        /// A context counts as known as soon as CurrentTenant is non-null; an empty string still
        /// counts, and no other field is checked.
        /// </summary>
        public bool ContextIsKnown()
        {
            return CurrentTenant != null;
        }

        public bool IsUserInRole(Guid roleId)
        {
            List<Guid> roles = UserRoles;
            // Null or empty UserRoles gives false rather than throwing; otherwise a linear scan
            // returns true at the first Guid equal to roleId, so duplicate roles are harmless.
            if (roles == null || roles.Count == 0)
            {
                return false;
            }
            foreach (var guid in roles)
            {
                if (guid == roleId)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
