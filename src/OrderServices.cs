/*
 * Client methods for the backend's order, payment and item-search endpoints. Each call creates its
 * own HttpClient on the native message handler, with a timeout of App.HttpTimeout seconds, and
 * every method except SearchItems sends the caller's token in an Authorization header. Every
 * outcome comes back as a Request rather than an exception: the error field holds Success, Failed,
 * NotFound, Conflict or CommError, and the payload holds the deserialized body, whose type depends
 * on the method. Callers therefore check error first and then cast payload to the type that method
 * deserializes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ModernHttpClient;
using System.Net.Http;
using System.Net.Http.Headers;
using AgricultureApp.Services;


namespace AgricultureApp
{
    public class OrderServices
    {

		/// <summary>
		/// Posts the pre-order as JSON and, on success, returns a ReponseOrderTO payload. On any
		/// other status it also stores the status name in response; for example, a 400 reply yields
		/// "BadRequest". No other method in this class does that.
		/// </summary>
		public async Task<Request> AddOrder(string token, PreOrderTO orderTO)
		{

			Request request = new Request();

			using (var client = new HttpClient(new NativeMessageHandler()))
			{
				// The three-argument TimeSpan is hours, minutes and seconds, so an HttpTimeout of
				// 30 gives 30 seconds. Running out of time throws, and the catch below turns that
				// into CommError.
				client.Timeout = new System.TimeSpan(0, 0, App.HttpTimeout);
				// The scheme is "auth" and the parameter is the token followed by " AgriApp"; a
				// token of abc sends "Authorization: auth abc AgriApp".
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("auth", token + " AgriApp");

				try
				{
                    String Url = App.BACKENDADDR + "/api/v1/agriculture/order";
					String param = JsonConvert.SerializeObject(orderTO);
					// The body is UTF-8 JSON, labeled with the "text/json" media type.
					var response = await client.PostAsync(Url, new StringContent(param, Encoding.UTF8, "text/json"));


					if (response.IsSuccessStatusCode)
					{
						var content = await response.Content.ReadAsStringAsync();

						request.payload = JsonConvert.DeserializeObject<ReponseOrderTO>(content);
						request.error = Error.Success;

						return request;
					}

					request.response = response.StatusCode.ToString();
					request.error = Error.Failed;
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
		/// Posts the order ID and language to the delete endpoint and parses a successful body as
		/// ResponsePayOrderTO. Every other status becomes Failed, with no payload or status text.
		/// </summary>
		public async Task<Request> DeleteOrder(string token, PayOrderTO payorderTO)
		{

			Request request = new Request();

			using (var client = new HttpClient(new NativeMessageHandler()))
			{
				client.Timeout = new System.TimeSpan(0, 0, App.HttpTimeout);
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("auth", token + " AgriApp");

				try
				{
                    String Url = App.BACKENDADDR + "/api/v1/agriculture/deleteorder";
					String param = JsonConvert.SerializeObject(payorderTO);
					var response = await client.PostAsync(Url, new StringContent(param, Encoding.UTF8, "text/json"));


					if (response.IsSuccessStatusCode)
					{
						var content = await response.Content.ReadAsStringAsync();

						request.payload = JsonConvert.DeserializeObject<ResponsePayOrderTO>(content);
						request.error = Error.Success;

						return request;
					}

					request.error = Error.Failed;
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
		/// Asks the backend to pay an order. On success the payload's url holds the value the
		/// backend returned.
		/// </summary>
		public async Task<Request> PayOrder(string token,PayOrderTO payorderTO)
        {

            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                client.Timeout = new System.TimeSpan(0, 0, App.HttpTimeout);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("auth", token + " AgriApp");

                try
                {
                    String Url = App.BACKENDADDR + "/api/v1/agriculture/payorder";
                    String param = JsonConvert.SerializeObject(payorderTO);
                    var response = await client.PostAsync(Url,new StringContent(param, Encoding.UTF8,"text/json"));

                  
                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();

                        request.payload = JsonConvert.DeserializeObject<ResponsePayOrderTO>(content);
                        request.error = Error.Success;

                        return request;
                    }

					// A 409 still carries a body, which is parsed the same way so the caller can
					// read failedItems, and it is reported as Conflict instead of Failed.
					if (response.StatusCode == System.Net.HttpStatusCode.Conflict)
					{
						var content = await response.Content.ReadAsStringAsync();

						request.payload = JsonConvert.DeserializeObject<ResponsePayOrderTO>(content);
						request.error = Error.Conflict;

						return request;
					}

                    request.error = Error.Failed;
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
        /// Fetches one page of unpaid orders as a list of AgriOrderTO. A 404 is reported as
        /// NotFound, separately from other failures, and leaves payload null.
        /// </summary>
        public async Task<Request> GetUnPaidOrders(String token,int page, int pageSize)
        {

            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                client.Timeout = new System.TimeSpan(0, 0, App.HttpTimeout);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("auth", token + " AgriApp");

                try
                {
                    // Page 2 with a page size of 20 requests
                    // ".../unpaidorders?page=2&pageSize=20".
                    String Url = App.BACKENDADDR + "/api/v1/agriculture/unpaidorders?" + "page="+page.ToString() + "&pageSize=" + pageSize.ToString();
                    var response = await client.GetAsync(Url);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();

                        request.payload = JsonConvert.DeserializeObject<List<AgriOrderTO>>(content);
                        request.error = Error.Success;

                        return request;
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                        request.error = Error.NotFound;
                    else
                        request.error = Error.Failed;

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
        /// Searches items within a category without any Authorization header, returning a list of
        /// ItemTO on success.
        /// </summary>
        public async Task<Request> SearchItems(int category, String searchTerm, int page, int pageSize)
        {

            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                client.Timeout = new System.TimeSpan(0, 0, App.HttpTimeout);

                try
                {
                    // A null term becomes an empty searchTerm parameter; any other term is
                    // percent-encoded, so "red apples" is sent as "red%20apples".
                    String term = searchTerm == null ? "" : Uri.EscapeDataString(searchTerm);
                    String Url = App.BACKENDADDR + "/api/v1/agriculture/listitems" + "?categoryID=" + category.ToString() + "&searchTerm=" + term + "&page=" + page.ToString() + "&pageSize=" + pageSize.ToString();
                    var response = await client.GetAsync(Url);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();

                        request.payload = JsonConvert.DeserializeObject<List<ItemTO>>(content);
                        request.error = Error.Success;

                        return request;
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                        request.error = Error.NotFound;
                    else
                        request.error = Error.Failed;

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
        /// Reads an order's payment status into a PaymentStatusTO.
        /// </summary>
        public async Task<Request> GetPaymentStatus(String token, String paymentref)
        {

            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                client.Timeout = new System.TimeSpan(0, 0, App.HttpTimeout);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("auth", token + " AgriApp");

                try
                {
                    // The payment reference is appended to the path without escaping, so it is
                    // sent exactly as given.
                    String Url = App.BACKENDADDR + "/api/v1/agriculture/paymentstatus/" + paymentref;
                    var response = await client.GetAsync(Url);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();

                        request.payload = JsonConvert.DeserializeObject<PaymentStatusTO>(content);
                        request.error = Error.Success;

                        return request;
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                        request.error = Error.NotFound;
                    else
                        request.error = Error.Failed;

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
        /// Same flow as GetUnPaidOrders against the paid-orders endpoint, also giving NotFound on
        /// 404.
        /// </summary>
        public async Task<Request> GetPaidOrders(String token, int page, int pageSize)
        {

            Request request = new Request();

            using (var client = new HttpClient(new NativeMessageHandler()))
            {
                client.Timeout = new System.TimeSpan(0, 0, App.HttpTimeout);
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("auth", token + " AgriApp");

                try
                {
                    String Url = App.BACKENDADDR + "/api/v1/agriculture/paidorders?" + "page=" + page.ToString() + "&pageSize=" + pageSize.ToString();
                    var response = await client.GetAsync(Url);

                    if (response.IsSuccessStatusCode)
                    {
                        var content = await response.Content.ReadAsStringAsync();

                        request.payload = JsonConvert.DeserializeObject<List<AgriOrderTO>>(content);
                        request.error = Error.Success;

                        return request;
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                        request.error = Error.NotFound;
                    else
                        request.error = Error.Failed;

                    return request;

                }
                catch (Exception)
                {
                    request.error = Error.CommError;
                    return request;

                }

            }

        }


    }
}
