/*
 * Drives the extension-service report: taking or picking a photo, writing the description and
 * sending it by e-mail with or without a GPS fix. The Settings keys AGRI_PHOTO and AGRI_GPS are
 * set before Run to supply the picked picture and the fix. Jpeg writes test pictures of a chosen
 * size.
 */
using System.IO;
using System.Linq;
using SkiaSharp;
using Xunit;

namespace AgricultureApp.Tests
{
    /// <summary>
    /// The extension-service report: its photo, its description and the GPS fix.
    /// </summary>
    public class ReportRuleTests : AppTest
    {
        /// <summary>
        /// Encodes a blank bitmap of the given size as a quality-80 JPEG in DataFolder, named from
        /// its size such as 800x400.jpg, and returns the path.
        /// </summary>
        string Jpeg(int width, int height)
        {
            Directory.CreateDirectory(DataFolder);
            var path = Path.Combine(DataFolder, width + "x" + height + ".jpg");
            using (var bitmap = new SKBitmap(width, height))
            using (var data = bitmap.Encode(SKEncodedImageFormat.Jpeg, 80))
                File.WriteAllBytes(path, data.ToArray());
            return path;
        }

        [Fact]
        public void WithoutAGpsFixTheReportWaitsUntilTheUserSendsItWithoutLocation()
        {
            var output = Run("tap EXTENSION SERVICES", "tap TAKE PHOTO", "tap NEXT", "tap SUBMIT DESCRIPTION BY EMAIL",
                "type 3 Aphids on the vine", "tap SUBMIT DESCRIPTION BY EMAIL", "toggle 4", "tap SUBMIT DESCRIPTION BY EMAIL", "answer No");

            // Chunk 0 holds what comes before the first command, so chunk 4 follows the first
            // SUBMIT with no description and chunk 6 the second SUBMIT with no GPS fix.
            var steps = output.Split("\n> ");
            Assert.Contains("ALERT: Alert: Please provide a description [OK]", steps[4]);
            Assert.Contains("ALERT: Info: GPS location is disabled. Please enable GPS in the mobile settings. [OK]", steps[6]);
            // Chunks 0 to 8 reach the third SUBMIT; no mail client opens until No is answered, and
            // the mail then carries zero coordinates.
            Assert.DoesNotContain("MAIL CLIENT", string.Join("", steps.Take(9)));
            Assert.Contains("Latitude: 0\n\nLongitude:0\n\nDescription :\n\nAphids on the vine", Last(output));
        }

        [Fact]
        public void PickPhotoTakesTheChosenPictureAndRefusesOneUnder512Pixels()
        {
            // 800x400 is refused because its height is under 512, while 640x600 passes on both
            // sides.
            Settings["AGRI_PHOTO"] = Jpeg(800, 400);
            var small = Run("tap EXTENSION SERVICES", "tap PICK PHOTO");
            Assert.Contains("ALERT: Alert: Image Dimension too small [OK]", small);

            var photo = Jpeg(640, 600);
            Settings["AGRI_PHOTO"] = photo;
            Settings["AGRI_GPS"] = "36.05,14.24";
            var output = Run("menu", "tap LANGUAGE", "tap mt", "menu", "tap EXTENSION SERVICE", "tap AGĦAŻEL RITRATT", "tap LI JMISS", "type 3 Ħanfus fuq il-lumi", "tap ISSOTTOMETTI DESKRIZZJONI BL-IMEJL");

            Assert.DoesNotContain("ALERT", output);
            Assert.Contains("Deskrizzjoni :\n\nĦanfus fuq il-lumi", output);
            // Substring(12) drops "Attachment: ", and the attached file must match the picked
            // photo byte for byte.
            var attachment = output.Split('\n').Single(l => l.StartsWith("Attachment: ")).Substring(12).Replace(" (image/jpeg)", "");
            Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(attachment));
        }
    }
}
