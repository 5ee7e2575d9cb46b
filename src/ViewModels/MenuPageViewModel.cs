/*
 * Builds the app menu's entries and keeps them matched to the current numbers of licenses and
 * requests. The constructor puts two fixed entries in MenuItems and holds three count-dependent
 * entries in optionalItems. Initialize, called directly or through LicenseCountChanged, inserts or
 * removes those entries by Id. The three conditions exclude each other, so at most one optional
 * entry is shown at a time.
 */
using eCard.Helpers;
using eCard.Models;
using eCard.Services;
using System.Collections.Generic;
using System.Linq;

namespace eCard.ViewModels
{
    class MenuPageViewModel
    {
        /// <summary>
        /// Only IsVisible raises PropertyChanged; setting Id, Title or PageKey sends no
        /// notification.
        /// </summary>
        internal class MenuItem : System.ComponentModel.INotifyPropertyChanged
        {
            private bool isVisible;

            public MenuItem()
            {
                // New entries start visible until a caller hides them.
                isVisible = true;
            }

            #region INotifyPropertyChanged Implementation
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            #endregion

            public int Id { get; set; }

            public string Title { get; set; }

            public bool IsVisible
            {
                get
                {
                    return isVisible;
                }
                set
                {
                    isVisible = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(IsVisible)));
                }
            }

            public string PageKey { get; set; }
        }

        /// <summary>
        /// Holds the single instance of each Id 1–3 entry, so removing an entry and inserting it
        /// again reuses the same object.
        /// </summary>
        private readonly List<MenuItem> optionalItems;

        public TrulyObservableCollection<MenuItem> MenuItems { get; private set; }

        public MenuPageViewModel()
        {
            MenuItems = new TrulyObservableCollection<MenuItem>(new[] {
                new MenuItem { Id = 0, Title = "Add new license", PageKey = NavigationService.NewLicensePage },
                new MenuItem { Id = 4, Title = "About", PageKey = NavigationService.AboutPage },
            });

            optionalItems = new List<MenuItem>(
                new[] {
                    new MenuItem { Id = 1, Title = "My license", PageKey = NavigationService.LicenseDetailPage },
                    new MenuItem { Id = 2, Title = "My license", PageKey = NavigationService.RequestDetailPage },
                    new MenuItem { Id = 3, Title = "My licenses", PageKey = NavigationService.LicensesPage },
                });
        }

        internal void LicenseCountChanged(object sender, LicenseCountChangedEventArgs e)
        {
            Initialize(e.LicenseCount, e.RequestCount);
        }

        internal void Initialize(int licenseCount, int requestCount)
        {
            // Entries are found by Id, and each Id stays unique because an entry is inserted only
            // when its lookup here returned null.
            var licenseDetailItem = MenuItems.FirstOrDefault(m => m.Id == 1);
            var requestDetailItem = MenuItems.FirstOrDefault(m => m.Id == 2);
            var licensesItem = MenuItems.FirstOrDefault(m => m.Id == 3);

            // With counts (1, 0), Id 1 is inserted; a later call with (2, 0) removes it here, and
            // the last block adds Id 3.
            if (licenseCount == 1 && requestCount == 0)
            {
                if (licenseDetailItem == null)
                {
                    MenuItems.Insert(0, optionalItems.First(m => m.Id == 1));
                }
            }
            else
            {
                if (licenseDetailItem != null)
                {
                    MenuItems.Remove(licenseDetailItem);
                }
            }

            // This mirrors the block above: exactly one request and no licenses shows the
            // single-request entry.
            if (licenseCount == 0 && requestCount == 1)
            {
                if (requestDetailItem == null)
                {
                    MenuItems.Insert(0, optionalItems.First(m => m.Id == 2));
                }
            }
            else
            {
                if (requestDetailItem != null)
                {
                    MenuItems.Remove(requestDetailItem);
                }
            }

            // Any total above one, such as 1 license plus 1 request, shows the list entry; a total
            // of 0 leaves only the fixed entries.
            if (licenseCount + requestCount > 1)
            {
                if (licensesItem == null)
                {
                    // Index 0 puts the entry above "Add new license".
                    MenuItems.Insert(0, optionalItems.First(m => m.Id == 3));
                }
            }
            else
            {
                if (licensesItem != null)
                {
                    MenuItems.Remove(licensesItem);
                }
            }
        }
    }
}
