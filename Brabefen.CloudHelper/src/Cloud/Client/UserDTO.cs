using System;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Client
{
    /// <summary>
    /// UserDTO
    /// </summary>
    [DataContract]
    public class UserDTO
    { 
    	/// <summary>Id</summary>
    	[DataMember]
    	public System.Guid id { get; set; }
    	/// <summary>UserName</summary>
    	[DataMember]
    	public string userName { get; set; }
    	/// <summary>Email</summary>
    	[DataMember]
    	public string email { get; set; }
    	/// <summary>FirstName</summary>
    	[DataMember]
    	public string firstName { get; set; }
    	/// <summary>LastName</summary>
    	[DataMember]
    	public string lastName { get; set; }
    	/// <summary>BusinessPhone</summary>
    	[DataMember]
    	public string businessPhone { get; set; }
    	/// <summary>CompanyName</summary>
    	[DataMember]
    	public string companyName { get; set; }
    	/// <summary>Language</summary>
    	[DataMember]
    	public string language { get; set; }
    	/// <summary>User primary in this tenant.</summary>
    	[DataMember]
    	public bool primaryInThisTenant { get; set; }
    	/// <summary>User is active.</summary>
    	[DataMember]
    	public bool active { get; set; }
    	/// <summary>Primary tenant for this user.</summary>
    	[DataMember]
    	public string tenant { get; set; }
    	/// <summary>SecurityStamp</summary>
    	[DataMember]
    	public string SecurityStamp { get; set; }
    	/// <summary>IsFirstLogin</summary>
    	[DataMember]
    	public bool isFirstLogin { get; set; }
    	/// <summary>LastLogin</summary>
    	[DataMember]
    	public Nullable<System.DateTime> lastLogin { get; set; }
    }
}
