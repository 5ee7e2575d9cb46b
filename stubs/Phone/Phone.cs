// Phone stand-in: starts the app as a phone does, shows the page on screen as text, answers its
// alerts and does what a user's touch would do to the rendered views. It renders nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using eCard;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
	public static class Phone
	{
		static readonly MainThread mainThread = new();
		static readonly object alertAnswerer = new();
		static Page shown;

		static Phone()
		{
			Device.PlatformServices = new PlatformServices(mainThread);
			Device.Info = new ScreenInfo();
			DependencyService.Register<ISystemResourcesProvider, SystemResources>();
			DependencyService.Register<IDeserializer, PropertiesFile>();
			MessagingCenter.Subscribe<Page, AlertArguments>(alertAnswerer, Page.AlertSignalName, Answer);
		}

		public static App App { get; private set; }

		/// <summary>
		/// Every alert shown, as "title: message".
		/// </summary>
		public static List<string> Alerts { get; } = new();

		/// <summary>
		/// The next alert that offers a choice is declined; all others are accepted.
		/// </summary>
		public static bool DeclineNextAlert { get; set; }

		public static void Main(string[] args)
		{
			Start(args.FirstOrDefault());
			Console.Write(Screen());
			// The phone saves the application properties when the app goes to sleep.
			Run(() => App.SendSleep());
		}

		/// <summary>
		/// Starts the app, reports the push channel as the platform does and hands on a link's token.
		/// </summary>
		public static App Start(string token = null)
		{
			Run(() =>
			{
				App = new App();
				MessagingCenter.Send("Phone", "PushNotificationDeviceRegistered", "gcm-" + Guid.NewGuid().ToString("N"));
				if (token != null)
					MessagingCenter.Send("Phone", "NewTokenViaUrlReceived", token);
			});
			return App;
		}

		/// <summary>
		/// Runs the action on the main thread, then all the work that it leads to.
		/// </summary>
		public static void Run(Action action) => mainThread.Run(action, ShowCurrentPage, TimeSpan.FromSeconds(30));

		public static Page ShownPage => Innermost(Application.Current?.MainPage);

		static Page Innermost(Page page) => page switch
		{
			FlyoutPage flyout => Innermost(flyout.Detail),
			NavigationPage navigation => Innermost(navigation.CurrentPage),
			_ => page
		};

		/// <summary>
		/// As a renderer does: the page that comes into view appears, the one it replaces disappears.
		/// </summary>
		static void ShowCurrentPage()
		{
			var page = ShownPage;
			if (page == shown)
				return;
			shown?.SendDisappearing();
			shown = page;
			for (Element element = page; element is VisualElement visual; element = element.Parent)
				typeof(VisualElement).GetProperty(nameof(VisualElement.IsPlatformEnabled)).SetValue(visual, true);
			page?.SendAppearing();
		}

		static void Answer(Page page, AlertArguments alert)
		{
			var accept = alert.Accept != null && !DeclineNextAlert;
			if (alert.Accept != null)
				DeclineNextAlert = false;
			Alerts.Add($"{alert.Title}: {alert.Message}");
			Console.WriteLine($"[alert] {alert.Title}: {alert.Message} -> {(accept ? alert.Accept : alert.Cancel)}");
			alert.SetResult(accept);
		}

		/// <summary>
		/// The shown page as text: title, toolbar, then its labels, buttons, entries, images and list
		/// rows in order, then the menu.
		/// </summary>
		public static string Screen()
		{
			var page = ShownPage;
			var text = new StringBuilder($"== {page.Title} ==\n");
			if (page.ToolbarItems.Count > 0)
				text.AppendLine("[toolbar: " + string.Join(" | ", page.ToolbarItems.Select(t => t.Text)) + "]");
			foreach (var line in Lines(page))
				text.AppendLine(line);
			if (Application.Current.MainPage is FlyoutPage root)
				text.AppendLine("[menu: " + string.Join(" | ", Rows(root.Flyout).Select(RowText)) + "]");
			return text.ToString();
		}

		static IEnumerable<string> Lines(Element element)
		{
			switch (element)
			{
				case VisualElement { IsVisible: false }:
					return Enumerable.Empty<string>();
				case Label label:
					return string.IsNullOrEmpty(label.Text) ? Enumerable.Empty<string>() : new[] { label.Text };
				case Button button:
					return new[] { $"[{button.Text}]" };
				case Entry entry:
					return new[] { $"[{entry.Placeholder}: {entry.Text}]" };
				case Image image:
					return image.Source is StreamImageSource source ? new[] { ImageText(source) } : Enumerable.Empty<string>();
				case ListView list:
					return list.TemplatedItems.Select(cell => "- " + RowText(cell));
				default:
					return ((IElementController)element).LogicalChildren.SelectMany(Lines);
			}
		}

		static string RowText(Cell cell) => string.Join(" / ", Lines(((ViewCell)cell).View));

		/// <summary>
		/// Loads the image as a renderer would and names its kind and size.
		/// </summary>
		static string ImageText(StreamImageSource source)
		{
			using var stream = source.Stream(CancellationToken.None).Result;
			var head = new byte[26];
			stream.ReadExactly(head);
			if (head[0] == 'B' && head[1] == 'M')
				return $"[image BMP {BitConverter.ToInt32(head, 18)}x{Math.Abs(BitConverter.ToInt32(head, 22))}]";
			if (head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
				return $"[image PNG {head[19] | head[18] << 8}x{head[23] | head[22] << 8}]";
			return "[image]";
		}

		static IEnumerable<T> Find<T>(Element element) => element is T found
			? new[] { found }
			: ((IElementController)element).LogicalChildren.SelectMany(Find<T>);

		static IEnumerable<Cell> Rows(Page page) => Find<ListView>(page).SelectMany(list => list.TemplatedItems);

		static Cell Row(string text) => Rows(ShownPage)
			.Concat(Application.Current.MainPage is FlyoutPage root ? Rows(root.Flyout) : Enumerable.Empty<Cell>())
			.First(cell => RowText(cell).Contains(text));

		public static void Type(string text) => Run(() => Find<Entry>(ShownPage).First().Text = text);

		public static void Click(string text) => Run(() => ((IButtonController)Find<Button>(ShownPage).First(b => b.Text == text)).SendClicked());

		public static void Toolbar(string text) => Run(() => ((IMenuItemController)ShownPage.ToolbarItems.First(t => t.Text == text)).Activate());

		/// <summary>
		/// Taps the first list row, on the page or in the menu, whose text holds the given text.
		/// </summary>
		public static void Choose(string text) => Run(() =>
		{
			var cell = Row(text);
			((ListView)cell.Parent).SelectedItem = cell.BindingContext;
		});

		public static void ContextAction(string rowText, string action) => Run(() =>
			((IMenuItemController)Row(rowText).ContextActions.First(a => a.Text == action)).Activate());

		public static void PullToRefresh() => Run(() => ((IListViewController)Find<ListView>(ShownPage).First()).SendRefreshing());
	}
}
