/*
 * Fetches the weather forecast from the backend without authentication and wraps the result in a
 * Request, as OrderServices does.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ModernHttpClient;
using System.Net.Http;
using System.Net.Http.Headers;
using AgricultureApp.Services;


namespace AgricultureApp
{
    public class WeatherServices
    {

		/// <summary>
		/// On success the payload is a ForcastTO; a 404 gives NotFound, other statuses give Failed,
		/// and any exception, including a timeout, gives CommError.
		/// </summary>
		public async Task<Request> Get5DayForcast()
		{

			Request request = new Request();

			using (var client = new HttpClient(new NativeMessageHandler()))
			{
				client.Timeout = new System.TimeSpan(0, 0, App.HttpTimeout);
				try
				{
					String Url = App.BACKENDADDR + "/api/v1/weather";
					var response = await client.GetAsync(Url);

					if (response.IsSuccessStatusCode)
					{
						var content = await response.Content.ReadAsStringAsync();

						request.payload = JsonConvert.DeserializeObject<ForcastTO>(content);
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
