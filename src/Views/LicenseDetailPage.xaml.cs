/*
 * Shows one stored license as a grid of labels, with buttons to refresh it from the server or
 * remove it. Construction loads the license by id, or the first one stored, and wraps it in a view
 * model that is the binding source for every bound label. The grid is built once, and the type,
 * dates and status at that moment decide which rows and warnings appear. While the page is visible
 * it listens for license changes from the database and pushes them into the same model, so bound
 * values refresh but the layout stays fixed.
 */
using System;
using eCard.Models;
using CommunityToolkit.Mvvm.DependencyInjection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using eCard.ViewModels;
using eCard.Services;
using Xamarin.Essentials;
using eCard.Helpers;
using System.Linq;

namespace eCard.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicenseDetailPage : ContentPage
    {
        /// <summary>
        /// Null when no license was found at construction; the handlers below use null-conditional
        /// access on it.
        /// </summary>
        public LicenseDetailViewModel Model;

        public LicenseDetailPage()
        {
            InitializeComponent();
            Initialize();
        }

        public LicenseDetailPage(string id)
        {
            InitializeComponent();
            Initialize(id);
        }

        private void Initialize(string id = null)
        {
            // Connectivity is checked only here, at construction, so the refresh button can still
            // be present if the connection drops later; the refresh handler checks again.
            if (Connectivity.NetworkAccess == NetworkAccess.None)
                ToolbarItems.Remove(RefreshItemButton);

            var database = Ioc.Default.GetRequiredService<LicenseDatabase>();

            License license;
            // With no id the first stored license is shown, which fits when exactly one license
            // exists.
            if (id == null)
                license = database.GetLicenses().FirstOrDefault();
            else
                license = database.GetLicense(id);
            // With no matching license, Model and BindingContext stay null and the grid is never
            // built; handlers then read a null id.
            if (license == null) return;

            // The same model instance is kept for the page's lifetime; later refreshes call Update
            // on it instead of replacing it, so the bindings made in BuildGrid stay attached.
            Model = new LicenseDetailViewModel(license);
            BindingContext = Model;
            BuildGrid(Model);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribing here and unsubscribing in OnDisappearing keeps the handler from being
            // added again on each appearance, and stops a hidden page from reacting to changes.
            Ioc.Default.GetRequiredService<LicenseDatabase>().OnLicenseChanged += Database_OnLicenseChanged;
        }

        protected override void OnDisappearing()
        {
            Ioc.Default.GetRequiredService<LicenseDatabase>().OnLicenseChanged -= Database_OnLicenseChanged;
            base.OnDisappearing();
        }

        private void Database_OnLicenseChanged(object sender, LicenseChangedEventArgs e)
        {
            // Removals are ignored, and so are changes to other licenses; only a changed record
            // for the shown id is reloaded into the model.
            if (!e.WasRemoved && e.Id == Model?.Id)
            {
                var database = Ioc.Default.GetRequiredService<LicenseDatabase>();
                Model.Update(database.GetLicense(e.Id));
            }
        }

        private void BuildGrid(LicenseDetailViewModel model)
        {
            Style content = (Style)Application.Current.Resources["Content"];
            Style title = (Style)Application.Current.Resources["SectionTitle"];

            // Running row index: each full-width or label/value row takes the current value and
            // then increments it, so at the end it equals the number of rows used.
            int row = 0;

            var label = new Label { Style = title };
            label.SetBinding(Label.TextProperty, "Subject");
            label.BindingContext = Model;
            DataGrid.Children.Add(label, 0, row++);
            Grid.SetColumnSpan(label, 2);

            // Renewal text is computed once here, not bound, so it does not change if the model is
            // refreshed later.
            if (!string.IsNullOrEmpty(model.RenewalUrl))
            {
                string text = null;
                if (model.ExpiresOn > DateTime.Now)
                {
                    // The cast truncates: 10.7 days left gives 10 and "10 days", and 1.5 days
                    // gives 1 and "1 day", since only values above 1 get the plural.
                    int days = (int)(model.ExpiresOn - DateTime.Now).TotalDays;
                    text = $"Your license expires in {days} day{(days > 1 ? "s" : string.Empty)}";
                }
                else
                {
                    text = "Your license has expired.";
                }

                var warning = new Label { Style = (Style)Application.Current.Resources["ContentWarning"], Text = text, HorizontalOptions = LayoutOptions.Center };
                DataGrid.Children.Add(warning, 0, row++);
                Grid.SetColumnSpan(warning, 2);

                // The command captures the model and reads RenewalUrl when tapped; OpenAsync is
                // started without being awaited.
                var linkButton = new LinkButton { Style = (Style)Application.Current.Resources["LinkButton"], Command = new Command(() => { Launcher.OpenAsync(new Uri(model.RenewalUrl)); }), Text = "Renew your license now", HorizontalOptions = LayoutOptions.FillAndExpand };
                DataGrid.Children.Add(linkButton, 0, row++);
                Grid.SetColumnSpan(linkButton, 2);
            }

            if (model.Type != "Athlete")
            {
                if (model.RetiredOn.HasValue)
                {
                    // The education warning appears once RetiredOn is less than three months away,
                    // and stays once that date has passed. For example, a date 40 days ahead gives
                    // "Your education expires in 40 days".
                    if (model.RetiredOn.Value < DateTime.Now.AddMonths(3))
                    {
                        string text = null;
                        if (model.RetiredOn.Value < DateTime.Now)
                        {
                            text = "Your education has expired.";
                        }
                        else
                        {
                            int days = (int)(model.RetiredOn.Value - DateTime.Now).TotalDays;
                            text = $"Your education expires in {days} day{(days > 1 ? "s" : string.Empty)}";
                        }
                        var warning = new Label { Style = (Style)Application.Current.Resources["ContentWarning"], Text = text, HorizontalOptions = LayoutOptions.Center };
                        DataGrid.Children.Add(warning, 0, row++);
                        Grid.SetColumnSpan(warning, 2);

                        var linkButton = new LinkButton { Style = (Style)Application.Current.Resources["LinkButton"], Command = new Command(() => { Launcher.OpenAsync(new Uri("https://www.federation.example/Calendar/Official")); }), Text = "Register to a congress now", HorizontalOptions = LayoutOptions.FillAndExpand };
                        DataGrid.Children.Add(linkButton, 0, row++);
                        Grid.SetColumnSpan(linkButton, 2);
                    }
                }
            }

            // Unlike the other values, MIN is passed as literal text rather than a binding path,
            // so it keeps the value read at build time.
            AddLabelToGrid(0, row, content, "MIN");
            AddLabelToGrid(1, row++, content, Model.MIN);

            AddLabelToGrid(0, row, content, "Nationality");
            AddLabelToGrid(1, row++, content, "Nationality", true);

            AddLabelToGrid(0, row, content, "License");
            AddLabelToGrid(1, row++, content, "DivisionAndType", true);

            // The rows below depend on Type and Status as they were at build time; a later Update
            // changes bound values but does not add or remove rows.
            if (model.Type == "Chairperson" || model.Type == "Scrutiny" || model.Type == "DJ")
            {
                AddLabelToGrid(0, row, content, "Grade");
                AddLabelToGrid(1, row++, content, "Grade", true);
            }

            AddLabelToGrid(0, row, content, "Status");
            AddLabelToGrid(1, row++, content, "Status", true);

            if (model.Type == "Adjudicator")
            {
                AddLabelToGrid(0, row, content, "AJS rated");
                AddLabelToGrid(1, row++, content, "HasAJSRating", true);

                AddLabelToGrid(0, row, content, "Disciplines");
                AddLabelToGrid(1, row++, content, "Disciplines", true);
            }

            if (model.Type == "Athlete")
            {
                AddLabelToGrid(0, row, content, "Date of birth");
                AddLabelToGrid(1, row++, content, "DateOfBirth", true, "{0:MMMM dd, yyyy}");

                AddLabelToGrid(0, row, content, "Age group");
                AddLabelToGrid(1, row++, content, "AgeGroup", true);
            }

            // Athlete and Scrutiny licenses label ExpiresOn as an expiry; every other type labels
            // it as a fee due date and also shows the education date from RetiredOn.
            if (model.Type == "Athlete" || model.Type == "Scrutiny")
            {
                AddLabelToGrid(0, row, content, "License expires on");
                AddLabelToGrid(1, row++, content, "ExpiresOn", true, "{0:MMMM dd, yyyy}");
            }
            else
            {
                AddLabelToGrid(0, row, content, "License fee due on");
                AddLabelToGrid(1, row++, content, "ExpiresOn", true, "{0:MMMM dd, yyyy}");

                AddLabelToGrid(0, row, content, "Education expires on");
                AddLabelToGrid(1, row++, content, "RetiredOn", true, "{0:MMMM dd, yyyy}");
            }

            // A row appears only when the date is set and the status matches; a date with any
            // other status is not shown here.
            if (model.RetiredOn.HasValue && model.Status == "Retired")
            {
                AddLabelToGrid(0, row, content, "Retired since");
                AddLabelToGrid(1, row++, content, "RetiredOn", true, "{0:MMMM dd, yyyy}");
            }

            if (model.SuspendedUntil.HasValue && model.Status == "Suspended")
            {
                AddLabelToGrid(0, row, content, "Suspended until");
                AddLabelToGrid(1, row++, content, "SuspendedUntil", true, "{0:MMMM dd, yyyy}");
            }

            if (model.IsCouple)
            {
                label = new Label { Text = "My partner", Style = title };
                DataGrid.Children.Add(label, 0, row++);
                Grid.SetColumnSpan(label, 2);

                AddLabelToGrid(0, row, content, "Name");
                AddLabelToGrid(1, row++, content, "PartnerName", true);

                AddLabelToGrid(0, row, content, "Our age group");
                AddLabelToGrid(1, row++, content, "CoupleAgeGroup", true);
            }

            label = new Label { Text = "My federation", Style = title };
            DataGrid.Children.Add(label, 0, row++);
            Grid.SetColumnSpan(label, 2);

            label = new Label { Style = content, LineBreakMode = LineBreakMode.NoWrap };
            label.SetBinding(Label.TextProperty, "MemberName");
            label.BindingContext = Model;
            DataGrid.Children.Add(label, 0, row++);
            Grid.SetColumnSpan(label, 2);

            AddLabelToGrid(0, row, content, "Administrator");
            AddLabelToGrid(1, row++, content, "MemberContactName", true);

            // The mailto address is built from the model when the button is tapped.
            var actionButton = new LinkButton { Style = (Style)Application.Current.Resources["LinkButton"], Command = new Command(() => { Launcher.OpenAsync(new Uri($"mailto:{model.MemberContactEmail}")); }), Text = "Contact my federation", HorizontalOptions = LayoutOptions.FillAndExpand };
            DataGrid.Children.Add(actionButton, 0, row++);
            Grid.SetColumnSpan(actionButton, 2);

            // Each used row gets an Auto height, so every row is as tall as its content.
            for (int i = 0; i < row; i++)
            {
                DataGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });
            }
        }

        /// <summary>
        /// Column 0 callers pass a caption as literal text; column 1 callers pass a property path
        /// on Model with isBound set. A format such as "{0:MMMM dd, yyyy}" goes into the binding's
        /// StringFormat, so a date of 2 March shows as "March 02" followed by the year.
        /// </summary>
        private void AddLabelToGrid(int x, int y, Style style, string text, bool isBound = false, string format = null)
        {
            var label = new Label { Style = style };
            if (isBound)
            {
                if (format == null)
                {
                    label.SetBinding(Label.TextProperty, text);
                }
                else
                {
                    label.SetBinding(Label.TextProperty, text, stringFormat: format);
                }
                label.BindingContext = Model;
            }
            else
            {
                label.Text = text;
            }
            DataGrid.Children.Add(label, x, y);

        }

        async void ToolbarItemRefresh_Activated(object sender, EventArgs e)
        {
            // This check is needed at tap time because the toolbar item is removed only when the
            // page is constructed.
            if (Connectivity.NetworkAccess == NetworkAccess.None)
            {
                await DisplayAlert("No internet connection", "To refresh a license you must be connected to the internet.", "OK");
                return;
            }
            var apiService = Ioc.Default.GetRequiredService<ApiService>();
            var database = Ioc.Default.GetRequiredService<LicenseDatabase>();

            // A null result or an error message is treated as invalid.
            var license = await apiService.ValidateTokenAsync(Model?.Id) as License;
            if (license == null)
            {
                await DisplayAlert("Warning", "This license seems not to be valid anymore.", "OK");
                return;
            }
            // The profile image is fetched before saving so the stored record includes the image
            // data.
            license.ProfileImageData = await apiService.GetProfileImageAsync(Model.Id);
            database.UpdateLicense(license);
            // The model gets the local-time version of the license from DateHelper, while the
            // database receives the license as returned by the service.
            Model.Update(DateHelper.MakeDateTimeLocal(license));
        }

        async void ToolbarItemDelete_Activated(object sender, EventArgs e)
        {
            // DisplayAlert returns true for the accept button "OK", so any other choice leaves the
            // license in place.
            if (!(await DisplayAlert("Information", Application.Current.Resources["RemoveLicenseInfo"].ToString(), "OK", "No, don't remove.")))
                return;

            var apiService = Ioc.Default.GetRequiredService<ApiService>();
            var database = Ioc.Default.GetRequiredService<LicenseDatabase>();

            database.RemoveLicense(Model?.Id);
            // Push notifications are updated after the removal so they follow the remaining
            // licenses.
            await apiService.UpdatePushNotificationsAsync();
            var navigationService = Ioc.Default.GetRequiredService<NavigationService>();
            // The count is taken after removal, and the next page depends on what is left.
            var total = database.TotalItemsCount();

            // With one item left, it is either a license, which opens in its own detail page, or,
            // if no license remains, a request, which opens its request detail page.
            if (total == 1)
            {
                var licenses = database.GetLicenses();
                if (licenses.Count > 0)
                {
                    await navigationService.GoTo(NavigationService.LicenseDetailPage, licenses.First().Id, false);
                }
                else
                {
                    await navigationService.GoTo(NavigationService.RequestDetailPage, database.GetRequests().First().Id, false);
                }
            }
            else if (total == 0)
            {
                await navigationService.GoTo(NavigationService.NewLicensePage);
            }
            else
            {
                await navigationService.GoTo(NavigationService.LicensesPage);
            }
        }
    }
}
