using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Brabefen.Cloud.Client;
using Brabefen.Cloud.Core.Interfaces;
using Brabefen.Cloud.Monitor.OData.Interfaces;

namespace Brabefen.Cloud.Monitor.OData.Client
{
	/// <summary>
	/// Wraps one authenticated client and retries a failed operation once after renewing the token.
	/// </summary>
	public class ODataConnection : IConnection
	{
		private IClient simpleODataClient;
		private string baseUri;
		private string tokenUri;
		private string clientId;
		private string user;
		private string password;
		private Func<IClient, bool> authenticationTest;
		private int operationsPerBatch;
		private double requestTimeout;

		/// <summary>
		/// 	Operations are grouped and posted in batches. The number of operations in a batch depends on the environment and can be managed by the user.
		/// </summary>
		public int OperationsPerBatch
		{
			get
			{
				return this.operationsPerBatch;
			}
		}

		/// <summary>
		/// 	Invokes a web service passing the client id, authentication URL, user and password obtaining a token.
		/// </summary>
		/// <param name="clientId">Environment client id.</param>
		/// <param name="authUrl">Environment base URL that represents the authentication service address.</param>
		/// <param name="user">Username.</param>
		/// <param name="password">Password.</param>
		private async Task<string> GetToken(string clientId, string authUrl, string user, string password)
		{
			try
			{
				var _authClient = new AuthenticationServiceClient(clientId, new Uri(this.tokenUri), (string)null);
				var response = await _authClient.AuthenticateAsync(user, password);
				var token = response.Token;

				return token;
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// 	Constructs a BCS OData connection.
		/// </summary>
		/// <param name="baseUri">Environment base URI that represents the service address.</param>
		/// <param name="tokenUri">Environment base URI that represents the authentication service address.</param>
		/// <param name="clientId">Environment client id.</param>
		/// <param name="user">Username.</param>
		/// <param name="password">Password.</param>
		/// <param name="authenticationTest">Test to see whether is authenticated, e.g. requesting root service document.</param>
		/// <param name="operationsPerBatch">Dictates the number of operations to be posted in a batch.</param>
		/// <param name="requestTimeout">In milliseconds, conducted to HTTP requests. Zero by default (infinity).</param>
		public ODataConnection(string baseUri, string tokenUri, string clientId, string user, string password, Func<IClient, bool> authenticationTest, int operationsPerBatch, double requestTimeout = 0)
		{
			this.baseUri = baseUri;
			this.tokenUri = tokenUri;
			this.clientId = clientId;
			this.user = user;
			this.password = password;
			this.authenticationTest = authenticationTest;
			this.operationsPerBatch = operationsPerBatch;
			this.requestTimeout = requestTimeout;

			// The client starts with an empty token, so the first call fails until RenewToken
			// runs, either directly or through the retry in Execute.
			this.simpleODataClient = new SimpleODataClient(this.baseUri, string.Empty, requestTimeout);
		}

		/// <summary>
		/// 	Tests whether the connection is established.
		/// </summary>
		/// <returns>True if connected; otherwise, false.</returns>
		public bool IsAuthenticated()
		{
			try
			{
				return this.authenticationTest(this.simpleODataClient);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// 	Calls for a web service that generates a token, for treading the connection to be established.
		/// </summary>
		/// <param name="clientId">Environment client id.</param>
		/// <param name="user">Username.</param>
		/// <param name="password">Password.</param>
		public void RenewToken(string clientId = null, string user = null, string password = null)
		{
			// Stored credentials are replaced when clientId or user is given, or when a password
			// is given. The three values are replaced together, so any omitted value becomes null.
			if (!(string.IsNullOrWhiteSpace(clientId) && string.IsNullOrWhiteSpace(user)) || !string.IsNullOrWhiteSpace(password))
			{
				this.clientId = clientId;
				this.user = user;
				this.password = password;
			}

			try
			{
				var _authClient = new AuthenticationServiceClient(this.clientId, new Uri(this.tokenUri), (string)null);

				// Blocks on the async call through Result; a failure arrives wrapped in an
				// AggregateException.
				this.simpleODataClient.Token = _authClient.AuthenticateAsync(this.user, this.password).Result.Token;
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// 	Executes an OData operation.
		/// </summary>
		/// <param name="operation">Delegate that stores the OData operation to be performed.</param>
		public void Execute(Action<IClient> operation)
		{
			try
			{
				operation(this.simpleODataClient);
			}
			catch (Exception e)
			{
				// If the authentication test still passes, the failure is not about the token and
				// is rethrown. Throw e resets the stack trace.
				if (this.IsAuthenticated())
				{
					throw e;
				}

				try
				{
					// RenewToken with no arguments keeps the stored credentials.
					this.RenewToken();
				}
				catch (Exception e1)
				{
					throw new Exception(string.Format("It was not possible authenticating to {0} using current user and password.", this.tokenUri), e1);
				}

				try
				{
					// The operation runs a second time, so any partial effects of the first
					// attempt may be repeated.
					operation(this.simpleODataClient);
				}
				catch (Exception e1)
				{
					throw e1;
				}
			}
		}

		/// <summary>
		/// 	Takes a group of operations to be posted in a batch. Waits until batch execution is complete.
		/// </summary>
		/// <param name="operations">Queue of operations to be posted.</param>
		public void ExecuteBatch(Queue<Action<IBatch>> operations)
		{
			try
			{
				while (operations.Count > 0)
				{
					// Each pass dequeues up to operationsPerBatch operations and sends
					// them as one batch. Example: 25 queued with 10 per batch gives batches of 10,
					// 10 and 5. If operationsPerBatch is zero or less, nothing is dequeued and the
					// loop never ends.
					var current = new List<Action<IBatch>>();
					for (var i = 0; i < this.operationsPerBatch && operations.Count > 0; i++)
					{
						current.Add(operations.Dequeue());
					}

					this.Execute(c =>
					{
						var batch = new SimpleODataBatch(c);

						// The same operations are used again on the retry after token renewal.
						foreach (var current_operation in current)
						{
							current_operation(batch);
						}

						batch.ExecuteAsync().Wait();
					});
				}
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// 	Checks on operations that are expected to be found; confirming the POST in each selected one.
		/// </summary>
		/// <param name="operations">Collection of operation where id of its entry is expected to be found by a GET request.</param>
		/// <returns>Collection of operations confirmed as posted.</returns>
		public IEnumerable<IOperation> GetSuccessfullyPosted(IEnumerable<IOperation> operations)
		{
			var successfullyPosted = new List<IOperation>();
			foreach (var operation in operations)
			{
				// Only dictionary-typed operations are checked; others are never reported as
				// posted.
				if (operation is SimpleODataOperation<IDictionary<string, object>>)
				{
						// The private key field is read by reflection and used as a filter
						// expression. A key that is not a string reads as null and the operation
						// is skipped.
						var key = typeof(SimpleODataOperation<IDictionary<string, object>>).GetField("key", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(operation) as string;
						if (string.IsNullOrWhiteSpace(key))
						{
							continue;
						}

						try
						{
							this.Execute(c =>
							{
								var response = ((SimpleODataOperation<IDictionary<string, object>>)((SimpleODataOperation<IDictionary<string, object>>)operation)
									.Filter(key))
									.FindEntriesAsync(((SimpleODataClient)c).Client).Result;
								// Any single matching entry is enough to count the operation as
								// posted.
								if (
									response
										.GetEnumerator()
										.MoveNext())
								{
									successfullyPosted.Add(operation);
								}
							});
						}
						catch
						{
							throw;
						}
				}
			}

			return successfullyPosted;
		}
	}
}
