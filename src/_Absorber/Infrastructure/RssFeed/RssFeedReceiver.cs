/*
 * Polls one RSS feed on a repeating delay and raises an event only when the newest item differs
 * from the last one seen. RequestFeed starts a fire-and-forget loop that alternates a conditional
 * HTTP GET with a pause until the token cancels. GetData sends the ETag and Last-Modified
 * validators held in the per-instance FeedState and refreshes them from each successful response.
 * It then hands the body to ParseRssFeed, which picks the most recent item and compares its ID and
 * date against that state. The first successful parse only records a baseline, and every instance
 * shares one static HttpClient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using System.Globalization;
using _Absorber.Core.Extensions.Logging;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLinq;
using ZLogger;

namespace _Absorber.Infrastructure.RssFeed
{
    [AbsLog]
    public class RssFeedReceiver
    {
        private readonly string _name;
        private readonly Uri _sourceUri;

        /// <summary>
        /// Default pause between polls; the constructor replaces it when given an interval in
        /// seconds, e.g. 30f gives 30 s.
        /// </summary>
        private readonly TimeSpan _interval      = TimeSpan.FromMilliseconds(5000);
        /// <summary>
        /// Cap on each send, linked with the caller's token in GetData so either one cancels the
        /// request.
        /// </summary>
        private readonly TimeSpan _requestTimeout = TimeSpan.FromMilliseconds(15000);

        /// <summary>
        /// Mutated across loop iterations by GetData and ParseRssFeed, so it tracks exactly one
        /// feed.
        /// </summary>
        private readonly FeedState _state;

        private static readonly HttpClient SharedClient = new HttpClient();

        // 이벤트
        public event Action<RssData> ReceivedData;
        /// <summary>
        /// Raised only when SendAsync throws something other than cancellation; error status codes
        /// and body or parse failures are only logged.
        /// </summary>
        public event Action FailedRequest;

        public RssFeedReceiver(string name, string url, float? interval)
        {
            _name = name;
            // Rejects relative or malformed URLs up front, so the loop never runs with a null URI.
            if (!Uri.TryCreate(url, UriKind.Absolute, out _sourceUri)) throw new UriFormatException($"Invalid RSS feed url: {url}");
            if (interval != null) _interval = TimeSpan.FromSeconds(interval.Value);
            _state = new FeedState();
        }

        /// <summary>
        /// 호출 즉시 백그라운드 루프 기동. token으로 중단.
        /// </summary>
        public void RequestFeed(CancellationToken token)
        {
            // Not awaited; a second call would start another loop polling the same _state and
            // interleave its updates.
            RunFeedLoop(token).Forget();
        }

        // === RSS 루프 (UniTaskVoid로 분리) ===
        private async UniTaskVoid RunFeedLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                // GetData catches its own send, read and parse errors, so one failed poll does not
                // end the loop.
                await GetData(_sourceUri, _state, token);

                // Passing false for ignoreTimeScale makes the delay follow Unity's scaled time, so
                // polling stalls while Time.timeScale is 0.
                await UniTask.Delay(_interval, false, PlayerLoopTiming.Update, token);
            }
        }

        private async UniTask GetData(Uri uri, FeedState state, CancellationToken token)
        {
            using var request       = BuildRequestMessage(uri, state);
            // The linked source fires on caller cancellation or after _requestTimeout, whichever
            // comes first.
            using var timeoutCts    = CancellationTokenSource.CreateLinkedTokenSource(token);
            timeoutCts.CancelAfter(_requestTimeout);

            HttpResponseMessage response;
            var client = SharedClient;
            try
            {
                // ResponseHeadersRead returns once headers arrive; the body read further down
                // takes no token, so the timeout only bounds the wait for headers.
                response = await client.SendAsync(
                    request,
                    HttpCompletionOption.ResponseHeadersRead,
                    timeoutCts.Token);
            }
            catch (OperationCanceledException)
            {
                // Both caller cancellation and the timeout end up here, so a timeout is logged as
                // a cancellation and does not raise FailedRequest.
                Logger.ZLogTrace($"[RSSFeed] {_name} RSS feed request was cancelled");
                return;
            }
            catch (Exception ex)
            {
                Logger.ZLogTrace($"[RSSFeed] Fetch failed [{_name}]: {ex.Message}");
                FailedRequest?.Invoke();
                return;
            }

            // 304 Not Modified → 변경 없음
            if (response.StatusCode == System.Net.HttpStatusCode.NotModified)
            {
                // 304 means the sent validators matched, so the stored item ID and date stay as
                // they were.
                response.Dispose();
                return;
            }

            // 실패 응답 처리
            if (!response.IsSuccessStatusCode)
            {
                Logger.ZLogWarning($"Fetch failed [{_name}]: {(int)response.StatusCode} {response.ReasonPhrase}");
                response.Dispose();
                return;
            }

            // ETag/Last-Modified 갱신
            var etag = response.Headers.ETag?.Tag;
            // An empty or missing ETag keeps the previous one rather than clearing it.
            if (!string.IsNullOrEmpty(etag)) state.ETag = etag;

            // "R" formatting produces text like "Sun, 02 Nov 2025 13:04:00 GMT"; the raw response
            // header is only consulted when the content header is absent.
            if (response.Content.Headers.LastModified is { } lm) 
                state.LastModified = lm.ToString("R"); // RFC1123
            else if (response.Headers.TryGetValues("Last-Modified", out var values))
                state.LastModified = values.FirstOrDefault() ?? state.LastModified;

            string xml;
            try
            {
                xml = await response.Content.ReadAsStringAsync();
            }
            catch (Exception ex)
            {
                Logger.ZLogWarning($"[RSSFeed] Read body failed [{_name}]: {ex.Message}");
                return;
            }
            // Parsing is synchronous and swallows its own errors, so a malformed body just ends
            // this poll.
            ParseRssFeed(xml, state);
        }

        private void ParseRssFeed(string xml, FeedState state)
        {
            List<RssItem> items;
            try
            {
                items = ParseRss(xml);
            }
            catch (Exception ex)
            {
                Logger.ZLogWarning($"[RSSFeed] Parse failed [{_name}]: {ex.Message}");
                return;
            }

            // An empty feed leaves the state untouched, so the next non-empty feed is compared
            // against the old baseline.
            if (items.Count == 0) return;

            // 가장 최근 항목 1개 선택 (pubDate가 없으면 첫 항목)
            var latest = items
                .AsValueEnumerable()
                .Select(item => (item, valid: TryParseRssDate(item.PubDate, out var dto), dto))
                .OrderByDescending(item => item.valid ? item.dto : DateTimeOffset.MinValue)
                .First()
                .item;

            // The chosen item has the greatest parsed pubDate; unparseable dates sort as
            // DateTimeOffset.MinValue, below any dated item.
            var id     = ItemId(latest);
            var logPub = TryParseRssDate(latest.PubDate, out var dto);
            
            // 첫 탐색
            if (state.LastItemId == null)
            {
                // Items already present at start-up are never reported; only later changes raise
                // ReceivedData.
                state.LastItemId = id;
                if (logPub) state.LastSeenPubDate = dto;
                return;
            }

            // ID 같으면 중복 → 스킵
            if (!string.IsNullOrEmpty(state.LastItemId) && state.LastItemId == id) return;

            // pubDate가 있으면 시간 비교로 중복 방지 (id가 바뀐 경우)
            if (logPub && state.LastSeenPubDate is {} prev && dto <= prev) return;

            // 여기까지 오면 "새 항목"
            ReceivedData?.Invoke(new RssData(_name, latest.Link, latest.Title, latest.PubDate, latest.Language));

            // This point is reached only for a new ID whose date is newer than LastSeenPubDate or
            // unparseable. For example, with 12:00 last seen, a new item dated 12:05 is raised,
            // while a new ID dated 11:50 returns earlier with state unchanged.
            state.LastItemId = id;
            if (logPub) state.LastSeenPubDate = dto;
        }

        /// <summary>
        /// Falls back from guid to link to a 64-character lowercase SHA-256 hex digest of
        /// "title|pubDate"; since ParseRss substitutes the current time for a missing pubDate, such
        /// an item gets a new hash almost every poll.
        /// </summary>
        private static string ItemId(RssItem item)
        {
            if (!string.IsNullOrEmpty(item.Guid)) return item.Guid;
            if (!string.IsNullOrEmpty(item.Link)) return item.Link;
            using var sha = SHA256.Create();
            var bytes = Encoding.UTF8.GetBytes(item.Title + "|" + item.PubDate);
            return BitConverter.ToString(sha.ComputeHash(bytes)).Replace("-", "").ToLowerInvariant();
        }

        private static List<RssItem> ParseRss(string xml)
        {
            var doc = new XmlDocument();
            // Without a resolver, external DTDs and entities referenced by the feed are not
            // fetched.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
    
            // <language> 태그는 <channel> 하위일 경우가 일반적이지만
            // 있으면 첫 번째만 사용
            var languageNode = doc.GetElementsByTagName("language").Item(0);

            // Matches <item> elements at any depth; node["x"] returns the first child element with
            // that name, or null.
            return doc
                .GetElementsByTagName("item")
                .AsValueEnumerable()
                .OfType<XmlNode>()
                .Select(node =>
                {
                    // A missing title becomes "Title" and a missing pubDate becomes the local time
                    // as "HH:mm:ss".
                    return new RssItem
                    (
                        Guid     : (node["guid"]     )?.InnerText.Trim(),
                        Link     : (node["link"]     )?.InnerText.Trim(),
                        Title    : (node["title"]    )?.InnerText.Trim() ?? "Title",
                        PubDate  : (node["pubDate"]  )?.InnerText.Trim() ?? DateTime.Now.ToString("HH:mm:ss"),
                        Language : languageNode?.InnerText.Trim() ?? "en"
                    );
                })
                .ToList();
        }
        
        // === 보조 ===
        private HttpRequestMessage BuildRequestMessage(Uri uri, FeedState state)
        {
            var msg = new HttpRequestMessage(HttpMethod.Get, uri);

            // Validators from the last successful response let an unchanged feed answer with 304.
            if (!string.IsNullOrEmpty(state.ETag))
                msg.Headers.TryAddWithoutValidation("If-None-Match", state.ETag);

            if (!string.IsNullOrEmpty(state.LastModified))
            {
                // A stored value that does not parse is still sent verbatim through the
                // unvalidated header.
                if (DateTimeOffset.TryParse(state.LastModified, out var since))
                    msg.Headers.IfModifiedSince = since;
                else
                    msg.Headers.TryAddWithoutValidation("If-Modified-Since", state.LastModified);
            }

            // no-cache asks caches to revalidate with the origin; the conditional headers still
            // permit a 304.
            msg.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true };
            msg.Headers.Pragma.TryParseAdd("no-cache");

            return msg;
        }

        /// <summary>
        /// Returns false for null or blank input. AdjustToUniversal yields a zero offset, e.g.
        /// "Sun, 02 Nov 2025 13:04:00 +09:00" matches the second format and gives 04:04:00 +00:00.
        /// </summary>
        private static bool TryParseRssDate(string? date, out DateTimeOffset dto)
        {
            dto = default;
            if (string.IsNullOrWhiteSpace(date))
                return false;

            string[] formats = new[]
            {
                "r", // RFC1123 준수 (예: Thu, 02 Nov 2025 13:04:00 GMT)
                "ddd, dd MMM yyyy HH':'mm':'ss zzz",
                "ddd, dd MMM yyyy HH':'mm zzz",
                "ddd, dd MMM yyyy HH':'mm':'ss 'UT'", // RFC822
                "ddd, dd MMM yyyy HH':'mm':'ss 'UTC'"
            };

            if (DateTimeOffset.TryParseExact(
                    date,
                    formats,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AdjustToUniversal,
                    out dto))
            {
                return true;
            }

            // 마지막 시도: 자유로운 포맷
            return DateTimeOffset.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.AdjustToUniversal, out dto);
        }
        
        /// <summary>
        /// A record class, so GetData and ParseRssFeed mutate the one shared instance in place.
        /// </summary>
        private record FeedState
        {
            public string           ETag;
            public string           LastModified;
            public string           LastItemId;
            public DateTimeOffset?  LastSeenPubDate;
        }
        
        private readonly record struct RssItem
        (string Guid, string Link, string Title, string PubDate, string Language);
        
        #region Logging

        /// <summary>
        /// Created on first use so logging setup runs before the logger is fetched.
        /// </summary>
        private static System.Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<RssFeedReceiver>);
        private static ILogger Logger => _loggerLazy.Value;
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod() {
            // Recreated when play mode starts without a domain reload, so a logger from the
            // previous session is not reused.
            if (_loggerLazy.IsValueCreated) _loggerLazy = new System.Lazy<ILogger>(ZLog.GetLogger<RssFeedReceiver>);
        }

        #endregion
    }
}
