/*
 * Holds a media file with its description and coordinates; construction leaves the media file
 * null.
 */
using Xamarin.Forms;
using Plugin.Media.Abstractions;
using Plugin.Geolocator;

namespace AgricultureApp
{
	public class FFRecord
	{
		public MediaFile mediaFile;
		public string description;
		public float latitude;
		public float longitude;

		public FFRecord()
		{
			mediaFile = null;
		}
	}
}
