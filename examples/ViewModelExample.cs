/*
 * Exercises the MainVMBase service path against a given URL. The service factory gives a request
 * for a Page result, which is executed, and its outcome is awaited. The page is then invoked,
 * pinned and unpinned, while the tiles, the URL mapper and the saved application settings are
 * printed. App logs each navigation and passes it on. Factory makes plain Request objects either
 * from saved state or from an id.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Navigation;
using BrataLio.ViewModel;
using Microsoft.Phone.Shell;

namespace Examples
{
    /// <summary>
    /// Part 006: runs a result's request for a URL, invokes it, pins it and prints the tiles, the
    /// mapping and the saved settings, then unpins it.
    /// </summary>
    static class ViewModelExample
    {
        /// <summary>
        /// Resource keys come back unchanged, and the theme, language and back-stack calls do
        /// nothing.
        /// </summary>
        class App : INavigationApp
        {
            public NavigationService CurrentNavigation { get; set; }
            public SessionType OldSessionType { get; set; }
            public string AppName { get { return "Example"; } }
            public void OnThemeChanged(string theme) { }
            public void OnLanguageChanged(string lang) { }
            public string GetResourceString(string key) { return key; }
            public void ClearBackStackNavigation() { }

            public void Navigate(Uri navUri)
            {
                Console.WriteLine("navigated to " + navUri);
                this.CurrentNavigation.Navigate(navUri);
            }
        }

        class Page : ResultItem
        {
            public string Url;

            public override void SetResult(string result)
            {
                Console.WriteLine("result: {0} characters", result.Length);
                base.SetResult(result);
            }

            public override IServiceRequest CreateServiceRequest()
            {
                // The request carries this page as its Result, so ServiceRequestBase.Execute hands
                // the downloaded body to SetResult above.
                return new Request { Id = this.ServiceId, Title = this.DisplayName, Request = this.Url, Result = this };
            }
        }

        class Request : ServiceRequestBase
        {
        }

        class Factory : ServiceRequestFactory
        {
            protected override async Task<IServiceRequest> GetServiceByClassName(StateInfo stateInfo)
            {
                var request = new Request();
                // Every saved request comes back as a Request, whatever its ClassId was, with only
                // the fields ReadFromState sets.
                await request.ReadFromState(stateInfo);
                return request;
            }

            protected override T CreateService<T>(params object[] args)
            {
                // Only the first argument is used, as the id. At least one argument is needed, and
                // it must be a string or the cast throws.
                return (T)(object)new Request { Id = (string)args[0] };
            }
        }

        public static int Run(string url)
        {
            var main = new MainVMBase(new App { CurrentNavigation = new NavigationService() }, new Factory());
            var page = new Page { Id = "example", ServiceId = "example", DisplayName = "Example page", Url = url };

            var request = main.ServiceFactory.GetService(page);
            var done = new TaskCompletionSource<string>();
            // The handlers are attached before Execute, and whichever event fires first decides
            // the printed line. Result then blocks until one of them fires.
            request.DownloadFinished += (s, e) => done.TrySetResult("download finished");
            request.DownloadError += (s, e) => done.TrySetResult("download error: " + request.ServiceException);
            request.Execute();
            Console.WriteLine(done.Task.Result);

            page.InvokeService.Execute(null);
            // The tiles, mapping and settings are printed right after setting the flag, to show
            // what pinning produced.
            page.IsPinnedToTile = true;
            foreach (var tile in ShellTile.ActiveTiles)
                Console.WriteLine("tile {0}: {1}", tile.NavigationUri, tile.Data != null ? tile.Data.Title : "(app tile)");
            foreach (var mapping in main.UrlMapper)
                Console.WriteLine("mapping {0} -> {1}", mapping.Key, mapping.Value);
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var reader = new StreamReader(store.OpenFile("__ApplicationSettings", FileMode.Open)))
                Console.WriteLine("saved settings: " + reader.ReadToEnd().Replace('\0', ' '));

            page.IsPinnedToTile = false;
            // The counts after clearing the flag show what unpinning removed.
            Console.WriteLine("unpinned: {0} tile(s), {1} mapping(s)", ShellTile.ActiveTiles.Count(), main.UrlMapper.Count);
            return 0;
        }
    }
}
