/*
 * Turns a texture into an embedding. The preprocess compute shader writes the image into a float
 * buffer, which becomes a 1×H×H×3 tensor run through a Barracuda worker, and the "norm_layer"
 * output is returned. The constructor loads the model, reads the input width and height from its
 * input shape and sizes the buffer; Dispose frees the buffer and the worker.
 */
using System;
using Components;
using Components.Framework;
using Tools.Components.Extensions;
using UnityEngine;


public class FaceRecognize:IUtility, IBelongToArchitecture, IDisposable
{
    private ComputeBuffer _preBuffer;
    private ComputeBuffer _detect_out1;

    public Unity.Barracuda.IWorker m_worker { get; set; }
    public int m_wsize { get; set; }
    public int m_hsize { get; set; }

    public FaceRecognize( FaceResource resource)
    {
        _resource = resource;
        var m_model = Unity.Barracuda.ModelLoader.Load(resource.model);
        m_wsize = m_model.inputs[0].shape[6];
        m_hsize = m_model.inputs[0].shape[5];
        m_worker = Unity.Barracuda.ModelExtensions.CreateWorker(m_model, Unity.Barracuda.WorkerFactory.Device.Auto);
        _preBuffer = new ComputeBuffer(m_wsize * m_hsize * 3, sizeof(float));
    }

    private float[] Inference(Texture input,int vflip = 0)
    {
        var pre = _resource.preProcessCS;
        pre.SetInt("_ImageSize", m_hsize);
        pre.SetTexture(0, "_Texture", input);
        pre.SetBuffer(0, "_Tensor", _preBuffer);
        // m_hsize / 8 is integer division done before CeilToInt, and height is used for both axes;
        // for example H = 112 gives 14 groups per side.
        pre.Dispatch(0,Mathf.CeilToInt(m_hsize / 8),Mathf.CeilToInt(m_hsize / 8),1);
        using (var inputTensor = new Unity.Barracuda.Tensor(1, m_hsize,m_hsize,3,_preBuffer))
        {
            m_worker.Execute(inputTensor);
        }
        var result = m_worker.GetOutput("norm_layer");
        return result;
    }
    public void Dispose()
    {
        _preBuffer?.Dispose();
        _preBuffer = null;
        m_worker?.Dispose();
        m_worker = null;
    }
    private FaceResource _resource;
    public float[] ProcessImage(Texture texture, int vflip = 0)
    {
        if (null == texture)
        {
            return null;
        }
        return Inference(texture,vflip);
    }
}
