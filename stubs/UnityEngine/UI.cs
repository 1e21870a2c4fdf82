// Stand-in for the Unity engine's UI, events and event system (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems), its video player (UnityEngine.Video) and its web requests
// (UnityEngine.Networking), which here read files on this machine: the content server's stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A persistent call, as the editor wires a button to a public method by name.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public object[] arguments;
    }

    [Serializable]
    public class UnityEvent
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        [NonSerialized] List<UnityAction> m_calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_calls.Add(call);

        public void AddPersistentListener(Object target, string methodName, params object[] arguments) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, arguments = arguments });

        public void Invoke()
        {
            foreach (var call in persistentCalls.ToArray())
            {
                if (!call.target) continue;
                Type[] types = Array.ConvertAll(call.arguments, a => a.GetType());
                try { call.target.GetType().GetMethod(call.methodName, types).Invoke(call.target, call.arguments); }
                catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
            }
            foreach (var call in m_calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current;
        void Awake() => current = this;
    }

    public class PointerEventData
    {
        public Vector2 delta;
        public PointerEventData(EventSystem eventSystem) { }
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Button : Behaviour, IPointerClickHandler
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();

        /// <summary>A click reaches the button only while it is shown, interactable and not blocked
        /// by a canvas group, a hidden canvas or a disabled event system.</summary>
        public bool IsInteractable()
        {
            if (!interactable || !isActiveAndEnabled || (EventSystem.current != null && !EventSystem.current.enabled)) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                var canvas = t.GetComponent<Canvas>();
                if ((group != null && (!group.interactable || !group.blocksRaycasts)) || (canvas != null && !canvas.enabled)) return false;
            }
            return true;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) onClick.Invoke();
        }
    }
}

namespace UnityEngine.Video
{
    /// <summary>Nothing decodes video here: a clip lasts hostLength seconds, which the host may set.</summary>
    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public static double hostLength = 30;

        public string url;
        public bool isLooping;
        public double time;
        bool m_playing;

        public event EventHandler loopPointReached;
        public double length => hostLength;
        public bool isPlaying => m_playing;
        public void Play() => m_playing = true;
        public void Pause() => m_playing = false;
        public void Stop() { m_playing = false; time = 0; }

        void Update()
        {
            if (!m_playing) return;
            time += Time.deltaTime;
            if (time < length) return;
            if (isLooping) time -= length;
            else m_playing = false;
            loopPointReached?.Invoke(this);
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Reads file URLs and paths on this machine; an http(s) URL is read from contentFolder,
    /// the content server's stand-in, at the URL's path.</summary>
    public class UnityWebRequest
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        /// <summary>The setting that points the content server at this machine.</summary>
        public static string contentFolder = Path.Combine(AppContext.BaseDirectory, "stubs", "Content");

        public string url;
        public Result result;
        public string error;
        public DownloadHandler downloadHandler = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };

        public AsyncOperation SendWebRequest()
        {
            var uri = new Uri(url, UriKind.RelativeOrAbsolute);
            string file = !uri.IsAbsoluteUri ? url : uri.IsFile ? uri.LocalPath : Path.Combine(contentFolder, uri.AbsolutePath.TrimStart('/'));
            if (File.Exists(file))
            {
                downloadHandler.data = File.ReadAllBytes(file);
                result = Result.Success;
            }
            else
            {
                error = "HTTP/1.1 404 Not Found";
                result = Result.ProtocolError;
            }
            return new AsyncOperation();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
    }

    public class DownloadHandler
    {
        public byte[] data;
    }

    public static class DownloadHandlerAudioClip
    {
        public static AudioClip GetContent(UnityWebRequest www) =>
            www.result == UnityWebRequest.Result.Success ? AudioClip.FromWav(www.downloadHandler.data, Path.GetFileNameWithoutExtension(www.url)) : null;
    }
}
