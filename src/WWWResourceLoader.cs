/*
 * Loads resource definitions from a CDN base URL with Unity's WWW and hands the downloaded bytes
 * or asset bundle to each definition's type handler. LoadResource queues a LoadingResource for an
 * unloaded definition. Update moves queued items into the active list while fewer than MaxLoading
 * are running and starts their coroutines, and the active list drives Loading, Progress and the
 * status text. Configure must set the base URL before anything is queued, because each
 * LoadingResource builds its URL in its constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Helper;
using UnityEngine;


public class WWWResourceLoader : MonoBehaviour, IResourceLoader
{
    /// <summary>
    /// Tracks one download, holding its retry budget, the live WWW request and the URL, and removes
    /// itself from the loader's active list when it finishes or gives up.
    /// </summary>
    private class LoadingResource
    {
        private readonly WWWResourceLoader _loader;
        private readonly ResourceDefinition _resourceDefinition;
        private readonly int _version;
        private WWW _www;
        private string _url;
        private bool _isAssetBundle;

        /// <summary>
        /// The post-decrement check allows nine retries after the first attempt, so up to ten
        /// attempts before the error is logged.
        /// </summary>
        private int _retryCount = 3*3;

        public LoadingResource(WWWResourceLoader loader, ResourceDefinition resourceDefinition, int version)
        {
            _loader = loader;
            _resourceDefinition = resourceDefinition;
            _version = version;
            _isAssetBundle = _resourceDefinition.isAssetBundle;
            _resourceDefinition.state = ResourceState.Loading;
            _url = BuildUrl(_resourceDefinition);
        }

        public float Progress
        {
            // Scaled to 0–100 to match the loader's Progress, which reports 100 when nothing is
            // loading.
            get { return (_www == null ? 0f : _www.progress)*100f; }
        }

        public string Display
        {
            get { return _resourceDefinition.name + " " + (_retryCount<0?"ERROR":Progress.ToString("F2")); }
        }

        
        public void Start()
        {
            Logger.Log("[Loader:g]Starting "+_resourceDefinition.name);
            _loader.StartCoroutine(Load());
        }

        IEnumerator Load()
        {
            
            // Outside the editor, asset bundles go through Unity's cache keyed by URL and version,
            // so raising ResourceVersion forces a fresh download; other files and all editor loads
            // always download.
            _www = _isAssetBundle && !Application.isEditor?WWW.LoadFromCacheOrDownload(_url, _version):new WWW(_url);

            // Waits until Unity's cache system is ready, then polls the request every 0.1 seconds
            // instead of every frame.
            while (!Caching.ready)
            {
                yield return null;
            }
            while (!_www.isDone)
            {
                yield return new WaitForSeconds(0.1f);
            }
            if (_www.error != null)
            {
                _www.Dispose();
                _www = null;
                // A retry calls Start again, which launches a new coroutine while this one ends;
                // the item stays in the active list in the meantime.
                if (_retryCount-- > 0)
                {
                    _resourceDefinition.state = ResourceState.Unloaded;
                    Start();
                }
                else
                {
                    ServiceLocator.Instance.GetService<ErrorLogger>().LogAssetLoadingError(_resourceDefinition.name);
                    _loader._loading.Remove(this);
                }
                yield break;
            }
            if (_isAssetBundle)
            {
                // Steps through the handler's enumerator inside this coroutine, so the handler can
                // spread its work across frames.
                foreach (var each in HandleResult(_www.assetBundle)) yield return each;
            }
            else
            {
                foreach (var each in HandleResult(_www.bytes)) yield return each;
            }
            // HandleResult has already removed this item, and removing it again from the List does
            // nothing.
            _loader._loading.Remove(this);
            _www.Dispose();
            _www = null;
            yield return null;
        }

        private IEnumerable HandleResult(object data)
        {
            _resourceDefinition.state = ResourceState.Loaded;
            IEnumerator handle = _resourceDefinition.typeHandler.Handle(_resourceDefinition, data);

            while (handle.MoveNext())
            {
                yield return handle.Current;
            }

            var bundle = data as AssetBundle;
            if (bundle != null)
            {
                // Unload(false) releases the bundle but keeps the assets the handler has already
                // loaded from it.
                bundle.Unload(false);
            }
            _loader._loading.Remove(this);
            yield return null;
        }
        private string BuildUrl(ResourceDefinition definition)
        {

            string url = definition.location;
            if (definition.isAssetBundle)
            {
                // Asset bundles get "_and.data" appended to their location, so "ui/icons" becomes
                // "ui/icons_and.data" under the base URL.
                url += "_and";
                url += ".data";
            }

            return Path.Combine(_loader._baseUrl, url);
        }
    }

    /// <summary>
    /// A MaxLoading of 1 makes downloads run one at a time; ResourceVersion is the cache version
    /// passed to LoadFromCacheOrDownload.
    /// </summary>
    private const int MaxLoading = 1;
    private const int ResourceVersion = 44;
    private readonly List<LoadingResource> _loading = new List<LoadingResource>();
    private readonly Queue<LoadingResource> _enqueued = new Queue<LoadingResource>();
    private string _baseUrl;

    public bool Loading
    {
        get { return _loading.Any(); }
    }

    public float Progress
    {
        get
        {
            // Averages the active items' percentages, so items at 40 and 80 give 60; an empty list
            // counts as complete.
            if (_loading.Count == 0) return 100f;
            var res = 0f;
            for (var i = 0; i < _loading.Count; i++)
            {
                res += _loading[i].Progress;
            }
            res /= _loading.Count;
            return res;
        }
    }

    public string LoadingMessage
    {
        get
        {
            // Gives one line per active item: its name followed by its progress to two decimals.
            return _loading.Aggregate(string.Empty, (soFar, each) => soFar + each.Display + Environment.NewLine);
        }
    }

    public int ProcessCount
    {
        get
        {
            return _loading.Count;
        }
    }

    public void LoadResource(ResourceDefinition def)
    {
        // Accepts only unloaded definitions, so repeated requests for the same definition queue it
        // once.
        if (def.state != ResourceState.Unloaded)
        {
            return;
        }
        def.state = ResourceState.Loading;
        var res = new LoadingResource(this, def, ResourceVersion);
        _enqueued.Enqueue(res);
    }

    public void Configure(IConfig config)
    {
        _baseUrl = config.GetValue("cdn/baseurl");
        Logger.Log("[CDN:g]Baseurl set to "+ _baseUrl);
    }

    public void Update()
    {
        // Runs every frame and fills free slots from the queue in request order.
        while (_loading.Count < MaxLoading && _enqueued.Count > 0)
        {
            _loading.Add(_enqueued.Dequeue());
            _loading[_loading.Count - 1].Start();
        }
    }
}
