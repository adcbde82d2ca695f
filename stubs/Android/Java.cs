// Stand-in for Android's Java interop types (Java.Lang, Java.Interop, Java.IO): plain .NET objects.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        /// <summary>
        /// Dispose does nothing in this stub; in Xamarin.Android it releases the reference to the
        /// object's Java peer.
        /// </summary>
        public void Dispose() { }
    }

    public interface ICharSequence { }

    public class String : Object, ICharSequence
    {
        readonly string value;
        public String(string value) { this.value = value; }
        public override string ToString() { return value; }
    }

    public class Exception : System.Exception
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Java.Interop.JniPeerMembers JniPeerMembers => new Java.Interop.JniPeerMembers(GetType().FullName.Replace('.', '/'));
    }
}

namespace Java.Interop
{
    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName) { JniPeerTypeName = jniPeerTypeName; }
        public string JniPeerTypeName { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ExportFieldAttribute : Attribute
    {
        public ExportFieldAttribute(string name) { Name = name; }
        public string Name { get; }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public string Path { get; }
    }
}
