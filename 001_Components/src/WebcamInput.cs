/*
 * Feeds webcam frames into the app, or uses a fixed image when _dummyImage is set. In that case
 * Start and Update do nothing, and Texture returns the image. Start opens the chosen camera at the
 * requested resolution and creates the render buffer. Each Update that brings a new camera frame
 * takes one of two paths. In pixel mode it copies raw pixels into a pinned Color32 array.
 * Otherwise it blits the frame into _buffer with an aspect-correcting scale and offset, shows it
 * on m_view, and sends the same reused UpdateTextureEvent.
 */
using System;
using System.Runtime.InteropServices;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;
using Components.Utils;
using Components.Framework.ECS;
using Tools.Components.Framework;
using Components.Extensions;
using Components.Framework;

public sealed class WebcamInput : Entity
{
    [SerializeField] string _deviceName = "";
    /// <summary>
    /// Requested size only; the camera may deliver another, so InitPixel and Init read the
    /// texture's actual width and height.
    /// </summary>
    public Vector2Int _resolution =  new Vector2Int(1920, 1080);
    [SerializeField] Texture2D _dummyImage = default;
    [SerializeField] bool _IsPixel;
    public RawImage m_view;
    public  WebCamTexture _WebCamTexture { private set;get; }
    public  Texture2D _Texture2DBuffer { private set;get; }

    RenderTexture _buffer;
    Color32[] _cameraPixels;

    Vector2 scale = Vector2.zero; Vector2 offset = Vector2.zero;
    GCHandle pixelHandle;
    IntPtr pixelPtr;

    private UpdateTextureEvent m_updateTextureEvent;

    public Texture Texture => _dummyImage != null ? _dummyImage : (Texture)_buffer;

    public Color32[] Pixels => _cameraPixels;
    public IntPtr PixelsPtr => pixelPtr;

    void Start()
    {
        if (_dummyImage != null)
            return;
        if (string.IsNullOrEmpty(_deviceName))
            if (WebCamTexture.devices.Length > 0)
                _deviceName = WebCamTexture.devices[WebCamTexture.devices.Length-1].name;

        _WebCamTexture = new WebCamTexture(_deviceName, _resolution.x, _resolution.y);
        _cameraPixels = null;
        _buffer = new RenderTexture(_resolution.x, _resolution.y, 0);
        _WebCamTexture.Play();
        m_updateTextureEvent = new UpdateTextureEvent();
        m_updateTextureEvent.m_id = m_ClassId;
    }

    void OnDestroy()
    {
        if (_WebCamTexture != null) Destroy(_WebCamTexture);
        if (_buffer != null) Destroy(_buffer);
        if (_Texture2DBuffer != null) Destroy(_Texture2DBuffer);
        if (pixelHandle.IsAllocated) pixelHandle.Free();
    }

    void InitPixel()
    {
        _cameraPixels = new Color32[_WebCamTexture.width * _WebCamTexture.height];
        _Texture2DBuffer = new Texture2D(_WebCamTexture.width, _WebCamTexture.height, TextureFormat.RGBA32, false);
        // Pinned so PixelsPtr stays valid for native readers; OnDestroy frees the handle.
        pixelHandle = GCHandle.Alloc(_cameraPixels, GCHandleType.Pinned);
        pixelPtr = pixelHandle.AddrOfPinnedObject();
    }

    void Update()
    {
        if (_dummyImage != null)
            return;

        if (!_WebCamTexture.didUpdateThisFrame)
            return;
        if(_IsPixel)
        {
            // The first new frame only allocates, sized from the running camera's real width and
            // height, and pixels are read from the next frame on. Pixel mode sends no event.
            if (_cameraPixels == null) {
                InitPixel();
                return;
            }
            _WebCamTexture.GetPixels32(_cameraPixels);
            return;
        }
        Init();
        Graphics.Blit(_WebCamTexture, _buffer, scale, offset);
        m_updateTextureEvent.m_texture = _buffer;
        if (null != m_view)
        {
            m_view.texture = _buffer;
        }
        this.SendEvent(m_updateTextureEvent);
    }

    public void Init()
    { 
        // Zero means not yet computed, so the values are fixed from the first frame. Example: a
        // 640x480 camera into 1920x1080 gives aspect2 of about 1.333 and offset.x of about -0.167,
        // so u runs from -0.167 to 1.167.
        if (scale == Vector2.zero)
        {
            // Adjust the camera input to show it without distortion.
            float aspect1 = (float)_WebCamTexture.width / _WebCamTexture.height;
            float aspect2 = (float)_resolution.x / _resolution.y / aspect1;
            var vflip = _WebCamTexture.videoVerticallyMirrored;
            // A vertically mirrored feed gets a y scale of -1 and a y offset of 1, which maps v to
            // 1 - v.
            scale = new Vector2(aspect2, vflip ? -1 : 1);
            offset = new Vector2((1 - aspect2) / 2, vflip ? 1 : 0);
        }
    }

    /// <summary>
    /// Does nothing until InitPixel has run in pixel mode; after that it uploads the most recently
    /// copied pixels.
    /// </summary>
    public void UpdateBuffer()
    {
        if (null == _Texture2DBuffer)  return;
        _Texture2DBuffer.SetPixels32(_cameraPixels);
        _Texture2DBuffer.Apply();
    }
}
