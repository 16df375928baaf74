// Stand-in for Microsoft.Xna.Framework.Storage (the Xbox storage selector and save containers),
// which MonoGame does not have. A small working replacement: there is one device, chosen without
// asking, and a container is the folder ~/SavedGames/Cylinder/<container name>, so saved files
// survive a restart.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private StorageDevice()
        {
        }

        /// <summary>The one device here is the user's home folder.</summary>
        public bool IsConnected
        {
            get { return Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)); }
        }

        /// <summary>
        /// Chooses the device and runs the callback on another thread after this call has returned,
        /// as the selector did.
        /// </summary>
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            StorageResult result = new StorageResult(state, new StorageDevice());
            Task.Delay(50).ContinueWith(t => result.Complete(callback));
            return result;
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            result.AsyncWaitHandle.WaitOne();
            return (StorageDevice)((StorageResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                "SavedGames", "Cylinder", displayName);
            Directory.CreateDirectory(folder);
            StorageResult result = new StorageResult(state, new StorageContainer(folder));
            result.Complete(callback);
            return result;
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            result.AsyncWaitHandle.WaitOne();
            return (StorageContainer)((StorageResult)result).Value;
        }

        private sealed class StorageResult : IAsyncResult
        {
            private readonly ManualResetEvent done = new ManualResetEvent(false);

            public StorageResult(object state, object value)
            {
                AsyncState = state;
                Value = value;
            }

            public object Value { get; private set; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return done; } }
            public bool CompletedSynchronously { get { return false; } }
            public bool IsCompleted { get; private set; }

            public void Complete(AsyncCallback callback)
            {
                IsCompleted = true;
                done.Set();
                if (callback != null)
                    callback(this);
            }
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        private readonly string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(folder, file));
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return File.Open(Path.Combine(folder, file), mode);
        }

        /// <summary>Nothing is held open between calls: each file is opened and closed by its caller.</summary>
        public void Dispose()
        {
        }
    }
}
