/*
 * Drives a face rig from two event streams: weight values for named blend shapes, and tracked 2D
 * face points. Start builds the callback table, then scans every mesh in m_meshs. For each mesh it
 * maps the last dot-separated segment of each blend shape name to that shape's index, and it
 * creates one shared BindableProperty per known shape name, wired to its Update method. A
 * BlendShapeEvent sets those properties, and each Update method passes its value through
 * SetBlendShapeWeight to the fixed list of meshes that carry that shape. A FastPoseData event goes
 * to HeadControl, which turns landmark points into Euler angles and, past a threshold, stores them
 * in HeadAngleProperty, whose registered SetHeadAngle tweens the head bone.
 */
using Components.Extensions;
using Components.Framework;
using DG.Tweening;
using System;
using System.Collections.Generic;
using Components.Logger;
using UnityEngine;
using Components.Framework.ECS;
using Components.Serializable;

/// <summary>
/// Everything depends on Start having run. Before it, m_callbacks is null, the index tables are
/// empty and neither event is subscribed, so SetBlendShapeWeight has no index entries to find.
/// </summary>
public class BlendShapeControl : Entity
{
    /// <summary>
    /// Minimum rotation in degrees, measured by Quaternion.Angle, between the stored head angle and
    /// a newly computed one before HeadAngleProperty is replaced. With the default 1, a change of
    /// 0.5 degrees is ignored and a change of 3 degrees is passed on.
    /// </summary>
    public float threshold = 1;
    /// <summary>
    /// Read on every pose frame for the starting Euler angles, so any axis the landmarks cannot
    /// supply keeps the bone's current value. SetHeadAngle's tween also rotates it.
    /// </summary>
    public Transform m_headBone;

    /// <summary>
    /// The outer key is an m_meshs key, the inner key is the last dot-separated segment of a blend
    /// shape name, and the value is that shape's index on the mesh's shared mesh. If two shapes on
    /// one mesh end in the same segment, the later index wins.
    /// </summary>
    public Dictionary<string, Dictionary<string, int>> m_blendShapeIndexs = new Dictionary<string, Dictionary<string, int>>();
    /// <summary>
    /// Keyed by shape segment alone, not by mesh, so a shape present on several meshes gets one
    /// property and one registered callback. That callback then fans the value out to its own mesh
    /// list.
    /// </summary>
    public Dictionary<string, BindableProperty<float>> m_currentValues = new Dictionary<string, BindableProperty<float>>();
    /// <summary>
    /// Iterated once in Start to build the index tables and queried with GetData on each weight
    /// update. Its keys must match the mesh names written into the Update methods.
    /// </summary>
    public SerializableDictionary<string, SkinnedMeshRenderer> m_meshs;
    /// <summary>
    /// Filled by InitCalls. A shape name without an entry here still gets an index but no property,
    /// so BlendShapeEvent values for it are dropped.
    /// </summary>
    public Dictionary<string, Action<float>> m_callbacks;
    /// <summary>
    /// Holds the last head angle accepted by HeadControl and serves as the reference for the
    /// threshold test. It therefore tracks accepted targets, not the bone's animated rotation.
    /// </summary>
    public BindableProperty<Vector3> HeadAngleProperty = new BindableProperty<Vector3>(Vector3.zero);

