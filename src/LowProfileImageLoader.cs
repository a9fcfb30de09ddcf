/*
 * Loads images for Image elements off the UI thread through an attached UriSource property,
 * keeping downloaded files in isolated storage. Setting the property queues a request and wakes
 * one background worker thread. The worker serves relative URIs from application resources and
 * absolute URIs from the cache when present; otherwise it starts an HTTP request whose callback
 * queues the async result back to the worker. Finished streams are batched and handed to the UI
 * dispatcher, which writes uncached ones to storage, decodes them into a BitmapImage and disposes
 * them. The queues shared between threads are guarded by _syncBlock, and Monitor.Pulse wakes the
 * worker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows.Threading;
namespace ZenriVik
{
    /// <summary>
    /// Attached property that loads images on a background thread
    /// and keeps downloaded images in isolated storage.
    /// </summary>
    public static class LowProfileImageLoader
    {
        /// <summary>
        /// Caps how many requests, and separately how many responses, one pass of the worker loop
        /// takes, so each batch handed to the dispatcher stays bounded.
        /// </summary>
        const int WorkItemQuantum = 5;
        /// <summary>
        /// The single worker for the process; the static constructor starts it and _exiting stops
        /// it.
        /// </summary>
        static readonly Thread _thread = new Thread(WorkerThreadProc);
        /// <summary>
        /// Filled by OnUriSourceChanged; the worker moves its contents into a private queue while
        /// holding _syncBlock.
        /// </summary>
        static readonly Queue<PendingRequest> _pendingRequests = new Queue<PendingRequest>();
        /// <summary>
        /// Filled by HandleGetResponseResult from network callback threads, under the same lock.
        /// </summary>
        static readonly Queue<IAsyncResult> _pendingResponses = new Queue<IAsyncResult>();
        static readonly object _syncBlock = new object();
        /// <summary>
        /// Set on application exit; the worker checks it at the top of each pass and again after
        /// waking from Monitor.Wait.
        /// </summary>
        static bool _exiting;

        #region Public interface
        public static readonly DependencyProperty UriSourceProperty =
        DependencyProperty.RegisterAttached("UriSource", typeof(Uri), typeof(LowProfileImageLoader), new PropertyMetadata(OnUriSourceChanged));
        public static Uri GetUriSource(Image obj)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            return (Uri)obj.GetValue(UriSourceProperty);
        }
        public static void SetUriSource(Image obj, Uri value)
        {
            if (obj == null)
                throw new ArgumentNullException("obj");
            obj.SetValue(UriSourceProperty, value);
        }
        /// <summary>
        /// When false, new UriSource values are loaded directly by BitmapImage on the UI thread
        /// instead of being queued.
        /// </summary>
        public static bool IsEnabled { get; set; }
        #endregion

        #region Private implementation

        /// <summary>
        /// Runs on first use of the class, so the worker thread exists before any request can be
        /// queued, and loading starts enabled.
        /// </summary>
        static LowProfileImageLoader()
        {
            _thread.Start();
            Application.Current.Exit += HandleApplicationExit;
            IsEnabled = true;
        }

        static void HandleApplicationExit(object sender, EventArgs e)
        {
            _exiting = true;
            // The pulse wakes a worker blocked in Monitor.Wait so it sees _exiting and stops;
            // waiting for the lock is capped at 100 ms so exit is not held up longer.
            if (Monitor.TryEnter(_syncBlock, 100))
            {
                Monitor.Pulse(_syncBlock);
                Monitor.Exit(_syncBlock);
            }
        }

        static void WorkerThreadProc(object unused)
        {
            // Private queues let the worker empty the shared queues under the lock and then do
            // slow I/O without holding it; anything not handled in one pass stays here for the
            // next pass.
            Queue<PendingRequest> readyRequests = new Queue<PendingRequest>();
            Queue<IAsyncResult> readyResponses = new Queue<IAsyncResult>();

            while (!_exiting)
            {
                lock (_syncBlock)
                {
                    // Waits only when nothing at all is outstanding, so leftovers in the private
                    // queues keep the loop running. The check and the Wait share one lock with the
                    // enqueuers, so a pulse cannot slip in between them.
                    if (0 == _pendingRequests.Count
                        && 0 == _pendingResponses.Count
                        && 0 == readyRequests.Count
                        && 0 == readyResponses.Count)
                    {
                        Monitor.Wait(_syncBlock);
                        if (_exiting)
                            break;
                    }

                    while (0 < _pendingRequests.Count)
                        readyRequests.Enqueue(_pendingRequests.Dequeue());

                    while (0 < _pendingResponses.Count)
                        readyResponses.Enqueue(_pendingResponses.Dequeue());
                }

                Queue<PendingCompletion> pendingCompletions = new Queue<PendingCompletion>();
                // The count shrinks with each Dequeue while index grows, so a pass takes about
                // half the ready requests, at most five: with 4 ready it takes 2 (0<4, 1<3, then
                // 2<2 stops); with 10 it takes 5.
                for (int index = 0; index < readyRequests.Count && index < WorkItemQuantum; ++index)
                {

                    var pending = readyRequests.Dequeue();
                    if (pending.Uri == null)
                    {
                        continue; // encountered an Image with no UriSource property.
                    }


                    if (pending.Uri.IsAbsoluteUri)
                    {
                        // Cached streams go straight to completion; the cache is keyed by the full
                        // absolute URI.
                        if (IsImageCached(pending.Uri))
                        {
                            var cachedStream = LoadCachedImage(pending.Uri);
                            if (cachedStream != null)
                            {
                                pendingCompletions.Enqueue(new PendingCompletion(pending.Image,
                                                                pending.Uri,
                                                                cachedStream));
                            }
                        }
                        else
                        {
                            // Buffering the whole response lets CacheImage on the UI thread
                            // measure the stream, copy it and rewind it.
                            var request = WebRequest.CreateHttp(pending.Uri);
                            request.AllowReadStreamBuffering = true;
                            // The callback only queues the result; EndGetResponse runs later on
                            // this worker, and ResponseState pairs it with its request and Image.
                            request.BeginGetResponse(HandleGetResponseResult, new ResponseState(request, pending.Image, pending.Uri));
                        }
                    }
                    else
                    {
                        var path = pending.Uri.OriginalString;
                        // A leading slash is dropped before the resource lookup, e.g.
                        // "/Images/a.png" becomes "Images/a.png"; other relative URIs are used as
                        // they are.
                        var uri = path.StartsWith("/", StringComparison.Ordinal)
                            ? new Uri(path.TrimStart('/'), UriKind.Relative) : pending.Uri;
                        StreamResourceInfo streamResourceInfo = Application.GetResourceStream(uri);
                        // A missing resource yields no completion, so the Image keeps the Source
                        // it already had.
                        if (streamResourceInfo != null)
                        {
                            pendingCompletions.Enqueue(new PendingCompletion(pending.Image,
                                                                            pending.Uri,
                                                                            streamResourceInfo.Stream));
                        }
                    }
                    Thread.Sleep(1);
                }


                // Same shrinking-count bound as the request loop above.
                for (int index = 0; index < readyResponses.Count && index < WorkItemQuantum; ++index)
                {
                    var result = readyResponses.Dequeue();
                    var state = (ResponseState)result.AsyncState;
                    // A failed request throws WebException from EndGetResponse and is dropped with
                    // no completion and no retry.
                    try
                    {
                        var response = state.WebRequest.EndGetResponse(result);
                        pendingCompletions.Enqueue(new PendingCompletion(
                                                        state.Image,
                                                        state.Uri,
                                                        response.GetResponseStream()));
                    }
                    catch (WebException) { /* debugger break spot for failed requests */ }
                    Thread.Sleep(1);
                }

                // The whole batch goes to the UI thread in one BeginInvoke, where Image.Source is
                // set and cache files are written; the lambda captures this pass's own queue, and
                // the next pass builds a new one.
                if (0 < pendingCompletions.Count)
                {
                    var dispatcher = ((DependencyObject)Deployment.Current).Dispatcher;
                    dispatcher.BeginInvoke((Action)(() =>
                    {
                        while (0 < pendingCompletions.Count)
                        {
                            var pendingCompletion = pendingCompletions.Dequeue();
                            // Skips streams whose Image has since been given a different
                            // UriSource, so a late response cannot overwrite a newer image; those
                            // streams are still disposed below.
                            if (GetUriSource(pendingCompletion.Image) == pendingCompletion.Uri)
                            {
                                // Copies to storage first; CacheImage rewinds the stream
                                // afterwards so SetSource reads it from the start. Streams that
                                // came from the cache are not copied again.
                                if (!IsImageCached(pendingCompletion.Uri))
                                    CacheImage(pendingCompletion.Stream, pendingCompletion.Uri);

                                // A stream that fails to decode leaves the Image's Source
                                // unchanged.
                                try
                                {
                                    ImageSource source = new BitmapImage();
                                    ((BitmapSource)source).SetSource(pendingCompletion.Stream);

                                    pendingCompletion.Image.Source = source;
                                }
                                catch (Exception)
                                {
                                }
                            }

                            // Disposed on every path, matched or not, which also closes cache file
                            // streams opened by LoadCachedImage.
                            pendingCompletion.Stream.Dispose();
                        }
                    }));
                }
            }
        }

        #region IsolatedStorage Actions

        /// <summary>
        /// Escapes the whole URL into a single file name, turning characters such as slashes and
        /// colons into percent codes.
        /// </summary>
        private static string GetParsePath(String url)
        {
            return Uri.EscapeDataString(url);
        }

        /// <summary>
        /// The cache key is a file under "Images" named from the full URI string, escaped, so each
        /// address has a name of its own that holds no path separator.
        /// </summary>
        private static bool IsImageCached(Uri u)
        {
            string path = System.IO.Path.Combine("Images", GetParsePath(u.ToString()));

            using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (isoFile.FileExists(path))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns null when the file is absent; otherwise the caller owns the returned stream,
        /// which the dispatcher disposes after decoding.
        /// </summary>
        private static Stream LoadCachedImage(Uri u)
        {
            string path = System.IO.Path.Combine("Images", GetParsePath(u.ToString()));

            using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!isoFile.FileExists(path)) { return null; }

                return isoFile.OpenFile(path, FileMode.Open, FileAccess.Read);
            }
        }

        /// <summary>
        /// Copies the whole stream by its Length in one read and one write, so the source must be
        /// seekable with a known length; returns false on any failure.
        /// </summary>
        private static bool CacheImage(Stream source, Uri u)
        {
            string path = System.IO.Path.Combine("Images", GetParsePath(u.ToString()));

            using (var isoFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                try
                {
                    if (!isoFile.DirectoryExists("Images"))
                    {
                        isoFile.CreateDirectory("Images");
                    }

                    using (var dest = isoFile.OpenFile(path, FileMode.OpenOrCreate, FileAccess.Write))
                    {
                        byte[] buffer = new byte[source.Length];
                        source.Read(buffer, 0, (int)source.Length);
                        dest.Write(buffer, 0, (int)source.Length);
                    }
                    // Rewinds so the caller can decode the same stream after the copy.
                    source.Seek(0, SeekOrigin.Begin);
                    return true;
                }
                catch (Exception)
                {
                    // A partly written file is removed, so it never counts as cached, and the
                    // source is rewound for the decode that follows.
                    if (isoFile.FileExists(path)) isoFile.DeleteFile(path);
                    if (source.CanSeek) source.Seek(0, SeekOrigin.Begin);
                    return false;
                }
            }
        }

        #endregion
        /// <summary>
        /// Runs on the UI thread whenever UriSource changes, including to null; a queued null URI
        /// is skipped later by the worker.
        /// </summary>
        static void OnUriSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var image = (Image)o;
            var uri = (Uri)e.NewValue;
            // In the designer or when disabled, the image loads synchronously through BitmapImage,
            // bypassing both the queue and the cache.
            if (!IsEnabled || DesignerProperties.IsInDesignTool)
            {
                image.Source = new BitmapImage(uri);
                return;
            }

            lock (_syncBlock)
            {
                _pendingRequests.Enqueue(new PendingRequest(image, uri));
                Monitor.Pulse(_syncBlock);
            }
        }

        
        /// <summary>
        /// Runs on a network callback thread and only hands the result to the worker, so all
        /// response handling stays on one thread.
        /// </summary>
        static void HandleGetResponseResult(IAsyncResult result)
        {
            lock (_syncBlock)
            {
                _pendingResponses.Enqueue(result);
                Monitor.Pulse(_syncBlock);
            }
        }

        /// <summary>
        /// The Image and the URI it asked for at the moment of the change; the dispatcher later
        /// compares this URI with the Image's current one.
        /// </summary>
        private class PendingRequest
        {
            public Image Image { get; private set; }
            public Uri Uri { get; private set; }

            public PendingRequest(Image image, Uri uri) { Image = image; Uri = uri; }
        }

        /// <summary>
        /// Passed as the async state of BeginGetResponse, so the worker can end the right request
        /// and send its stream to the right Image.
        /// </summary>
        private class ResponseState
        {
            public WebRequest WebRequest { get; private set; }
            public Image Image { get; private set; }
            public Uri Uri { get; private set; }

            public ResponseState(WebRequest webRequest, Image image, Uri uri)
            { WebRequest = webRequest; Image = image; Uri = uri; }
        }

        class PendingCompletion
        {
            public Image Image { get; private set; }
            public Uri Uri { get; private set; }
            public System.IO.Stream Stream { get; private set; }
            public PendingCompletion(Image image, Uri uri, System.IO.Stream stream)
            { Image = image; Uri = uri; Stream = stream; }
        }

        #endregion
    }
}
