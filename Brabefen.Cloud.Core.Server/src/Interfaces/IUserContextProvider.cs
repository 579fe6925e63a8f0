using System;
using System.Collections.Generic;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
	/// <summary>
	/// Identity and request context for the caller. Check ContextIsKnown before reading these
	/// values. The backplane access token expires at AccessTokenExpiryUtc, which is in UTC and
	/// should be compared with DateTime.UtcNow, not local time. SessionId is obsolete; use ClientId
	/// and RefreshToken instead.
	/// </summary>
	public interface IUserContextProvider
	{
		/// <summary>
		/// Boolean of if the provider knows the user context at the current moment
		/// </summary>
		/// <returns></returns>
		bool ContextIsKnown();

		/// <summary>
		/// Current Tenant, retrieved from User Context Info
		/// </summary>
		string CurrentTenant { get; }
		/// <summary>
		/// Username of the current authenticated user
		/// </summary>
		string UserName { get; }
		/// <summary>
		/// Id of the current authenticated user
		/// </summary>
		Guid UserId { get; }
		/// <summary>
		/// The roles of the current user
		/// </summary>
		List<Guid> UserRoles { get; }
		/// <summary>
		/// Returns true if the user has the role
		/// </summary>
		/// <param name="roleId"></param>
		/// <returns></returns>
		bool IsUserInRole(Guid roleId);
		/// <summary>
		/// The session id of the current session
		/// </summary>
		[Obsolete("Sessions are deprecated in favor of using the ClientId and RefreshToken properties of this class directly.", false)]
		Guid SessionId { get; }
		/// <summary>
		/// The correlation ID for this request
		/// </summary>
		string CorrelationId { get; }
		/// <summary>
		/// The language for this request
		/// </summary>
		string Language { get; }
		/// <summary>
		/// The client ID for backplane.
		/// </summary>
		string ClientId { get; }
		/// <summary>
		/// The refresh token for backplane.
		/// </summary>
		string RefreshToken { get; }
		/// <summary>
		/// The access token for backplane.
		/// </summary>
		string AccessToken { get; }
		/// <summary>
		/// The expiration of the backplane access token. Can be compared to DateTime.UtcNow.
		/// </summary>
		DateTime AccessTokenExpiryUtc { get; }
	}
}
