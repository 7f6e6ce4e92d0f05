/*
 * Exposes a Java manager class to C# through JNI, so managed code can create it, create barcode
 * readers, list devices, send messages and register device-connection listeners. Each instance
 * call caches its method ID in a static field on first use and packs arguments into a
 * stack-allocated JValue array. It then invokes the Java object behind Handle and wraps any
 * returned local reference as a managed peer. The constructor is internal, so callers get a
 * manager only as a wrapped Java object, such as the one passed to ICreatedCallback.OnCreated
 * after the static Create. The two nested invoker classes handle calls the other way, between Java
 * callbacks and the managed interfaces.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Com.Honeywell.Aidc
{
	/// <summary>
	/// DoNotGenerateAcw stops the build from generating a Java wrapper class, because this type
	/// binds a Java class that already exists.
	/// </summary>
	[Register ("com/honeywell/aidc/AidcManager", DoNotGenerateAcw = true)]
	public sealed class AidcManager : Java.Lang.Object
	{
		/// <summary>
		/// Both constants are registered under Java field names, so their values 1 and 0 must stay
		/// equal to the Java side.
		/// </summary>
		[Register ("BARCODE_DEVICE_CONNECTED")]
		public const int BarcodeDeviceConnected = 1;

		[Register ("BARCODE_DEVICE_DISCONNECTED")]
		public const int BarcodeDeviceDisconnected = 0;

		/// <summary>
		/// Holds the JNI class reference after the first read of class_ref; FindClass fills it
		/// through the ref parameter and reuses it afterwards.
		/// </summary>
		internal static IntPtr java_class_handle;

		/// <summary>
		/// Each method ID stays zero until its member first runs, then it is looked up once and
		/// reused for every later call.
		/// </summary>
		static IntPtr id_getContext;
		static IntPtr id_addBarcodeDeviceListener;
		static IntPtr id_close;
		static IntPtr id_create;
		static IntPtr id_createBarcodeReader;
		static IntPtr id_createBarcodeReader_String;
		static IntPtr id_execute;
		static IntPtr id_listBarcodeDevices;
		static IntPtr id_listConnectedBarcodeDevices;
		static IntPtr id_removeBarcodeDeviceListener;

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/honeywell/aidc/AidcManager", ref java_class_handle);
			}
		}

		/// <summary>
		/// These two overrides tell the Java.Lang.Object base which Java class and managed type
		/// this wrapper stands for.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (AidcManager); }
		}

		/// <summary>
		/// Used by the runtime to wrap an existing Java reference; transfer decides whether this
		/// wrapper takes over that reference.
		/// </summary>
		internal AidcManager (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public Android.Content.Context Context {
			[Register ("getContext", "()Landroid/content/Context;", "GetGetContextHandler")]
			get {
				if (id_getContext == IntPtr.Zero)
					id_getContext = JNIEnv.GetMethodID (class_ref, "getContext", "()Landroid/content/Context;");
				// TransferLocalRef hands the local reference from CallObjectMethod to the new
				// wrapper, which then releases it, so none is leaked.
				return Java.Lang.Object.GetObject<Android.Content.Context> (JNIEnv.CallObjectMethod (Handle, id_getContext), JniHandleOwnership.TransferLocalRef);
			}
		}

		[Register ("addBarcodeDeviceListener", "(Lcom/honeywell/aidc/AidcManager$BarcodeDeviceListener;)V", "")]
		public unsafe void AddBarcodeDeviceListener (IBarcodeDeviceListener listener)
		{
			if (id_addBarcodeDeviceListener == IntPtr.Zero)
				id_addBarcodeDeviceListener = JNIEnv.GetMethodID (class_ref, "addBarcodeDeviceListener", "(Lcom/honeywell/aidc/AidcManager$BarcodeDeviceListener;)V");
			// The argument array lives on the stack only for this call, and JNI copies what it
			// needs before returning.
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue (listener);
			JNIEnv.CallVoidMethod (Handle, id_addBarcodeDeviceListener, args);
			// Keeps the listener's managed peer reachable until the JNI call has returned, so its
			// Java reference cannot be collected mid-call.
			GC.KeepAlive (listener);
		}

		[Register ("close", "()V", "")]
		public void Close ()
		{
			if (id_close == IntPtr.Zero)
				id_close = JNIEnv.GetMethodID (class_ref, "close", "()V");
			JNIEnv.CallVoidMethod (Handle, id_close);
		}

		[Register ("create", "(Landroid/content/Context;Lcom/honeywell/aidc/AidcManager$CreatedCallback;)V", "")]
		public static unsafe void Create (Android.Content.Context context, ICreatedCallback callback)
		{
			if (id_create == IntPtr.Zero)
				id_create = JNIEnv.GetStaticMethodID (class_ref, "create", "(Landroid/content/Context;Lcom/honeywell/aidc/AidcManager$CreatedCallback;)V");
			// Argument order must match the signature: the context first, then the callback.
			JValue* args = stackalloc JValue [2];
			args [0] = new JValue (context);
			args [1] = new JValue (callback);
			// A static method is called on the class reference rather than on Handle, so it needs
			// no existing manager instance.
			JNIEnv.CallStaticVoidMethod (class_ref, id_create, args);
			GC.KeepAlive (context);
			GC.KeepAlive (callback);
		}

		[Register ("createBarcodeReader", "()Lcom/honeywell/aidc/BarcodeReader;", "")]
		public BarcodeReader CreateBarcodeReader ()
		{
			if (id_createBarcodeReader == IntPtr.Zero)
				id_createBarcodeReader = JNIEnv.GetMethodID (class_ref, "createBarcodeReader", "()Lcom/honeywell/aidc/BarcodeReader;");
			// The parameterless and string overloads use separate cached IDs because a JNI method
			// ID belongs to one exact signature.
			return Java.Lang.Object.GetObject<BarcodeReader> (JNIEnv.CallObjectMethod (Handle, id_createBarcodeReader), JniHandleOwnership.TransferLocalRef);
		}

		[Register ("createBarcodeReader", "(Ljava/lang/String;)Lcom/honeywell/aidc/BarcodeReader;", "")]
		public unsafe BarcodeReader CreateBarcodeReader (string deviceName)
		{
			if (id_createBarcodeReader_String == IntPtr.Zero)
				id_createBarcodeReader_String = JNIEnv.GetMethodID (class_ref, "createBarcodeReader", "(Ljava/lang/String;)Lcom/honeywell/aidc/BarcodeReader;");
			// NewString creates a Java string as a local reference, which must be freed whether or
			// not the call below throws.
			IntPtr nativeName = JNIEnv.NewString (deviceName);
			try {
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (nativeName);
				// The returned value is computed before the finally block runs, so the string is
				// deleted only after Java has used it.
				return Java.Lang.Object.GetObject<BarcodeReader> (JNIEnv.CallObjectMethod (Handle, id_createBarcodeReader_String, args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (nativeName);
			}
		}

		[Register ("execute", "(Lcom/honeywell/Message;)Lcom/honeywell/Message;", "")]
		public unsafe Message Execute (Message message)
		{
			if (id_execute == IntPtr.Zero)
				id_execute = JNIEnv.GetMethodID (class_ref, "execute", "(Lcom/honeywell/Message;)Lcom/honeywell/Message;");
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue (message);
			// The result is stored first so that KeepAlive still covers the message for the whole
			// JNI call.
			Message result = Java.Lang.Object.GetObject<Message> (JNIEnv.CallObjectMethod (Handle, id_execute, args), JniHandleOwnership.TransferLocalRef);
			GC.KeepAlive (message);
			return result;
		}

		[Register ("listBarcodeDevices", "()Ljava/util/List;", "")]
		public IList<BarcodeReaderInfo> ListBarcodeDevices ()
		{
			if (id_listBarcodeDevices == IntPtr.Zero)
				id_listBarcodeDevices = JNIEnv.GetMethodID (class_ref, "listBarcodeDevices", "()Ljava/util/List;");
			// FromJniHandle wraps the returned java.util.List as an IList of readers and takes
			// ownership of the local reference.
			return JavaList<BarcodeReaderInfo>.FromJniHandle (JNIEnv.CallObjectMethod (Handle, id_listBarcodeDevices), JniHandleOwnership.TransferLocalRef);
		}

		[Register ("listConnectedBarcodeDevices", "()Ljava/util/List;", "")]
		public IList<BarcodeReaderInfo> ListConnectedBarcodeDevices ()
		{
			if (id_listConnectedBarcodeDevices == IntPtr.Zero)
				id_listConnectedBarcodeDevices = JNIEnv.GetMethodID (class_ref, "listConnectedBarcodeDevices", "()Ljava/util/List;");
			return JavaList<BarcodeReaderInfo>.FromJniHandle (JNIEnv.CallObjectMethod (Handle, id_listConnectedBarcodeDevices), JniHandleOwnership.TransferLocalRef);
		}

		[Register ("removeBarcodeDeviceListener", "(Lcom/honeywell/aidc/AidcManager$BarcodeDeviceListener;)V", "")]
		public unsafe void RemoveBarcodeDeviceListener (IBarcodeDeviceListener listener)
		{
			if (id_removeBarcodeDeviceListener == IntPtr.Zero)
				id_removeBarcodeDeviceListener = JNIEnv.GetMethodID (class_ref, "removeBarcodeDeviceListener", "(Lcom/honeywell/aidc/AidcManager$BarcodeDeviceListener;)V");
			JValue* args = stackalloc JValue [1];
			args [0] = new JValue (listener);
			JNIEnv.CallVoidMethod (Handle, id_removeBarcodeDeviceListener, args);
			GC.KeepAlive (listener);
		}

		/// <summary>
		/// Wraps a Java object that implements the listener interface when it reaches managed code;
		/// the interface's Register attribute names this class.
		/// </summary>
		[Register ("com/honeywell/aidc/AidcManager$BarcodeDeviceListener", DoNotGenerateAcw = true)]
		internal class IBarcodeDeviceListenerInvoker : Java.Lang.Object, IBarcodeDeviceListener
		{
			/// <summary>
			/// Resolved once when the type initializes, and used only by Validate to check incoming
			/// handles.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("com/honeywell/aidc/AidcManager$BarcodeDeviceListener");

			/// <summary>
			/// The concrete Java class of the wrapped object, held as a global reference; method
			/// IDs are looked up against it.
			/// </summary>
			IntPtr class_ref;

			static Delegate cb_onBarcodeDeviceConnectionEvent_Lcom_honeywell_aidc_BarcodeDeviceConnectionEvent_;

			IntPtr id_onBarcodeDeviceConnectionEvent;

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override Type ThresholdType {
				get { return typeof (IBarcodeDeviceListenerInvoker); }
			}

			public static IBarcodeDeviceListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return Java.Lang.Object.GetObject<IBarcodeDeviceListener> (handle, transfer);
			}

			/// <summary>
			/// Runs before the base constructor, so a handle that does not implement the interface
			/// is rejected with its real class name.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
								JNIEnv.GetClassNameFromInstance (handle), "com.honeywell.aidc.AidcManager.BarcodeDeviceListener"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				// Zeroing after deletion means a second Dispose call does not delete the same
				// global reference twice.
				if (class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (class_ref);
				class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IBarcodeDeviceListenerInvoker (IntPtr handle, JniHandleOwnership transfer)
				: base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference, so it is promoted to a global one that
				// outlives this call before the local one is freed.
				IntPtr localRef = JNIEnv.GetObjectClass (Handle);
				class_ref = JNIEnv.NewGlobalRef (localRef);
				JNIEnv.DeleteLocalRef (localRef);
			}

			/// <summary>
			/// The interface's Register attribute names this method; the runtime calls it when it
			/// binds the Java callback, and the cached delegate stays reachable.
			/// </summary>
			static Delegate GetOnBarcodeDeviceConnectionEvent_Lcom_honeywell_aidc_BarcodeDeviceConnectionEvent_Handler ()
			{
				if (cb_onBarcodeDeviceConnectionEvent_Lcom_honeywell_aidc_BarcodeDeviceConnectionEvent_ == null)
					cb_onBarcodeDeviceConnectionEvent_Lcom_honeywell_aidc_BarcodeDeviceConnectionEvent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnBarcodeDeviceConnectionEvent_Lcom_honeywell_aidc_BarcodeDeviceConnectionEvent_);
				return cb_onBarcodeDeviceConnectionEvent_Lcom_honeywell_aidc_BarcodeDeviceConnectionEvent_;
			}

			/// <summary>
			/// Runs when Java calls onBarcodeDeviceConnectionEvent on a managed listener;
			/// DoNotTransfer leaves both references owned by the JNI frame, and the call is then
			/// forwarded to the managed implementation.
			/// </summary>
			static void n_OnBarcodeDeviceConnectionEvent_Lcom_honeywell_aidc_BarcodeDeviceConnectionEvent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_event)
			{
				IBarcodeDeviceListener listener = Java.Lang.Object.GetObject<IBarcodeDeviceListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				BarcodeDeviceConnectionEvent connectionEvent = Java.Lang.Object.GetObject<BarcodeDeviceConnectionEvent> (native_event, JniHandleOwnership.DoNotTransfer);
				listener.OnBarcodeDeviceConnectionEvent (connectionEvent);
			}

			/// <summary>
			/// Goes the other way, from managed code into a listener implemented in Java.
			/// </summary>
			public unsafe void OnBarcodeDeviceConnectionEvent (BarcodeDeviceConnectionEvent barcodeDeviceConnectionEvent)
			{
				// The ID is cached per instance because it is resolved against this object's own
				// class reference.
				if (id_onBarcodeDeviceConnectionEvent == IntPtr.Zero)
					id_onBarcodeDeviceConnectionEvent = JNIEnv.GetMethodID (class_ref, "onBarcodeDeviceConnectionEvent", "(Lcom/honeywell/aidc/BarcodeDeviceConnectionEvent;)V");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (barcodeDeviceConnectionEvent);
				JNIEnv.CallVoidMethod (Handle, id_onBarcodeDeviceConnectionEvent, args);
			}
		}

		/// <summary>
		/// Same pattern as the listener invoker, for the one-method creation callback.
		/// </summary>
		[Register ("com/honeywell/aidc/AidcManager$CreatedCallback", DoNotGenerateAcw = true)]
		internal class ICreatedCallbackInvoker : Java.Lang.Object, ICreatedCallback
		{
			static IntPtr java_class_ref = JNIEnv.FindClass ("com/honeywell/aidc/AidcManager$CreatedCallback");

			IntPtr class_ref;

			static Delegate cb_onCreated_Lcom_honeywell_aidc_AidcManager_;

			IntPtr id_onCreated;

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override Type ThresholdType {
				get { return typeof (ICreatedCallbackInvoker); }
			}

			public static ICreatedCallback GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return Java.Lang.Object.GetObject<ICreatedCallback> (handle, transfer);
			}

			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
								JNIEnv.GetClassNameFromInstance (handle), "com.honeywell.aidc.AidcManager.CreatedCallback"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				if (class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (class_ref);
				class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			/// <summary>
			/// Validates the handle first, then keeps a global reference to the object's class for
			/// method lookup and Dispose.
			/// </summary>
			public ICreatedCallbackInvoker (IntPtr handle, JniHandleOwnership transfer)
				: base (Validate (handle), transfer)
			{
				IntPtr localRef = JNIEnv.GetObjectClass (Handle);
				class_ref = JNIEnv.NewGlobalRef (localRef);
				JNIEnv.DeleteLocalRef (localRef);
			}

			static Delegate GetOnCreated_Lcom_honeywell_aidc_AidcManager_Handler ()
			{
				if (cb_onCreated_Lcom_honeywell_aidc_AidcManager_ == null)
					cb_onCreated_Lcom_honeywell_aidc_AidcManager_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnCreated_Lcom_honeywell_aidc_AidcManager_);
				return cb_onCreated_Lcom_honeywell_aidc_AidcManager_;
			}

			/// <summary>
			/// Java calls this with the new manager; it is wrapped without taking ownership and
			/// passed to the managed callback's OnCreated.
			/// </summary>
			static void n_OnCreated_Lcom_honeywell_aidc_AidcManager_ (IntPtr jnienv, IntPtr native__this, IntPtr native_manager)
			{
				ICreatedCallback callback = Java.Lang.Object.GetObject<ICreatedCallback> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				AidcManager manager = Java.Lang.Object.GetObject<AidcManager> (native_manager, JniHandleOwnership.DoNotTransfer);
				callback.OnCreated (manager);
			}

			/// <summary>
			/// Calls onCreated on a callback implemented in Java, passing the manager's handle as
			/// the single argument.
			/// </summary>
			public unsafe void OnCreated (AidcManager aidcManager)
			{
				if (id_onCreated == IntPtr.Zero)
					id_onCreated = JNIEnv.GetMethodID (class_ref, "onCreated", "(Lcom/honeywell/aidc/AidcManager;)V");
				JValue* args = stackalloc JValue [1];
				args [0] = new JValue (aidcManager);
				JNIEnv.CallVoidMethod (Handle, id_onCreated, args);
			}
		}

		/// <summary>
		/// The third Register argument names the invoker that the runtime uses to wrap Java objects
		/// of this interface.
		/// </summary>
		[Register ("com/honeywell/aidc/AidcManager$CreatedCallback", "", "Com.Honeywell.Aidc.AidcManager/ICreatedCallbackInvoker")]
		public interface ICreatedCallback : IJavaObject, IDisposable
		{
			/// <summary>
			/// The handler string points the runtime to the static delegate getter in the invoker
			/// class inside the DataCollectionLib assembly.
			/// </summary>
			[Register ("onCreated", "(Lcom/honeywell/aidc/AidcManager;)V", "GetOnCreated_Lcom_honeywell_aidc_AidcManager_Handler:Com.Honeywell.Aidc.AidcManager/ICreatedCallbackInvoker, DataCollectionLib")]
			void OnCreated (AidcManager aidcManager);
		}

		/// <summary>
		/// Listener for device connection changes; Java objects of this interface are wrapped by
		/// IBarcodeDeviceListenerInvoker.
		/// </summary>
		[Register ("com/honeywell/aidc/AidcManager$BarcodeDeviceListener", "", "Com.Honeywell.Aidc.AidcManager/IBarcodeDeviceListenerInvoker")]
		public interface IBarcodeDeviceListener : Java.Util.IEventListener, IJavaObject, IDisposable
		{
			[Register ("onBarcodeDeviceConnectionEvent", "(Lcom/honeywell/aidc/BarcodeDeviceConnectionEvent;)V", "GetOnBarcodeDeviceConnectionEvent_Lcom_honeywell_aidc_BarcodeDeviceConnectionEvent_Handler:Com.Honeywell.Aidc.AidcManager/IBarcodeDeviceListenerInvoker, DataCollectionLib")]
			void OnBarcodeDeviceConnectionEvent (BarcodeDeviceConnectionEvent barcodeDeviceConnectionEvent);
		}
	}
}