    void Start()
    {
        // Must come first, because the loop below reads m_callbacks, which is null until this
        // call.
        InitCalls();
        foreach(var a in m_meshs)
        {
            var skin = a.Value;
            if(!m_blendShapeIndexs.ContainsKey(a.Key))
            {
                m_blendShapeIndexs[a.Key] = new Dictionary<string, int>();
            }

            for(int i=0; i<skin.sharedMesh.blendShapeCount; i++)
            {
                var n = skin.sharedMesh.GetBlendShapeName(i);
                // Only the text after the last dot is kept, so shapes named "prefix.jawOpen" and
                // "jawOpen" both map to "jawOpen". A name without a dot is kept whole.
                var arr = n.Split('.');
                if (arr!=null && arr.Length!=0)
                {
                    n= arr[arr.Length-1];
                    // The index is recorded before the callback check, so shapes without a
                    // callback still appear in the index table.
                    m_blendShapeIndexs[a.Key][n] = i;

                    // Unknown names are logged and skipped rather than stopping the scan, so the
                    // remaining shapes on this mesh and on later meshes are still processed.
                    if (!m_callbacks.ContainsKey(n))
                    {
                        Log.E(n + " " + "callback not found ");
                        continue;
                    }

                    // Created only for the first mesh that carries this name; later meshes reuse
                    // it. This keeps one registration per shape, so the callback runs once per
                    // value rather than once per mesh.
                    if(!m_currentValues.ContainsKey(n))
                    {
                        m_currentValues[n] = new BindableProperty<float>(0);
                        m_currentValues[n].Register(m_callbacks[n]);
                    }
                }
            }
        }

        // Every accepted change of HeadAngleProperty reaches SetHeadAngle through this
        // registration, which is the link from HeadControl to the bone.
        HeadAngleProperty.Register(new Action<Vector3>(SetHeadAngle));

        // Applies each value in the event whose key has a property; keys with no matching shape or
        // no callback are ignored silently. Values are passed on unchanged, with no scaling or
        // clamping here.
        this.RegisterEvent<BlendShapeEvent>(e=> {
            foreach(var a in e.m_values)
            {
                if (m_currentValues.ContainsKey(a.Key))
                {
                    m_currentValues[a.Key].Value = a.Value;
                }
            }
        });

        this.RegisterEvent<FastPoseData>(PoseDataProccess);
    }


    /// <summary>
    /// Builds a fresh table on each call, mapping each supported shape segment to the method that
    /// writes it. Adding a shape means adding an Update method and an entry here, and the key must
    /// equal the segment produced in Start.
    /// </summary>
    private void InitCalls()
    {
        m_callbacks = new Dictionary<string, Action<float>>()
        {
            { "browDownLeft", UpdateBrowDownLeft },
            { "browDownRight", UpdateBrowDownRight },
            { "browInnerUp", UpdateBrowInnerUp },
            { "browOuterUpLeft", UpdateBrowOuterUpLeft },
            { "browOuterUpRight", UpdateBrowOuterUpRight },
            { "cheekPuff", UpdateCheekPuff },
            { "cheekSquintLeft", UpdateCheekSquintLeft },
            { "cheekSquintRight", UpdateCheekSquintRight },
            { "eyeBlinkLeft", UpdateEyeBlinkLeft },
            { "eyeBlinkRight", UpdateEyeBlinkRight },
            { "eyeLookDownLeft", UpdateEyeLookDownLeft },
            { "eyeLookDownRight", UpdateEyeLookDownRight },
            { "eyeLookInLeft", UpdateEyeLookInLeft },
            { "eyeLookInRight", UpdateEyeLookInRight },
            { "eyeLookOutLeft", UpdateEyeLookOutLeft },
            { "eyeLookOutRight", UpdateEyeLookOutRight },
            { "eyeLookUpLeft", UpdateEyeLookUpLeft },
            { "eyeLookUpRight", UpdateEyeLookUpRight },
            { "eyeSquintLeft", UpdateEyeSquintLeft },
            { "eyeSquintRight", UpdateEyeSquintRight },
            { "eyeWideLeft", UpdateEyeWideLeft },
            { "eyeWideRight", UpdateEyeWideRight },
            { "jawForward", UpdateJawForward },
            { "jawLeft", UpdateJawLeft },
            { "jawOpen", UpdateJawOpen },
            { "jawRight", UpdateJawRight },
            { "mouthClose", UpdateMouthClose },
            { "mouthDimpleLeft", UpdateMouthDimpleLeft },
            { "mouthDimpleRight", UpdateMouthDimpleRight },
            { "mouthFrownLeft", UpdateMouthFrownLeft },
            { "mouthFrownRight", UpdateMouthFrownRight },
            { "mouthFunnel", UpdateMouthFunnel },
            { "mouthLeft", UpdateMouthLeft },
            { "mouthLowerDownLeft", UpdateMouthLowerDownLeft },
            { "mouthLowerDownRight", UpdateMouthLowerDownRight },
            { "mouthPressLeft", UpdateMouthPressLeft },
            { "mouthPressRight", UpdateMouthPressRight },
            { "mouthPucker", UpdateMouthPucker },
            { "mouthRight", UpdateMouthRight },
            { "mouthRollLower", UpdateMouthRollLower },
            { "mouthRollUpper", UpdateMouthRollUpper },
            { "mouthShrugLower", UpdateMouthShrugLower },
            { "mouthShrugUpper", UpdateMouthShrugUpper },
            { "mouthSmileLeft", UpdateMouthSmileLeft },
            { "mouthSmileRight", UpdateMouthSmileRight },
            { "mouthStretchLeft", UpdateMouthStretchLeft },
            { "mouthStretchRight", UpdateMouthStretchRight },
            { "mouthUpperUpLeft", UpdateMouthUpperUpLeft },
            { "mouthUpperUpRight", UpdateMouthUpperUpRight },
            { "noseSneerLeft", UpdateNoseSneerLeft },
            { "noseSneerRight", UpdateNoseSneerRight },
            { "eyeBlinkLookDownLeft", UpdateEyeBlinkLookDownLeft },
            { "eyeBlinkLookDownRight", UpdateEyeBlinkLookDownRight },
            { "eyeBlinkLookUpLeft", UpdateEyeBlinkLookUpLeft },
            { "eyeBlinkLookUpRight", UpdateEyeBlinkLookUpRight },
            { "eyeBlinkLookOutLeft", UpdateEyeBlinkLookOutLeft },
            { "eyeBlinkLookInRight", UpdateEyeBlinkLookInRight },
            { "eyeBlinkLookInLeft", UpdateEyeBlinkLookInLeft },
            { "eyeBlinkLookOutRight", UpdateEyeBlinkLookOutRight },
            { "eyeBlinkSquintLeft", UpdateEyeBlinkSquintLeft },
            { "eyeBlinkSquintRight", UpdateEyeBlinkSquintRight },
            { "eyeBlinkCheekSquintLeft", UpdateEyeBlinkCheekSquintLeft },
            { "eyeBlinkCheekSquintRight", UpdateEyeBlinkCheekSquintRight }
        };
    }

