/*
 * Local SQLite store for licenses and requests that raises events whenever the stored set changes.
 * Each database access is done under one static lock. Adding or removing a row raises
 * OnLicenseCountChanged with fresh counts and then OnLicenseChanged, while an update raises only
 * OnLicenseChanged. Licenses go through DateHelper.MakeDateTimeUTC before they are written and
 * through MakeDateTimeLocal when they are read; requests get neither conversion.
 */
using eCard.Abstractions;
using eCard.Helpers;
using eCard.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace eCard.Services
{
	public class LicenseDatabase : IDisposable
	{
		/// <summary>
		/// The lock is static, so all instances share it even though each opens its own connection.
		/// </summary>
		private static readonly object locker = new();
		SQLiteConnection connection;

		public LicenseDatabase()
		{
			connection = DependencyService.Get<ISqliteConnectionHelper>().GetConnection("LicensesSQLite8.db3");
			// CreateTable creates each table when it is missing, so the schema exists before any
			// other method runs.
			connection.CreateTable<License>();
			connection.CreateTable<Request>();
		}


		#region Licenses

		public bool AddLicense(License license)
		{
			int result;
			DateHelper.MakeDateTimeUTC(license);
			lock (locker)
			{
				// InsertOrReplace returns the number of affected rows. A result of 0 means nothing
				// was written and no event fires.
				result = connection.InsertOrReplace(license);
			}

			// The && chain short-circuits, so events are raised only after a row was written.
			// Every Notify method returns true, so the result is true exactly when the write
			// succeeded.
			return result != 0 && NotifyLicenseCountChanged() && NotifyLicenseAdded(license.Id);
		}

		public bool UpdateLicense(License license)
		{
			int result;
			DateHelper.MakeDateTimeUTC(license);
			lock (locker)
			{
				// Update matches rows by primary key. A license that is not stored yet changes 0
				// rows, so the call returns false and the license is not inserted.
				result = connection.Update(license);
			}

			return result != 0 && NotifyLicenseUpdated(license.Id);
		}

		public bool RemoveLicense(License license)
		{
			return RemoveLicense(license.Id);
		}

		public bool RemoveLicense(string id)
		{
			int result;
			lock (locker)
			{
				// Delete works by primary key. An unknown id affects 0 rows, so the call returns
				// false and raises no event.
				result = connection.Delete<License>(id);
			}

			return result != 0 && NotifyLicenseCountChanged() && NotifyLicenseRemoved(id);
		}


		public IList<License> GetLicenses()
		{
			lock (locker)
			{
				return DateHelper.MakeDateTimeLocal(connection.Table<License>().ToList());
			}
		}

		internal IList<License> GetLicensesByTag(string tag)
		{
			lock (locker)
			{
				return DateHelper.MakeDateTimeLocal(connection.Table<License>().Where(l => l.NotificationTag == tag).ToList());
			}
		}

		public License GetLicense(string id)
		{
			lock (locker)
			{
				// Returns null when no license has this id.
				return DateHelper.MakeDateTimeLocal(connection.Table<License>().Where(l => l.Id == id).ToList()).FirstOrDefault();
			}
		}
		#endregion License


		#region Requests
		public bool AddRequest(Request request)
		{
			int result;
			lock (locker)
			{
				result = connection.InsertOrReplace(request);
			}

			// Requests raise the same OnLicenseChanged event as licenses, keyed by the request ID.
			return result != 0 && NotifyLicenseCountChanged() && NotifyLicenseAdded(request.Id);
		}

		public bool UpdateRequest(Request request)
		{
			int result;
			lock (locker)
			{
				result = connection.Update(request);
			}

			return result != 0 && NotifyLicenseUpdated(request.Id);
		}

		public bool RemoveRequest(Request request)
		{
			return RemoveRequest(request.Id);
		}

		public bool RemoveRequest(string id)
		{
			int result;
			lock (locker)
			{
				result = connection.Delete<Request>(id);
			}

			return result != 0 && NotifyLicenseCountChanged() && NotifyLicenseRemoved(id);
		}


		public IList<Request> GetRequests()
		{
			lock (locker)
			{
				return connection.Table<Request>().ToList();
			}
		}

		public Request GetRequest(string id)
		{
			lock (locker)
			{
				return connection.Table<Request>().FirstOrDefault(r => r.Id == id);
			}
		}

		public Request GetRequestByTag(string tag)
		{
			lock (locker)
			{
				// Find returns the first request with this tag, or null when there is none.
				return connection.Find<Request>(r => r.NotificationTag == tag);
			}
		}
		#endregion Request


		public bool CheckIfRequestOrLicenseExists(string id)
		{
			// Returns true only when a request with this ID exists and no license does. For
			// example, an ID stored only as a license gives false.
			return GetRequest(id) != null && GetLicense(id) == null;
		}

		public int TotalItemsCount()
		{
			lock (locker)
			{
				// Sums both tables. For example, 2 licenses and 1 request give 3.
				return connection.Table<License>().Count() + connection.Table<Request>().Count();
			}
		}



		public event EventHandler<LicenseCountChangedEventArgs> OnLicenseCountChanged;

		/// <summary>
		/// The counts are read under the lock, but the event is raised after the lock is released,
		/// so handlers do not run while it is held. Returning true lets this method sit inside the
		/// &amp;&amp; chains.
		/// </summary>
		private bool NotifyLicenseCountChanged()
		{
			LicenseCountChangedEventArgs counts;
			lock (locker)
			{
				counts = new LicenseCountChangedEventArgs()
				{
					LicenseCount = connection.Table<License>().Count(),
					RequestCount = connection.Table<Request>().Count()
				};
			}
			OnLicenseCountChanged?.Invoke(this, counts);
			return true;
		}

		public event EventHandler<LicenseChangedEventArgs> OnLicenseChanged;

		private bool NotifyLicenseUpdated(string id)
		{
			// Neither WasAdded nor WasRemoved is set, which marks the change as an update.
			OnLicenseChanged?.Invoke(this, new LicenseChangedEventArgs()
			{
				Id = id
			});
			return true;
		}

		private bool NotifyLicenseRemoved(string id)
		{
			OnLicenseChanged?.Invoke(this, new LicenseChangedEventArgs()
			{
				Id = id,
				WasRemoved = true
			});
			return true;
		}

		private bool NotifyLicenseAdded(string id)
		{
			OnLicenseChanged?.Invoke(this, new LicenseChangedEventArgs()
			{
				Id = id,
				WasAdded = true
			});
			return true;
		}

		public void Dispose()
		{
			// After the first call the connection is null, so a second call returns immediately.
			if (connection == null)
				return;

			lock (connection)
			{
				connection.Close();
				connection.Dispose();
				connection = null;
			}
		}
	}
}
