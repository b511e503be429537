/*
 * Drives a face rig from two event streams: named blend-shape weights are applied to several
 * skinned meshes, and face-landmark coordinates become a head-bone rotation. Start first builds a
 * table from short blend-shape names to callbacks. It then scans every mesh to record the index
 * each short name has on each skin, and creates one shared BindableProperty per short name that
 * has a callback. A BlendShapeEvent writes into those properties; each property's callback names
 * the skins it affects and hands key and value to SetBlendShapeWeight, which looks up the per-skin
 * index. A FaceMeshEvent is reduced to Euler angles and passed to SetHeadAngle, which tweens the
 * head bone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Components;
using Components.Framework.ECS;
using Components.Framework;
using Components.Extensions;
using Components.Serializable;

/// <summary>
/// Values flow one way here: events in, renderer weights and bone rotation out; the shown code
/// never reads a weight back from a renderer.
/// </summary>
public class FCBlendShape : Entity
{
    public float threshold = 1;
    /// <summary>
    /// Bone that SetHeadAngle tweens; its current local rotation is also the starting point for the
    /// tween-duration calculation.
    /// </summary>
    public Transform m_headBone;
    /// <summary>
    /// Keyed by skin name; the same keys index m_blendShapeIndexs and must match the names listed
    /// in each Update method, since SetBlendShapeWeight resolves those names here.
    /// </summary>
    public SerializableDictionary<string, SkinnedMeshRenderer> m_meshs;
    //<skinname,<blendshape name,index>>
    public Dictionary<string, Dictionary<string, int>> m_blendShapeIndexs = new Dictionary<string, Dictionary<string, int>>();
    /// <summary>
    /// Built by InitCalls, so it is null until Start runs; Start reads it while scanning meshes.
    /// </summary>
    public Dictionary<string, System.Action<float>> m_callbacks;
    /// <summary>
    /// One property per short blend-shape name, shared by all skins that carry that name, so a
    /// single incoming value reaches every listed mesh through one callback.
    /// </summary>
    public Dictionary<string, BindableProperty<float>> m_currentValues = new Dictionary<string, BindableProperty<float>>();
    /// <summary>
    /// Start registers SetHeadAngle on this property, so assigning its value rotates the head just
    /// as a face-mesh event does; PoseDataProccess calls SetHeadAngle directly and does not update
    /// this property.
    /// </summary>
    public BindableProperty<Vector3> HeadAngleProperty = new BindableProperty<Vector3>(Vector3.zero);


    private Vector2 faceSize;
    private Vector2 faceCenter;

    // Start is called before the first frame update
    void Start()
    {
        // Must run before the scan below, which calls m_callbacks.ContainsKey; on a null
        // dictionary that call would throw.
        InitCalls();
        //初始化blendshape索引
        foreach (var m_mesh in m_meshs)
        {
            var mesh = m_mesh.Value;
            // Keeps an inner dictionary that is already present, so entries added before Start are
            // extended rather than replaced.
            if (!m_blendShapeIndexs.ContainsKey(m_mesh.Key))
            {
                m_blendShapeIndexs[m_mesh.Key] = new Dictionary<string, int>();
            }
            // Each renderer needs a sharedMesh; a null one throws here and stops the scan for the
            // remaining skins.
            for (int i = 0; i < mesh.sharedMesh.blendShapeCount; i++)
            {
                var shapeName = mesh.sharedMesh.GetBlendShapeName(i);
                // Only the text after the last dot is kept as the short name, e.g.
                // "blendShape1.jawOpen" becomes "jawOpen"; a name without a dot is used whole.
                var shapeNames = shapeName.Split('.');
                if (shapeNames != null && shapeNames.Length > 0)
                {
                    shapeName = shapeNames[shapeNames.Length - 1];
                    // If two shapes on the same skin share a short name, the later index
                    // overwrites the earlier one.
                    m_blendShapeIndexs[m_mesh.Key][shapeName] = i;
                    // The index is recorded before this check, so a shape without a callback can
                    // still be addressed by SetBlendShapeWeight, but it gets no property and event
                    // values for it are ignored.
                    if (!m_callbacks.ContainsKey(shapeName))
                    {
                        Components.Logger.Log.E(shapeName + " callback not found ");
                        continue;
                    }
                    // The same short name appears on several skins; this check creates and
                    // registers the property only on the first skin that has it.
                    if (!m_currentValues.ContainsKey(shapeName))
                    {
                        // Starts at 0; weights already set on the meshes are not read into it.
                        m_currentValues[shapeName] = new BindableProperty<float>(0.0f);
                        m_currentValues[shapeName].Register(m_callbacks[shapeName]);
                    }
                }
            }
        }

        HeadAngleProperty.Register(SetHeadAngle);

        //接受blendshape数据
        this.RegisterEvent<BlendShapeEvent>(data =>
       {
           // Keys without a property are dropped silently, whether the name is unknown or the
           // shape had no callback.
           foreach (var item in data.m_values)
           {
               if (m_currentValues.ContainsKey(item.Key))
               {
                   // Assigning Value is the only shown path from event data to a renderer: the
                   // Update method registered on the property in Start picks the skins and calls
                   // SetBlendShapeWeight.
                   m_currentValues[item.Key].Value = item.Value;
               }
           }
       });

        // Landmark events bypass HeadAngleProperty and set the head rotation straight through
        // PoseDataProccess.
        this.RegisterEvent<FaceMeshEvent>(PoseDataProccess);
    }

    /// <summary>
    /// Each key must equal both the short blend-shape name found on the meshes and the key string
    /// inside its Update method, because Start matches by the former and SetBlendShapeWeight looks
    /// up by the latter.
    /// </summary>
    void InitCalls()
    {
        // Replaces the dictionary on every call, so any entries set from outside before Start are
        // discarded.
        m_callbacks = new Dictionary<string, System.Action<float>>()
        {
            { "browDown_L",     UpdateBrowDownLeft},
            { "browDown_R",     UpdateBrowDownRight},
            { "browInnerUp",    UpdateBrowInnerUp},
            { "browOuterUp_L",  UpdateBrowOuterUpLeft},
            { "browOuterUp_R",  UpdateBrowOuterUpRight},
            { "cheekPuff",      UpdateCheekPuff},
            { "cheekSquint_L",  UpdateCheekSquintLeft},
            { "cheekSquint_R",  UpdateCheekSquintRight},
            { "eyeBlink_L",     UpdateEyeBlinkLeft},
            { "eyeBlink_R",     UpdateEyeBlinkRight},
            { "eyeLookDown_L",  UpdateEyeLookDownLeft},
            { "eyeLookDown_R",  UpdateEyeLookDownRight},
            { "eyeLookIn_L",    UpdateEyeLookInLeft},
            { "eyeLookIn_R",    UpdateEyeLookInRight},
            { "eyeLookOut_L",   UpdateEyeLookOutLeft},
            { "eyeLookOut_R",   UpdateEyeLookOutRight},
            { "eyeLookUp_L",    UpdateEyeLookUpLeft},
            { "eyeLookUp_R",    UpdateEyeLookUpRight},
            { "eyeSquint_L",    UpdateEyeSquintLeft},
            { "eyeSquint_R",    UpdateEyeSquintRight},
            { "eyeWide_L",      UpdateEyeWideLeft},
            { "eyeWide_R",      UpdateEyeWideRight},
            { "jawForward",     UpdateJawForward},
            { "jawLeft",        UpdateJawLeft},
            { "jawOpen",        UpdateJawOpen},
            { "jawRight",       UpdateJawRight},
            { "mouthClose",     UpdateMouthClose},
            { "mouthDimple_L",  UpdateMouthDimpleLeft},
            { "mouthDimple_R",  UpdateMouthDimpleRight},
            { "mouthFrown_L",   UpdateMouthFrownLeft},
            { "mouthFrown_R",   UpdateMouthFrownRight},
            { "mouthFunnel",    UpdateMouthFunnel},
            { "mouthLeft",      UpdateMouthLeft},
            { "mouthLowerDown_L",UpdateMouthLowerDownLeft},
            { "mouthLowerDown_R",UpdateMouthLowerDownRight},
            { "mouthPress_L",   UpdateMouthPressLeft},
            { "mouthPress_R",   UpdateMouthPressRight},
            { "mouthPucker",    UpdateMouthPucker},
            { "mouthRight",     UpdateMouthRight},
            { "mouthRollLower", UpdateMouthRollLower},
            { "mouthRollUpper", UpdateMouthRollUpper},
            { "mouthShrugLower",UpdateMouthShrugLower},
            { "mouthShrugUpper",UpdateMouthShrugUpper},
            { "mouthSmile_L",   UpdateMouthSmileLeft},
            { "mouthSmile_R",   UpdateMouthSmileRight},
            { "mouthStretch_L", UpdateMouthStretchLeft},
            { "mouthStretch_R", UpdateMouthStretchRight},
            { "mouthUpperUp_L", UpdateMouthUpperUpLeft},
            { "mouthUpperUp_R", UpdateMouthUpperUpRight},
            { "noseSneer_L",    UpdateNoseSneerLeft},
            { "noseSneer_R",    UpdateNoseSneerRight},
            { "eyeBlinkLookDownLeft",UpdateEyeBlinkLookDownLeft},
            { "eyeBlinkLookDownRight",UpdateEyeBlinkLookDownRight},
            { "eyeBlinkLookUpLeft",      UpdateEyeBlinkLookUpLeft},
            { "eyeBlinkLookUpRight",     UpdateEyeBlinkLookUpRight},
            { "eyeBlinkLookOutLeft",     UpdateEyeBlinkLookOutLeft},
            { "eyeBlinkLookInRight",     UpdateEyeBlinkLookInRight},
            { "eyeBlinkLookInLeft",      UpdateEyeBlinkLookInLeft},
            { "eyeBlinkLookOutRight",    UpdateEyeBlinkLookOutRight},
            { "eyeBlinkSquintLeft",      UpdateEyeBlinkSquintLeft},
            { "eyeBlinkSquintRight",     UpdateEyeBlinkSquintRight},
            { "eyeBlinkCheekSquintLeft",      UpdateEyeBlinkCheekSquintLeft},
            { "eyeBlinkCheekSquintRight",     UpdateEyeBlinkCheekSquintRight},
        };
    }

    /// <summary>
    /// 设置BlendShape权重
    /// </summary>
    void SetBlendShapeWeight(string key, float value, string[] skinNames)
    {
        // Skins missing from m_meshs are skipped, so a name list may include skins this rig lacks.
        for (int i = 0; i < skinNames.Length; i++)
        {
            var mesh = m_meshs.GetData(skinNames[i], null);
            if (null != mesh)
            {
                // A skin that is present must contain the key, or the inner indexer throws
                // KeyNotFoundException and later skins in the list are not updated. The value is
                // passed unscaled, so senders must already use the renderer's weight scale.
                mesh.SetBlendShapeWeight(m_blendShapeIndexs[skinNames[i]][key], value);
            }
        }
    }

    void PoseDataProccess(FaceMeshEvent data)
    {
        // Index 397 is read below, so m_coords needs at least 398 entries or the lookup fails
        // before any rotation is set.
        var landmarks = data.m_coords;
        var leftTriItem = (Vector3)landmarks[21];//左眼外角
        var rightTriItem = (Vector3)landmarks[251];//右眼外角
        var leftBottomTriItem = (Vector3)landmarks[397];//左嘴角
        var rightBottomTriItem = (Vector3)landmarks[172];//右嘴角
        // Lerp at 0.5 gives the midpoint, e.g. corners (0,0,0) and (2,0,0) give (1,0,0); the
        // Vector4 round trip leaves the fourth component zero and drops it on the cast back.
        var eyeCenter = (Vector3)Vector4.Lerp(leftTriItem, rightTriItem, 0.5f);
        var mouthCenter = (Vector3)Vector4.Lerp(leftBottomTriItem, rightBottomTriItem, 0.5f);

        // The angle triple comes from the two eye corners and the mouth midpoint; the eye midpoint
        // is not passed in.
        var eulerAngles = MathUtil.rollPitchYaw(leftTriItem, rightTriItem, mouthCenter);

        var eyeWidth = (leftTriItem - rightTriItem).magnitude;
        var eyeFaceHeight = (eyeCenter - mouthCenter).magnitude;

        // The x and z components change sign while y keeps its sign, which reverses the rotation
        // about those two axes.
        eulerAngles.x = -eulerAngles.x;
        eulerAngles.z = -eulerAngles.z;

        // Each component is multiplied by 180 and handed to SetHeadAngle as degrees, so a
        // component of 0.25 becomes 45 and -0.5 becomes -90.
        var eulerAngleTobe = new Vector3(eulerAngles.x * 180, eulerAngles.y * 180, eulerAngles.z * 180);
        SetHeadAngle(eulerAngleTobe);
    }
    /// <summary>
    /// Takes Euler angles in degrees, as Quaternion.Euler reads them; reached from PoseDataProccess
    /// and through HeadAngleProperty.
    /// </summary>
    public void SetHeadAngle(Vector3 angle)
    {
        // Duration comes from the angular gap: Quaternion.Angle returns degrees, and dividing by
        // 60 below gives 60 degrees per second, e.g. a 30-degree gap takes 0.5 seconds, while an
        // unchanged target gives a zero-length tween.
        float timeCost = Quaternion.Angle(m_headBone.localRotation, Quaternion.Euler(angle));
        // A new call stops the bone's running tween, so the latest target wins; DOLocalRotate takes
        // Euler angles, so the target is applied in local space relative to the parent bone.
        m_headBone.DOKill();
        // Linear easing keeps the turn speed constant over the whole tween instead of speeding up
        // or slowing at the ends.
        m_headBone.DOLocalRotate(angle, timeCost / 60).SetEase(Ease.Linear);
    }
    /// <summary>
    /// Brow-down also moves the upper lashes, so that mesh is listed beside the eyebrows and head.
    /// </summary>
    public void UpdateBrowDownLeft(float value)
    {
        var key = "browDown_L";
        // A new array is built on each call; its strings must match keys in m_meshs exactly,
        // including case, such as "eyeLashesUpper_mesh" beside "eyelashesLower_mesh".
        string[] materialNames = new string[] { "eyebrows_mesh", "eyeLashesUpper_mesh", "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateBrowDownRight(float value)
    {
        var key = "browDown_R";
        string[] materialNames = new string[] { "eyebrows_mesh", "eyeLashesUpper_mesh", "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateBrowInnerUp(float value)
    {
        var key = "browInnerUp";
        // Brow raises list only eyebrows and head, leaving the lashes unchanged.
        string[] materialNames = new string[] { "eyebrows_mesh", "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateBrowOuterUpLeft(float value)
    {
        var key = "browOuterUp_L";
        string[] materialNames = new string[] { "eyebrows_mesh", "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateBrowOuterUpRight(float value)
    {
        var key = "browOuterUp_R";
        string[] materialNames = new string[] { "eyebrows_mesh", "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateCheekPuff(float value)
    {
        var key = "cheekPuff";
        // Cheek puff affects only the head mesh, like the jaw, mouth and nose shapes further down.
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateCheekSquintLeft(float value)
    {
        var key = "cheekSquint_L";
        // Cheek squint reaches the eye area, so it also moves both lash meshes, the eyeshadow and
        // the wet layer.
        string[] materialNames = new string[] { "eyebrows_mesh", "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateCheekSquintRight(float value)
    {
        var key = "cheekSquint_R";
        string[] materialNames = new string[] { "eyebrows_mesh", "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeBlinkLeft(float value)
    {
        var key = "eyeBlink_L";
        // Blink lists the eyebrows too but leaves out the wet layer, unlike the gaze and squint
        // shapes.
        string[] materialNames = new string[] { "eyebrows_mesh", "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeBlinkRight(float value)
    {
        var key = "eyeBlink_R";
        string[] materialNames = new string[] { "eyebrows_mesh", "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeLookDownLeft(float value)
    {
        var key = "eyeLookDown_L";
        // Of the gaze directions, only look-down also lists the eyebrows.
        string[] materialNames = new string[] { "eyebrows_mesh", "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeLookDownRight(float value)
    {
        var key = "eyeLookDown_R";
        string[] materialNames = new string[] { "eyebrows_mesh", "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeLookInLeft(float value)
    {
        var key = "eyeLookIn_L";
        // Sideways and upward gaze list lashes, eyeshadow, head and wet layer, but not the
        // eyebrows.
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeLookInRight(float value)
    {
        var key = "eyeLookIn_R";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeLookOutLeft(float value)
    {
        var key = "eyeLookOut_L";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeLookOutRight(float value)
    {
        var key = "eyeLookOut_R";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeLookUpLeft(float value)
    {
        var key = "eyeLookUp_L";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeLookUpRight(float value)
    {
        var key = "eyeLookUp_R";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeSquintLeft(float value)
    {
        var key = "eyeSquint_L";
        // Squint and wide use the same five skins as sideways gaze, so a change to that list
        // usually belongs in all of them.
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeSquintRight(float value)
    {
        var key = "eyeSquint_R";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeWideLeft(float value)
    {
        var key = "eyeWide_L";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeWideRight(float value)
    {
        var key = "eyeWide_R";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateJawForward(float value)
    {
        var key = "jawForward";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateJawLeft(float value)
    {
        var key = "jawLeft";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateJawOpen(float value)
    {
        var key = "jawOpen";
        // Jaw-open moves only the head mesh; lashes and eye meshes stay as they are.
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateJawRight(float value)
    {
        var key = "jawRight";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthClose(float value)
    {
        var key = "mouthClose";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthDimpleLeft(float value)
    {
        var key = "mouthDimple_L";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthDimpleRight(float value)
    {
        var key = "mouthDimple_R";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthFrownLeft(float value)
    {
        var key = "mouthFrown_L";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthFrownRight(float value)
    {
        var key = "mouthFrown_R";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthFunnel(float value)
    {
        var key = "mouthFunnel";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthLeft(float value)
    {
        var key = "mouthLeft";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthLowerDownLeft(float value)
    {
        var key = "mouthLowerDown_L";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthLowerDownRight(float value)
    {
        var key = "mouthLowerDown_R";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthPressLeft(float value)
    {
        var key = "mouthPress_L";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthPressRight(float value)
    {
        var key = "mouthPress_R";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthPucker(float value)
    {
        var key = "mouthPucker";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthRight(float value)
    {
        var key = "mouthRight";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthRollLower(float value)
    {
        var key = "mouthRollLower";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthRollUpper(float value)
    {
        var key = "mouthRollUpper";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthShrugLower(float value)
    {
        var key = "mouthShrugLower";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthShrugUpper(float value)
    {
        var key = "mouthShrugUpper";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthSmileLeft(float value)
    {
        var key = "mouthSmile_L";
        // The left and right smile keys differ only in the suffix, and each must be found on
        // head_mesh under that exact short name.
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthSmileRight(float value)
    {
        var key = "mouthSmile_R";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthStretchLeft(float value)
    {
        var key = "mouthStretch_L";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthStretchRight(float value)
    {
        var key = "mouthStretch_R";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthUpperUpLeft(float value)
    {
        var key = "mouthUpperUp_L";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateMouthUpperUpRight(float value)
    {
        var key = "mouthUpperUp_R";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateNoseSneerLeft(float value)
    {
        var key = "noseSneer_L";
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateNoseSneerRight(float value)
    {
        var key = "noseSneer_R";
        // A skin missing from the rig is skipped by SetBlendShapeWeight, but if head_mesh exists
        // without this shape the lookup throws.
        string[] materialNames = new string[] { "head_mesh", };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeBlinkLookDownLeft(float value)
    {
        var key = "eyeBlinkLookDownLeft";
        // The combined blink-and-gaze keys end in Left or Right rather than _L or _R, so the
        // shapes on the meshes must carry those exact short names.
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh" };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeBlinkLookDownRight(float value)
    {
        var key = "eyeBlinkLookDownRight";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh" };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeBlinkLookUpLeft(float value)
    {
        var key = "eyeBlinkLookUpLeft";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh" };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeBlinkLookUpRight(float value)
    {
        var key = "eyeBlinkLookUpRight";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh" };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeBlinkLookOutLeft(float value)
    {
        var key = "eyeBlinkLookOutLeft";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh" };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeBlinkLookInRight(float value)
    {
        var key = "eyeBlinkLookInRight";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh" };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeBlinkLookInLeft(float value)
    {
        var key = "eyeBlinkLookInLeft";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh" };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeBlinkLookOutRight(float value)
    {
        var key = "eyeBlinkLookOutRight";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh" };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeBlinkSquintLeft(float value)
    {
        var key = "eyeBlinkSquintLeft";
        // Each call passes the same five-skin list as the other combined blink keys; any one of
        // them that is present but lacks the shape throws before later skins are updated.
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh" };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeBlinkSquintRight(float value)
    {
        var key = "eyeBlinkSquintRight";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh" };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeBlinkCheekSquintLeft(float value)
    {
        var key = "eyeBlinkCheekSquintLeft";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh" };
        SetBlendShapeWeight(key, value, materialNames);
    }
    public void UpdateEyeBlinkCheekSquintRight(float value)
    {
        var key = "eyeBlinkCheekSquintRight";
        string[] materialNames = new string[] { "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh" };
        // Like every Update method, this runs from event data only if Start found the key on some
        // mesh and created its property; otherwise it is reached only by a direct call.
        SetBlendShapeWeight(key, value, materialNames);
    }
}
