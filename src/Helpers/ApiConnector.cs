/*
 * Sends JSON requests to the API, where each address is a base address followed by a relative
 * path, and provides an installation identifier that is kept in app storage. The two POST methods
 * and the GET method share one HttpClient, whose default header goes out on every request. Each of
 * them throws ApiException with IsSuccessStatusCode false when the response status is not a
 * success. InstallationId reads a JSON setting. When that setting is missing or unreadable, it
 * generates a GUID and writes it back, so later reads return the same value.
 */
using eCard.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace eCard.Helpers
{
	public class ApiConnector : IApiConnector
	{
		/// <summary>
		/// The base address is read once, from the ECARD_API environment variable, and falls back
		/// to the built-in address when the variable is unset. ApiUri appends paths directly to it,
		/// so the base should end with a slash.
		/// </summary>
		private static readonly string apiBaseUri = Environment.GetEnvironmentVariable("ECARD_API") ?? "https://ecard-api.example/Api/";
		private readonly HttpClient client;
		private const string ApplicationInstallationIdKey = "applicationInstallationId";
		private const string InstallationConfigPath = "MobileServices.Installation.config";

		public ApiConnector()
		{
			client = new HttpClient();
			// The version header is set once on the shared client, so every request sent through
			// it carries the header.
			client.DefaultRequestHeaders.Add("ZUMO-API-VERSION", "2.0.0");
		}

		public async Task<To> Post<Ti, To>(string path, Ti data) where To : class, new()
		{
			var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
			var resp = await client.PostAsync(ApiUri(path), content);

			if (!resp.IsSuccessStatusCode)
				throw new ApiException { IsSuccessStatusCode = false };

			// A JSON null body deserializes to null, so the caller gets a default-constructed
			// object instead. This is why To needs the new() constraint.
			return JsonConvert.DeserializeObject<To>(await resp.Content.ReadAsStringAsync()) ?? new To();

		}

		public async Task<byte[]> Post<T>(string path, T data)
		{
			var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
			var resp = await client.PostAsync(ApiUri(path), content);

			if (!resp.IsSuccessStatusCode)
				throw new ApiException { IsSuccessStatusCode = false };

			// The body is returned as raw bytes without deserializing. ApiService uses this
			// overload for profile images.
			return await resp.Content.ReadAsByteArrayAsync();
		}

		public async Task<T> Get<T>(string path) where T : class, new()
		{
			var resp = await client.GetAsync(ApiUri(path));

			if (!resp.IsSuccessStatusCode)
				throw new ApiException { IsSuccessStatusCode = false };

			return JsonConvert.DeserializeObject<T>(await resp.Content.ReadAsStringAsync()) ?? new T();
		}



		/// <summary>
		/// For example, the base ".../Api/" plus "licenses" gives ".../Api/licenses".
		/// </summary>
		private Uri ApiUri(string relativeUri)
		{
			return new Uri(apiBaseUri + relativeUri);
		}




		#region Installation
		public string InstallationId
		{
			get
			{
				var storage = DependencyService.Get<IApplicationStorage>();
				string value = null;
				if (storage.TryReadSetting(InstallationConfigPath, out var settingValue))
				{
					try
					{
						// The setting is expected to be a JSON object holding the ID under
						// ApplicationInstallationIdKey. A parse failure or a non-string setting is
						// caught, and a missing key yields null, so in all three cases value stays
						// null.
						value = (string)JToken.Parse(settingValue as string)[ApplicationInstallationIdKey];
					}
					catch (Exception)
					{
						// Do nothing. Best effort to retrieve a persistent, unique installation ID.
					}
				}

				// A new GUID is stored only when nothing usable was read, so the ID changes only
				// if the stored setting is lost or corrupted.
				if (value == null)
				{
					value = Guid.NewGuid().ToString();
					var config = new JObject
					{
						[ApplicationInstallationIdKey] = value
					}.ToString();
					storage.WriteSetting(InstallationConfigPath, config);
				}
				return value;
			}
		}
		#endregion Installation
	}

	public class ApiException : Exception
	{
		public ApiException() { }

		/// <summary>
		/// Every throw in ApiConnector sets this to false, and ApiService turns those exceptions
		/// into null results instead of rethrowing them.
		/// </summary>
		public bool IsSuccessStatusCode { get; internal set; }
	}
}
