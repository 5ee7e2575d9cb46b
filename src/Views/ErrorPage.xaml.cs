/*
 * Shows a page whose binding context is the given message string, for its bindings to display.
 */
namespace eCard.Views
{
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ErrorPage : ContentPage
	{
		public ErrorPage(string message)
		{
			this.InitializeComponent();
			this.BindingContext = message;
		}
	}
}
