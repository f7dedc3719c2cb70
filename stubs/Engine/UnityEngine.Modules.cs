// Stand-in for the Unity engine's UI, EventSystems, Networking and SceneManagement parts and for TextMeshPro
// (TMPro): not the engine, only the members that the scripts, the example and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new() { Timeout = Timeout.InfiniteTimeSpan };
        readonly string url;
        readonly WWWForm form;
        public int timeout;
        public bool isNetworkError { get; private set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new();

        UnityWebRequest(string url, WWWForm form)
        {
            this.url = url;
            this.form = form;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData) => new(uri, formData);

        public AsyncOperation Send() => new() { task = Run() };

        // The request holds no native buffers here; nothing to release.
        public void Dispose() { }

        async Task Run()
        {
            using var cancel = new CancellationTokenSource();
            if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
            try
            {
                var response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields), cancel.Token);
                responseCode = (long)response.StatusCode;
                downloadHandler.text = await response.Content.ReadAsStringAsync(cancel.Token);
                if (!response.IsSuccessStatusCode) error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
            }
            catch (Exception e)
            {
                isNetworkError = true;
                // A failure other than a timeout gives the .NET exception's message here, not
                // Unity's own error text.
                error = cancel.IsCancellationRequested ? "Request timeout" : e.Message;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Host.sceneToLoad = sceneBuildIndex;
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color = Color.white;
    }

    public class Text : Component
    {
        public string text = "";
    }

    public class InputField : Component
    {
        public string text = "";
    }

    public class Button : Component
    {
        public ButtonClickedEvent onClick { get; private set; } = new();

        internal override Component Copy()
        {
            var b = (Button)base.Copy();
            b.onClick = new();
            return b;
        }

        public class ButtonClickedEvent
        {
            readonly List<Action> calls = new();
            public void AddListener(Action call) => calls.Add(call);
            public void Invoke() => calls.ToList().ForEach(call => call());
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    // Hands a pointer event to every handler of that kind on the object, as the event system does.
    public static class ExecuteEvents
    {
        /// <summary>
        /// Unlike Unity, handlers on an inactive object or on a disabled component are called too,
        /// no event data is passed, and nothing is returned.
        /// </summary>
        public static void Execute<T>(GameObject target, Action<T> functor) where T : IEventSystemHandler =>
            target.GetComponents<T>().ToList().ForEach(functor);
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text = "";
        public UnityEngine.Color color = UnityEngine.Color.white;
    }
}
