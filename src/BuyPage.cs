/*
 * Shows a hosted payment page for one order in a WebView and turns its outcome into a result
 * screen. The constructor picks the payment view when the device is online and a retry view
 * otherwise. Both paths reuse the shared url field, which the retry button on a failed result
 * replaces with a fresh one from PayOrder. When the WebView lands on the payment return address,
 * the query string is parsed and the provider reference is sent to GetPaymentStatus.
 * ShowCompletePage then renders thanks or a failure reason. Each view swap replaces Content
 * wholesale.
 */
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using AgricultureApp.Services;

namespace AgricultureApp
{
    public class BuyPage : BasePage
    {
        /// <summary>
        /// Replaced on every ShowPaymentPage call. The WebView handlers and the failed-payment
        /// retry read this field when they run, so they drive the newest indicator.
        /// </summary>
        ActivityIndicator loadingView;
        AbsoluteLayout overlay;
         /// <summary>
         /// Overwritten when a failed-payment retry obtains a new payment URL, so the connectivity
         /// retry view then reopens that newer URL.
         /// </summary>
         string url;
        string authtoken;
        /// <summary>
        /// Order id sent back to PayOrder, together with language and authtoken, when a failed
        /// payment is retried.
        /// </summary>
        int transID;
        string language;

        public BuyPage( int transID, string language, string authtoken, string url)
        {
            this.authtoken = authtoken;
            this.transID = transID;
            this.language = language;
            Title = App.Title;
            this.url = url;
            // Connectivity is tested once at construction; a device that is offline here starts on
            // the retry view instead of loading the WebView.
            if (CrossConnectivity.Current.IsConnected)
                ShowPaymentPage(url);
            else
                ShowRetryPage();
        }

        /// <summary>
        /// Replaces the page content with an error message and a retry button. A tap while still
        /// offline does nothing and leaves this view up, so the user can press again.
        /// </summary>
        private void ShowRetryPage()
        {
            var retryButton = new CustomButton { Text = AppResources.Retry.ToUpper() };
            retryButton.Clicked += (sender, e) =>
            {
                if (CrossConnectivity.Current.IsConnected)
                    ShowPaymentPage(url);
            };

            var layout = new StackLayout { Padding = new Thickness(20, 0, 20, 0) };
            layout.Children.Add(new CustomLabel { HorizontalTextAlignment = TextAlignment.Center, Text = AppResources.ErrorInternet, LineBreakMode = LineBreakMode.WordWrap });
            layout.Children.Add(retryButton);
            layout.VerticalOptions = LayoutOptions.CenterAndExpand;
            layout.HorizontalOptions = LayoutOptions.Center;

            Content = layout;

        }

      

        /// <summary>
        /// Builds the result screen for a payment state. Completed, InProgress and Authorised count
        /// as success and show a thank-you with an exit button. Every other state shows the reason
        /// from GetPaymentFailureReason plus retry and exit buttons.
        /// </summary>
        private void ShowCompletePage(PaymentState paymentStatus, string paymentReference)
        {
         

            var buttonExit = new CustomButton
            {
                Text = AppResources.Exit.ToUpper()
            };
            buttonExit.Clicked += (sender, e) =>
            {
                ((App)Application.Current).ShowMainPage(PageType.Dashboard);
            };

            if (paymentStatus == PaymentState.Completed || paymentStatus == PaymentState.InProgress || paymentStatus == PaymentState.Authorised)
            {
                var label2 = new Label { };
                var formattedString2 = new FormattedString();


                label2.FormattedText = formattedString2;


                StackLayout completeLayout = new StackLayout()
                {
                    Padding = new Thickness(20, IsIOS() ? 30 : 20, 20, 10),
                    Spacing = 15,
                    Children =
                            {
                                new Label { Text = AppResources.Thankyou},
                                label2,
                                buttonExit
                            }
                };
                Content = completeLayout;
                // Returning here keeps the failure controls below from being built for a
                // successful payment.
                return;
            }


            var button = new CustomButton { Text = AppResources.Retry.ToUpper() };
            // Retry asks the server for a new payment URL for the same order rather than reloading
            // the old one. Both buttons are disabled during the call so neither can fire a second
            // time while it is pending.
            button.Clicked += async (sender, e) =>
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    button.IsEnabled = false;
                    buttonExit.IsEnabled = false;


                    // loadingView is the one created by the last ShowPaymentPage call; it is not
                    // part of this layout, so it may not be visible here.
                    loadingView.IsRunning = true;

                   
                    Request req = await new OrderServices().PayOrder(authtoken, new PayOrderTO
                    {
                        orderID = transID,
                        lang = language
                    });

                    loadingView.IsRunning = false;
                    buttonExit.IsEnabled = true;
                    button.IsEnabled = true;

                   
                    // On success the new URL is stored in the url field, so a later connectivity
                    // retry reuses it. Any failure falls back to the connection retry view, which
                    // still holds the previous url.
                    if (req.error == Error.Success)
                    {
                        ResponsePayOrderTO r = (ResponsePayOrderTO)req.payload;
                        url = r.url;
                        ShowPaymentPage(url);
                    }
                    else
                    {
                        ShowRetryPage();
                    }
                }
                else
                {
                    ShowRetryPage();
                }
            };

