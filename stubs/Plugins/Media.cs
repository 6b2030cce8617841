// Stand-in for the Plugin.Media package (camera and gallery), which NuGet does not serve.
// There is no camera here: taking or picking a photo hands back a copy of the JPEG named by
// AGRI_PHOTO, else of the blank 512x512 placeholder JPEG shipped in this folder.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Small,
        Medium,
        Large,
        Full
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; }
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
        public int CompressionQuality { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new FileMedia();
    }

    class FileMedia : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);

        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        /// <summary>
        /// The options are ignored and a file always comes back, unlike the plugin, which scales
        /// and compresses the photo by them and gives null when the user cancels.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Task.FromResult(CopyPhoto());

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options) => Task.FromResult(CopyPhoto());

        static MediaFile CopyPhoto()
        {
            var folder = Path.Combine(Path.GetTempPath(), "agri-photos");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, "IMG_" + Guid.NewGuid().ToString("N") + ".jpg");
            var source = Environment.GetEnvironmentVariable("AGRI_PHOTO");
            if (!string.IsNullOrEmpty(source))
            {
                File.Copy(source, path);
            }
            else
            {
                using (var stream = typeof(FileMedia).Assembly.GetManifestResourceStream("placeholder.jpg"))
                using (var file = File.Create(path))
                {
                    stream.CopyTo(file);
                }
            }
            return new MediaFile(path);
        }
    }
}
