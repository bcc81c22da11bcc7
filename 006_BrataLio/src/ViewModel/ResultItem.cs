/*
 * Serves as the base view model for one result entry: it holds a display name, id and service id,
 * and it handles pinning the entry to the Start screen. IsPinnedToTile rebuilds the entry's page
 * address from its service's current state. It then looks up that address in the app's URL mapper,
 * where each redirect address is a key and its page address is the value, and it checks the
 * phone's active tiles for the redirect address. Setting it to true passes the tile data to
 * PinHelper. Setting it to false removes the mapping and the tile. BinaryWrite and BinaryRead
 * store and restore Id, DisplayName and ClassID in the same order. DownloadFinished marks the item
 * loaded and raises ResultLoaded.
 */
using Microsoft.Phone.Shell;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Input;
using BrataLio.BaseViewModel.Helpers;
using System.Resources;

namespace BrataLio.ViewModel
{
	#region ResultItem

	[DataContract]
	public class ResultItem : ViewModelBase, IResult
	{
		#region Fields

		ICommand invokeServiceCommand = null;
		string classId = null;
		private bool supportsWideTile = true;
		#endregion Fields

		#region Public Events
		/// <summary>
		/// Raised only by DownloadFinished, with null event arguments.
		/// </summary>
		public event EventHandler ResultLoaded;
		#endregion

		#region Constructor

		public ResultItem()
		{
		}

		#endregion Constructor
		
		#region Public Properties

		[DataMember]
		public string DisplayName
		{
			get
			{
				return displayName;
			}

			set
			{
				if (displayName != value)
				{
					displayName = value;
					RaisePropertyChanged("DisplayName");
				}
			}
		}

		[DataMember]
		public string Id
		{
			get;
			set;
		}

		public string ServiceId
		{
			get;
			set;
		}

		public bool IsLoaded
		{
			get;
			set;
		}

		public bool CanLoadImage
		{
			get;
			set;
		}

		/// <summary>
		/// Created once on first read; running it navigates to this item through
		/// OnServiceRequested.
		/// </summary>
		public ICommand InvokeService
		{
			get
			{
				if (invokeServiceCommand == null)
				{
					invokeServiceCommand = new RelayCommand<object>(OnServiceRequested);
				}

				return invokeServiceCommand;
			}
		}

		public string Error
		{
			get;
			set;
		}
		/// <summary>
		/// Passed to PinHelper when the item is pinned, to decide whether the new tile may be wide.
		/// </summary>
		public bool SupportsWideTile
		{
			get
			{
				return supportsWideTile;
			}
			set
			{
				supportsWideTile = value;
			}
		}
        /// <summary>
        /// Holds the last computed or assigned pin state; the getter recomputes it on every read.
        /// </summary>
        private bool isPinnedToTile;
        FlowDirection dataTextDirection;
        public FlowDirection DataTextDirection
        {
            get
            {
                return dataTextDirection;
            }
            set
            {
                if (dataTextDirection != value)
                {
                    dataTextDirection = value;
                    RaisePropertyChanged("DataTextDirection");
                }
            }
        }
		/// <summary>
		/// Builds a new object with fixed placeholder values on every read, so PinHelper's
		/// image-path changes affect only the copy it was given.
		/// </summary>
		public virtual CustomTileData PinTileData
		{
			get
			{
				var pinTileData = new CustomTileData
				{
					BackgroundImage = new Uri("Images/SecondaryTileFrontIcon.jpg", UriKind.Relative),
					Title = "Secondary Tile",
					Count = null,
					BackTitle = "Back of Tile",
					BackContent = "You can put some data here......"
				};

				return pinTileData;
			}
		}
		public bool IsPinnedToTile
		{
			get
			{
				if (string.IsNullOrEmpty(this.ServiceId))
				{
					this.isPinnedToTile = false;
				}
				else
				{
					// Get service to find if the tile is pinned in the phone.....
					var currentService = MainVMBase.InstanceBase.ServiceFactory.GetService(this.ServiceId);
					if (currentService == null)
					{
						this.isPinnedToTile = false;
						return this.isPinnedToTile;
					}

					var currentStateinfo = currentService.WriteToState();
					// For example, PhonePage "/Page.xaml", ServiceId "7" and state "s" give
					// "/Page.xaml?id=7&StateInfo=s".
					var url = MainVMBase.PhonePage + "?id=" + this.ServiceId + "&StateInfo=" + currentStateinfo.ToString();

					// Find the newUrl for the current service
					var urlMapper = MainVMBase.InstanceBase.UrlMapper;
					if (urlMapper.ContainsValue(url))
					{
						// The mapper is keyed by redirect address, so the key is found by
						// searching the values.
						var newUrl = urlMapper.Where(s => s.Value == url).First().Key;

						// Pinned only if an active tile still navigates to the redirect address; a
						// mapping alone is not enough.
						this.isPinnedToTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString() == newUrl) != null;
						if (!this.isPinnedToTile)
						{
							// urlMapper may need clean up if a tile is deleted on phone 
							urlMapper.Remove(newUrl);
							MainVMBase.InstanceBase.UrlMapper = urlMapper;
						}
					}
					else
					{
						this.isPinnedToTile = false;
					}
				}

				return this.isPinnedToTile;
			}
			set
			{
				// As in the getter, without a service id or its service no page address can be
				// built, so there is nothing to pin or unpin.
				var currentService = MainVMBase.InstanceBase.ServiceFactory.GetService(this.ServiceId);
				if (currentService == null)
				{
					return;
				}
				var currentStateInfo = currentService.WriteToState();
				var url = MainVMBase.PhonePage + "?id=" + this.ServiceId + "&StateInfo=" + currentStateInfo.ToString();

				var urlMapper = MainVMBase.InstanceBase.UrlMapper;
				string currentUrl = MainVMBase.InstanceBase.AppInstance.CurrentNavigation.CurrentSource.OriginalString;
				// Uses the existing redirect address if the page is already mapped. Otherwise it
				// reuses the current page's address when that is a redirect, and if not, it makes
				// a fresh "/redirect%3fguid=" address with a new GUID.
				var newUrl = urlMapper.ContainsValue(url) ? urlMapper.Where(s => s.Value == url).First().Key
														  : currentUrl.Contains("/redirect%3fguid") ? currentUrl
																									: "/redirect%3fguid=" + Guid.NewGuid().ToString();

				//Get the shell tile with navigation uri corresponding to the new url created above.....
				var shellTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString() == newUrl);