            var cancelledMessage = new CustomLabel();
            var formattedString = new FormattedString();
            formattedString.Spans.Add(new Span { Text = AppResources.PaymentCancel, ForegroundColor = App.TextColor });
            formattedString.Spans.Add(new Span { Text = GetPaymentFailureReason(paymentStatus), ForegroundColor = App.TextColor, FontAttributes= FontAttributes.Bold });


            cancelledMessage.FormattedText = formattedString;




            StackLayout controls = new StackLayout()
            {
                Padding = new Thickness(20, IsIOS() ? 30 : 20, 20, 10),
                Spacing = 15,
                Children =
                {
                    cancelledMessage

                }
            };

            // Cancelled omits the contact-bank advice; Declined, Expired, Abandoned, Error and any
            // other failure state show it.
            if (paymentStatus != PaymentState.Cancelled)
            {
                controls.Children.Add(new CustomLabel { Text = AppResources.ContactBank});
            }

            controls.Children.Add(button);
            controls.Children.Add(buttonExit);

            Content = controls;

        }


        /// <summary>
        /// Loads the given URL in a full-size WebView with a centred spinner overlaid. The spinner
        /// runs from each Navigating event to the matching Navigated event.
        /// </summary>
        private void ShowPaymentPage(string siteurl)
        {
            WebView webView = new WebView
            {
                Source = siteurl
            };

            webView.Navigating += (sender, e) =>
            {

                loadingView.IsRunning = true;

            };

            webView.Navigated += async (sender, e) =>
            {

                loadingView.IsRunning = false;


                string resulturl = e.Url;

                // Only the return address ends the flow; pages of the payment site itself just
                // stop the spinner.
                if (resulturl.StartsWith("https://payments-return.example/"))
                {


                    // Example: a return URL ending in ?ProviderRef=AB12&x=1 gives ProviderRef
                    // AB12, which identifies the payment to query.
                    Dictionary<string, string> dicParams = GetParams(resulturl);

                    Request req = await new OrderServices().GetPaymentStatus(authtoken, dicParams["ProviderRef"]);

                    PaymentStatusTO paymentStatusTO = null;
                    if (req.error == Error.Success)
                    {
                        paymentStatusTO = (PaymentStatusTO)req.payload;
                    }
                    else
                    {
                        // If the status query fails, the result page is built for
                        // PaymentState.Error.
                        paymentStatusTO = new PaymentStatusTO();
                        paymentStatusTO.status = (int)PaymentState.Error;
                    }

                    // The int status from the server is cast straight to PaymentState. A failed
                    // query therefore lands in the failure branch, where GetPaymentFailureReason
                    // shows the generic error text.
                    ShowCompletePage((PaymentState)paymentStatusTO.status, dicParams["ProviderRef"]);

                }
            };

            webView.HeightRequest = 1000;

            var stackLayout = new StackLayout();
            stackLayout.Children.Add(webView);

            // Created after the handlers are wired. This works because the handlers read the field
            // when an event fires, not when they are attached.
            loadingView = new ActivityIndicator { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Center, IsRunning = true };
            overlay = new AbsoluteLayout();
            AbsoluteLayout.SetLayoutFlags(stackLayout, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(stackLayout, new Rectangle(0f, 0f, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(this.loadingView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(this.loadingView, new Rectangle(0.5, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            overlay.Children.Add(stackLayout, new Rectangle(0f, 0f, 1, 1), AbsoluteLayoutFlags.All);
            // Added after the WebView stack, so the spinner is drawn on top of it. Proportional
            // bounds of 0.5, 0.5 keep it centred at any page size.
            overlay.Children.Add(loadingView);
            Content = overlay;

        }

        /// <summary>
        /// Maps each failure state to its message. Any state not listed, including Error, gets the
        /// generic payment error text.
        /// </summary>
        private string GetPaymentFailureReason(PaymentState paymentState)
        {
            if (paymentState == PaymentState.Cancelled)
                return AppResources.PaymentCancelled;
            else if (paymentState == PaymentState.Declined)
                return AppResources.PaymentDeclined;
            else if (paymentState == PaymentState.Expired)
                return AppResources.PaymentExpired;
            else if (paymentState == PaymentState.Abandoned)
                return AppResources.PaymentAbandoned;
            else return AppResources.PaymentError;
        }

        /// <summary>
        /// Parses the query pairs of a URL into a dictionary of unescaped names and values.
        /// Example: ...?a=1&amp;b=x%20y#f gives a→1 and b→x y. A value stops at &amp;, = or #, and
        /// a name with no = is skipped. Names must be distinct, since ToDictionary throws on a
        /// repeated name.
        /// </summary>
        private static Dictionary<string, string> GetParams(string uri)
        {

            return Regex.Matches(uri, @"[\?&](([^&=]+)=([^&=#]*))")
                .Cast<Match>()
                .ToDictionary(
                    m => Uri.UnescapeDataString(m.Groups[2].Value),
                    m => Uri.UnescapeDataString(m.Groups[3].Value)
                );

        }

    }
}
