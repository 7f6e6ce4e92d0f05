/*
 * Wraps the Java-side scanner description and reads its name through JNI. The class handle and the
 * getName method ID are each looked up once and kept in static fields.
 */
using System;
using Android.Runtime;

namespace Com.Honeywell.Aidc {
	/// <summary>
	/// Describes one scanner of the device. Its Name is what CreateBarcodeReader (string) takes.
	/// </summary>
	[Register ("com/honeywell/aidc/BarcodeReaderInfo", DoNotGenerateAcw = true)]
	public sealed class BarcodeReaderInfo : Java.Lang.Object {

		internal static IntPtr java_class_handle;

		static IntPtr id_getName;

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/honeywell/aidc/BarcodeReaderInfo", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (BarcodeReaderInfo); }
		}

		internal BarcodeReaderInfo (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public string Name {
			[Register ("getName", "()Ljava/lang/String;", "GetGetNameHandler")]
			get {
				if (id_getName == IntPtr.Zero)
					id_getName = JNIEnv.GetMethodID (class_ref, "getName", "()Ljava/lang/String;");
				// CallObjectMethod yields a new local reference to the Java string, and
				// TransferLocalRef lets GetString delete it after reading, so repeated reads leave
				// no references behind.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getName), JniHandleOwnership.TransferLocalRef);
			}
		}
	}
}
