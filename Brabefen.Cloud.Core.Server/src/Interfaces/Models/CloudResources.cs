using System.Collections.Generic;
using Brabefen.Cloud.Core.Interfaces;
using System.Runtime.Serialization;
using Brabefen.Cloud.Core.Interfaces.Constants;
using Brabefen.Cloud.Core.Interfaces.Models;

namespace Brabefen.Cloud.Core.Server.Interfaces.Models
{
	public class CloudResources<T> : IContinuableList<T> where T : class
	{
		private IList<T> _resources;
		private string _continuationToken;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CloudResources{T}"/> class.
		/// </summary>
		public CloudResources()
		{
			// Sets up an empty list and an empty token, so a fresh instance never hands out a null
			// Resources list.
			Reset();
		}

		#endregion

		#region Public Properties
		/// <summary>
		/// Gets or sets the cloud resources.
		/// </summary>
		/// <value>
		/// The cloud resources.
		/// </value>
		[DataMember]
		public IList<T> Resources
		{
			get
			{
				return _resources;
			}
			set
			{
				_resources = value;
			}
		}

		/// <summary>
		/// Gets or sets the continuation token.
		/// </summary>
		/// <value>
		/// The continuation token.
		/// </value>
		[DataMember]
		public string ContinuationToken
		{
			get
			{
				return _continuationToken;
			}
			set
			{
				_continuationToken = value;
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Resets the property values of this instance to their default values.
		/// </summary>
		public void Reset()
		{
			_resources = new List<T>();
			// An empty token, not null, is the reset value; code checking for the last page has to
			// handle both.
			_continuationToken = string.Empty;
		}

		#endregion
	}
}
