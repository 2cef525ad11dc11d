// Stand-in for XNA's StorageContainer (Microsoft.Xna.Framework.Storage): files in one folder on disk.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// A save container: a folder holding the game's files.
    /// </summary>
    public class StorageContainer : IDisposable
    {
        /// <summary>Creates a container over a folder (the folder is made when a file is written).</summary>
        public StorageContainer(string folder)
        {
            Folder = folder;
            DisplayName = Path.GetFileName(folder);
        }

        /// <summary>The folder on disk.</summary>
        public string Folder { get; }

        /// <summary>The container name.</summary>
        public string DisplayName { get; }

        /// <summary>Whether a file exists in the container.</summary>
        public bool FileExists(string file)
        {
            return File.Exists(PathOf(file));
        }

        /// <summary>Opens a file in the container.</summary>
        public Stream OpenFile(string file, FileMode mode)
        {
            return OpenFile(file, mode, mode == FileMode.Open ? FileAccess.Read : FileAccess.ReadWrite);
        }

        /// <summary>Opens a file in the container with the given access.</summary>
        public Stream OpenFile(string file, FileMode mode, FileAccess access)
        {
            if (mode != FileMode.Open)
            {
                Directory.CreateDirectory(Folder);
            }
            return new FileStream(PathOf(file), mode, access);
        }

        /// <summary>Creates (or empties) a file in the container.</summary>
        public Stream CreateFile(string file)
        {
            return OpenFile(file, FileMode.Create, FileAccess.ReadWrite);
        }

        /// <summary>Deletes a file from the container.</summary>
        public void DeleteFile(string file)
        {
            File.Delete(PathOf(file));
        }

        /// <summary>Releases the container (nothing to release).</summary>
        public void Dispose()
        {
        }

        private string PathOf(string file)
        {
            return Path.Combine(Folder, file);
        }
    }
}
