// Stand-in for the Windows Runtime's app data (Windows.Storage): the app's local folder is its
// isolated store, the one where the phone's application settings are saved; and the .NET helper
// that opens a file of it for reading.
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Storage;

namespace Windows.Storage
{
    public sealed class ApplicationData
    {
        private static readonly ApplicationData current = new ApplicationData();
        private readonly StorageFolder localFolder = new StorageFolder();

        public static ApplicationData Current
        {
            get { return current; }
        }

        public StorageFolder LocalFolder
        {
            get { return this.localFolder; }
        }
    }

    public sealed class StorageFolder
    {
        public IAsyncOperation<StorageFile> GetFileAsync(string name)
        {
            return new TaskOperation<StorageFile>(Task.Run(() =>
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!store.FileExists(name))
                        throw new FileNotFoundException("The app's folder has no file " + name + ".", name);
                }
                return new StorageFile(name);
            }));
        }
    }

    public sealed class StorageFile
    {
        internal StorageFile(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }
    }
}

namespace System.IO
{
    public static class WindowsRuntimeStorageExtensions
    {
        public static Task<Stream> OpenStreamForReadAsync(this StorageFile windowsRuntimeFile)
        {
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            return Task.FromResult<Stream>(store.OpenFile(windowsRuntimeFile.Name, FileMode.Open, FileAccess.Read));
        }
    }
}
