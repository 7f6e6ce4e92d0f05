// Stand-in for the Android runtime's JNI layer: JNI handles refer to entries of a table of
// in-process Java-side objects (Device.cs), and classes are the Java-side types named as in JNI.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Android.Runtime
{
	public class RegisterAttribute : Attribute
	{
		public RegisterAttribute (string name)
		{
			Name = name;
		}

		public RegisterAttribute (string name, string signature, string connector)
			: this (name)
		{
			Signature = signature;
			Connector = connector;
		}

		public string Name { get; }
		public string Signature { get; }
		public string Connector { get; }
		public bool DoNotGenerateAcw { get; set; }
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer,
		TransferLocalRef,
		TransferGlobalRef,
	}

	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public struct JValue
	{
		internal IntPtr l;

		public JValue (IntPtr handle)
		{
			l = handle;
		}

		public JValue (IJavaObject value)
		{
			l = value == null ? IntPtr.Zero : value.Handle;
		}
	}

	public static class JNINativeWrapper
	{
		public static Delegate CreateDelegate (Delegate dlg)
		{
			// Returns the delegate unchanged, while Android's runtime wraps it so that a managed
			// exception thrown in the handler is caught before control returns to Java.
			return dlg;
		}
	}

	public static class JNIEnv
	{
		static readonly ConcurrentDictionary<IntPtr, object> refs = new ConcurrentDictionary<IntPtr, object> ();
		static long last;

		internal static IntPtr NewRef (object target)
		{
			if (target == null)
				return IntPtr.Zero;
			IntPtr handle = (IntPtr) System.Threading.Interlocked.Increment (ref last);
			refs [handle] = target;
			return handle;
		}

		internal static object Get (IntPtr handle)
		{
			if (handle == IntPtr.Zero)
				return null;
			if (!refs.TryGetValue (handle, out object target))
				throw new ArgumentException ($"JNI ERROR: invalid reference 0x{handle:x}");
			return target;
		}

		static void Delete (IntPtr handle)
		{
			if (handle != IntPtr.Zero && !refs.TryRemove (handle, out _))
				throw new ArgumentException ($"JNI ERROR: invalid reference 0x{handle:x}");
		}

		internal static string Descriptor (Type type)
		{
			if (type == typeof (void))
				return "V";
			if (type == typeof (int))
				return "I";
			if (type == typeof (string))
				return "Ljava/lang/String;";
			if (typeof (IList).IsAssignableFrom (type))
				return "Ljava/util/List;";
			return "L" + type.FullName.Replace ('.', '/').Replace ('+', '$') + ";";
		}

		internal static string Signature (MethodInfo method)
		{
			return "(" + string.Concat (method.GetParameters ().Select (p => Descriptor (p.ParameterType))) + ")" + Descriptor (method.ReturnType);
		}

		public static IntPtr FindClass (string classname)
		{
			Type type = typeof (JNIEnv).Assembly.GetType (classname.Replace ('/', '.').Replace ('$', '+'));
			if (type == null)
				throw new TypeLoadException ("java.lang.NoClassDefFoundError: " + classname);
			return NewRef (type);
		}

		public static IntPtr FindClass (string classname, ref IntPtr cachedJniClassHandle)
		{
			if (cachedJniClassHandle == IntPtr.Zero)
				cachedJniClassHandle = FindClass (classname);
			return cachedJniClassHandle;
		}

		static IntPtr FindMethod (IntPtr jclass, string name, string sig, bool isStatic)
		{
			Type type = (Type) Get (jclass);
			MethodInfo method = type.GetMethods ().Concat (type.GetInterfaces ().SelectMany (i => i.GetMethods ()))
				.FirstOrDefault (m => m.IsStatic == isStatic && m.Name == name && Signature (m) == sig);
			if (method == null)
				throw new MissingMethodException ($"java.lang.NoSuchMethodError: {name}{sig} in {type.FullName}");
			return GCHandle.ToIntPtr (GCHandle.Alloc (method));
		}

		public static IntPtr GetMethodID (IntPtr kls, string name, string signature)
		{
			return FindMethod (kls, name, signature, false);
		}

		public static IntPtr GetStaticMethodID (IntPtr jclass, string name, string sig)
		{
			return FindMethod (jclass, name, sig, true);
		}

		static unsafe object Call (IntPtr target, IntPtr jmethod, JValue* parms)
		{
			MethodInfo method = (MethodInfo) GCHandle.FromIntPtr (jmethod).Target;
			object [] args = new object [method.GetParameters ().Length];
			for (int i = 0; i < args.Length; i++)
				args [i] = Get (parms [i].l);
			return method.Invoke (Get (target), BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		public static unsafe IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod, JValue* parms)
		{
			return NewRef (Call (jobject, jmethod, parms));
		}

		public static unsafe IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod)
		{
			return NewRef (Call (jobject, jmethod, null));
		}

		public static unsafe int CallIntMethod (IntPtr jobject, IntPtr jmethod)
		{
			return (int) Call (jobject, jmethod, null);
		}

		public static unsafe void CallVoidMethod (IntPtr jobject, IntPtr jmethod, JValue* parms)
		{
			Call (jobject, jmethod, parms);
		}

		public static unsafe void CallVoidMethod (IntPtr jobject, IntPtr jmethod)
		{
			Call (jobject, jmethod, null);
		}

		public static unsafe void CallStaticVoidMethod (IntPtr jclass, IntPtr jmethod, JValue* parms)
		{
			Call (IntPtr.Zero, jmethod, parms);
		}

		public static IntPtr NewString (string text)
		{
			return NewRef (text);
		}

		public static string GetString (IntPtr value, JniHandleOwnership transfer)
		{
			string text = (string) Get (value);
			if (transfer == JniHandleOwnership.TransferLocalRef)
				DeleteLocalRef (value);
			return text;
		}

		public static IntPtr NewGlobalRef (IntPtr jobject)
		{
			return NewRef (Get (jobject));
		}

		public static void DeleteLocalRef (IntPtr jobject)
		{
			Delete (jobject);
		}

		public static void DeleteGlobalRef (IntPtr jobject)
		{
			Delete (jobject);
		}

		public static IntPtr GetObjectClass (IntPtr jobject)
		{
			return NewRef (Get (jobject).GetType ());
		}

		public static bool IsInstanceOf (IntPtr obj, IntPtr clazz)
		{
			return ((Type) Get (clazz)).IsInstanceOfType (Get (obj));
		}

		public static string GetClassNameFromInstance (IntPtr jobject)
		{
			return Get (jobject).GetType ().FullName.Replace ('+', '$');
		}
	}

	public class JavaList<T> where T : class, IJavaObject
	{
		/// <summary>
		/// Copies the Java list into a managed List and throws ArgumentNullException on a zero
		/// handle. Android's runtime instead returns null for a zero handle and otherwise a
		/// JavaList that reads the Java list live.
		/// </summary>
		public static IList<T> FromJniHandle (IntPtr handle, JniHandleOwnership transfer)
		{
			IList<T> items = ((IList) JNIEnv.Get (handle)).Cast<object> ()
				.Select (item => Java.Lang.Object.GetObject<T> (JNIEnv.NewRef (item), JniHandleOwnership.TransferLocalRef)).ToList ();
			if (transfer == JniHandleOwnership.TransferLocalRef)
				JNIEnv.DeleteLocalRef (handle);
			return items;
		}
	}

	/// <summary>
	/// Stands in for the Java callable wrapper that an Android build generates for each managed
	/// Java.Lang.Object subclass: a Java call on it runs the handler that the connector of the
	/// matching Register attribute names, as the runtime does.
	/// </summary>
	class Peer : android.content.Context, com.honeywell.aidc.AidcManager.CreatedCallback, com.honeywell.aidc.AidcManager.BarcodeDeviceListener
	{
		internal readonly Java.Lang.Object Managed;

		internal Peer (Java.Lang.Object managed)
		{
			Managed = managed;
		}

		public void onCreated (com.honeywell.aidc.AidcManager manager)
		{
			Dispatch (nameof (onCreated), manager);
		}

		public void onBarcodeDeviceConnectionEvent (com.honeywell.aidc.BarcodeDeviceConnectionEvent e)
		{
			Dispatch (nameof (onBarcodeDeviceConnectionEvent), e);
		}

		void Dispatch (string name, params object [] args)
		{
			string signature = JNIEnv.Signature (GetType ().GetMethod (name));
			RegisterAttribute register = Managed.GetType ().GetInterfaces ().SelectMany (i => i.GetMethods ())
				.Select (m => m.GetCustomAttribute<RegisterAttribute> ())
				.FirstOrDefault (r => r != null && r.Name == name && r.Signature == signature);
			if (register == null)
				throw new EntryPointNotFoundException ($"java.lang.AbstractMethodError: {name}{signature} in {Managed.GetType ()}");
			string [] connector = register.Connector.Split (':');
			Type handlerType = Type.GetType (connector [1].Replace ('/', '+'), true);
			Delegate handler = (Delegate) handlerType.GetMethod (connector [0], BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke (null, null);
			IntPtr [] handles = args.Select (JNIEnv.NewRef).ToArray ();
			try {
				handler.Method.Invoke (handler.Target, BindingFlags.DoNotWrapExceptions, null, new object [] { IntPtr.Zero, Managed.Handle }.Concat (handles.Cast<object> ()).ToArray (), null);
			} finally {
				foreach (IntPtr handle in handles)
					JNIEnv.DeleteLocalRef (handle);
			}
		}
	}
}
