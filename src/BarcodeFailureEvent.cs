/*
 * Wraps a Java failure event and exposes only its timestamp, read as a string through one lazily
 * cached method ID.
 */
using System;
using Android.Runtime;

namespace Com.Honeywell.Aidc {
	[Register ("com/honeywell/aidc/BarcodeFailureEvent", DoNotGenerateAcw = true)]
	public sealed class BarcodeFailureEvent : Java.Util.EventObject {

		internal static IntPtr java_class_handle;

		static IntPtr id_getTimestamp;

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/honeywell/aidc/BarcodeFailureEvent", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (BarcodeFailureEvent); }
		}

		internal BarcodeFailureEvent (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public string Timestamp {
			[Register ("getTimestamp", "()Ljava/lang/String;", "GetGetTimestampHandler")]
			get {
				if (id_getTimestamp == IntPtr.Zero)
					id_getTimestamp = JNIEnv.GetMethodID (class_ref, "getTimestamp", "()Ljava/lang/String;");
				// GetString converts the Java string into a managed string and frees the local
				// reference it was given.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getTimestamp), JniHandleOwnership.TransferLocalRef);
			}
		}
	}
}
