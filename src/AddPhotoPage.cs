/*
 * Lets the user take or pick a photo, preview it, and carry it forward to the details form. Both
 * photo handlers store the chosen MediaFile in the shared record field. The Next handler checks
 * that field and pushes RecordDetails with the same record. There are two preview views: iOS uses
 * the plain Image and other platforms use the CachedImage. The same platform test decides both
 * which preview is updated and which one is placed in the layout. The hardware back button
 * bypasses the navigation stack and shows the dashboard instead.
 */
using System;

using Xamarin.Forms;

using Plugin.Media;
using Plugin.Media.Abstractions;

using System.IO;

using System.Net.Http;
using System.Net.Http.Headers;

using Newtonsoft.Json;
using Plugin.Messaging;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using FFImageLoading.Forms;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;

namespace AgricultureApp
{
    public class AddPhotoPage : BasePage
    {
        /// <summary>
        /// Preview for every platform except iOS, downsampled to its 300 by 300 view size.
        /// </summary>
        CachedImage img;
        /// <summary>
        /// Preview used only on iOS; picked photos are resized to 400 by 400 bytes before being
        /// shown here.
        /// </summary>
        Image iOSImg;
        CustomButton takePhoto;
        CustomButton pickPhoto;
        CustomButton nextBtn;

        /// <summary>
        /// Holds the photo from whichever button was used last; this same instance is handed to
        /// RecordDetails, whose submit attaches its file path.
        /// </summary>
        FFRecord record;

