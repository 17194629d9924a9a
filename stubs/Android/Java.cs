// Stand-in for the Java bridge types of Mono.Android (Java.Lang.Object, Java.IO.File) that 002 uses.
namespace Java.Lang
{
    /// <summary>Base of the platform objects; disposing a wrapper leaves the platform's state alone.</summary>
    public class Object : System.IDisposable
    {
        public void Dispose()
        {
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }
    }
}
