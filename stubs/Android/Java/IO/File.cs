// Stand-in for Java.IO.File of Mono.Android: a path on the phone's (here the host's) file system.
using System;
using System.IO;

namespace Java.IO
{
    /// <summary>
    /// Wraps a path on the host's file system.
    /// </summary>
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            Path = path;
        }

        public File(string parent, string child) : this(System.IO.Path.Combine(parent, child))
        {
        }

        public File(File parent, string child) : this(parent.Path, child)
        {
        }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public bool Delete()
        {
            // Only files are deleted here, while Java's delete also removes an empty directory.
            if (!System.IO.File.Exists(Path))
                return false;
            System.IO.File.Delete(Path);
            return true;
        }

        public bool Mkdirs()
        {
            if (Directory.Exists(Path))
                return false;
            Directory.CreateDirectory(Path);
            return true;
        }

        public static File CreateTempFile(string prefix, string suffix, File directory)
        {
            var file = new File(directory, prefix + Random.Shared.NextInt64(long.MaxValue) + (suffix ?? ".tmp"));
            System.IO.File.WriteAllBytes(file.Path, Array.Empty<byte>());
            return file;
        }

        public override string ToString() => Path;
    }
}
