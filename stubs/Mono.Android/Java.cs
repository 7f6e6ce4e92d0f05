// Stand-in for the Android runtime's managed Java types: a wrapper holds a global JNI reference
// to its Java-side object, and an app's own subclass gets a Java peer of its own.
using System;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IJavaObject
	{
		public IntPtr Handle { get; private set; }

		public Object ()
		{
			Handle = JNIEnv.NewRef (new Peer (this));
		}

		public Object (IntPtr handle, JniHandleOwnership transfer)
		{
			Handle = transfer == JniHandleOwnership.TransferGlobalRef ? handle : JNIEnv.NewGlobalRef (handle);
			if (transfer == JniHandleOwnership.TransferLocalRef)
				JNIEnv.DeleteLocalRef (handle);
		}

		protected virtual IntPtr ThresholdClass {
			get { return IntPtr.Zero; }
		}

		protected virtual Type ThresholdType {
			get { return typeof (Object); }
		}

		public void Dispose ()
		{
			Dispose (true);
		}

		protected virtual void Dispose (bool disposing)
		{
			if (Handle != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (Handle);
			Handle = IntPtr.Zero;
		}

		/// <summary>
		/// Java's toString () of the Java-side object.
		/// </summary>
		public override string ToString ()
		{
			return JNIEnv.Get (Handle).ToString ();
		}

		public static T GetObject<T> (IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			return GetObject<T> (handle, transfer);
		}

		public static T GetObject<T> (IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			if (JNIEnv.Get (handle) is Peer peer) {
				if (transfer != JniHandleOwnership.DoNotTransfer)
					JNIEnv.DeleteLocalRef (handle);
				return (T) (IJavaObject) peer.Managed;
			}
			if (handle == IntPtr.Zero)
				return null;
			Type type = typeof (T);
			if (type.IsInterface)
				type = type.Assembly.GetType (type.GetCustomAttribute<RegisterAttribute> ().Connector.Replace ('/', '+'), true);
			return (T) Activator.CreateInstance (type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DoNotWrapExceptions, null, new object [] { handle, transfer }, null);
		}
	}
}

namespace Java.Util
{
	public interface IEventListener : IJavaObject
	{
	}

	/// <summary>
	/// Has no Source property, which Java.Util.EventObject in Android's runtime exposes.
	/// </summary>
	public class EventObject : Java.Lang.Object
	{
		protected EventObject (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}

namespace Android.Content
{
	/// <summary>
	/// Empty here, while Android's Context binding declares many members.
	/// </summary>
	public abstract class Context : Java.Lang.Object
	{
	}
}
