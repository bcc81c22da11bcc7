/*
 * Provides the app side that the view-model framework needs in tests. Start builds a MainVMBase
 * over a new TestApp and TestFactory, and tests then reach it through MainVMBase.InstanceBase.
 * TestResult keeps the text it is given and builds a TestRequest carrying its own URL, ids and
 * cancel flag, so tests decide what each request fetches. LocalServer answers those requests on
 * loopback and records their bodies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Navigation;
using BrataLio.ViewModel;

namespace Tests
{
    /// <summary>
    /// What the app hands to the view-model framework: its navigation, its results, requests and
    /// their factory.
    /// </summary>
    class TestApp : INavigationApp
    {
        /// <summary>
        /// Every Uri passed to Navigate, in order, so tests can read the address an item navigated
        /// to.
        /// </summary>
        public readonly List<Uri> Visited = new List<Uri>();

        public TestApp()
        {
            this.CurrentNavigation = new NavigationService();
        }

        public void OnThemeChanged(string theme) { }
        public void OnLanguageChanged(string lang) { }
        public string AppName { get { return "Test"; } }
        /// <summary>
        /// Any key resolves, to "text of " followed by the key.
        /// </summary>
        public string GetResourceString(string key) { return "text of " + key; }
        public NavigationService CurrentNavigation { get; set; }
        public SessionType OldSessionType { get; set; }
        public void ClearBackStackNavigation() { }

        public void Navigate(Uri navUri)
        {
            this.Visited.Add(navUri);
            this.CurrentNavigation.Navigate(navUri);
        }

        public static MainVMBase Start()
        {
            return new MainVMBase(new TestApp(), new TestFactory());
        }
    }

    class TestResult : ResultItem
    {
        public string Body;
        public string Url;
        public CustomTileData Tile;
        public bool Cancel;

        public override void SetResult(string result)
        {
            // Keeps the raw text before base handling, so tests can compare the fetched body
            // directly.
            this.Body = result;
            base.SetResult(result);
        }

        public override IServiceRequest CreateServiceRequest()
        {
            // Result points back at this item so the request fills it in; IsCancel copies Cancel.
            return new TestRequest { Id = this.ServiceId, Title = this.DisplayName, Request = this.Url, Result = this, IsCancel = this.Cancel };
        }

        public override CustomTileData PinTileData
        {
            // A set Tile wins; with none, the base tile data is used.
            get { return this.Tile ?? base.PinTileData; }
        }
    }

    class TestRequest : ServiceRequestBase
    {
    }

    class TestFactory : ServiceRequestFactory
    {
        /// <summary>
        /// Always restores a TestRequest, filled by ReadFromState from the given state.
        /// </summary>
        protected override async Task<IServiceRequest> GetServiceByClassName(StateInfo sessionString)
        {
            var request = new TestRequest();
            await request.ReadFromState(sessionString);
            return request;
        }

        protected override T CreateService<T>(params object[] args)
        {
            // Casting through object lets a TestRequest be returned as T; the first argument is
            // taken as the Id and must be a string or null.
            return (T)(object)new TestRequest { Id = (string)args[0] };
        }
    }

    /// <summary>
    /// An HTTP server on this machine: it answers each path with the bytes given for it (/missing
    /// with 404) and keeps the bodies it was sent.
    /// </summary>
    sealed class LocalServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, byte[]> Pages = new Dictionary<string, byte[]>();
        public readonly List<string> Received = new List<string>();
        public readonly string Address;

        public LocalServer()
        {
            // The port comes from FreePort, and the prefix ends in "/", which HttpListener
            // requires.
            this.Address = "http://127.0.0.1:" + FreePort() + "/";
            this.listener.Prefixes.Add(this.Address);
            this.listener.Start();
            // Serve runs on the thread pool, so the constructor returns already listening.
            Task.Run(this.Serve);
        }

        public static int FreePort()
        {
            // Port 0 makes the system choose an unused port, which is read and then released for
            // the listener.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            int port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }

        private async Task Serve()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                // Once Dispose closes the listener the wait throws, and the loop ends.
                try { context = await this.listener.GetContextAsync(); }
                catch (Exception) { return; }
                using (var reader = new StreamReader(context.Request.InputStream))
                    lock (this.Received) this.Received.Add(reader.ReadToEnd());
                byte[] page;
                lock (this.Pages)
                    if (!this.Pages.TryGetValue(context.Request.Url.AbsolutePath, out page))
                        page = Encoding.UTF8.GetBytes("page " + context.Request.Url.AbsolutePath);
                if (context.Request.Url.AbsolutePath == "/missing")
                    context.Response.StatusCode = 404;
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            this.listener.Close();
        }
    }
}
