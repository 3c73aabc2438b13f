using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opponent roulette: swaps an Image's sprite through a set of pictures at short intervals until
/// stopped or hidden. With no pictures set it uses bot avatars.
/// </summary>
public class ImageFlicker : MonoBehaviour
{
    private const int DefaultPictureCount = 8;

    [SerializeField]
    private Image _image;
    [SerializeField]
    private List<Sprite> _sprites = new List<Sprite>();
    [SerializeField]
    private float _interval = 0.1f;

    private int _index;
    private IEnumerator _flickerCoroutine;

    private Image Image
    {
        get { return _image != null ? _image : (_image = GetComponent<Image>()); }
    }

    /// <summary>
    /// Stops any flicker and shows the first picture.
    /// </summary>
    public void Init()
    {
        Stop();
        FillDefaultSprites();
        _index = 0;
        ShowCurrent();
    }

    /// <summary>
    /// Starts cycling the pictures; it runs until Init is called or the object is hidden.
    /// </summary>
    public void Play()
    {
        Stop();
        FillDefaultSprites();
        // Coroutines can't run on a hidden object, and a hidden roulette needs none.
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        _flickerCoroutine = Flicker();
        StartCoroutine(_flickerCoroutine);
    }

    private IEnumerator Flicker()
    {
        while (true)
        {
            yield return new WaitForSeconds(_interval);
            _index = (_index + 1) % _sprites.Count;
            ShowCurrent();
        }
    }

    private void Stop()
    {
        if (_flickerCoroutine != null)
        {
            StopCoroutine(_flickerCoroutine);
            _flickerCoroutine = null;
        }
    }

    private void ShowCurrent()
    {
        if (Image != null)
        {
            Image.sprite = _sprites[_index];
        }
    }

    private void FillDefaultSprites()
    {
        if (_sprites.Count > 0)
        {
            return;
        }

        string botName;
        for (int i = 0; i < DefaultPictureCount; i++)
        {
            _sprites.Add(ResourcesManager.LoadBotAvatarAndName(out botName));
        }
    }
}
