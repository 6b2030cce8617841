using Plugin.Media.Abstractions;

namespace AgricultureApp
{
    /// <summary>
    /// Platform projects implement this to read and scale the JPEG of a picked photo.
    /// </summary>
    public interface IImageTransform
    {
        Dimensions GetJpegDimenstion(MediaFile file);

        /// <summary>
        /// Returns the photo re-encoded as a JPEG of the given width and height.
        /// </summary>
        byte[] ResizeJpeg(MediaFile file, int width, int height);
    }
}
