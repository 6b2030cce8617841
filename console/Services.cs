/*
 * Gives the console head the platform services that shared code asks for: a data folder, a network
 * check, a credentials file, and reading and scaling JPEGs with SkiaSharp. The assembly Dependency
 * attributes register Network, CredentialsService and ImageTransform with Xamarin.Forms'
 * DependencyService, so shared code gets them by interface. DataFolder is the state they share:
 * the credentials file lives in it.
 */
using System;
using System.IO;
using System.Linq;
using Plugin.Connectivity;
using Plugin.Media.Abstractions;
using SkiaSharp;
using Xamarin.Forms;

[assembly: Dependency(typeof(AgricultureApp.Console.Network))]
[assembly: Dependency(typeof(AgricultureApp.Console.CredentialsService))]
[assembly: Dependency(typeof(AgricultureApp.Console.ImageTransform))]

namespace AgricultureApp.Console
{
    static class Services
    {
        /// <summary>
        /// AGRI_DATA, else a folder under the user's local application data.
        /// </summary>
        public static string DataFolder
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("AGRI_DATA");
                // An empty variable counts as unset, the same as a missing one.
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AgricultureApp");
                // CreateDirectory does nothing when the folder already exists. Each read of the
                // property therefore makes sure the folder is there before a caller writes into
                // it.
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }

    /// <summary>
    /// Not reachable while the machine has no network interface up.
    /// </summary>
    public class Network : INetwork
    {
        public NetworkStatus InternetConnectionStatus()
        {
            // The connectivity plugin only answers yes or no here, so any connection is reported
            // as an unknown network kind.
            return CrossConnectivity.Current.IsConnected ? NetworkStatus.ReachableViaUnknownNetwork : NetworkStatus.NotReachable;
        }
    }

    /// <summary>
    /// Keeps the e-mail and password in a file in the data folder, the e-mail on the first line.
    /// </summary>
    public class CredentialsService : ICredentialsService
    {
        static string FilePath => Path.Combine(Services.DataFolder, "credentials");

        public string Password
        {
            get
            {
                if (!File.Exists(FilePath))
                    return "";
                // The password is the second line. A file with only the e-mail line gives null
                // from FirstOrDefault, and that becomes "".
                return File.ReadAllLines(FilePath).Skip(1).FirstOrDefault() ?? "";
            }
        }

        public void SaveCredentials(string email, string password)
        {
            // Replaces the whole file, so only one account is kept. The order of the lines matches
            // what the Password getter reads.
            File.WriteAllLines(FilePath, new[] { email, password });
        }

        public void DeleteCredentials()
        {
            // File.Delete does not throw for a missing file in a folder that exists, and
            // DataFolder has just created that folder.
            File.Delete(FilePath);
        }
    }

    public class ImageTransform : IImageTransform
    {
        public Dimensions GetJpegDimenstion(MediaFile file)
        {
            // The codec reads the image header to get its size, without decoding the pixels.
            using (var codec = SKCodec.Create(file.Path))
            {
                return new Dimensions(codec.Info.Width, codec.Info.Height);
            }
        }

        public byte[] ResizeJpeg(MediaFile file, int width, int height)
        {
            // Decodes the full bitmap and scales it with linear filtering to exactly the width and
            // height given, so the caller decides the aspect ratio. It then re-encodes the result
            // as JPEG at quality 90.
            using (var original = SKBitmap.Decode(file.Path))
            using (var resized = original.Resize(new SKImageInfo(width, height), new SKSamplingOptions(SKFilterMode.Linear)))
            using (var data = resized.Encode(SKEncodedImageFormat.Jpeg, 90))
            {
                return data.ToArray();
            }
        }
    }
}
