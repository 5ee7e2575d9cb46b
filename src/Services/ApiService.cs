/*
 * Wraps the API connector with app-level calls. These validate a token ID to fetch a license or a
 * request, download a profile image, read the published version for a platform, and re-register
 * push tags. An ApiException with IsSuccessStatusCode false becomes a null result instead of an
 * exception. Push registration collects notification tags from LicenseDatabase, and when there is
 * no network it only sets an app property flag.
 */
using eCard.Abstractions;
using eCard.Helpers;
using eCard.Models;
using CommunityToolkit.Mvvm.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Version = eCard.Models.Version;

namespace eCard.Services
{
	public class ApiService
	{
		IApiConnector client { get; set; }

		public ApiService(IApiConnector client)
		{
			this.client = client;
		}


		public async Task<object> ValidateTokenAsync(string id)
		{
			// An invalid ID produces a TokenQuery with a null Token, which the overload below
			// turns into null.
			return await ValidateTokenAsync(new TokenQuery(id)).ConfigureAwait(false);  // false to continue on backgroundthread.
		}

		public async Task<object> ValidateTokenAsync(TokenQuery query)
		{
			if (string.IsNullOrEmpty(query.Token))
				return null;

			try
			{
				if (query.IsRequest)
				{
					var request = await client.Post<TokenQuery, Request>("requests", query).ConfigureAwait(false); // false to continue on backgroundthread.
					// The Id is set to the full prefixed ID from the query, for example "r" plus
					// the token. LicenseDatabase later uses this as its key.
					request.Id = query.Id;
					return request;
				}
				else
				{
					var license = await client.Post<TokenQuery, License>("licenses", query).ConfigureAwait(false); // false to continue on backgroundthread.
					license.Id = query.Id;
					// Only licenses get their dates normalised here; requests are returned as
					// received.
					DateHelper.MakeDateTimeUTC(license);
					return license;
				}
			}
			catch (ApiException e)
			{
				if (e.IsSuccessStatusCode)
					throw;
				else
					return null;
			}
			catch (Exception e)
			{
				// Any other failure, such as a network error, comes back as its message string.
				// Callers must therefore tell apart a License, a Request, a string and null.
				return e.Message;
			}
		}


		internal async Task<string> CheckVersionAsync(string platform)
		{
			Version version;
			try
			{
				// Unlike ValidateTokenAsync, this method lets exceptions other than ApiException
				// propagate.
				version = await client.Get<Version>("version");
			}
			catch (ApiException e)
			{
				if (e.IsSuccessStatusCode)
					throw;
				else
					return null;
			}

			// An unknown platform name yields null, the same result as a failed request.
			return platform switch
			{
				"Android" => version.Android,
				"iOS" => version.iOS,
				"UWP" => version.UWP,
				_ => null
			};
		}

		public async Task<byte[]> GetProfileImageAsync(string id)
		{
			return await GetProfileImageAsync(new TokenQuery(id)).ConfigureAwait(false);
		}

		public async Task<byte[]> GetProfileImageAsync(TokenQuery query)
		{
			if (query.Token == null)
				return null;

			try
			{
				// With no output type given, this resolves to the byte[] overload of Post.
				return await client.Post("profileImages", query);
			}
			catch (ApiException e)
			{
				if (e.IsSuccessStatusCode)
					throw;
				else
					return null;
			}
		}

		public async Task UpdatePushNotificationsAsync()
		{
			if (Connectivity.NetworkAccess == NetworkAccess.None)
			{
				// The need for an update is recorded only as this app property; this method does
				// not clear it on success.
				Application.Current.Properties["requiresPushUpdate"] = true;
				return;
			}

			// Get device tags
			var licenseDB = Ioc.Default.GetRequiredService<LicenseDatabase>();
			List<string> tags = new();
			// Tags from licenses and requests are combined without filtering, so null or duplicate
			// tags pass through unchanged.
			tags.AddRange(licenseDB.GetLicenses().Select(l => l.NotificationTag));
			tags.AddRange(licenseDB.GetRequests().Select(l => l.NotificationTag));

			// Update notification channel
			await DependencyService.Get<INotificationService>().RegisterForPushNotificationsAsync(client, tags.ToArray());
		}
	}
}
