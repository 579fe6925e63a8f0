using Brabefen.Cloud.Monitor.OData.Interfaces;
using Simple.OData.Client;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;

namespace Brabefen.Cloud.Monitor.OData.Client
{
	public class SimpleODataClient : IClient
	{
		private ODataClient client;
		private string token;

		/// <summary>
		/// 	OData client.
		/// </summary>
		public ODataClient Client
		{
			get
			{
				return this.client;
			}
		}

		//// Constructors

		/// <summary>
		/// 	Builder for OData client.
		/// </summary>
		/// <param name="baseUri">URI that represents the target OData endpoint.</param>
		/// <param name="token">Authentication token.</param>
		/// <param name="RequestTimeout">In milliseconds, conducted to HTTP requests. Zero by default (infinity).</param>
		public SimpleODataClient(string baseUri, string token, double RequestTimeout = 0)
		{
			this.token = token;

			var settings = new ODataClientSettings();

			settings.BaseUri = new Uri(baseUri);
			// The header is built on every request from the current field, so a token changed
			// through Token applies to later requests without rebuilding the client.
			settings.BeforeRequest += httpRequestMessage =>
			{
				httpRequestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", this.token);
			};
			// A zero or negative timeout leaves the library default in place.
			if (RequestTimeout > 0)
			{
				settings.RequestTimeout = TimeSpan.FromMilliseconds(RequestTimeout);
			}
			this.client = new ODataClient(settings);

		}

		/// <summary>
		/// 	Allows setting and retrieving the token.
		/// </summary>
		public string Token
		{
			get
			{
				return this.token;
			}
			set
			{
				this.token = value;
			}
		}

		/// <summary>
		/// Both variants return the same fluent interface; only the persistable one supports
		/// Serialize.
		/// </summary>
		private IOperation<T> BuildOperation<T>(string collectionName, bool persistable)
			where T : class
		{
			if (!persistable)
			{
				var simple = new SimpleODataOperation<T>(this);
				return simple.For(collectionName);
			}

			var persistableSimple = new PersistableSimpleODataOperation<T>(this);
			return persistableSimple.For(collectionName);
		}

		/// <summary>
		/// 	Result type is <c>IDictionary<![CDATA[<]]>string, object<![CDATA[>]]></c>. To be used when return type is unknown.
		/// </summary>
		/// <param name="collectionName">Name of the target collection.</param>
		/// <param name="persistable">States whether the operation should be serializable or not.</param>
		public IOperation<IDictionary<string, object>> For(string collectionName, bool persistable = false)
		{
			return this.BuildOperation<IDictionary<string, object>>(collectionName, persistable);
		}
	}
}
