/*
 * Abstract base for a stored app session that holds an access token, its expiry and a refresh
 * token, keyed by Id and mapped to the ApplicationSessions table through the storage attributes.
 * As an ITenantDataEntity, each session carries a Tenant plus Created and LastModified timestamps.
 * The properties are plain field wrappers with no checks, and nothing here refreshes or validates
 * tokens.
 */
using Brabefen.Cloud.Core.Server.Storage;
using System;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    /// <summary>
    /// Ties the entity to the ApplicationSessions table; renaming the table means changing this
    /// attribute.
    /// </summary>
    [SqlTable("ApplicationSessions")]
    public abstract class ApplicationSession: ITenantDataEntity
    {
        private Guid _sessionId;
        private DateTime? _createdDate;
        private DateTime? _modifiedDate;
        private string _accessToken;
        private DateTime? _accessTokenExpiry;
        private string _refreshToken;
        private string _appName;
        public string Tenant { get; set; }
        public DateTime? Created
        {
            get
            {
                return _createdDate;
            }
            set
            {
                _createdDate = value;
            }
        }
        public DateTime? LastModified
        {
            get
            {
                return _modifiedDate;
            }
            set
            {
                _modifiedDate = value;
            }
        }
        /// <summary>
        /// Marks Id as the key column for storage.
        /// </summary>
        [SqlKey]
        public Guid Id
        {
            get
            {
                return _sessionId;
            }
            set
            {
                _sessionId = value;
            }
        }
        public string AccessToken
        {
            get
            {
                return _accessToken;
            }
            set
            {
                _accessToken = value;
            }
        }
        /// <summary>
        /// Nullable, so a session can exist with no recorded expiry.
        /// </summary>
        public DateTime? AccessTokenExpiry
        {
            get
            {
                return _accessTokenExpiry;
            }
            set
            {
                _accessTokenExpiry = value;
            }
        }
        public string RefreshToken
        {
            get
            {
                return _refreshToken;
            }
            set
            {
                _refreshToken = value;
            }
        }
        public string AppName
        {
            get
            {
                return _appName;
            }
            set
            {
                _appName = value;
            }
        }
    }
}