    /// <summary>
    /// Writes one weight to one shape on several meshes. A missing renderer is logged and skipped,
    /// so the other meshes still update. A renderer that does exist must have the key in its index
    /// table, because the dictionary lookup there has no fallback and throws KeyNotFoundException.
    /// </summary>
    void SetBlendShapeWeight(string key, float value, string[] skinNames)
    {
        for (var i = 0; i < skinNames.Length; i++)
        {
            var a = m_meshs.GetData(skinNames[i]);
            if (null != a)
            {
                a.SetBlendShapeWeight(m_blendShapeIndexs[skinNames[i]][key], value);
            }
            else
            {
                Log.E(skinNames[i] + " not found " + key);
            }
        }
    }

    /// <summary>
    /// Receives the FastPoseData events registered in Start and forwards each frame to HeadControl.
    /// </summary>
    void PoseDataProccess(FastPoseData data)
    {
        HeadControl(data);
    }

    /// <summary>
    /// Builds a target Euler angle from the landmark array, treating any point with a negative x or
    /// y as not detected. Axes start from the bone's current local angles and are overwritten only
    /// when the needed points are present: y comes from the roll of points 26 and 42, and x and z
    /// come from the yaw and pitch of point 0 relative to the face box.
    /// </summary>
    void HeadControl(FastPoseData data)
    {
        // -1 marks a measurement as missing. A real distance is never negative, so it cannot
        // collide with a measured value, even a zero one.
        float face_width = -1, face_height = -1;
        var points = data.m_coords;
        Vector3 head_angle = m_headBone.localEulerAngles;
        // Points 26 and 42 supply both the roll and the face width. If either is undetected, the y
        // axis keeps the bone's value and the face box cannot be formed.
        if (points[26].x >= 0 && points[26].y >= 0 && points[42].x >= 0 && points[42].y >= 0)
        {
            head_angle.y = FastPose.getRoll(points[26], points[42]);
            face_width = (points[26] - points[42]).magnitude;
        }
        // Points 17 and 34 supply the face height, and their x values also set the x of the box
        // centre below.
        if (points[17].x >= 0 && points[17].y >= 0 && points[34].x >= 0 && points[34].y >= 0)
        {
            face_height = (points[17] - points[34]).magnitude;
        }
        // Yaw and pitch need the face box, so they are computed only when both width and height
        // were measured in this frame. Otherwise x and z keep the bone's current values.
        if (face_width != -1 && face_height != -1)
        {
            faceSize = new Vector2(face_width, face_height);
            // The centre combines two pairs: x is the midpoint of points 17 and 34, and y is the
            // midpoint of 26 and 42. For example, 17 and 34 at x 100 and 140, with 26 and 42 at y
            // 200 and 220, give a centre of (120, 210).
            faceCenter = new Vector2((points[17].x + points[34].x) / 2, (points[26].y + points[42].y) / 2);
            if (points[0].x >= 0 && points[0].y >= 0)
            {
                // Point 0 is measured against that centre and scaled by the box size. getYaw's
                // result goes to the x axis and getPitch's to z, which is the axis mapping the
                // bone receives.
                float yaw = FastPose.getYaw(points[0].x, faceCenter.x, faceSize.x);
                float pitch = FastPose.getPitch(points[0].y, faceCenter.y, faceSize.y);
                head_angle.x = yaw;
                head_angle.z = pitch;
            }
        }

        // Compares rotations rather than per-axis numbers, so Euler wrap-around counts correctly:
        // 359 versus 1 degree on one axis is a 2 degree change. Changes at or below threshold
        // never set the property, so they never restart the tween.
        if (Quaternion.Angle(Quaternion.Euler(HeadAngleProperty.Value), Quaternion.Euler(head_angle)) > threshold)
            HeadAngleProperty.Value = head_angle;
    }

