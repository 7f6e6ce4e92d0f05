/*
 * Wraps a Java event object that describes a barcode device connection change, exposing its reader
 * info and an integer status. Each getter looks up its JNI method ID on first use and caches it in
 * a static field. Instances reach managed code only as wrapped Java objects, such as the argument
 * to IBarcodeDeviceListener.OnBarcodeDeviceConnectionEvent.
 */
using System;
using Android.Runtime;

namespace Com.Honeywell.Aidc
{
    [Register ("com/honeywell/aidc/BarcodeDeviceConnectionEvent", DoNotGenerateAcw = true)]
    public sealed class BarcodeDeviceConnectionEvent : Java.Util.EventObject
    {
        internal static IntPtr java_class_handle;

        static IntPtr id_getBarcodeReaderInfo;
        static IntPtr id_getConnectionStatus;

        internal static IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/honeywell/aidc/BarcodeDeviceConnectionEvent", ref java_class_handle);
            }
        }

        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override Type ThresholdType {
            get { return typeof (BarcodeDeviceConnectionEvent); }
        }

        internal BarcodeDeviceConnectionEvent (IntPtr javaReference, JniHandleOwnership transfer)
            : base (javaReference, transfer)
        {
        }

        public BarcodeReaderInfo BarcodeReaderInfo {
            [Register ("getBarcodeReaderInfo", "()Lcom/honeywell/aidc/BarcodeReaderInfo;", "GetGetBarcodeReaderInfoHandler")]
            get {
                if (id_getBarcodeReaderInfo == IntPtr.Zero)
                    id_getBarcodeReaderInfo = JNIEnv.GetMethodID (class_ref, "getBarcodeReaderInfo", "()Lcom/honeywell/aidc/BarcodeReaderInfo;");
                // The wrapper takes ownership of the returned local reference through
                // TransferLocalRef.
                return Java.Lang.Object.GetObject<BarcodeReaderInfo> (JNIEnv.CallObjectMethod (Handle, id_getBarcodeReaderInfo), JniHandleOwnership.TransferLocalRef);
            }
        }

        public int ConnectionStatus {
            [Register ("getConnectionStatus", "()I", "GetGetConnectionStatusHandler")]
            get {
                if (id_getConnectionStatus == IntPtr.Zero)
                    id_getConnectionStatus = JNIEnv.GetMethodID (class_ref, "getConnectionStatus", "()I");
                // A primitive int comes back directly, so no reference needs releasing;
                // AidcManager defines constants named for 1 and 0.
                return JNIEnv.CallIntMethod (Handle, id_getConnectionStatus);
            }
        }
    }
}
