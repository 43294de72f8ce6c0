// Stand-in for the Java side of .NET for Android (Java.Lang, Java.IO, Java.Interop, Android.Runtime): objects carry a handle that maps back to them.
using System.Collections.Concurrent;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        private static long _next;
        private static readonly ConcurrentDictionary<IntPtr, WeakReference<Object>> _objects = new();

        public IntPtr Handle { get; }

        public Object()
        {
            Handle = (IntPtr)Interlocked.Increment(ref _next);
            _objects[Handle] = new WeakReference<Object>(this);
        }

        /// <summary>
        /// Both arguments are ignored and a fresh handle is issued, whereas .NET for Android wraps
        /// the given Java reference.
        /// </summary>
        public Object(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class => GetObject<T>(handle, transfer);

        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class =>
            _objects.TryGetValue(handle, out var reference) && reference.TryGetTarget(out var target) ? target as T : null;

        /// <summary>
        /// Nothing is released here, whereas .NET for Android frees the object's Java reference on
        /// dispose.
        /// </summary>
        public virtual void Dispose() { }
    }

    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message) { }

        public static Throwable FromException(System.Exception e) => e as Throwable ?? new Throwable(e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
    }

    public class Exception : Throwable
    {
        public Exception(string message) : base(message) { }
    }

    public sealed class Class : Object
    {
        public Type Type { get; private init; }

        public static Class FromType(Type type) => new() { Type = type };
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public string Path { get; }
        public File(string path) { Path = path; }
        public override string ToString() => Path;
    }

    public class FileDescriptor : Java.Lang.Object
    {
        public string Path { get; init; }
    }

    public class FileOutputStream : Java.Lang.Object
    {
        private readonly FileStream _stream;
        public FileOutputStream(FileDescriptor fd) { _stream = new FileStream(fd.Path, FileMode.Create, FileAccess.Write); }
        public void Write(byte[] buffer) => _stream.Write(buffer);
        public void Close() => _stream.Dispose();
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string name = null) { }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef, TransferGlobalRef }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { }
        public RegisterAttribute(string name, string signature, string connector) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute { }

    public static class JNINativeWrapper
    {
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    public static class Extensions
    {
        public static T JavaCast<T>(this Java.Lang.Object instance) where T : class => (T)(object)instance;
    }
}
