/*
 * Checks the information screens: extension services, pickup information, contact details, terms
 * of use, issue reports and the weather pager. Mail is read from the messaging stub's printed
 * block, and the map from its printed pins.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace AgricultureApp.Tests
{
    /// <summary>
    /// Extension service, pickup information, contact, terms, report issue and weather.
    /// </summary>
    public class InformationJobTests : AppTest
    {
        [Fact]
        public void ExtensionServiceMailsThePhotoWithTheDetailsAndTheGpsFix()
        {
            // Goes to the app as AGRI_GPS; the geolocator stub reads it as invariant-culture
            // latitude and longitude.
            Settings["AGRI_GPS"] = "36.05,14.24";

            // TAKE PHOTO yields a copy of the placeholder JPEG, since Run drops AGRI_PHOTO.
            var output = Run("tap EXTENSION SERVICES", "tap TAKE PHOTO", "tap NEXT", "type 1 Anna Vella", "type 2 21000000", "type 3 Spots on the lemon leaves", "tap SUBMIT DESCRIPTION BY EMAIL");

            var mail = output.Substring(output.IndexOf("== MAIL CLIENT =="));
            Assert.Contains("To: officer.one@agriculture.example\nTo: officer.two@agriculture.example\nSubject: Extention Services Request\n", mail);
            // The body is compared verbatim, spacing included, so any change to its format breaks
            // this assertion.
            Assert.Contains("Name & Surname : Anna Vella\n\nTelephone No: 21000000\n\nLatitude: 36.05\n\nLongitude:14.24\n\nDescription :\n\nSpots on the lemon leaves", mail);
            // Substring(12) drops the 12-character Attachment: prefix, and cutting the stub's
            // content-type suffix leaves the photo's path.
            var attachment = mail.Split('\n').Single(l => l.StartsWith("Attachment: ")).Substring(12).Replace(" (image/jpeg)", "");
            Assert.True(File.Exists(attachment));
            Assert.Contains("<EXTENSION SERVICES>", Last(output));
        }

        [Fact]
        public void PickupInformationShowsAddressesHoursPinsAndMailsTheOffice()
        {
            var output = Run("menu", "tap PICKUP INFORMATION", "tap CONTACT BY EMAIL");

            // Piece 2 is the pickup page, after menu in piece 1; the map's pins are printed with
            // their coordinates.
            var page = output.Split("\n> ")[2];
            Assert.Contains("PICK UP POINT OF STOCK : \nNorth Pickup Point, 12 Sample Street, Springfield\nSouth Pickup Point, 34 Example Lane, Rivertown\nOpening Hours: Monday to Friday", page);
            Assert.Contains("pin: North Pickup Point (36.044374, 14.235219)\npin: South Pickup Point (36.036813, 14.259242)", page);
            Assert.Contains("== MAIL CLIENT ==\nTo: contact@agri-office.example\n", Last(output));
        }

        [Fact]
        public void ContactUsShowsTheContactDetailsAndBackGoesToTheDashboard()
        {
            var output = Run("menu", "tap CONTACT US", "back");

            // Piece 2 is the contact page; the trailing back returns to the dashboard.
            var page = output.Split("\n> ")[2];
            Assert.Contains("CONTACT US\nADDRESS : \nNorth Pickup Point, 12 Sample Street, Springfield\nSouth Pickup Point, 34 Example Lane, Rivertown\nEMAIL : \ncontact@agri-office.example\nTELEPHONES : \n", page);
            Assert.Contains("<LIVESTOCK>", Last(output));
        }

        [Fact]
        public void TermsOfUseShowTheTermsAndBackGoesToTheDashboard()
        {
            var output = Run("menu", "tap TERMS OF USE", "back");

            var page = output.Split("\n> ")[2];
            Assert.Contains("TERMS OF USE\n", page);
            Assert.Contains("We hereby grant you a non-exclusive, non-transferable, royalty-free, revocable licence", page);
            Assert.Contains("<LIVESTOCK>", Last(output));
        }

        [Fact]
        public void ReportIssueMailsSupport()
        {
            // REPORT ISSUE opens the mail client at once and returns to the dashboard with no
            // alert.
            var output = Run("menu", "tap REPORT ISSUE");

            var page = Last(output);
            Assert.Contains("== MAIL CLIENT ==\nTo: support@agriculture.example\nSubject: Report a problem\n", page);
            Assert.Contains("<LIVESTOCK>", page);
            Assert.DoesNotContain("ALERT", page);
        }

        [Fact]
        public void WeatherShowsFiveDaysFromTodayWithNextAndPrevious()
        {
            // Four wnext steps move from today to today plus four, and wprev then goes back to
            // today plus three.
            var output = Run("menu", "tap WEATHER", "tap wnext", "tap wnext", "tap wnext", "tap wnext", "tap wprev");

            var steps = output.Split("\n> ");
            var today = steps[2];
            // The expected day name and date are built from the test machine's clock, as the app's
            // are.
            Assert.Contains(DateTime.Today.DayOfWeek.ToString().ToUpper() + "\n" + DateTime.Today.Day + " ", today);
            // Today shows the current temperature, where later days show high and low.
            Assert.Contains("CLEAR\nHUMIDITY 65%\nWIND NW FORCE 3\nCURRENT TEMPERATURE\n17°C", today);
            Assert.DoesNotContain("<image wprev>", today);
            var fifth = steps[6];
            Assert.Contains(DateTime.Today.AddDays(4).DayOfWeek.ToString().ToUpper() + "\n" + DateTime.Today.AddDays(4).Day + " ", fifth);
            Assert.Contains("MOSTLY CLEAR\nHUMIDITY 60%\nWIND N FORCE 2\nHIGH\n18°C\nLOW\n11°C", fifth);
            // No next arrow on the fifth day, like no previous arrow on the first, keeps the pager
            // to five days.
            Assert.DoesNotContain("<image wnext>", fifth);
            // Last is the answer to wprev, today plus three.
            Assert.Contains("THUNDERSTORM\nHUMIDITY 88%\nWIND NE FORCE 6\nHIGH\n16°C\nLOW\n10°C", Last(output));
        }
    }
}
