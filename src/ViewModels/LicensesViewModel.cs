using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using eCard.Helpers;

namespace eCard.ViewModels
{
    /// <summary>
    /// The cards of LicensesPage; a changed row raises a Replace through the collection.
    /// </summary>
    public class LicensesViewModel : ObservableObject
    {
        public TrulyObservableCollection<LicenseListItemViewModel> Items { get; } = new TrulyObservableCollection<LicenseListItemViewModel>();

        public ICommand RefreshItems { get; set; }

        private bool _isRefreshing;
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }
    }
}