        public AddPhotoPage()
        {
            record = new FFRecord();

            Title = bEnglish ? "ADD PHOTO" : "EHMEŻ RITRATT";

            img = new CachedImage()
            {
                WidthRequest = 300,
                HeightRequest = 300,
                DownsampleToViewSize = true,
                BitmapOptimizations = true,
                Aspect = Aspect.Fill
            };

            img.Source = ImageSource.FromFile("placeholder");

            iOSImg = new Image()
            {
                WidthRequest = 300,
                HeightRequest = 300,
                Aspect = Aspect.Fill
            };

            iOSImg.Source = ImageSource.FromFile("placeholder");


            takePhoto = new CustomButton()
            {
                Text = bEnglish ? "TAKE PHOTO" : "ĦU RITRATT"
            };

            // Camera and storage are requested together only when either one is not yet granted,
            // and both results are then read back from the returned dictionary.
            takePhoto.Clicked += async (sender, e) =>
            {
                try
                {
                    await CrossMedia.Current.Initialize();

                    if (CrossMedia.Current.IsTakePhotoSupported)
                    {
                        var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);

                        var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                        if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
                        {
                            var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });

                            cameraStatus = results[Permission.Camera];
                            storageStatus = results[Permission.Storage];

                        }

                        // Only the storage status is tested here before the camera opens.
                        if (storageStatus == PermissionStatus.Granted)
                        {
                            // Medium size at JPEG quality 90 keeps the file small enough to attach
                            // to an email.
                            var file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                            {
                                PhotoSize = PhotoSize.Medium,
                                CompressionQuality = 90
                            });

                            // A null file means the capture was cancelled, so the previous record
                            // and preview are left as they were.
                            if (file == null)
                                return;

                            record.mediaFile = file;

                            // The preview updated must be the one added to the layout below, or
                            // the photo would not appear.
                            if (Device.RuntimePlatform.Equals("iOS"))
                            {
                                iOSImg.Source = record.mediaFile.Path;
                            }
                            else
                            {
                                img.Source = record.mediaFile.Path;
                            }
                        }
                        else
                        {
                            await DisplayAlert("Alert", "Take photo permission denied", "OK");
                        }
                    }
                    else
                    {
                        // Reached when the device reports no camera capture support.
                        if (bEnglish)
                            await DisplayAlert("Alert", "Failed to take photo", "OK");
                        else
                            await DisplayAlert("Nota", "Naqset milli tieħu ritratt", "OK");
                    }
                }
                catch (Exception n)
                {

                    if (bEnglish)
                        await DisplayAlert("Alert", "Failed to take photo", "OK");
                    else
                        await DisplayAlert("Nota", "Naqset milli tieħu ritratt", "OK");
                }

            };

            pickPhoto = new CustomButton()
            {
                Text = bEnglish ? "PICK PHOTO" : "AGĦAŻEL RITRATT"
            };

            // Picks an existing photo from the gallery, checks its size, and then shows it.
            pickPhoto.Clicked += async (sender, e) =>
            {
                try
                {
                    await CrossMedia.Current.Initialize();

                    if (CrossMedia.Current.IsPickPhotoSupported)
                    {
                        var file = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                        {
                            PhotoSize = PhotoSize.Medium,
                            CompressionQuality = 90
                        });

                        if (file != null)
                        {
                            record.mediaFile = file;

                            var dimension = DependencyService.Get<IImageTransform>().GetJpegDimenstion(file);

                            // Both sides must be at least 512 pixels; for example, 800 by 500 is
                            // rejected because its height is below 512.
                            if (dimension.Width < 512 || dimension.Height < 512)
                            {
                                if (bEnglish)
                                    await DisplayAlert("Alert", "Image Dimension too small", "OK");
                                else
                                    await DisplayAlert("Nota", "Dimensjoni tar-ritratt żgħir wisq ", "OK"); 

                                return;
                            }


                            if (Device.RuntimePlatform.Equals("iOS"))
                            {
                                var imageTransform = DependencyService.Get<IImageTransform>();

                                // The lambda builds a new MemoryStream from the resized bytes each
                                // time the image source is opened.
                                iOSImg.Source = ImageSource.FromStream(() => new MemoryStream(imageTransform.ResizeJpeg(file, 400, 400)));
                            }
                            else
                            {
                                img.Source = record.mediaFile.Path;
                            }
                        }
                    }
                    else
                    {
                        // Shown when picking is not supported on the device; unlike the other
                        // alerts, this text is English only.
                        await DisplayAlert("Alert", "Photo android permission denied", "OK");
                    }
                }
                catch
                {
                    if (bEnglish)
                        await DisplayAlert("Alert", "Failed to take photo", "OK");
                    else
                        await DisplayAlert("Nota", "Naqset milli tieħu ritratt", "OK");
                }

            };

            nextBtn = new CustomButton()
            {
                Text = AppResources.Next.ToUpper()
            };

            nextBtn.Clicked += async (sender, e) =>
            {
                // Blocks navigation until one of the two buttons has stored a file.
                if (record.mediaFile == null)
                {
                    if (bEnglish)
                        await DisplayAlert("Alert", "Please take a photo", "OK");
                    else
                        await DisplayAlert("Nota", "Jekk jogħġbok ħu ritratt", "OK");

                    return;
                }

                // Passes the same record, so the details page sends the file chosen here;
                // animation is off.
                await Navigation.PushAsync(new RecordDetails(record), false);
            };

            StackLayout stk;

            // Only the preview matching the platform is added, keeping it in step with the
            // handlers above.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                stk = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(5, 10, 5, 5),
                    Children =
                    {
                        iOSImg,
                        takePhoto,
                        pickPhoto,
                        nextBtn

                    }
                };
            }
            else
            {
                stk = new StackLayout()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(5, 10, 5, 5),
                    Children =
                    {
                        img,
                        takePhoto,
                        pickPhoto,
                        nextBtn

                    }
                };
            }

            // Top padding is 20 on iOS and 10 elsewhere.
            ScrollView scrollView = new ScrollView()
            {
                Padding = new Thickness(10, IsIOS() ? 20 : 10, 10, 10),
                Content = stk,
            };

            Content = scrollView;

        }


        /// <summary>
        /// Returning true cancels the default pop; the app instead switches its main page to the
        /// dashboard.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            (Xamarin.Forms.Application.Current as App).ShowMainPage(PageType.Dashboard);

            return true;
        }

    }
}
