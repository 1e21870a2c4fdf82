// Stand-in for the Flash animation runtime (FTRuntime): a clip controller that records the
// sequence it plays and the clip's tint. Nothing is drawn.
using UnityEngine;

namespace FTRuntime
{
    public class SwfClip
    {
        public Color tint = Color.white;
        public string sequence;
    }

    public class SwfClipController : MonoBehaviour
    {
        public SwfClip clip = new SwfClip();

        public void Play(string sequence)
        {
            clip.sequence = sequence;
            Debug.Log("SwfClip plays " + sequence);
        }
    }
}
