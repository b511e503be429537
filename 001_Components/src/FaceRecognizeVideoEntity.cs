/*
 * Listens for UpdateTextureEvent messages tagged with its own m_ClassId and detects every face in
 * the texture. It crops each face to 112x112 through the preprocess material, computes an
 * embedding per crop and sends the list, together with the source event, in one reused
 * FaceRecognitionEvent. OnEnable subscribes and OnDisable unsubscribes, also clearing
 * m_findFaceEmbeding. Start creates the recognizer, detector and crop texture that the handler
 * needs, and OnDestroy disposes them.
 */
using System.Collections.Generic;
using UnityEngine;
using Components.Framework;
using Components.Framework.ECS;
using Tools.Components.Framework;
using Tools.Components.Extensions;

public class FaceRecognizeVideoEntity:Entity
{
    public Texture2D m_findFace;
    public FaceResource m_SFaceResourceResource;
    public FaceDetectResource m_FaceDetectResource;
    public Shader preprocessShader;
    public float m_threshold = 0.1f;
    
    
    private FaceRecognize m_SFaceRecognize;
    private IUnRegister m_updateTextureEventUnregister;
    private FaceDetector m_FaceDetector;
    FaceRegion _faceRegion = new FaceRegion();
    
    Material _mat_preprocess;
    RenderTexture _cropRT;

    private float[] m_findFaceEmbeding;

    FaceRecognitionEvent m_FaceRecognitionEvent;
    
    void Start()
    {
        m_SFaceRecognize = new FaceRecognize( m_SFaceResourceResource);
        m_FaceDetector = new FaceDetector( m_FaceDetectResource);
        _mat_preprocess = new Material(preprocessShader);
        _cropRT = new RenderTexture(112, 112, 0);
        m_FaceRecognitionEvent = new FaceRecognitionEvent();
        m_FaceRecognitionEvent.m_id = m_ClassId;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        m_updateTextureEventUnregister = this.RegisterEvent<UpdateTextureEvent>(OnUpdateTextureEvent);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        m_findFaceEmbeding = null;
        m_updateTextureEventUnregister.UnRegister();
    }

    
    

    private void OnUpdateTextureEvent(UpdateTextureEvent data)
    {
        // Each instance handles only the textures tagged with its own id.
        if (data.m_id!=m_ClassId)
        {
            return;
        }
      
        var texture = data.m_texture;
        // ProcessImage returns null for a null texture, so the event can carry null data.
        m_FaceRecognitionEvent.m_data=ProcessImage(texture);
        m_FaceRecognitionEvent.m_textureData = data;
        this.SendEvent(m_FaceRecognitionEvent);

    }
    
    public List<FaceRecognition> ProcessImage(Texture input)
    {
        if (null == input)
        {
            return null;
        }

        m_FaceDetector.ProcessImage(input, 0.75f);
        
        // Each face returned for a count of -1 gets one entry, so an image with no faces yields an
        // empty list.
        var faces = m_FaceDetector.GetDetects(-1);
      
        var result = new List<FaceRecognition>();
        foreach (var face in faces)
        {
            _faceRegion.TryUpdateWithDetection(face, false);
            _mat_preprocess.SetMatrix("_Xform", _faceRegion.CropMatrix);
            // The single crop texture is reused per face; the recognizer reads it before the next
            // face overwrites it.
            Graphics.Blit(input, _cropRT, _mat_preprocess, 0);
            
            var rdata = m_SFaceRecognize.ProcessImage(_cropRT);
            result.Add(new FaceRecognition(face, rdata));
        }
        return result;
    }

    

    void OnDestroy()
    {
        m_SFaceRecognize.Dispose();
        m_FaceDetector.Dispose();
        _cropRT.Release();
    }
}