    void MouseControl(FastPoseData data)
    {
        var points = data.m_coords;
        if (points[88].x >= 0 && points[88].y >= 0 && points[92].x >= 0 && points[92].y >= 0 && points[86].x >= 0 && points[86].y >= 0 && points[90].x >= 0 && points[90].y >= 0)
        {
            float m1 = (points[92] - points[88]).magnitude;
            float m2 = (points[90] - points[86]).magnitude;
            float open_factor = m1 / m2;
        }
    }
    /// <summary>
    /// The face box from the latest frame in which width and height were both measured. HeadControl
    /// overwrites it before reading it in the same frame.
    /// </summary>
    private Vector2 faceSize;
    private Vector2 faceCenter;

    /// <summary>
    /// Tweens the head bone to the given local Euler angles at a fixed angular speed.
    /// </summary>
    public void SetHeadAngle(Vector3 angle)
    {
        // Angular distance in degrees from the bone's current local rotation, which may be partway
        // through a previous tween.
        var dis= Quaternion.Angle(m_headBone.localRotation, Quaternion.Euler(angle));

       // A new angle stops the bone's running tween, so the latest target wins.
       m_headBone.DOKill();
       // The duration is distance divided by 60, which gives a constant 60 degrees per second with
       // linear easing. A 30 degree turn takes 0.5 s, a 3 degree turn takes 0.05 s, and a zero
       // distance gives a zero-length tween.
       m_headBone.DOLocalRotate(angle, dis/60).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Each Update method pairs one shape key with the meshes that carry it. The key must equal the
    /// name segment found in Start on each listed mesh, and each listed name must be an m_meshs
    /// key, or SetBlendShapeWeight logs or throws. The brow-down shapes move the upper lashes along
    /// with the brows and head.
    /// </summary>
    public void UpdateBrowDownLeft(float value)
    {
        var key = "browDownLeft";
        var skinNames = new string[]
        {
            "eyebrows_mesh",
            "eyeLashesUpper_mesh",
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateBrowDownRight(float value)
    {
        var key = "browDownRight";
        var skinNames = new string[]
        {
            "eyebrows_mesh",
            "eyeLashesUpper_mesh",
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    /// <summary>
    /// The inner and outer brow raises write only to the brows and head, not to either lash mesh.
    /// </summary>
    public void UpdateBrowInnerUp(float value)
    {
        var key = "browInnerUp";
        var skinNames = new string[]
        {
            "eyebrows_mesh",
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateBrowOuterUpLeft(float value)
    {
        var key = "browOuterUpLeft";
        var skinNames = new string[]
        {
            "eyebrows_mesh",
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateBrowOuterUpRight(float value)
    {
        var key = "browOuterUpRight";
        var skinNames = new string[]
        {
            "eyebrows_mesh",
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    /// <summary>
    /// Cheek puff, and every jaw, mouth and nose shape below, write to head_mesh alone.
    /// </summary>
    public void UpdateCheekPuff(float value)
    {
        var key = "cheekPuff";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateCheekSquintLeft(float value)
    {
        var key = "cheekSquintLeft";
        // The lower and upper lash mesh names differ in capitalisation. Lookups into
        // m_blendShapeIndexs use the default case-sensitive string comparer, so each name must
        // match its m_meshs key exactly.
        var skinNames = new string[]
        {
            "eyebrows_mesh",
            "eyelashesLower_mesh",
            "eyeLashesUpper_mesh",
            "eyeshadow_mesh",
            "head_mesh",
            "wetLayer_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    /// <summary>
    /// Cheek squint is written to all six meshes named in this class, the widest list of any shape,
    /// shared only with the look-down shapes.
    /// </summary>
    public void UpdateCheekSquintRight(float value)
    {
        var key = "cheekSquintRight";
        var skinNames = new string[]
        {
            "eyebrows_mesh",
            "eyelashesLower_mesh",
            "eyeLashesUpper_mesh",
            "eyeshadow_mesh",
            "head_mesh",
            "wetLayer_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    /// <summary>
    /// Blink covers the brows and both lash meshes but not wetLayer_mesh, unlike the squint and
    /// look shapes that follow.
    /// </summary>
    public void UpdateEyeBlinkLeft(float value)
    {
        var key = "eyeBlinkLeft";
        var skinNames = new string[]
        {
            "eyebrows_mesh",
            "eyelashesLower_mesh",
            "eyeLashesUpper_mesh",
            "eyeshadow_mesh",
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeBlinkRight(float value)
    {
        var key = "eyeBlinkRight";
        var skinNames = new string[]
        {
            "eyebrows_mesh",
            "eyelashesLower_mesh",
            "eyeLashesUpper_mesh",
            "eyeshadow_mesh",
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    /// <summary>
    /// Looking down also writes to the brows, so this list has all six meshes. The other look
    /// directions below leave eyebrows_mesh out.
    /// </summary>
    public void UpdateEyeLookDownLeft(float value)
    {
        var key = "eyeLookDownLeft";
        var skinNames = new string[]
        {
            "eyebrows_mesh",
            "eyelashesLower_mesh",
            "eyeLashesUpper_mesh",
            "eyeshadow_mesh",
            "head_mesh",
            "wetLayer_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeLookDownRight(float value)
    {
        var key = "eyeLookDownRight";
        var skinNames = new string[]
        {
            "eyebrows_mesh",
            "eyelashesLower_mesh",
            "eyeLashesUpper_mesh",
            "eyeshadow_mesh",
            "head_mesh",
            "wetLayer_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    /// <summary>
    /// Looking in, out and up, squint and wide all share one five-mesh list without the brows.
    /// </summary>
    public void UpdateEyeLookInLeft(float value)
    {
        var key = "eyeLookInLeft";
        var skinNames = new string[]
        {
            "eyelashesLower_mesh",
            "eyeLashesUpper_mesh",
            "eyeshadow_mesh",
            "head_mesh",
            "wetLayer_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeLookInRight(float value)
    {
        var key = "eyeLookInRight";
        var skinNames = new string[]
        {
            "eyelashesLower_mesh",
            "eyeLashesUpper_mesh",
            "eyeshadow_mesh",
            "head_mesh",
            "wetLayer_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeLookOutLeft(float value)
    {
        var key = "eyeLookOutLeft";
        var skinNames = new string[]
        {
            "eyelashesLower_mesh",
            "eyeLashesUpper_mesh",
            "eyeshadow_mesh",
            "head_mesh",
            "wetLayer_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeLookOutRight(float value)
    {
        var key = "eyeLookOutRight";
        var skinNames = new string[]
        {
            "eyelashesLower_mesh",
            "eyeLashesUpper_mesh",
            "eyeshadow_mesh",
            "head_mesh",
            "wetLayer_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeLookUpLeft(float value)
    {
        var key = "eyeLookUpLeft";
        var skinNames = new string[]
        {
            "eyelashesLower_mesh",
            "eyeLashesUpper_mesh",
            "eyeshadow_mesh",
            "head_mesh",
            "wetLayer_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeLookUpRight(float value)
    {
        var key = "eyeLookUpRight";
        var skinNames = new string[]
        {
            "eyelashesLower_mesh",
            "eyeLashesUpper_mesh",
            "eyeshadow_mesh",
            "head_mesh",
            "wetLayer_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeSquintLeft(float value)
    {
        var key = "eyeSquintLeft";
        var skinNames = new string[]
        {
            "eyelashesLower_mesh",
            "eyeLashesUpper_mesh",
            "eyeshadow_mesh",
            "head_mesh",
            "wetLayer_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeSquintRight(float value)
    {
        var key = "eyeSquintRight";
        var skinNames = new string[]
        {
            "eyelashesLower_mesh",
            "eyeLashesUpper_mesh",
            "eyeshadow_mesh",
            "head_mesh",
            "wetLayer_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeWideLeft(float value)
    {
        var key = "eyeWideLeft";
        var skinNames = new string[]
        {
            "eyelashesLower_mesh",
            "eyeLashesUpper_mesh",
            "eyeshadow_mesh",
            "head_mesh",
            "wetLayer_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeWideRight(float value)
    {
        var key = "eyeWideRight";
        var skinNames = new string[]
        {
            "eyelashesLower_mesh",
            "eyeLashesUpper_mesh",
            "eyeshadow_mesh",
            "head_mesh",
            "wetLayer_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    /// <summary>
    /// The jaw moves as separate keys for forward, left, right and open, each a single weight on
    /// head_mesh.
    /// </summary>
    public void UpdateJawForward(float value)
    {
        var key = "jawForward";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateJawLeft(float value)
    {
        var key = "jawLeft";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateJawOpen(float value)
    {
        var key = "jawOpen";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateJawRight(float value)
    {
        var key = "jawRight";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthClose(float value)
    {
        var key = "mouthClose";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthDimpleLeft(float value)
    {
        var key = "mouthDimpleLeft";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthDimpleRight(float value)
    {
        var key = "mouthDimpleRight";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthFrownLeft(float value)
    {
        var key = "mouthFrownLeft";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthFrownRight(float value)
    {
        var key = "mouthFrownRight";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthFunnel(float value)
    {
        var key = "mouthFunnel";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthLeft(float value)
    {
        var key = "mouthLeft";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthLowerDownLeft(float value)
    {
        var key = "mouthLowerDownLeft";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthLowerDownRight(float value)
    {
        var key = "mouthLowerDownRight";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthPressLeft(float value)
    {
        var key = "mouthPressLeft";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthPressRight(float value)
    {
        var key = "mouthPressRight";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthPucker(float value)
    {
        var key = "mouthPucker";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthRight(float value)
    {
        var key = "mouthRight";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthRollLower(float value)
    {
        var key = "mouthRollLower";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthRollUpper(float value)
    {
        var key = "mouthRollUpper";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthShrugLower(float value)
    {
        var key = "mouthShrugLower";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthShrugUpper(float value)
    {
        var key = "mouthShrugUpper";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    /// <summary>
    /// Smile and the other mouth shapes come in left and right halves. Each half is an independent
    /// key with its own property, so one event can give the two sides different values.
    /// </summary>
    public void UpdateMouthSmileLeft(float value)
    {
        var key = "mouthSmileLeft";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthSmileRight(float value)
    {
        var key = "mouthSmileRight";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthStretchLeft(float value)
    {
        var key = "mouthStretchLeft";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthStretchRight(float value)
    {
        var key = "mouthStretchRight";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthUpperUpLeft(float value)
    {
        var key = "mouthUpperUpLeft";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateMouthUpperUpRight(float value)
    {
        var key = "mouthUpperUpRight";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateNoseSneerLeft(float value)
    {
        var key = "noseSneerLeft";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateNoseSneerRight(float value)
    {
        var key = "noseSneerRight";
        var skinNames = new string[]
        {
            "head_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    /// <summary>
    /// The combined blink-and-look shapes below all share the same five meshes. They are wired up
    /// only if some mesh carries shapes whose last segment matches these names; otherwise Start
    /// logs them as missing.
    /// </summary>
    public void UpdateEyeBlinkLookDownLeft(float value)
    {
        var key = "eyeBlinkLookDownLeft";

        var skinNames = new string[]
        {
            "eyelashesLower_mesh" ,
            "eyeLashesUpper_mesh" ,
            "eyeshadow_mesh" ,
            "head_mesh" ,
            "wetLayer_mesh" 
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeBlinkLookDownRight(float value)
    {
        var key = "eyeBlinkLookDownRight";

        var skinNames = new string[]
        {
            "eyelashesLower_mesh" ,
            "eyeLashesUpper_mesh" ,
            "eyeshadow_mesh" ,
            "head_mesh" ,
            "wetLayer_mesh" 
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeBlinkLookUpLeft(float value)
    {
        var key = "eyeBlinkLookUpLeft";

        var skinNames = new string[]
        {
            "eyelashesLower_mesh" ,
            "eyeLashesUpper_mesh" ,
            "eyeshadow_mesh" ,
            "head_mesh" ,
            "wetLayer_mesh" 
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeBlinkLookUpRight(float value)
    {
        var key = "eyeBlinkLookUpRight";

        var skinNames = new string[]
        {
            "eyelashesLower_mesh" ,
            "eyeLashesUpper_mesh" ,
            "eyeshadow_mesh" ,
            "head_mesh" ,
            "wetLayer_mesh" 
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    /// <summary>
    /// The table in InitCalls is keyed by name, so its entry order, such as this one sitting before
    /// LookInRight, has no effect on lookup.
    /// </summary>
    public void UpdateEyeBlinkLookOutLeft(float value)
    {
        var key = "eyeBlinkLookOutLeft";

        var skinNames = new string[]
        {
            "eyelashesLower_mesh" ,
            "eyeLashesUpper_mesh" ,
            "eyeshadow_mesh" ,
            "head_mesh" ,
            "wetLayer_mesh" 
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeBlinkLookInRight(float value)
    {
        var key = "eyeBlinkLookInRight";

        var skinNames = new string[]
        {
            "eyelashesLower_mesh" ,
            "eyeLashesUpper_mesh" ,
            "eyeshadow_mesh" ,
            "head_mesh" ,
            "wetLayer_mesh" 
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeBlinkLookInLeft(float value)
    {
        var key = "eyeBlinkLookInLeft";

        var skinNames = new string[]
        {
            "eyelashesLower_mesh",
            "eyeLashesUpper_mesh",
            "eyeshadow_mesh",
            "head_mesh",
            "wetLayer_mesh"
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeBlinkLookOutRight(float value)
    {
        var key = "eyeBlinkLookOutRight";

        var skinNames = new string[]
        {
            "eyelashesLower_mesh" ,
            "eyeLashesUpper_mesh" ,
            "eyeshadow_mesh" ,
            "head_mesh" ,
            "wetLayer_mesh" 
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    /// <summary>
    /// The blink-squint pair uses the same five meshes as the plain squint shapes, including
    /// wetLayer_mesh, which plain blink leaves out.
    /// </summary>
    public void UpdateEyeBlinkSquintLeft(float value)
    {
        var key = "eyeBlinkSquintLeft";

        var skinNames = new string[]
        {
            "eyelashesLower_mesh" ,
            "eyeLashesUpper_mesh" ,
            "eyeshadow_mesh" ,
            "head_mesh" ,
            "wetLayer_mesh" 
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeBlinkSquintRight(float value)
    {
        var key = "eyeBlinkSquintRight";

        var skinNames = new string[]
        {
            "eyelashesLower_mesh" ,
            "eyeLashesUpper_mesh" ,
            "eyeshadow_mesh" ,
            "head_mesh" ,
            "wetLayer_mesh" 
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    /// <summary>
    /// The cheek variant of blink-squint goes to the five eye-area meshes, not to the six that
    /// plain cheek squint uses.
    /// </summary>
    public void UpdateEyeBlinkCheekSquintLeft(float value)
    {
        var key = "eyeBlinkCheekSquintLeft";

        var skinNames = new string[]
        {
            "eyelashesLower_mesh" ,
            "eyeLashesUpper_mesh" ,
            "eyeshadow_mesh" ,
            "head_mesh" ,
            "wetLayer_mesh" 
        };

        SetBlendShapeWeight(key, value, skinNames);
    }

    public void UpdateEyeBlinkCheekSquintRight(float value)
    {
        var key = "eyeBlinkCheekSquintRight";

        var skinNames = new string[]
        {
            "eyelashesLower_mesh" ,
            "eyeLashesUpper_mesh" ,
            "eyeshadow_mesh" ,
            "head_mesh" ,
            "wetLayer_mesh" 
        };

        // Like every Update method, this runs through its property in m_currentValues when a
        // BlendShapeEvent carries its key. It can also be called directly once Start has built the
        // index tables.
        SetBlendShapeWeight(key, value, skinNames);
    }
}
