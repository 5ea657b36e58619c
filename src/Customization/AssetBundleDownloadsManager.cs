/*
 * Provides a per-subclass singleton that queues package downloads and writes each package to a
 * cache folder named after the concrete type. A coroutine fetches the packages one at a time, but
 * only once the static resume flag is set. LoadRequest adds packages not already queued or cached
 * and starts the coroutine if it is idle. Listeners, sorted by priority, hear of each request,
 * each package's start and end, and the emptied queue. GetState, HasTimeouted and
 * GetMandatoryPercentage let callers wait on the queue, using counters that reset when a request
 * arrives to an empty queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using AssetBundles;
using UnityEngine;

/// <summary>
/// Fetches the requested packages one after the other from the asset-bundle path, once downloads are
/// resumed, and keeps them in a cache folder of its own. It is in mandatory activity until it is told
/// what to fetch (or that nothing comes) and while requests are pending.
/// </summary>
public class AssetBundleDownloadsManager : MonoBehaviour
{
    public enum DownloadManagerState
    {
        Idle,
        MandatoryActivity
    }

    public interface IListener
    {
        int GetPriority();
        void OnRequestReceived();
        void OnPackageDownloadStarted(string packageName);
        void OnPackageDownloadEnded(string packageName, string error);
        void OnCurrentRequestsCompleted(bool newContentDownloaded);
    }

    // Seconds of mandatory activity without progress after which waiting callers give up.
    public float Timeout = 30f;

    /// <summary>
    /// Static on the base class, so one ResumeAssetBundles call releases the downloads of every
    /// subclass.
    /// </summary>
    static bool resumed;

    /// <summary>
    /// Internal so a subclass can take another manager's list, after which both managers notify the
    /// same listeners.
    /// </summary>
    internal List<IListener> listeners = new List<IListener>();
    readonly Queue<string> queue = new Queue<string>();
    Coroutine downloading;
    /// <summary>
    /// Starts true so the manager reports mandatory activity before any request; LoadRequest and
    /// SetNoNewRequests clear it.
    /// </summary>
    bool awaitingRequests = true;
    bool newContentDownloaded;
    /// <summary>
    /// Counted per batch and reset only when a request arrives with an empty queue, so packages
    /// added mid-download extend the same batch.
    /// </summary>
    int requestedCount;
    int doneCount;
    /// <summary>
    /// The time of the last request or finished package; HasTimeouted measures from it.
    /// </summary>
    float lastProgressTime;

    /// <summary>
    /// Creates the instance on first use, on its own GameObject that survives scene loads. Unity's
    /// bool conversion also makes it recreate an instance whose object was destroyed.
    /// </summary>
    protected static T Get<T>(ref T instance) where T : AssetBundleDownloadsManager
    {
        if (!instance)
        {
            instance = new GameObject(typeof(T).Name).AddComponent<T>();
            DontDestroyOnLoad(instance.gameObject);
        }
        return instance;
    }

    // Downloads wait until the game allows them.
    public static void ResumeAssetBundles()
    {
        resumed = true;
    }

    protected virtual void Awake()
    {
        lastProgressTime = Time.realtimeSinceStartup;
    }

    public void Subscribe(IListener listener)
    {
        if (!listeners.Contains(listener))
        {
            listeners.Add(listener);
            // Sorted after each add, so Notify calls listeners from highest to lowest priority. A
            // listener that is already present is neither added again nor re-sorted.
            listeners.Sort((a, b) => b.GetPriority().CompareTo(a.GetPriority()));
        }
    }

    public void LoadRequest(List<string> packageNames)
    {
        Debug.Log(GetType().Name + ": requested " + string.Join(", ", packageNames));
        awaitingRequests = false;
        // New packages join the current progress count while others are still queued. Example: 2
        // of 4 done, then 2 more requested, gives 2 of 6.
        if (queue.Count == 0)
        {
            requestedCount = doneCount = 0;
            newContentDownloaded = false;
        }
        foreach (string package in packageNames)
        {
            // Skips packages already queued or cached, so they do not count in requestedCount, and
            // a name repeated in the list is queued once.
            if (!queue.Contains(package) && !IsPackageDownloaded(package))
            {
                queue.Enqueue(package);
                requestedCount++;
            }
        }
        // Restarts the timeout on every request, even one that queues nothing.
        lastProgressTime = Time.realtimeSinceStartup;
        Notify(l => l.OnRequestReceived());
        // Only one coroutine runs at a time; its loop re-reads the queue, so packages added while
        // it runs are fetched too.
        if (queue.Count > 0 && downloading == null)
        {
            downloading = StartCoroutine(Download());
        }
    }

    public void SetNoNewRequests()
    {
        Debug.Log(GetType().Name + ": no new requests");
        awaitingRequests = false;
    }

    public DownloadManagerState GetState()
    {
        // Busy while no request or SetNoNewRequests call has come yet, or while any package is
        // queued or downloading.
        return awaitingRequests || queue.Count > 0 ? DownloadManagerState.MandatoryActivity : DownloadManagerState.Idle;
    }

    public bool HasTimeouted()
    {
        // Example: Timeout 30, last progress at 100 s and now 131 s with a package queued gives
        // true; in the Idle state it is always false.
        return GetState() == DownloadManagerState.MandatoryActivity && Time.realtimeSinceStartup - lastProgressTime > Timeout;
    }

    public float GetMandatoryPercentage()
    {
        // Example: 3 of 4 done gives 0.75; with nothing requested it gives 0.
        return requestedCount > 0 ? (float)doneCount / requestedCount : 0f;
    }

    public bool IsPackageDownloaded(string packageName)
    {
        // A package counts as downloaded when a file of its name exists in this type's cache
        // folder; the file's content is not checked.
        return File.Exists(Path.Combine(CacheFolder, packageName));
    }

    // A new manifest means new content: the cached packages are fetched again on their next request.
    public void InvalidateManifest()
    {
        if (Directory.Exists(CacheFolder))
        {
            // Deletes only this manager type's folder, so other managers' caches stay.
            Directory.Delete(CacheFolder, true);
        }
    }

    string CacheFolder
    {
        // The path depends on the runtime type, so each subclass keeps a separate cache.
        get { return Path.Combine(Application.persistentDataPath, "AssetBundles", GetType().Name); }
    }

    IEnumerator Download()
    {
        // Holds the first download until the static flag is set; later batches pass at once.
        yield return new WaitUntil(() => resumed);
        while (queue.Count > 0)
        {
            // Peek instead of Dequeue keeps the package queued while it downloads, so GetState
            // stays busy and LoadRequest does not queue it again.
            string package = queue.Peek();
            Notify(l => l.OnPackageDownloadStarted(package));
            WWW request = new WWW(GetUrl(package));
            yield return request;
            // A failed package is logged, not cached and still counted as done, so the batch
            // always finishes; a later request queues it again.
            if (string.IsNullOrEmpty(request.error))
            {
                Directory.CreateDirectory(CacheFolder);
                File.WriteAllBytes(Path.Combine(CacheFolder, package), request.bytes);
                newContentDownloaded = true;
            }
            else
            {
                Debug.LogError("Asset bundle " + package + " failed: " + request.error);
            }
            queue.Dequeue();
            doneCount++;
            lastProgressTime = Time.realtimeSinceStartup;
            Notify(l => l.OnPackageDownloadEnded(package, request.error));
        }
        // Cleared before the final notification, so a listener that calls LoadRequest starts a new
        // coroutine.
        downloading = null;
        Notify(l => l.OnCurrentRequestsCompleted(newContentDownloaded));
    }

    static string GetUrl(string package)
    {
        // If no override is registered, or it returns null, the URL is the base URL plus the
        // package name.
        string url = AssetBundleManager.overrideDownloadingURL != null ? AssetBundleManager.overrideDownloadingURL(Utility.GetPlatformName(), package) : null;
        return url ?? AssetBundleManager.BaseDownloadingURL + package;
    }

    void Notify(Action<IListener> call)
    {
        // Iterates over a copy, so a listener can subscribe during a callback without breaking the
        // loop.
        foreach (IListener listener in listeners.ToArray())
        {
            call(listener);
        }
    }
}
