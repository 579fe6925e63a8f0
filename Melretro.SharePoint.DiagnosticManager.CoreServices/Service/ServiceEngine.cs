/*
 * Keeps one process-wide engine that opens a TCP remoting channel on the collection service's port
 * and publishes two objects on it: the remote control under its type name and a CoreWebService at
 * the CoreWeb URI. Start and Stop set State and StatusMessage, which
 * CoreWebService.GetSchedulerState reads. A failed Start records the error, tears down whatever it
 * had opened through Stop, and rethrows.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;

namespace Melretro.SharePoint.DiagnosticManager.CoreServices.Service
{
    /// <summary>
    /// The collection service's engine. Start publishes the remote control on the service's TCP
    /// port under its type name; Stop withdraws it and closes the port.
    /// </summary>
    public sealed class ServiceEngine
    {
        public enum EngineState { Stopped = 0, Running = 1 }

        /// <summary>
        /// Lazy builds the engine on the first read of Instance; with its default mode, concurrent
        /// first reads still create only one engine.
        /// </summary>
        private static readonly Lazy<ServiceEngine> instance = new Lazy<ServiceEngine>(() => new ServiceEngine());
        private static TracerX.Logger logX = TracerX.Logger.GetLogger("ServiceEngine");

        /// <summary>
        /// Kept so that Stop can withdraw exactly the objects and channel that Start registered.
        /// </summary>
        private TcpChannel channel;
        private ServiceEngineRemoteControl2 remoteControl;
        private CoreWebService coreWeb;

        public static ServiceEngine Instance { get { return instance.Value; } }

        public EngineState State { get; private set; }
        public string StatusMessage { get; private set; }
        public string LastErrorMessage { get; private set; }

        private ServiceEngine()
        {
            StatusMessage = "Stopped";
            LastErrorMessage = string.Empty;
        }

        public void Start()
        {
            using (logX.InfoCall())
            {
                try
                {
                    // Binding the port throws if another listener already holds it, which sends
                    // control to the catch below.
                    channel = new TcpChannel(CoreGlobals.CollectionService_DefaultTcpPort);
                    // The channel is registered with ensureSecurity set to false.
                    ChannelServices.RegisterChannel(channel, false);
                    remoteControl = new ServiceEngineRemoteControl2();
                    RemotingServices.Marshal(remoteControl, typeof(ServiceEngineRemoteControl2).Name);
                    coreWeb = new CoreWebService();
                    RemotingServices.Marshal(coreWeb, CoreWeb.Constants.CoreWebRemoteURI);
                    State = EngineState.Running;
                    StatusMessage = "Running";
                    logX.InfoFormat("Remote control published at tcp://{0}:{1}/{2}", Environment.MachineName, CoreGlobals.CollectionService_DefaultTcpPort, typeof(ServiceEngineRemoteControl2).Name);
                }
                catch (Exception e)
                {
                    LastErrorMessage = e.Message;
                    // Stop checks each field for null, so it undoes only the steps that succeeded
                    // before the failure.
                    Stop();
                    throw;
                }
            }
        }

        public void Stop()
        {
            using (logX.InfoCall())
            {
                // The objects are disconnected before the channel closes so that no published
                // object is left on a closed channel. A second call finds the fields null and only
                // resets the state.
                if (remoteControl != null)
                    RemotingServices.Disconnect(remoteControl);
                remoteControl = null;
                if (coreWeb != null)
                    RemotingServices.Disconnect(coreWeb);
                coreWeb = null;
                if (channel != null)
                {
                    channel.StopListening(null);
                    ChannelServices.UnregisterChannel(channel);
                }
                channel = null;
                State = EngineState.Stopped;
                StatusMessage = "Stopped";
            }
        }
    }
}
