// What the tracking tests run on: the game started as the host starts it, scene objects set up before they
// wake, blank resources and placeholder models, an avatar's face meshes and humanoid bones.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Components.Framework;
using Components.Framework.ECS;
using Components.Serializable;
using Components.Singleton;
using Unity.Barracuda;
using UnityEngine;

namespace Tests.Game
{
    internal static class TrackingRig
    {
        /// <summary>FCBlendShape's shape names; BlendShapeControl spells _L/_R as Left/Right.</summary>
        public static readonly string[] FaceShapes =
        {
            "browDown_L", "browDown_R", "browInnerUp", "browOuterUp_L", "browOuterUp_R", "cheekPuff", "cheekSquint_L",
            "cheekSquint_R", "eyeBlink_L", "eyeBlink_R", "eyeLookDown_L", "eyeLookDown_R", "eyeLookIn_L", "eyeLookIn_R",
            "eyeLookOut_L", "eyeLookOut_R", "eyeLookUp_L", "eyeLookUp_R", "eyeSquint_L", "eyeSquint_R", "eyeWide_L",
            "eyeWide_R", "jawForward", "jawLeft", "jawOpen", "jawRight", "mouthClose", "mouthDimple_L", "mouthDimple_R",
            "mouthFrown_L", "mouthFrown_R", "mouthFunnel", "mouthLeft", "mouthLowerDown_L", "mouthLowerDown_R",
            "mouthPress_L", "mouthPress_R", "mouthPucker", "mouthRight", "mouthRollLower", "mouthRollUpper",
            "mouthShrugLower", "mouthShrugUpper", "mouthSmile_L", "mouthSmile_R", "mouthStretch_L", "mouthStretch_R",
            "mouthUpperUp_L", "mouthUpperUp_R", "noseSneer_L", "noseSneer_R", "eyeBlinkLookDownLeft",
            "eyeBlinkLookDownRight", "eyeBlinkLookUpLeft", "eyeBlinkLookUpRight", "eyeBlinkLookOutLeft",
            "eyeBlinkLookInRight", "eyeBlinkLookInLeft", "eyeBlinkLookOutRight", "eyeBlinkSquintLeft",
            "eyeBlinkSquintRight", "eyeBlinkCheekSquintLeft", "eyeBlinkCheekSquintRight",
        };

        public static readonly string[] ControlShapes = FaceShapes.Select(n => n.Replace("_L", "Left").Replace("_R", "Right")).ToArray();

        public static readonly string[] MeshNames =
            { "eyebrows_mesh", "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh" };

        /// <summary>Boot, the Preload prefabs and the scene object with App, then one frame.</summary>
        public static ArchitectureBase StartGame()
        {
            EngineHost.Reset();
            Application.persistentDataPath = Directory.CreateTempSubdirectory("tracking").FullName;
            EngineHost.Boot();
            foreach (var type in new[] { typeof(DSLManager), typeof(ECSManager), typeof(PoolManager), typeof(WorkQueueManager) })
            {
                var prefab = new GameObject(type.Name);
                prefab.SetActive(false);
                prefab.AddComponent(type);
                EngineHost.RegisterAsset("Preload/" + type.Name, prefab);
                prefab.SetActive(true);
            }
            Scene<App>("App");
            EngineHost.Frame();
            return ApplicationContext.Instance.Architecture;
        }

