namespace eCard.Views
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	/// <summary>
	/// The menu is the flyout; NavigationService pushes the first page into the empty Detail.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RootPage : FlyoutPage
	{
		public RootPage()
		{
			this.InitializeComponent();
			this.Flyout = new MenuPage(this);
		}
	}
}
