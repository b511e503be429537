/*
 * Each LateUpdate takes a frame from the webcam or a fixed texture and runs face detection on it.
 * It crops the best face to 192x192 through the preprocess material, runs landmark detection on
 * that crop and publishes the landmarks in a reused FaceMeshEvent. A compute shader then draws the
 * landmarks onto a 512x512 output texture, which is shown in the RawImage when displayPoints is
 * set. Start must run first, since it builds the detectors, material and textures that Inference
 * uses; OnDestroy disposes them.
 */
using System.Linq;
using UnityEngine;
using Components.Framework;
using Components.Framework.ECS;
using Tools.Components.Extensions;
using UnityEngine.UI;
using MediaPipe.FaceLandmark;
using System;

public class FaceLandmarkEntity : Entity
{
    public FaceDetectResource m_FaceDetectResource;
    public FaceLandmarkResource m_FaceLandmarkResource;
    public ComputeShader _vis;
    public Shader preprocessShader;

    [Range(1, 3)] public int _dotsize = 1;

    public bool displayPoints = false;

    public RawImage m_rawimage;
    public bool m_useCamera;
    [SerializeField] private WebcamInput _webcam;
    
    public Texture2D m_image;

    private Material _mesh_preprocess;
    private Detection m_face;
    

    private FaceRegion _faceRegion = new FaceRegion();
    private RenderTexture _cropRT;

    private RenderTexture outputTexture;
    FaceMeshEvent m_meshData;
    private FaceDetector m_FaceDetector;
    private FaceLandmarkDetector m_FaceLandmarkDetector;
    private void Start()
    {
        m_FaceDetector = new FaceDetector(m_FaceDetectResource);
        m_FaceLandmarkDetector = new FaceLandmarkDetector(m_FaceLandmarkResource);
        _cropRT = new RenderTexture(192, 192, 0);
        _mesh_preprocess = new Material(preprocessShader);
        outputTexture = new RenderTexture(512, 512, 0, RenderTextureFormat.ARGB32);
        outputTexture.enableRandomWrite = true;
        outputTexture.Create();
        m_meshData = new FaceMeshEvent();
    }

    private void Inference(Texture input)
    {
        m_FaceDetector.ProcessImage(input,0.75f);
        var face = m_FaceDetector.GetDetects(1).FirstOrDefault();
        // A frame whose top detection scores below 0.5 returns early, so m_face, m_meshData and
        // the output texture keep the previous frame's data and no event is sent.
        if (face.score < 0.5f) //没检测到
        {
            return;
        }

        m_face = face;
        _faceRegion.TryUpdateWithDetection(face, true); //生成裁剪矩阵
        // The same crop matrix that places the detected face into the 192x192 crop is also given
        // to the visualiser kernel below.
        _mesh_preprocess.SetMatrix("_Xform", _faceRegion.CropMatrix);
        Graphics.Blit(input, _cropRT, _mesh_preprocess,0);
        m_FaceLandmarkDetector.ProcessImage(_cropRT);
        
        m_meshData.m_coords = m_FaceLandmarkDetector.GetLandmarks();
        
        
        // With displayPoints off, the input is not copied into outputTexture and the kernel is
        // still dispatched, but with a dot size of 0.
        var point = _dotsize;
        if (displayPoints)
        {
            Graphics.Blit(input, outputTexture);
        }
        else
        {
            point = 0;
        }

        var vis = _vis;
        var kernel = 0;
        vis.SetTexture(kernel, "_ImageTexture", outputTexture);
        vis.SetVector("_texturesize", new Vector2(512, 512));
        vis.SetInt("_dotsize", point);
        vis.SetBuffer(kernel, "_landmarks", m_FaceLandmarkDetector._postBuffer);
        vis.SetMatrix("_CropMatrix", _faceRegion.CropMatrix);
        // 468 landmarks at one group per 64 give CeilToInt(7.3125) = 8 groups.
        vis.Dispatch(kernel,  Mathf.CeilToInt(468 / 64.0f), 1, 1);
        if (displayPoints == true)
        {
            m_rawimage.texture = outputTexture;
        }
        
        this.SendEvent(m_meshData);
    }

    private void OnDestroy()
    {
        m_FaceDetector.Dispose();
        m_FaceLandmarkDetector.Dispose();
        if (outputTexture!=null)
        {
          outputTexture.Release();  
        }

        outputTexture = null;
        _cropRT.Release();
    }

    private void LateUpdate()
    {
        Texture texture = null;
        if (m_useCamera)
        {
            texture = _webcam.Texture;
        }
        else
        {
            texture = m_image;
        }
        Inference(texture);
        
        
    }
}
