// Stand-in for the AsyncImageLibrary's AsyncImage (background image loader plug-in): reads and decodes an image file off the main thread, then builds the texture on it.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace AsyncImageLibrary
{
    public class AsyncImage
    {
        private readonly string _path;

        public AsyncImage(string path)
        {
            _path = path;
        }

        /// <summary>Raised on the main thread once <see cref="Texture"/> holds the image (or stays null when the file could not be read).</summary>
        public event Action OnTextureLoad;

        public Texture2D Texture { get; private set; }

        public Exception Error { get; private set; }

        public void Load()
        {
            var context = SynchronizationContext.Current;
            Task.Run(() => File.ReadAllBytes(_path)).ContinueWith(read =>
            {
                void Finish(object _)
                {
                    if (read.IsFaulted)
                    {
                        Error = read.Exception?.GetBaseException();
                    }
                    else
                    {
                        var texture = new Texture2D(2, 2);
                        if (texture.LoadImage(read.Result)) Texture = texture;
                        else Error = new InvalidDataException($"'{_path}' is not an image that can be decoded.");
                    }
                    OnTextureLoad?.Invoke();
                }

                if (context != null) context.Post(Finish, null);
                else Finish(null);
            }, TaskScheduler.Default);
        }
    }
}
