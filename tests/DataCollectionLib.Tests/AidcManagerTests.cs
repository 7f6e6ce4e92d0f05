/*
 * Checks the binding from the managed side against the simulated device. App records the manager
 * handed to OnCreated and every connection event it receives, and Start makes one App both the
 * creation callback and the listener. FromJava brings Java-side objects in as managed wrappers, so
 * each test can act on the device and compare what the binding reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Com.Honeywell;
using Com.Honeywell.Aidc;
using Xunit;
using Device = com.honeywell.aidc.Device;

namespace DataCollectionLib.Tests
{
	/// <summary>
	/// The stand-in device is shared: each test plugs in scanners of its own name and reads only
	/// their events.
	/// </summary>
	public class AidcManagerTests
	{
		class AppContext : Android.Content.Context
		{
		}

		class App : Java.Lang.Object, AidcManager.ICreatedCallback, AidcManager.IBarcodeDeviceListener
		{
			public AidcManager Manager;
			public readonly List<BarcodeDeviceConnectionEvent> Events = new List<BarcodeDeviceConnectionEvent> ();

			public void OnCreated (AidcManager aidcManager)
			{
				Manager = aidcManager;
			}

			public void OnBarcodeDeviceConnectionEvent (BarcodeDeviceConnectionEvent connectionEvent)
			{
				Events.Add (connectionEvent);
			}

			public int [] Statuses (string name)
			{
				return Events.Where (e => e.BarcodeReaderInfo.Name == name).Select (e => e.ConnectionStatus).ToArray ();
			}
		}

		// A Java caller's own listener class.
		class JavaListener : com.honeywell.aidc.AidcManager.BarcodeDeviceListener
		{
			public com.honeywell.aidc.BarcodeDeviceConnectionEvent Received;

			public void onBarcodeDeviceConnectionEvent (com.honeywell.aidc.BarcodeDeviceConnectionEvent connectionEvent)
			{
				Received = connectionEvent;
			}
		}

		/// <summary>
		/// Adding the listener needs the manager, so it has to follow Create, which has run
		/// OnCreated by then.
		/// </summary>
		static App Start ()
		{
			App app = new App ();
			AidcManager.Create (new AppContext (), app);
			app.Manager.AddBarcodeDeviceListener (app);
			return app;
		}

		static string NewScanner ()
		{
			// A new GUID per call keeps each test's scanner apart in the device's shared scanner
			// table.
			return "ring " + Guid.NewGuid ();
		}

		static T FromJava<T> (object javaObject) where T : class, IJavaObject
		{
			// The object gets a fresh local reference whose ownership passes to GetObject. For a
			// class type, GetObject builds the wrapper through its (IntPtr, JniHandleOwnership)
			// constructor; for an interface, it builds the type named by the interface's Register
			// connector.
			return Java.Lang.Object.GetObject<T> (Device.NewLocalRef (javaObject), JniHandleOwnership.TransferLocalRef);
		}

		static IEnumerable<string> Names (IList<BarcodeReaderInfo> devices)
		{
			return devices.Select (info => info.Name);
		}

		[Fact]
		public void CreateHandsTheManagerToOnCreated ()
		{
			App app = new App ();
			AidcManager.Create (new AppContext (), app);
			Assert.NotNull (app.Manager);
		}

		[Fact]
		public void ContextIsTheOneGivenToCreate ()
		{
			AppContext context = new AppContext ();
			App app = new App ();
			AidcManager.Create (context, app);
			Assert.Same (context, app.Manager.Context);
		}

		[Fact]
		public void ListenerGetsConnectionEvents ()
		{
			App app = Start ();
			string name = NewScanner ();
			Device.PlugIn (name);
			Device.PullOut (name);
			// Events arrive in the order the device changes, so the plug-in comes before the
			// pull-out.
			Assert.Equal (new [] { AidcManager.BarcodeDeviceConnected, AidcManager.BarcodeDeviceDisconnected }, app.Statuses (name));
		}

		[Fact]
		public void DeviceListsFollowPlugInAndPullOut ()
		{
			AidcManager manager = Start ().Manager;
			string name = NewScanner ();
			Device.PlugIn (name);
			Assert.Contains (name, Names (manager.ListConnectedBarcodeDevices ()));
			Device.PullOut (name);
			// A pulled-out scanner stays known to the device, so it remains in the full list while
			// leaving the connected one.
			Assert.Contains (name, Names (manager.ListBarcodeDevices ()));
			Assert.DoesNotContain (name, Names (manager.ListConnectedBarcodeDevices ()));
		}

		[Fact]
		public void ReadersAreOnTheBuiltInAndTheNamedScanner ()
		{
			AidcManager manager = Start ().Manager;
			string name = NewScanner ();
			Device.PlugIn (name);
			// Without a name the reader opens on the built-in scanner, which the device starts
			// with as connected.
			Assert.Equal ("BarcodeReader on " + Device.BuiltIn, manager.CreateBarcodeReader ().ToString ());
			Assert.Equal ("BarcodeReader on " + name, manager.CreateBarcodeReader (name).ToString ());
		}

		[Fact]
		public void ExecuteReturnsTheServiceReply ()
		{
			Message request = FromJava<Message> (new com.honeywell.Message (Device.BuiltIn));
			Assert.Equal (Device.BuiltIn + ": connected", Start ().Manager.Execute (request).ToString ());
		}

		[Theory]
		[InlineData ("2026-12-13T11:38:41Z")]
		[InlineData (null)]
		public void FailureEventTimestampIsTheJavaEvents (string timestamp)
		{
			// The null case checks that a null Java string comes back as null rather than failing.
			Assert.Equal (timestamp, FromJava<BarcodeFailureEvent> (new com.honeywell.aidc.BarcodeFailureEvent (timestamp)).Timestamp);
		}

		[Fact]
		public void JavaListenerReceivesTheEventThroughTheInvoker ()
		{
			App app = Start ();
			string name = NewScanner ();
			Device.PlugIn (name);
			JavaListener javaListener = new JavaListener ();
			// JavaListener has no managed peer, so its wrapper comes from the interface's Register
			// connector. The call must carry the app's last event, the plug-in of name, through to
			// the Java method.
			FromJava<AidcManager.IBarcodeDeviceListener> (javaListener).OnBarcodeDeviceConnectionEvent (app.Events.Last ());
			Assert.Equal (name, javaListener.Received.getBarcodeReaderInfo ().getName ());
		}

		[Fact]
		public void InvokerRefusesAJavaObjectThatIsNoListener ()
		{
			// The failure must come at wrapping time, since the lambda makes no call on the
			// result.
			Assert.Throws<InvalidCastException> (() => FromJava<AidcManager.IBarcodeDeviceListener> (new com.honeywell.Message ("")));
		}

		[Fact]
		public void UnknownScannerIsRefused ()
		{
			Assert.Throws<ArgumentException> (() => Start ().Manager.CreateBarcodeReader (NewScanner ()));
		}

		[Fact]
		public void RemovedListenerAndClosedManagerGetNoEvents ()
		{
			App app = Start ();
			string name = NewScanner ();
			// While the listener is removed, the plug-in is not recorded. After Close the manager
			// no longer gets device events, so the pull-out is missed too, although the listener
			// was added back.
			app.Manager.RemoveBarcodeDeviceListener (app);
			Device.PlugIn (name);
			app.Manager.AddBarcodeDeviceListener (app);
			app.Manager.Close ();
			Device.PullOut (name);
			Assert.Empty (app.Statuses (name));
			Assert.Throws<InvalidOperationException> (() => app.Manager.ListBarcodeDevices ());
		}
	}
}