				// The service's flag is set before the pin or unpin work starts.
				currentService.IsPinnedToTile = value;
				if (value)
				{
					var helper = new PinHelper();
					// Tile creation may finish later, after this setter returns, because PinHelper
					// waits for its image downloads.
					helper.PintoTile(shellTile, this.PinTileData, newUrl, url, this.SupportsWideTile);
				}
				else
				{
					// The volatile mapping keeps every unpinned tile address.
					if (MainVMBase.InstanceBase.VolatileUrlMapper == null)
					{
						MainVMBase.InstanceBase.VolatileUrlMapper = new Dictionary<string, string>();
					}
					// Indexing rather than Add overwrites an earlier entry for the same address
					// instead of throwing.
					MainVMBase.InstanceBase.VolatileUrlMapper[newUrl] = url;

					urlMapper.Remove(newUrl);
					MainVMBase.InstanceBase.UrlMapper = urlMapper;

					#region CL
					// save change in urlMapper
					IsolatedStorageSettings.ApplicationSettings.Save();

					// Copy the backed up tile in isolatedstorage with Tile ID as file name to a temporary file....
					if (MainVMBase.InstanceBase.IsolatedStorage.FileExists(this.Id))
					{
						// The copy overwrites any earlier temporary file with the same name.
						MainVMBase.InstanceBase.IsolatedStorage.CopyFile(this.Id, this.Id + ".tmpfile", overwrite: true);
					}
					// Delete pinned tile.....
					if (shellTile != null)
					{
						// Deleted only when an active tile with this redirect address was found.
						shellTile.Delete();
					}
					#endregion
				}

				isPinnedToTile = value;
			}
		}

		#endregion Public Properties
		#region Public Methods

		/// <summary>
		/// The base ignores the result string. A null property name signals a change to every
		/// property.
		/// </summary>
		public virtual void SetResult(string result)
		{
			this.IsLoaded = true;
			this.RaisePropertyChanged(null);
		}

		/// <summary>
		/// The base has no request to make and returns null.
		/// </summary>
		public virtual IServiceRequest CreateServiceRequest()
		{
			return null;
		}

		protected virtual string GetStringResource(string key)
		{
			// A null or empty key returns an empty string without a resource lookup.
			if (string.IsNullOrEmpty(key))
			{
				return "";
			}
			return MainVMBase.InstanceBase.GetStringResource(key);
		}

		protected virtual void OnServiceRequested(object param)
		{
			MainVMBase.InstanceBase.Navigate(this);
		}

		public virtual void LoadIsoImages()
		{
			CanLoadImage = true;
		}

		public virtual void UnLoad()
		{
		}

		/// <summary>
		/// BinaryRead must read the same three strings in this order.
		/// </summary>
		public virtual void BinaryWrite(BinaryWriter writer)
		{
			writer.WriteString(this.Id);
			writer.WriteString(this.DisplayName);

			writer.WriteString(this.ClassID);
		}

		public virtual void BinaryRead(BinaryReader reader)
		{
			this.Id = reader.ReadString();
			this.DisplayName = reader.ReadString();

			this.ClassID = reader.ReadString();
		}

		#endregion Public Methods

		#region Public Properties

		/// <summary>
		/// When unset or empty, it falls back to the runtime type name, so a subclass named
		/// FooResult reports "FooResult".
		/// </summary>
		public virtual string ClassID
		{
			get
			{
				if (string.IsNullOrEmpty(classId))
				{
					classId = this.GetType().Name;
				}

				return classId;
			}
			set
			{
				classId = value;
			}
		}

		#endregion Public Properties
		#region Internal Methods

		/// <summary>
		/// Marks the item loaded, refreshes every bound property, then notifies ResultLoaded
		/// subscribers if any are attached.
		/// </summary>
		public void DownloadFinished()
		{
			IsLoaded = true;
			RaisePropertyChanged(null);

			if (ResultLoaded != null)
			{
				ResultLoaded(this, null);
			}
		}

		#endregion Internal Methods

		#region Protected Methods

		public void RaisePropertyChanged(string propertyName)
		{
			base.RaisePropertyChanged(propertyName);
		}

		#endregion Protected Methods

		#region Protected Fields

		string displayName;

		#endregion Protected Fields
	}

	#endregion ResultItem
}
