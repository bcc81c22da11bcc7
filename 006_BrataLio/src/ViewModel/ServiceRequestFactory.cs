using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrataLio.ViewModel
{
    /// <summary>
    /// Base implementation for all Service request object factory implementation
    /// <para>ServiceRequestFactory's primary job is to accept a ResultItem and (optionally) serialized state
    /// and de-serialize them into service requests. This _simply_ acts as a facade</para>
    /// </summary>
    public abstract class ServiceRequestFactory
    {        
        //The base implementation of ServiceReuquestFactory is an object of Singleton "growable" requests cache
        //A subclass definition would impel a strict contract on how this dictionary would grow

        // A lock object to test and add/delete an object as a block; static like the cache it
        // guards, so every factory instance takes the same lock

        private static object dictionaryLock = new object();

        //This requires the sub class to issue correct service requests and names as enumerations for best practice
        //This class uses these requests to avoid duplicate requests for identical services, so if a require get/read a
        //service it would provide one from cache if one available or will create a new one from the subclass

        private static Dictionary<string, IServiceRequest> services = new Dictionary<string, IServiceRequest>();
        /// <summary>
        /// Subclasses share one static cache across every factory instance, so an Id added through
        /// one factory is visible to all others.
        /// </summary>
        protected ServiceRequestFactory() { }

        /// <summary>
        /// Rebuilds a service request from saved state; the caller adds the result to the cache
        /// under its Id.
        /// </summary>
        protected abstract Task<IServiceRequest> GetServiceByClassName(StateInfo sessionString);

        /// <summary>
        /// The returned object must implement IServiceRequest, since GetOrCreateService casts it
        /// and caches only that form.
        /// </summary>
        protected abstract T CreateService<T>(params object[] args);

        /// <summary>
        /// Returns the cached request for the item's Id, or creates one from the item. A newly
        /// created request is cached only if it is not null and not cancelled, so a cancelled
        /// request is still returned but never reused.
        /// </summary>
        public IServiceRequest GetService(ResultItem item)
        {
            IServiceRequest serviceRequest;

            // The lookup and the add take the lock separately, so two callers can both create a
            // request; only the first is cached and the second caller keeps its own uncached copy.
            if (!TryGetServiceInternal(item.Id, out serviceRequest))
            {
                serviceRequest = item.CreateServiceRequest();
                if (serviceRequest != null && !serviceRequest.IsCancel)
                    TryAddServiceInternal(serviceRequest);
            }

            return serviceRequest;
        }

        /// <summary>
        /// Returns null when the id is null or not cached.
        /// </summary>
        public IServiceRequest GetService(string id)
        {
            IServiceRequest serviceRequest;
            this.TryGetServiceInternal(id, out serviceRequest);
            return serviceRequest;
        }


        public void AddService(IServiceRequest sr)
        {
            TryAddServiceInternal(sr);
        }

        /// <summary>
        /// Throws on a null or empty id. Lookup and creation run under one lock, so CreateService
        /// is called at most once per id while the entry stays cached.
        /// </summary>
        public T GetOrCreateService<T>(string id, params object[] args)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentException("Service ID can't be null or empty");
            IServiceRequest sr;
            lock (dictionaryLock)
            {
                if (!this.TryGetServiceInternal(id, out sr))
                {
                    sr = this.CreateService<T>(args) as IServiceRequest;
                    this.TryAddServiceInternal(sr);
                }
            }

            // Throws InvalidCastException when the cached entry is not a T.
            return (T)sr;
        }


        /// <summary>
        /// When an entry with the same Id is already cached, the cache keeps the old one while this
        /// call returns the new one.
        /// </summary>
        public async Task<IServiceRequest> SetServiceByClassName(StateInfo stateInfo)
        {
            var sr = await this.GetServiceByClassName(stateInfo);
            this.TryAddServiceInternal(sr);
            return sr;
        }

        /// <summary>
        /// Removing an id that is not present does nothing; a null or empty id throws.
        /// </summary>
        public void RemoveService(string id)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentException("Service ID can't be null or empty");
            lock (dictionaryLock)
            {
                if (services.ContainsKey(id))
                {
                    services.Remove(id);
                }
            }
        }

        /// <summary>
        /// Returns false for a null request, an empty Id or an Id already cached; an existing entry
        /// is never replaced.
        /// </summary>
        private bool TryAddServiceInternal(IServiceRequest sr)
        {
            if (sr == null)
                return false;
            if (String.IsNullOrEmpty(sr.Id))
                return false;
            bool added = false;
            lock (dictionaryLock)
            {
                if (!services.ContainsKey(sr.Id))
                {
                    services.Add(sr.Id, sr);
                    added = true;
                }
            }

            return added;
        }

        private bool TryGetServiceInternal(string id, out IServiceRequest sr)
        {
            // Dictionary.TryGetValue throws on a null key, so a null id is treated as a miss
            // instead.
            if (id == null)
            {
                sr = null;
                return false;
            }
            bool found = false;
            lock (dictionaryLock)
            {
                found = services.TryGetValue(id, out sr);
            }
            return found;
        }
    }
}
