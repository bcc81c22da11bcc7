/*
 * Runs as a background task that holds a deferral, migrates pinned tiles when needed using
 * key/value mappings read from a local settings file, then hands control to a sync worker. The
 * deferral is taken in Run and completed through ReleaseDeferral, which is passed to the worker as
 * its shutdown handler. A cancellation logs the reason and awaits the worker's shutdown. Any
 * failure while loading the mappings is reported and skips the migration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.ApplicationModel.Background;
using Windows.Data.Xml.Dom;
using Windows.Storage;
using XboxMusic.ScheduledTask;

namespace XboxMusic.AppUpdateTask
{
#pragma warning disable 4014
    public sealed class AppUpdateTask : IBackgroundTask
    {
        /// <summary>
        /// Guards Complete so that calls from different threads don't complete the deferral at the
        /// same time.
        /// </summary>
        private readonly Mutex deferralMutex = new Mutex();

        private BackgroundTaskDeferral deferral;
        private IBackgroundTaskInstance taskInstance;
        private SyncWorker syncWorker;

        #region IBackgroundTask Members

        /// <summary>
        /// Being async void, Run returns to the host at its first await, so the deferral taken
        /// below must exist before the tile migration is awaited.
        /// </summary>
        public async void Run(IBackgroundTaskInstance taskInstance)
        {
            this.taskInstance = taskInstance;
            // Made before the cancel handler is subscribed, so a cancel during the tile migration
            // finds it and the work it runs afterwards ends at once.
            this.syncWorker = new SyncWorker();
            this.taskInstance.Canceled += this.OnCanceled;
            this.RequestDeferral();

            //Check need to migrate pins
            if (BrataLio.BaseViewModel.Helpers.PinHelper.TilesNeedUpdate())
            {
                await this.MigrateTiles();
            }

            // The worker receives ReleaseDeferral as its shutdown handler, which completes the
            // deferral and lets the task end.
            this.syncWorker.Run(this.taskInstance.Task.Name, () => { }, new SyncWorker.FrameworkShutdownHandler(this.ReleaseDeferral));
        }

        #endregion

        #region Private

        private void RequestDeferral()
        {
            this.deferral = this.taskInstance.GetDeferral();
        }

        private void ReleaseDeferral()
        {
            // Null until RequestDeferral has run in Run.
            if (deferral != null)
            {
                deferralMutex.WaitOne();
                deferral.Complete();
                deferralMutex.ReleaseMutex();
            }
        }

        private async void OnCanceled(IBackgroundTaskInstance sender, BackgroundTaskCancellationReason reason)
        {
            this.syncWorker.LogEvent(string.Format("BackgroundTaskCanceled_{0}", reason.ToString()));

            await this.syncWorker.Shutdown();
        }

        private async Task MigrateTiles()
        {
            IDictionary<string, string> uriMappingsDictionary = await this.LoadUrlMapperFromIsolatedStorageAppSettings();
            // Null means the settings could not be read or parsed, so no migration is attempted;
            // an empty dictionary still goes through.
            if (uriMappingsDictionary != null)
            {
                await BrataLio.BaseViewModel.Helpers.PinHelper.MigrateTiles(uriMappingsDictionary);
            }
        }

        private async Task<IDictionary<string, string>> LoadUrlMapperFromIsolatedStorageAppSettings()
        {
            Dictionary<string, string> uriMappings = new Dictionary<string, string>();
            try
            {
                StorageFolder storageFolder = ApplicationData.Current.LocalFolder;
                StorageFile storageFile = await storageFolder.GetFileAsync("__ApplicationSettings");
                using (Stream stream = await storageFile.OpenStreamForReadAsync())
                using (StreamReader reader = new StreamReader(stream))
                {
                    string content = reader.ReadToEnd();
                    // Skips any text before the XML root; if the marker is missing, IndexOf gives
                    // -1, Substring throws, and the catch below returns null.
                    int pos = content.IndexOf("<ArrayOfKeyValueOfstringanyType");
                    content = content.Substring(pos);

                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(content);
                    XmlNodeList keyNodes = xmlDoc.GetElementsByTagName("Key");
                    foreach (IXmlNode key in keyNodes)
                    {
                        // Assumes each Key element's value is its next sibling; a duplicate key or
                        // a missing sibling throws, and the whole mapping is dropped.
                        uriMappings.Add(key.InnerText, key.NextSibling.InnerText);
                    }
                }
            }
            catch (Exception ex)
            {
                uriMappings = null;
                LogException(ex);
            }

            return uriMappings;
        }

        private static void LogException(Exception e)
        {
            // Reporting failures are swallowed so nothing escapes from the caller's catch block.
            try
            {
                Microsoft.Entertainment.Infrastructure.ShipAssertProvider assertProvider = new Microsoft.Entertainment.Infrastructure.ShipAssertProvider();
                assertProvider.ShipAssert(e.Source ?? string.Empty, string.Empty, e.StackTrace ?? string.Empty, e.ToString(), 0u);
            }
            catch
            {
            }
        }

        #endregion
    }
#pragma warning restore 4014
}