        /// <summary>A scene object: built inactive, its fields set, then woken.</summary>
        public static T Scene<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(parent);
            var component = go.AddComponent<T>();
            setup?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        /// <summary>Sets a private [SerializeField], as the scene file does.</summary>
        public static void Serialized(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        public static void Frames(int count)
        {
            for (int i = 0; i < count; i++) EngineHost.Frame();
        }

        /// <summary>A placeholder model: declared input and outputs, no weights.</summary>
        public static NNModel Model(int[] input, params (string name, int length)[] outputs)
        {
            var model = ScriptableObject.CreateInstance<NNModel>();
            if (input != null) model.inputs.Add(new Model.Input { name = "input", shape = input });
            foreach (var (name, length) in outputs) model.outputs.Add((name, new TensorShape(length)));
            return model;
        }

        public static FaceDetectResource FaceDetect()
        {
            var r = ScriptableObject.CreateInstance<FaceDetectResource>();
            r.model = Model(null, ("classificators", 896), ("regressors", 896 * 16));
            r.preprocess = new ComputeShader();
            return r;
        }

        public static FaceLandmarkResource FaceLandmark()
        {
            var r = ScriptableObject.CreateInstance<FaceLandmarkResource>();
            r.model = Model(null, ("conv2d_21", 468 * 3));
            r.preprocess = new ComputeShader();
            r.postprocess = new ComputeShader();
            return r;
        }

        public static PoseDetectionResource PoseDetect()
        {
            var r = ScriptableObject.CreateInstance<PoseDetectionResource>();
            r.model = Model(null, ("Identity", 2254 * 12), ("Identity_1", 2254));
            r.preProcessCS = new ComputeShader();
            r.postProcessCS = new ComputeShader();
            r.postProcess2CS = new ComputeShader();
            r.postProcess3CS = new ComputeShader();
            return r;
        }

        public static PoseLandmarkResource PoseLandmark()
        {
            var r = ScriptableObject.CreateInstance<PoseLandmarkResource>();
            r.model = Model(null, ("Identity", 195), ("Identity_1", 1), ("Identity_2", 128 * 128), ("Identity_4", 117));
            r.preProcessCS = new ComputeShader();
            r.postProcessCS = new ComputeShader();
            r.postProcess2CS = new ComputeShader();
            return r;
        }

        /// <summary>A head bone and the six face meshes, each with every shape (a "blendShape1." prefix) in its own order.</summary>
        public static T Face<T>(string[] shapes, out Transform head, out SerializableDictionary<string, SkinnedMeshRenderer> meshes) where T : Entity
        {
            var root = new GameObject("Avatar").transform;
            var bone = new GameObject("Head").transform;
            bone.SetParent(root);
            var skins = new SerializableDictionary<string, SkinnedMeshRenderer>();
            for (int m = 0; m < MeshNames.Length; m++)
            {
                var skin = new GameObject(MeshNames[m]).AddComponent<SkinnedMeshRenderer>();
                skin.transform.SetParent(root);
                skin.sharedMesh = new Mesh(shapes.Skip(m).Concat(shapes.Take(m)).Select(s => "blendShape1." + s).ToArray());
                skins[MeshNames[m]] = skin;
            }
            head = bone;
            meshes = skins;
            return Scene<T>("Face", c =>
            {
                var field = typeof(T).GetField("m_headBone");
                field.SetValue(c, bone);
                typeof(T).GetField("m_meshs").SetValue(c, skins);
            }, root);
        }

        public static float Weight(SkinnedMeshRenderer skin, string shape)
        {
            for (int i = 0; i < skin.sharedMesh.blendShapeCount; i++)
            {
                if (skin.sharedMesh.GetBlendShapeName(i).EndsWith("." + shape)) return skin.GetBlendShapeWeight(i);
            }
            throw new ArgumentException(shape);
        }

        /// <summary>A humanoid in T-pose facing +z, its bones assigned to an Animator as an avatar maps them.</summary>
        public static Animator Humanoid(out Transform nose, out Transform leftEar, out Transform rightEar)
        {
            var anim = Scene<Animator>("Avatar");
            Transform Bone(HumanBodyBones? id, Transform parent, float x, float y, float z)
            {
                var t = new GameObject(id?.ToString() ?? "Bone").transform;
                t.SetParent(parent ?? anim.transform);
                t.position = new Vector3(x, y, z);
                if (id.HasValue) anim.SetBoneTransform(id.Value, t);
                return t;
            }
            var hips = Bone(HumanBodyBones.Hips, null, 0, 1, 0);
            foreach (var s in new[] { -1f, 1f })
            {
                bool left = s < 0;
                var leg = Bone(left ? HumanBodyBones.LeftUpperLeg : HumanBodyBones.RightUpperLeg, hips, 0.1f * s, 0.9f, 0);
                var knee = Bone(left ? HumanBodyBones.LeftLowerLeg : HumanBodyBones.RightLowerLeg, leg, 0.1f * s, 0.5f, 0);
                var foot = Bone(left ? HumanBodyBones.LeftFoot : HumanBodyBones.RightFoot, knee, 0.1f * s, 0.1f, 0);
                Bone(left ? HumanBodyBones.LeftToes : HumanBodyBones.RightToes, foot, 0.1f * s, 0, 0.1f);
            }
            var spine = Bone(HumanBodyBones.Spine, hips, 0, 1.2f, 0);
            var neck = Bone(HumanBodyBones.Neck, spine, 0, 1.5f, 0);
            var head = Bone(HumanBodyBones.Head, neck, 0, 1.6f, 0);
            nose = Bone(null, head, 0, 1.65f, 0.1f);
            leftEar = Bone(null, head, -0.08f, 1.65f, 0);
            rightEar = Bone(null, head, 0.08f, 1.65f, 0);
            foreach (var s in new[] { -1f, 1f })
            {
                bool left = s < 0;
                var arm = Bone(left ? HumanBodyBones.LeftUpperArm : HumanBodyBones.RightUpperArm, spine, 0.2f * s, 1.45f, 0);
                var elbow = Bone(left ? HumanBodyBones.LeftLowerArm : HumanBodyBones.RightLowerArm, arm, 0.5f * s, 1.45f, 0);
                var hand = Bone(left ? HumanBodyBones.LeftHand : HumanBodyBones.RightHand, elbow, 0.8f * s, 1.45f, 0);
                Bone(left ? HumanBodyBones.LeftMiddleProximal : HumanBodyBones.RightMiddleProximal, hand, 0.9f * s, 1.45f, 0);
                Bone(left ? HumanBodyBones.LeftThumbIntermediate : HumanBodyBones.RightThumbIntermediate, hand, 0.85f * s, 1.45f, 0.05f);
            }
            return anim;
        }

        /// <summary>World landmarks of a person standing as the humanoid does, every score w; 37 slots as the entities fill them.</summary>
        public static Vector4[] Body(float w)
        {
            var v = new Vector4[(int)PositionIndex.Count];
            void Set(PositionIndex i, float x, float y, float z) => v[(int)i] = new Vector4(x, y, z, w);
            Set(PositionIndex.Nose, 0, 1.65f, 0.1f);
            Set(PositionIndex.LeftEar, -0.08f, 1.65f, 0);
            Set(PositionIndex.RightEar, 0.08f, 1.65f, 0);
            Set(PositionIndex.LeftShoulder, -0.2f, 1.45f, 0);
            Set(PositionIndex.RightShoulder, 0.2f, 1.45f, 0);
            Set(PositionIndex.LeftElbow, -0.5f, 1.45f, 0);
            Set(PositionIndex.RightElbow, 0.5f, 1.45f, 0);
            Set(PositionIndex.LeftWrist, -0.8f, 1.45f, 0);
            Set(PositionIndex.RightWrist, 0.8f, 1.45f, 0);
            Set(PositionIndex.LeftHip, -0.1f, 0.9f, 0);
            Set(PositionIndex.RightHip, 0.1f, 0.9f, 0);
            Set(PositionIndex.LeftKnee, -0.1f, 0.5f, 0);
            Set(PositionIndex.RightKnee, 0.1f, 0.5f, 0);
            Set(PositionIndex.LeftAnkle, -0.1f, 0.1f, 0);
            Set(PositionIndex.RightAnkle, 0.1f, 0.1f, 0);
            Set(PositionIndex.Neck, 0, 1.5f, 0);
            Set(PositionIndex.HipCenter, 0, 1, 0);
            Set(PositionIndex.Head, 0, 1.6f, 0);
            Set(PositionIndex.Spine, 0, 1.2f, 0);
            return v;
        }
    }
}
