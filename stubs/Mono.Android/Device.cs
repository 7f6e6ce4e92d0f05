// Stand-in for a scanner device and its service, not the real ones: the Java classes that the
// binding calls, under their JNI names, over a simulated device whose external scanners the
// host side (Device) plugs in and pulls out.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace android.content
{
	/// <summary>
	/// Declares no members, while Android's android.content.Context is an abstract class whose many
	/// abstract methods a real context implements.
	/// </summary>
	public abstract class Context
	{
	}
}

namespace com.honeywell
{
	public class Message
	{
		readonly string text;

		public Message (string text)
		{
			this.text = text;
		}

		public override string ToString ()
		{
			return text;
		}
	}
}

namespace com.honeywell.aidc
{
	/// <summary>
	/// The host side of the simulated device: its scanners, by name, with whether each is
	/// connected now, and the managers that are open on it.
	/// </summary>
	public static class Device
	{
		public const string BuiltIn = "built-in scanner";

		internal static readonly Dictionary<string, bool> Scanners = new Dictionary<string, bool> { { BuiltIn, true } };
		internal static readonly List<AidcManager> Managers = new List<AidcManager> ();

		public static void PlugIn (string name)
		{
			Connect (name, AidcManager.BARCODE_DEVICE_CONNECTED);
		}

		public static void PullOut (string name)
		{
			Connect (name, AidcManager.BARCODE_DEVICE_DISCONNECTED);
		}

		static void Connect (string name, int status)
		{
			Scanners [name] = status == AidcManager.BARCODE_DEVICE_CONNECTED;
			BarcodeDeviceConnectionEvent connectionEvent = new BarcodeDeviceConnectionEvent (new BarcodeReaderInfo (name), status);
			foreach (AidcManager manager in Managers.ToList ())
				manager.Deliver (connectionEvent);
		}

		/// <summary>
		/// Hands a Java-side object to C# as a new local reference.
		/// </summary>
		public static IntPtr NewLocalRef (object javaObject)
		{
			return JNIEnv.NewRef (javaObject);
		}
	}

	public class AidcManager
	{
		public const int BARCODE_DEVICE_CONNECTED = 1;
		public const int BARCODE_DEVICE_DISCONNECTED = 0;

		public interface CreatedCallback
		{
			void onCreated (AidcManager manager);
		}

		public interface BarcodeDeviceListener
		{
			void onBarcodeDeviceConnectionEvent (BarcodeDeviceConnectionEvent connectionEvent);
		}

		readonly android.content.Context context;
		readonly List<BarcodeDeviceListener> listeners = new List<BarcodeDeviceListener> ();

		AidcManager (android.content.Context context)
		{
			this.context = context;
		}

		public static void create (android.content.Context context, CreatedCallback callback)
		{
			AidcManager manager = new AidcManager (context);
			Device.Managers.Add (manager);
			callback.onCreated (manager);
		}

		AidcManager Open ()
		{
			if (!Device.Managers.Contains (this))
				throw new InvalidOperationException ("the AidcManager is closed");
			return this;
		}

		internal void Deliver (BarcodeDeviceConnectionEvent connectionEvent)
		{
			foreach (BarcodeDeviceListener listener in listeners.ToList ())
				listener.onBarcodeDeviceConnectionEvent (connectionEvent);
		}

		public android.content.Context getContext ()
		{
			return Open ().context;
		}

		public void addBarcodeDeviceListener (BarcodeDeviceListener listener)
		{
			Open ().listeners.Add (listener);
		}

		public void removeBarcodeDeviceListener (BarcodeDeviceListener listener)
		{
			Open ().listeners.Remove (listener);
		}

		public List<BarcodeReaderInfo> listBarcodeDevices ()
		{
			return Open ().Devices (false);
		}

		public List<BarcodeReaderInfo> listConnectedBarcodeDevices ()
		{
			return Open ().Devices (true);
		}

		List<BarcodeReaderInfo> Devices (bool connectedOnly)
		{
			return Device.Scanners.Where (s => s.Value || !connectedOnly).Select (s => new BarcodeReaderInfo (s.Key)).ToList ();
		}

		public BarcodeReader createBarcodeReader ()
		{
			return createBarcodeReader (Device.BuiltIn);
		}

		public BarcodeReader createBarcodeReader (string name)
		{
			if (!Open ().Devices (true).Any (s => s.getName () == name))
				throw new ArgumentException ($"no connected scanner named '{name}'");
			return new BarcodeReader (name);
		}

		public com.honeywell.Message execute (com.honeywell.Message message)
		{
			Open ();
			string request = message.ToString ();
			if (!Device.Scanners.TryGetValue (request, out bool connected))
				return new com.honeywell.Message ($"unknown request '{request}'");
			return new com.honeywell.Message (request + (connected ? ": connected" : ": disconnected"));
		}

		public void close ()
		{
			Device.Managers.Remove (Open ());
		}
	}

	public class BarcodeReader
	{
		readonly string name;

		internal BarcodeReader (string name)
		{
			this.name = name;
		}

		public override string ToString ()
		{
			return "BarcodeReader on " + name;
		}
	}

	public class BarcodeReaderInfo
	{
		readonly string name;

		internal BarcodeReaderInfo (string name)
		{
			this.name = name;
		}

		public string getName ()
		{
			return name;
		}
	}

	public class BarcodeDeviceConnectionEvent
	{
		readonly BarcodeReaderInfo info;
		readonly int status;

		internal BarcodeDeviceConnectionEvent (BarcodeReaderInfo info, int status)
		{
			this.info = info;
			this.status = status;
		}

		public BarcodeReaderInfo getBarcodeReaderInfo ()
		{
			return info;
		}

		public int getConnectionStatus ()
		{
			return status;
		}
	}

	public class BarcodeFailureEvent
	{
		readonly string timestamp;

		public BarcodeFailureEvent (string timestamp)
		{
			this.timestamp = timestamp;
		}

		public string getTimestamp ()
		{
			return timestamp;
		}
	}
}
