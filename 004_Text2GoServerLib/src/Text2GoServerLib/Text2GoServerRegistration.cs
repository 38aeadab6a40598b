/*
 * Publishes the speech server to its clients. The program creates it in its own
 * "Text2GoHttpServerDomain" AppDomain: it opens the IPC server channel on the fixed port name
 * PortName, with full deserialisation so that clients can hand in their event handlers, open to
 * the current user's processes only, and
 * registers Text2GoServer there as the singleton "Text2GoServer.rem", which Text2GoLocalServer
 * reaches at ipc://Text2GoServer/Text2GoServer.rem. A client channel lets the server call those
 * handlers back.
 */
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;

namespace Text2GoServerLib
{
	public class Text2GoServerRegistration
	{
		public const string PortName = "Text2GoServer";

		public Text2GoServerRegistration()
		{
			BinaryServerFormatterSinkProvider srvrSinkProvider = new BinaryServerFormatterSinkProvider();
			srvrSinkProvider.TypeFilterLevel = TypeFilterLevel.Full;

			IDictionary props = new Hashtable();
			props["name"] = "Text2GoServer";
			props["portName"] = PortName;
			props["authorizedGroup"] = WindowsIdentity.GetCurrent().Name;

			IpcServerChannel channel = new IpcServerChannel(props, srvrSinkProvider);
			ChannelServices.RegisterChannel(channel, false);
			ChannelServices.RegisterChannel(new IpcClientChannel("Text2GoServerCallbacks", new BinaryClientFormatterSinkProvider()), false);
			SecurityInterop.IntegrityLabelInterop.SetIpcIntegrityLabel(channel);

			RemotingConfiguration.RegisterWellKnownServiceType(
				typeof(Text2GoServer), "Text2GoServer.rem", WellKnownObjectMode.Singleton);
		}
	}
}
