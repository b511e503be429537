/*
 * Each LateUpdate turns the webcam frame or fixed image into a float tensor with a preprocess
 * compute shader. It then runs a Barracuda model whose inputs also include constant index tensors
 * of 0–47 and 0–63. A postprocess kernel turns the model's landmarks and maxvals outputs into 136
 * 2D coordinates, which are read back to the CPU and sent in a reused FastPoseData event. When
 * displayPoints is set, the kernel also draws the points on a 512x512 texture shown in the
 * RawImage. Start builds all buffers and tensors once and OnDestroy releases them.
 */
using Components;
using Components.Framework;
using Components.Framework.ECS;
using System.Collections.Generic;
using Tools.Components.Extensions;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System;


public class FastposeDetect : Entity
{

    Dictionary<string, Unity.Barracuda.Tensor> inputs = new Dictionary<string, Unity.Barracuda.Tensor>();


	[Range(1, 3)] public int _dotsize = 1;

	public bool displayPoints = false;

	public RawImage m_rawimage;
	public bool m_useCamera;
	[SerializeField] private WebcamInput _webcam;
	
	public Texture2D m_image;

	public ComputeShader preprocess;
	public ComputeShader postprocess1;
	public Unity.Barracuda.NNModel m_model;
	private int _wsize;
	private int _hsize;
	private ComputeBuffer _preBuffer;
	private ComputeBuffer _precoordsBuffer;
	private ComputeBuffer _coordsBuffer;
	
	private Vector2[] _coords;
	private Unity.Barracuda.IWorker _worker;
	private RenderTexture outputTexture;
	private FastPoseData m_FastPoseData;


	Unity.Barracuda.Tensor xrange;
	Unity.Barracuda.Tensor yrange;
	Unity.Barracuda.Tensor inputBuff;

	private void Start()
	{
		var m_RunTimeModel = Unity.Barracuda.ModelLoader.Load(m_model);
		_wsize = m_RunTimeModel.inputs[0].shape[6];
		_hsize = m_RunTimeModel.inputs[0].shape[5];
		outputTexture = new RenderTexture(512, 512, 0, RenderTextureFormat.ARGB32);
		outputTexture.enableRandomWrite = true;
		outputTexture.Create();
		
		// The dot size is fixed at 0 only here, so turning displayPoints on later does not restore
		// it.
		if (!displayPoints)
		{
			_dotsize = 0;
		}
		
		_preBuffer = new ComputeBuffer(_wsize * _hsize * 3, sizeof(float));
		
		_worker = Unity.Barracuda.ModelExtensions.CreateWorker(m_RunTimeModel, Unity.Barracuda.WorkerFactory.Device.Auto);
		// 272 four-byte values hold the 136 coordinate pairs read back into _coords.
		_coordsBuffer = new ComputeBuffer(272, 4);
		
		_precoordsBuffer = new ComputeBuffer(272, 4);


		float[] _xrange = Enumerable.Range(0, 48).ToArray().Select(z => (float)z).ToArray();
		xrange = new Unity.Barracuda.Tensor(1, 1, 48, 1, _xrange);
		
		float[] _yrange = Enumerable.Range(0, 64).ToArray().Select(z => (float)z).ToArray();
		yrange = new Unity.Barracuda.Tensor(1, 1, 64, 1, _yrange);

		inputBuff =
			new Unity.Barracuda.Tensor(1, _hsize, _wsize, 3, _preBuffer);
		// Execute matches these dictionary keys, xrange, yrange and input, against the model's
		// input names.
		inputs["xrange"] = xrange;
		inputs["yrange"] = yrange;
		inputs["input"] = inputBuff;
		_coords = new Vector2[136];
		m_FastPoseData=new FastPoseData();
}

	private void OnDestroy()
	{
		_preBuffer?.Dispose();
		_preBuffer = null;

		_precoordsBuffer?.Dispose();
		_precoordsBuffer = null;

		_coordsBuffer?.Dispose();
		_coordsBuffer = null;

		_worker?.Dispose();
		_worker = null;

		outputTexture?.Release();
		outputTexture = null;

		xrange?.Dispose();
		xrange = null;
		
		yrange?.Dispose();
		yrange = null;
		
		inputBuff?.Dispose();
		inputBuff = null;

		_coords = null;
		
		inputs.Clear();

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
		if (displayPoints)
		{
			Graphics.Blit(texture, outputTexture);
		}

		preprocess.SetInts("_OutSize", new[] { _wsize, _hsize });
		preprocess.SetTexture(0, "_Texture", texture);
		preprocess.SetBuffer(0, "_Tensor", _preBuffer);
		// The float cast makes the division real, so for example a width of 250 gives
		// CeilToInt(31.25) = 32 groups.
		preprocess.Dispatch(0, Mathf.CeilToInt((float)_wsize / 8), Mathf.CeilToInt((float)_hsize / 8), 1);
		
		

		_worker.Execute(inputs);

		var kernel = postprocess1.FindKernel("Postprocess");
		// postprocess	
		postprocess1.SetBuffer(kernel, "_Landmarks", _worker.GetOutputComputeBuff("landmarks", null));
		postprocess1.SetBuffer(kernel, "_Scores", _worker.GetOutputComputeBuff("maxvals", null));
		postprocess1.SetBuffer(kernel, "_precoords", _precoordsBuffer);
		postprocess1.SetBuffer(kernel, "_coords", _coordsBuffer);
		postprocess1.SetTexture(kernel, "_ImageTexture", outputTexture);
		postprocess1.SetVector("_imagecenter", new Vector2(256, 256));
		postprocess1.SetVector("_imagesize", new Vector2(512, 682.6667f));
		postprocess1.SetVector("_texturesize", new Vector2(512, 512));
		postprocess1.SetInt("_dotsize", _dotsize);
		// 272 values at one group per 64 give CeilToInt(4.25) = 5 groups.
		postprocess1.Dispatch(kernel, Mathf.CeilToInt(272 / 64.0f), 1, 1);
		
		// postprocess
		_coords =_coordsBuffer.GetArrayData<Vector2>(136,_coords);
		m_FastPoseData.m_coords = _coords;
		this.SendEvent(m_FastPoseData);
		
		if (displayPoints)
		{
			m_rawimage.texture = outputTexture;
		}
	}
	
}
