/*
 * Navigates by string key to page types registered with AddPage and creates each page by
 * reflection. A page is built with its parameterless constructor, or with a one-argument
 * constructor whose parameter type equals the argument's runtime type exactly. Initialize must
 * supply the root NavigationPage before GoTo is called. GoTo then pushes the page onto that stack.
 * When pushing is not requested and the stack is not empty, it instead wraps the page in a new
 * NavigationPage, sets it as the detail of the parent FlyoutPage, and keeps the new NavigationPage
 * for later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace eCard.Services
{
	class NavigationService
	{
		NavigationPage navigationPage;
		readonly Dictionary<string, Type> pagesByKey = new Dictionary<string, Type>();

		internal static readonly string NewLicensePage = "NewLicensePage";
		internal static readonly string LicenseDetailPage = "LicenseDetailPage";
		internal static readonly string RequestDetailPage = "RequestDetailPage";
		internal static readonly string LicensesPage = "LicensesPage";
		internal static readonly string AboutPage = "AboutPage";

		public NavigationService()
		{
		}

		public async Task GoTo(string pageKey)
		{
			await GoTo(pageKey, null, false);
		}

		public void AddPage(string key, Type page)
		{
			// Dictionary.Add throws ArgumentException when a key is registered twice.
			pagesByKey.Add(key, page);
		}

		public async Task GoTo(string pageKey, object parameter, bool pushOnStack = false)
		{
			if (pagesByKey.ContainsKey(pageKey))
			{
				var type = pagesByKey[pageKey];
				ConstructorInfo constructor;
				object[] parameters = new object[] { };

				if (parameter == null)
				{
					constructor = type.GetTypeInfo()
							.DeclaredConstructors
							.FirstOrDefault(c => !c.GetParameters().Any());
				}
				else
				{
					constructor = type.GetTypeInfo()
							.DeclaredConstructors
							.FirstOrDefault(c =>
							{
								var p = c.GetParameters();
								// The type must match exactly. For example, a string argument does
								// not match a constructor that takes object, so the lookup gives
								// null and the method throws.
								return p.Count() == 1 && p[0].ParameterType == parameter.GetType();
							});

					parameters = new object[] { parameter };
				}

				if (constructor == null)
					throw new InvalidOperationException("No suitable constructor found for page " + pageKey);

				// The as cast gives null when the registered type is not a Page.
				var page = constructor.Invoke(parameters) as Page;

				// An empty stack always gets the page pushed, even when pushOnStack is false.
				if (pushOnStack || navigationPage.Navigation.NavigationStack.Count == 0)
					await navigationPage.PushAsync(page);
				else
				{
					// The cast throws InvalidCastException if the navigation page's parent is not
					// a FlyoutPage. Because the new NavigationPage replaces the stored one, later
					// calls work on the new detail stack.
					FlyoutPage flyout = (FlyoutPage)navigationPage.Parent;
					navigationPage = new NavigationPage(page);
					flyout.Detail = navigationPage;
				}
			}
			else
			{
				throw new ArgumentException(
					string.Format("No such page: {0}. Did you forget to call NavigationService.Configure?", pageKey),
					nameof(pageKey));
			}
		}

		public void Initialize(NavigationPage navigation)
		{
			navigationPage = navigation;
		}
	}
}
