// Stand-in for Xam.Plugin.Media (the package is not served here): taking or picking a photo gives
// the file that the setting VELVETEC_PHOTO (an environment variable: a file path) names, or null
// (as when the user cancels) while it is unset.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class MediaFile
    {
        readonly Func<Stream> streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter, Func<Stream> albumStreamGetter = null, string albumPath = null)
        {
            Path = path;
            AlbumPath = albumPath;
            this.streamGetter = streamGetter ?? (() => File.OpenRead(path));
        }

        public string Path { get; }
        public string AlbumPath { get; }

        public Stream GetStream() => streamGetter();
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation
    {
        public Task<MediaFile> TakePhotoAsync() => Task.FromResult(Photo());

        public Task<MediaFile> PickPhotoAsync() => Task.FromResult(Photo());

        static MediaFile Photo()
        {
            var path = Environment.GetEnvironmentVariable("VELVETEC_PHOTO");
            return string.IsNullOrEmpty(path) ? null : new MediaFile(path, null, null, path);
        }
    }
}
