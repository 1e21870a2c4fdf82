/*
 * Turns the bytes of a finished web request into a sprite or an audio clip when asked.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A picture or a sound downloaded from the content server.
/// </summary>
public class DownloadedResource
{
    UnityWebRequest m_request;

    public DownloadedResource(UnityWebRequest request)
    {
        m_request = request;
    }

    public Sprite GetSprite()
    {
        // LoadImage resizes the 2x2 texture to the picture's own size, so the sprite covers the
        // whole image with its pivot at the centre; each call makes a new texture and sprite.
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(m_request.downloadHandler.data);
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
    }

    public AudioClip GetAudioClip()
    {
        return DownloadHandlerAudioClip.GetContent(m_request);
    }
}
