/*
 * Calls the account endpoints of the backend over HTTP and reports each outcome as a Request
 * holding an error code and, for some calls, a parsed payload. Every method builds its own
 * HttpClient on a NativeMessageHandler, with App.HttpTimeout seconds as its timeout. It serializes
 * its transfer object with Newtonsoft.Json and sends it as "text/json" to App.BACKENDADDR plus a
 * fixed path. Success and error replies both return at once; only an exception, such as a timeout
 * or an unreachable host, yields CommError. Auth and SocialAuth make up to two attempts on
 * exceptions, while the other methods try once, and token-bearing calls put the token in an
 * Authorization header with scheme "auth".
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Net.Http;
using ModernHttpClient;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using AgricultureApp.Services;

namespace AgricultureApp
{
    public class UserServices
    {
        

        /// <summary>
        /// Logs in with email and password. On success the payload is an AuthResponseTO. On an
        /// error status the payload is the FailedResponseTO parsed from the body, and the error is
        /// AuthError for 403 Forbidden and Failed otherwise.
        /// </summary>
        public async Task<Request> Auth(AuthTO authTO)
        {

            Request request = new Request();

            // Attempt counter: values 0 and 1 give at most two tries. Trace: the first try throws,
            // the catch sees 0 and falls through, the client is disposed and the counter becomes
            // 1; the second try throws and the catch returns CommError.
            int nCnt = 0;

            while (nCnt < 2)
            {

                // A fresh client per attempt, disposed at the end of each pass, so a retry starts
                // from a new client and handler.
                using (var client = new HttpClient(new NativeMessageHandler()))
                {

                    client.Timeout = TimeSpan.FromSeconds(App.HttpTimeout);

                    try
                    {

                        string url = App.BACKENDADDR + "/api/v1/agriaccount/auth";

                        var json = JsonConvert.SerializeObject(authTO);

                        var response = await client.PostAsync(url, new StringContent(json, Encoding.UTF8, "text/json"));

                        // Any HTTP reply, whatever its status, ends the method through the return
                        // below, so a server rejection is never retried.
                        if (response.IsSuccessStatusCode)
                        {

                          

                            var content = await response.Content.ReadAsStringAsync();

                            request.payload = JsonConvert.DeserializeObject<AuthResponseTO>(content);

                            request.error = Error.Success;

                        }
                        else
                        {

                            var errorContent = await response.Content.ReadAsStringAsync();

                            // Parsing happens inside the try, so an error body that is not valid
                            // JSON throws and is handled like a network failure, retry included.
                            request.payload = JsonConvert.DeserializeObject <FailedResponseTO>(errorContent);

                            // Only 403 is singled out as a credentials problem; 401, 500 and every
                            // other error status map to Failed.
                            if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                            {

                                request.error = Error.AuthError;
                            }
                            else
                            {

                                request.error = Error.Failed;
                            }

                        }

                        return request;

                    }
                    catch (Exception)
                    {

                        // On the first attempt the exception is swallowed and the loop repeats;
                        // only the second failure is reported.
                        if (nCnt == 1)
                        {

                            request.error = Error.CommError;
                            return request;
                        }

                    }

                }

                nCnt++;

                

            }

            request.error = Error.CommError;

            return request;


        }

        /// <summary>
        /// Sends the new password with PUT, the only method here that does not use POST. The header
        /// parameter is the token followed by " AgriApp", so token abc gives "auth abc AgriApp". No
        /// payload is set on either outcome, so callers see only Success, Failed or CommError.
        /// </summary>
        public async Task<Request> ChangePassword(string token, UpdatePasswordTO updatePasswordTO)
        {

            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {

                client.Timeout = TimeSpan.FromSeconds(App.HttpTimeout);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("auth", token + " AgriApp");

                try
                {

                    string url = App.BACKENDADDR + "/api/v1/agriaccount/changepassword";

                    var json = JsonConvert.SerializeObject(updatePasswordTO);

                    var response = await client.PutAsync(url, new StringContent(json, Encoding.UTF8, "text/json"));

                    if (response.IsSuccessStatusCode)
                    {

                        request.error = Error.Success;

                    }
                    else
                    {

                        request.error = Error.Failed;

                    }

                    return request;

                }
                catch (Exception)
                {

                    // Any exception, a timeout included, ends this single attempt with CommError.
                    request.error = Error.CommError;
                    return request;

                }

            }

        }


        /// <summary>
        /// Requests a password reset without any token, posting the email and language. The reply
        /// body is never read, so the result carries only the error code.
        /// </summary>
        public async Task<Request> ResetPassword(ResetPasswordTO resetPasswordTO)
        {

            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {

                client.Timeout = TimeSpan.FromSeconds(App.HttpTimeout);

                try
                {

                    string url = App.BACKENDADDR + "/api/v1/agriaccount/resetpassword";

                    var json = JsonConvert.SerializeObject(resetPasswordTO);

                    var response = await client.PostAsync(url, new StringContent(json, Encoding.UTF8, "text/json"));

                    if (response.IsSuccessStatusCode)
                    {

                        request.error = Error.Success;

                    }
                    else
                    {

                        request.error = Error.Failed;

                    }

                    return request;

                }
                catch (Exception)
                {

                    request.error = Error.CommError;
                    return request;

                }

            }

        }
        /// <summary>
        /// Same flow as Auth against the socialauth path: two attempts on exceptions, an
        /// AuthResponseTO on success, and a FailedResponseTO with AuthError for 403 or Failed
        /// otherwise.
        /// </summary>
        public async Task<Request> SocialAuth(SocialAuthTO authTO)
        {

            Request request = new Request();

            int nCnt = 0;

            // As in Auth, passes 0 and 1 give at most two attempts, and any reply received returns
            // without a retry.
            while (nCnt < 2)
            {

                using (var client = new HttpClient(new NativeMessageHandler()))
                {

                    client.Timeout = TimeSpan.FromSeconds(App.HttpTimeout);

                    try
                    {

                        string url = App.BACKENDADDR + "/api/v1/agriaccount/socialauth";

                        var json = JsonConvert.SerializeObject(authTO);

                        var response = await client.PostAsync(url, new StringContent(json, Encoding.UTF8, "text/json"));

                        if (response.IsSuccessStatusCode)
                        {

                            var content = await response.Content.ReadAsStringAsync();

                            request.payload = JsonConvert.DeserializeObject<AuthResponseTO>(content);

                            request.error = Error.Success;

                        }
                        else
                        {

                            var errorContent = await response.Content.ReadAsStringAsync();

                            // Error body parsing sits inside the try, so invalid JSON here also
                            // triggers a second attempt.
                            request.payload = JsonConvert.DeserializeObject<FailedResponseTO>(errorContent);

                            if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                            {

                                request.error = Error.AuthError;
                            }
                            else
                            {

                                request.error = Error.Failed;
                            }

                        }

                        return request;

                    }
                    catch (Exception)
                    {

                        if (nCnt == 1)
                        {

                            request.error = Error.CommError;
                            return request;
                        }

                    }

                }

                nCnt++;



            }

            request.error = Error.CommError;

            return request;


        }

        /// <summary>
        /// Creates an account in one attempt; success yields an AuthResponseTO, the same reply type
        /// as login.
        /// </summary>
        public async Task<Request> Register(RegisterTO registerTO)
        {

            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {

                client.Timeout = TimeSpan.FromSeconds(App.HttpTimeout);

                try
                {

                    string url = App.BACKENDADDR + "/api/v1/agriaccount/register";

                    var json = JsonConvert.SerializeObject(registerTO);

                    var response = await client.PostAsync(url, new StringContent(json, Encoding.UTF8, "text/json"));


                    if (response.IsSuccessStatusCode)
                    {

                        var content = await response.Content.ReadAsStringAsync();

                        request.payload = JsonConvert.DeserializeObject<AuthResponseTO>(content);

                        request.error = Error.Success;

                    }
                    else
                    {
                        var errorContent = await response.Content.ReadAsStringAsync();

                        request.payload = JsonConvert.DeserializeObject<FailedResponseTO>(errorContent);

                        // Unlike Auth, every error status, 403 included, maps to Failed.
                        request.error = Error.Failed;

                    }

                    return request;

                }
                catch (Exception)
                {

                    request.error = Error.CommError;
                    return request;

                }

            }

        }

        /// <summary>
        /// Overload posting to the same resetpassword path but with the token as the Authorization
        /// parameter, sent without the suffix ChangePassword adds. On failure the payload holds the
        /// parsed FailedResponseTO; success leaves the payload as the Request was constructed.
        /// </summary>
        public async Task<Request> ResetPassword(ResetPasswordTO resetPasswordTO, string token)
        {

            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {

                client.Timeout = TimeSpan.FromSeconds(App.HttpTimeout);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("auth", token);

                try
                {

                    string url = App.BACKENDADDR + "/api/v1/agriaccount/resetpassword";

                    var json = JsonConvert.SerializeObject(resetPasswordTO);

                    var response = await client.PostAsync(url, new StringContent(json, Encoding.UTF8, "text/json"));

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();

                        request.error = Error.Success;

                    }
                    else
                    {
                        var errorContent = await response.Content.ReadAsStringAsync();

                        request.payload = JsonConvert.DeserializeObject<FailedResponseTO>(errorContent);

                        request.error = Error.Failed;

                    }

                    return request;

                }
                catch (Exception)
                {

                    request.error = Error.CommError;
                    return request;

                }

            }

        }


        /// <summary>
        /// Posts the new password to updatepassword with the bare token, in one attempt. Compared
        /// with ChangePassword it uses POST, omits the suffix, and on an error status also parses
        /// the body into a FailedResponseTO payload.
        /// </summary>
        public async Task<Request> UpdatePassword(UpdatePasswordTO updatePasswordTO, string token)
        {

            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {

                client.Timeout = TimeSpan.FromSeconds(App.HttpTimeout);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("auth", token);

                try
                {

                    string url = App.BACKENDADDR + "/api/v1/agriaccount/updatepassword";

                    var json = JsonConvert.SerializeObject(updatePasswordTO);

                    var response = await client.PostAsync(url, new StringContent(json, Encoding.UTF8, "text/json"));

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();

                        request.error = Error.Success;

                    }
                    else
                    {
                        var errorContent = await response.Content.ReadAsStringAsync();

                        // If the error body is not valid JSON the deserializer throws, and the
                        // catch below reports CommError rather than Failed.
                        request.payload = JsonConvert.DeserializeObject<FailedResponseTO>(errorContent);

                        request.error = Error.Failed;

                    }

                    return request;

                }
                catch (Exception)
                {

                    // Covers timeouts and connection failures as well as parse errors from the
                    // error branch above.
                    request.error = Error.CommError;
                    return request;

                }

            }

        }
    }
}
