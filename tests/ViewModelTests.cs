/*
 * Drives the view-model framework end to end against LocalServer. It covers fetching a result
 * through the factory and navigating to it, and setting error flags and clearing internet
 * availability on the UI thread after a failure. It also covers caching requests by item and id,
 * round-tripping state strings and binary forms, downloading images into isolated storage, and
 * moving property changes onto the UI thread. Most tests begin with TestApp.Start so
 * MainVMBase.InstanceBase is a new view model. Execute blocks until the first DownloadFinished or
 * DownloadError.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using BrataLio.BaseViewModel.Helpers;
using BrataLio.ViewModel;
using Xunit;

namespace Tests
{
    public class ViewModelTests
    {
        static TestResult Result(string url)
        {
            // A fresh Guid in "N" form, without hyphens, serves as both Id and ServiceId, so no
            // cached request from another test matches.
            string id = Guid.NewGuid().ToString("N");
            return new TestResult { Id = id, ServiceId = id, DisplayName = "Result", Url = url };
        }

        static IServiceRequest Execute(TestResult result)
        {
            var request = MainVMBase.InstanceBase.ServiceFactory.GetService(result);
            var done = new TaskCompletionSource<string>();
            // TrySetResult lets whichever event comes first complete the wait, and ignores any
            // later one.
            request.DownloadFinished += (s, e) => done.TrySetResult("finished");
            request.DownloadError += (s, e) => done.TrySetResult("error");
            request.Execute();
            // The twenty-second limit turns a stalled request into a failure; the request is
            // returned so its error state can be checked.
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(20)));
            return request;
        }

        [Fact]
        public void ARequestFetchesItsUrlFillsItsResultAndTheItemNavigatesToItsPage()
        {
            var main = TestApp.Start();
            using (var server = new LocalServer())
            {
                // Address ends with "/", so the path is /news and the server answers "page /news".
                var result = Result(server.Address + "news");
                bool loaded = false;
                result.ResultLoaded += (s, e) => loaded = true;
                var request = Execute(result);

                Assert.Equal("page /news", result.Body);
                Assert.True(result.IsLoaded && loaded);
                Assert.False(request.IsNetworkError);

                // The command makes this request current and navigates to /MainPage.xaml with the
                // item's id and the request's state string.
                result.InvokeService.Execute(null);
                Assert.Same(request, main.CurrentService);
                var visited = ((TestApp)main.AppInstance).Visited.Single();
                Assert.Equal("/MainPage.xaml?id=" + result.Id + "&StateInfo=" + request.WriteToState(), visited.OriginalString);
            }
        }

        [Fact]
        public void AnUnreachableServerRaisesDownloadErrorAndClearsInternetAvailable()
        {
            var main = TestApp.Start();
            // FreePort gives a port nothing listens on, so the connection is refused.
            var result = Result("http://127.0.0.1:" + LocalServer.FreePort() + "/none");
            int networkChanges = 0;
            var request = MainVMBase.InstanceBase.ServiceFactory.GetService(result);
            request.NetworkErrorChanged += (s, e) => networkChanges++;
            var unavailable = new TaskCompletionSource<bool>();
            // Records whether the first PropertyChanged raised on the view model ran on the UI
            // thread.
            main.PropertyChanged += (s, e) => unavailable.TrySetResult(Deployment.Current.Dispatcher.CheckAccess());

            Execute(result);
            Assert.True(request.IsNetworkError);
            Assert.Equal(WebExceptionStatus.ConnectFailure, request.ServiceException);
            // The error flag changes exactly once for the failed request.
            Assert.Equal(1, networkChanges);
            Assert.False(result.IsLoaded);
            // The flag is set on the UI thread, and the change is raised there.
            Assert.True(unavailable.Task.Wait(TimeSpan.FromSeconds(10)) && unavailable.Task.Result);
            Assert.False(main.IsInternetAvailable);

            // An error status is no result either: it is told apart from no response.
            using (var server = new LocalServer())
            {
                var missing = Result(server.Address + "missing");
                var failed = Execute(missing);
                // A 404 is reported as ProtocolError and still counts as a network error, and the
                // item gets no body.
                Assert.Equal(WebExceptionStatus.ProtocolError, failed.ServiceException);
                Assert.True(failed.IsNetworkError);
                Assert.True(missing.Body == null && !missing.IsLoaded);
            }
        }

        [Fact]
        public async Task TheRequestStreamCarriesTheBodyToTheServer()
        {
            TestApp.Start();
            using (var server = new LocalServer())
            {
                var request = (HttpWebRequest)WebRequest.Create(server.Address + "post");
                request.Method = "POST";
                // The request stream and the response come from HttpExtensions' async wrappers;
                // the server must receive the written body unchanged.
                using (var body = await HttpExtensions.GetRequestStreamAsync(request))
                {
                    var bytes = Encoding.UTF8.GetBytes("name=value");
                    body.Write(bytes, 0, bytes.Length);
                }
                using (var response = await HttpExtensions.GetResponseAsync(request))
                    Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("name=value", server.Received.Single());
            }

            var unreachable = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + LocalServer.FreePort() + "/post");
            unreachable.Method = "POST";
            // With buffering off, asking for the stream has to connect, so the refused connection
            // shows up there. WaitAsync keeps a hang from outlasting twenty seconds.
            unreachable.AllowWriteStreamBuffering = false;
            await Assert.ThrowsAsync<WebException>(() => HttpExtensions.GetRequestStreamAsync(unreachable).WaitAsync(TimeSpan.FromSeconds(20)));
        }

        [Fact]
        public async Task TheFactoryCachesRequestsByItemAndId()
        {
            var factory = TestApp.Start().ServiceFactory;
            var result = Result("http://example.invalid/");
            var request = factory.GetService(result);
            // The same item, or its Id alone, returns the cached request, and a null id returns
            // null.
            Assert.Same(request, factory.GetService(result));
            Assert.Same(request, factory.GetService(result.Id));
            Assert.Null(factory.GetService((string)null));

            factory.RemoveService(result.Id);
            Assert.Null(factory.GetService(result.Id));
            // An empty id is rejected with ArgumentException.
            Assert.Throws<ArgumentException>(() => factory.RemoveService(""));

            var cancelled = Result("http://example.invalid/");
            cancelled.Cancel = true;
            // An item marked Cancel gets a new request on every call.
            Assert.NotSame(factory.GetService(cancelled), factory.GetService(cancelled));

            string id = Guid.NewGuid().ToString();
            var created = factory.GetOrCreateService<TestRequest>(id, id);
            // Once an id is cached, the later arguments are ignored and the first request comes
            // back.
            Assert.Same(created, factory.GetOrCreateService<TestRequest>(id, "other"));

            created.Title = "Title";
            // Restoring from state builds a new request without replacing the cached one under the
            // same id.
            var restored = await factory.SetServiceByClassName(created.WriteToState());
            Assert.NotSame(created, restored);
            Assert.Same(created, factory.GetService(id));
            Assert.Equal("Title", restored.Title);
        }

        [Fact]
        public async Task StateAndBinaryFormsRoundTrip()
        {
            TestApp.Start();
            // Pairs are split on "|" and keys from values on "~". The entry without "~" is
            // dropped, and the repeated Id keeps its last value, 43. ToString writes each key
            // once, in the order it was first seen.
            var state = new StateInfo("Id~42|Title~News|broken|Id~43");
            Assert.Equal("43", state.Id);
            Assert.Null(state["missing"]);
            Assert.Equal("Id~43|Title~News", state.ToString());
            Assert.Equal("", new StateInfo().ToString());

            var request = new TestRequest { Id = "7", Title = "Seven", RequestedDateTime = new DateTime(2026, 12, 14, 9, 30, 0, DateTimeKind.Local) };
            var saved = request.WriteToState();
            // The saved time ends with its UTC offset, such as +01:00, which lets it come back as
            // the same local time with Kind Local.
            Assert.EndsWith(new DateTimeOffset(request.RequestedDateTime).ToString("zzz"), saved["RequestedDateTime"]);
            var copy = new TestRequest();
            await copy.ReadFromState(new StateInfo(saved.ToString()));
            Assert.Equal(new object[] { "7", "Seven", request.RequestedDateTime, DateTimeKind.Local }, new object[] { copy.Id, copy.Title, copy.RequestedDateTime, copy.RequestedDateTime.Kind });

            var buffer = new MemoryStream();
            new ResultItem { Id = "1", DisplayName = null, ClassID = "Kind" }.BinaryWrite(new BinaryWriter(buffer));
            buffer.Position = 0;
            var read = new ResultItem();
            read.BinaryRead(new BinaryReader(buffer));
            // A null DisplayName is read back as an empty string.
            Assert.Equal(new[] { "1", "", "Kind" }, new[] { read.Id, read.DisplayName, read.ClassID });
            // ClassID defaults to the type's own name.
            Assert.Equal("TestResult", new TestResult().ClassID);
        }

        static string Stored(IsolatedImage image)
        {
            // Polls up to 200 times at 50 ms, about ten seconds, until Source points into isolated
            // storage, then reads the file named after the "isostore:" prefix.
            for (int i = 0; i < 200 && !(image.Source ?? "").StartsWith("isostore:"); i++)
                Thread.Sleep(50);
            using (var store = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
            using (var reader = new StreamReader(store.OpenFile(image.Source.Substring("isostore:".Length), FileMode.Open)))
                return reader.ReadToEnd();
        }

        [Fact]
        public void AnImageShowsItsPlaceholderUntilItIsDownloadedIntoIsolatedStorage()
        {
            var main = TestApp.Start();
            using (var server = new LocalServer())
            {
                server.Pages["/art/cover.jpg"] = Encoding.UTF8.GetBytes("cover bytes");
                // An Image entry in the state starts the download as the state is built.
                var state = new StateInfo("Id~1|Image~" + server.Address + "art/cover.jpg");
                Assert.Equal("cover bytes", Stored(state.Image));

                // A lazy image waits for LoadIsoImages; a relative address takes the current service's host.
                main.CurrentService = new TestRequest { Request = server.Address + "news/today" };
                var image = new IsolatedImage(null, "placeholder.png", ImageSize.Small, lazyLoad: true);
                // With lazyLoad the URL is only recorded. With addDomain the relative path takes
                // the host of the current service's Request, and the server ignores "?size=2"
                // because it matches only on the path.
                image.LoadUrl("/art/cover.jpg?size=2", ImageSize.Small, addDomain: true, lazyLoad: true);
                Thread.Sleep(100);
                // After 100 ms the placeholder is still shown, because nothing is fetched until
                // LoadIsoImages runs.
                Assert.Equal("placeholder.png", image.Source);
                image.LoadIsoImages();
                Assert.Equal("cover bytes", Stored(image));
            }
        }

        [Fact]
        public void PropertyChangesRaisedOffTheUIThreadArriveOnIt()
        {
            var item = new ResultItem();
            var arrived = new TaskCompletionSource<bool>();
            item.PropertyChanged += (s, e) => arrived.TrySetResult(Deployment.Current.Dispatcher.CheckAccess() && e.PropertyName == "DisplayName");
            // Set on the test thread; the handler checks that the change arrives on the dispatcher
            // thread and names DisplayName.
            item.DisplayName = "changed";
            Assert.True(arrived.Task.Wait(TimeSpan.FromSeconds(10)) && arrived.Task.Result);
        }
    }
}
