/*
 * Binds the Java-side reader class as a sealed wrapper with no members of its own. Its class
 * handle is found by JNI name on first use and cached in java_class_handle.
 */
using System;
using Android.Runtime;

namespace Com.Honeywell.Aidc {
	/// <summary>
	/// A reader on one scanner, as AidcManager.CreateBarcodeReader returns it.
	/// </summary>
	[Register ("com/honeywell/aidc/BarcodeReader", DoNotGenerateAcw = true)]
	public sealed class BarcodeReader : Java.Lang.Object {

		internal static IntPtr java_class_handle;

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/honeywell/aidc/BarcodeReader", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (BarcodeReader); }
		}

		/// <summary>
		/// Built only from an existing JNI reference, whose ownership passes on as transfer says.
		/// </summary>
		internal BarcodeReader (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
