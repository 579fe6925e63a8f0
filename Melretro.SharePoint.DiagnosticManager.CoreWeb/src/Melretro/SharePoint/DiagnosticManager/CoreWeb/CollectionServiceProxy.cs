using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace Melretro.SharePoint.DiagnosticManager.CoreWeb
{
	public class CollectionServiceProxy : IDisposable
	{
		private string _server = string.Empty;
		private bool _disposed = false;

		private int _port;
		private ICoreWebInterface _coreWeb;

		public string Server
		{
			get
			{ return _server; }
		}

		public int Port
		{
			get { return _port; }
		}

		public ICoreWebInterface CSWeb
		{ get { return _coreWeb; } }

		public CollectionServiceProxy(string server, int port)
		{
			if (string.IsNullOrEmpty(server))
			{
				throw new Exception("Brabefen Diagnostic Manager Collection Service server is not specified.");
			}

			// Only zero is rejected here, so any other value reaches the URI unchanged.
			if (port == 0)
			{
				throw new Exception("The port number for connecting to the Melretro SharePoint Diagnostic Manager service is invalid.");
			}
			
			this._server = server;
			this._port = port;

			TcpChannel channel = new TcpChannel();

			try
			{
				ChannelServices.RegisterChannel(channel, true);

				string RemoteURI = String.Format("tcp://{0}:{1}/{2}", server, port, Constants.CoreWebRemoteURI);

				// Activator.GetObject builds a transparent proxy without contacting the server, so
				// the first network call happens on the first use of CSWeb.
				_coreWeb = (ICoreWebInterface)Activator.GetObject(typeof(ICoreWebInterface), RemoteURI);
			}
			catch (Exception e)
			{
				throw e;
			}
			finally
			{
				// The finally block unregisters the channel whether or not the proxy was created.
				ChannelServices.UnregisterChannel(channel);
			}
		}

		// Destructor
		~CollectionServiceProxy()
		{
			this.dispose( false);
		}

		public void Dispose()
		{
			dispose( true);
			GC.SuppressFinalize( this);
		}

		/// <summary>
		/// The _disposed flag makes repeat calls from Dispose or the finalizer do nothing.
		/// </summary>
		private void dispose( bool disposing)
		{
			if (!_disposed)
			{
				_disposed = true;
			}
		}

	}
}
