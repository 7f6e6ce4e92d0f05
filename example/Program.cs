/*
 * Drives the binding once against the simulated device and prints what it sees. One Example object
 * serves as both the creation callback and the connection listener. Main plugs a ring scanner in
 * and out, lists the devices, opens readers, sends a request through Execute and closes the
 * manager.
 */
using System;
using System.Linq;
using Android.Runtime;
using Com.Honeywell;
using Com.Honeywell.Aidc;
using Device = com.honeywell.aidc.Device;

/// <summary>
/// Uses the library as an app does. The Device calls and the Java message made below are the
/// host's part, done through the stand-in of stubs/.
/// </summary>
class Example : Java.Lang.Object, AidcManager.ICreatedCallback, AidcManager.IBarcodeDeviceListener
{
	class AppContext : Android.Content.Context
	{
	}

	AidcManager manager;

	public void OnCreated (AidcManager aidcManager)
	{
		manager = aidcManager;
	}

	public void OnBarcodeDeviceConnectionEvent (BarcodeDeviceConnectionEvent connectionEvent)
	{
		string status = connectionEvent.ConnectionStatus == AidcManager.BarcodeDeviceConnected ? "connected" : "disconnected";
		Console.WriteLine ($"event: {connectionEvent.BarcodeReaderInfo.Name} {status}");
	}

	static void Main ()
	{
		Example app = new Example ();
		AppContext context = new AppContext ();
		AidcManager.Create (context, app);
		// Relies on OnCreated having already run inside Create; otherwise manager would still be
		// null here.
		AidcManager manager = app.manager;
		Console.WriteLine ("context is the app's own: " + (manager.Context == context));
		manager.AddBarcodeDeviceListener (app);

		Device.PlugIn ("ring scanner");
		Device.PullOut ("ring scanner");
		Console.WriteLine ("devices: " + string.Join (", ", manager.ListBarcodeDevices ().Select (info => info.Name)));
		Console.WriteLine ("connected: " + string.Join (", ", manager.ListConnectedBarcodeDevices ().Select (info => info.Name)));

		// Plugged back in because a reader can only be created on a connected scanner.
		Device.PlugIn ("ring scanner");
		Console.WriteLine (manager.CreateBarcodeReader ());
		Console.WriteLine (manager.CreateBarcodeReader ("ring scanner"));
		try {
			manager.CreateBarcodeReader ("no such scanner");
		} catch (ArgumentException e) {
			Console.WriteLine ("refused: " + e.Message);
		}

		Message request = Java.Lang.Object.GetObject<Message> (Device.NewLocalRef (new com.honeywell.Message ("ring scanner")), JniHandleOwnership.TransferLocalRef);
		// The service answers a known scanner name with its state, so the reply here is "ring
		// scanner: connected".
		Console.WriteLine ("reply: " + manager.Execute (request));
		manager.Close ();
	}
}
