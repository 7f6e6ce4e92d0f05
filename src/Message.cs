using System;
using Android.Runtime;

namespace Com.Honeywell {
	/// <summary>
	/// A request to the scanner service, or its reply, as AidcManager.Execute takes and returns it.
	/// </summary>
	[Register ("com/honeywell/Message", DoNotGenerateAcw = true)]
	public sealed class Message : Java.Lang.Object {

		internal static IntPtr java_class_handle;

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/honeywell/Message", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (Message); }
		}

		internal Message (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
