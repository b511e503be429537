// What the tracking tests run on, beside GameHost: blank landmark and pose resources, an avatar's face
// meshes and humanoid bones.
using System.Linq;
using Components.Framework.ECS;
using Components.Serializable;
using UnityEngine;
using static Tests.Game.GameHost;
using B = UnityEngine.HumanBodyBones;
using P = PositionIndex;

namespace Tests.Game
{
    /// <summary>
    /// The static name arrays are the only state the helpers share between calls; everything else
    /// is built inside each call.
    /// </summary>
    internal static class TrackingRig
    {
        /// <summary>FCBlendShape's shape names; BlendShapeControl spells _L/_R as Left/Right.</summary>
        public static readonly string[] FaceShapes = ("browDown_L browDown_R browInnerUp browOuterUp_L browOuterUp_R cheekPuff " +
            "cheekSquint_L cheekSquint_R eyeBlink_L eyeBlink_R eyeLookDown_L eyeLookDown_R eyeLookIn_L eyeLookIn_R eyeLookOut_L " +
            "eyeLookOut_R eyeLookUp_L eyeLookUp_R eyeSquint_L eyeSquint_R eyeWide_L eyeWide_R jawForward jawLeft jawOpen jawRight " +
            "mouthClose mouthDimple_L mouthDimple_R mouthFrown_L mouthFrown_R mouthFunnel mouthLeft mouthLowerDown_L " +
            "mouthLowerDown_R mouthPress_L mouthPress_R mouthPucker mouthRight mouthRollLower mouthRollUpper mouthShrugLower " +
            "mouthShrugUpper mouthSmile_L mouthSmile_R mouthStretch_L mouthStretch_R mouthUpperUp_L mouthUpperUp_R noseSneer_L " +
            "noseSneer_R eyeBlinkLookDownLeft eyeBlinkLookDownRight eyeBlinkLookUpLeft eyeBlinkLookUpRight eyeBlinkLookOutLeft " +
            "eyeBlinkLookInRight eyeBlinkLookInLeft eyeBlinkLookOutRight eyeBlinkSquintLeft eyeBlinkSquintRight " +
            "eyeBlinkCheekSquintLeft eyeBlinkCheekSquintRight").Split(' ');

        /// <summary>
        /// Same count and order as FaceShapes, so index i names one shape in both spellings:
        /// "browDown_L" becomes "browDownLeft", while a name without _L or _R, such as
        /// "eyeBlinkLookDownLeft", stays as it is.
        /// </summary>
        public static readonly string[] ControlShapes = FaceShapes.Select(n => n.Replace("_L", "Left").Replace("_R", "Right")).ToArray();

        /// <summary>
        /// Face makes one skinned mesh for each name, and the name's index decides how far that
        /// mesh's shape list is rotated.
        /// </summary>
        public static readonly string[] MeshNames =
            { "eyebrows_mesh", "eyelashesLower_mesh", "eyeLashesUpper_mesh", "eyeshadow_mesh", "head_mesh", "wetLayer_mesh" };

        public static FaceLandmarkResource FaceLandmark() => Asset<FaceLandmarkResource>(r =>
        {
            // One named output of 468 × 3 = 1404 values.
            r.model = Model(null, ("conv2d_21", 468 * 3));
            r.preprocess = new ComputeShader();
            r.postprocess = new ComputeShader();
        });

        public static PoseDetectionResource PoseDetect() => Asset<PoseDetectionResource>(r =>
        {
            // Two outputs, of 2254 × 12 = 27048 values and of 2254 values; the tuple assigns all
            // four compute shaders at once.
            r.model = Model(null, ("Identity", 2254 * 12), ("Identity_1", 2254));
            (r.preProcessCS, r.postProcessCS, r.postProcess2CS, r.postProcess3CS) = (new ComputeShader(), new ComputeShader(), new ComputeShader(), new ComputeShader());
        });

        public static PoseLandmarkResource PoseLandmark() => Asset<PoseLandmarkResource>(r =>
        {
            // Four outputs, of 195, 1, 128 × 128 = 16384 and 117 values.
            r.model = Model(null, ("Identity", 195), ("Identity_1", 1), ("Identity_2", 128 * 128), ("Identity_4", 117));
            (r.preProcessCS, r.postProcessCS, r.postProcess2CS) = (new ComputeShader(), new ComputeShader(), new ComputeShader());
        });

        /// <summary>A head bone and the six face meshes, each with every shape ("blendShape1." prefix), each in its own order.</summary>
        public static T Face<T>(string[] shapes, out Transform head, out SerializableDictionary<string, SkinnedMeshRenderer> meshes) where T : Entity
        {
            var root = new GameObject("Avatar").transform;
            var bone = head = new GameObject("Head").transform;
            bone.SetParent(root);
            var skins = meshes = new SerializableDictionary<string, SkinnedMeshRenderer>();
            for (int m = 0; m < MeshNames.Length; m++)
            {
                var skin = skins[MeshNames[m]] = new GameObject(MeshNames[m]).AddComponent<SkinnedMeshRenderer>();
                skin.transform.SetParent(root);
                // Mesh m gets the list rotated left by m; for m = 2 it starts at the third shape
                // and ends with the first two, so one shape sits at a different index on each mesh
                // and weights must be found by name.
                skin.sharedMesh = new Mesh(shapes.Skip(m).Concat(shapes.Take(m)).Select(s => "blendShape1." + s).ToArray());
            }
            return Scene<T>("Face", c =>
            {
                // GetField finds only public fields, so the rig type must expose m_headBone and
                // m_meshs publicly; a missing field gives null and SetValue then throws.
                typeof(T).GetField("m_headBone").SetValue(c, bone);
                typeof(T).GetField("m_meshs").SetValue(c, skins);
            }, root);
        }

        public static float Weight(SkinnedMeshRenderer skin, string shape)
        {
            var names = Enumerable.Range(0, skin.sharedMesh.blendShapeCount).Select(skin.sharedMesh.GetBlendShapeName).ToList();
            // Meshes order their shapes differently, so the index is looked up on this mesh by its
            // prefixed name before its weight is read.
            return skin.GetBlendShapeWeight(names.IndexOf("blendShape1." + shape));
        }

        /// <summary>A humanoid's upper body and hips in T-pose facing +z, its bones assigned to an Animator as an avatar maps them.</summary>
        public static Animator Humanoid(out Transform nose, out Transform leftEar, out Transform rightEar)
        {
            var anim = Scene<Animator>("Avatar");
            Transform Bone(B? id, Transform parent, float x, float y, float z)
            {
                var t = new GameObject(id?.ToString() ?? "Bone").transform;
                // A bone with no parent goes straight under the animator's object; the position is
                // set after parenting, so the coordinates given are world coordinates.
                t.SetParent(parent ?? anim.transform);
                t.position = new Vector3(x, y, z);
                // Only bones with an id are registered, so the nose and ears are plain points that
                // GetBoneTransform cannot return.
                if (id.HasValue) anim.SetBoneTransform(id.Value, t);
                return t;
            }
            // Hips 1, spine 1.2, neck 1.5 and head 1.6 match the heights of the joints that Body
            // fills in.
            var hips = Bone(B.Hips, null, 0, 1, 0);
            var spine = Bone(B.Spine, hips, 0, 1.2f, 0);
            var head = Bone(B.Head, Bone(B.Neck, spine, 0, 1.5f, 0), 0, 1.6f, 0);
            // The nose and ear points share Body's nose and ear coordinates, so a Body pose lines
            // up with this rig.
            nose = Bone(null, head, 0, 1.65f, 0.1f);
            leftEar = Bone(null, head, -0.08f, 1.65f, 0);
            rightEar = Bone(null, head, 0.08f, 1.65f, 0);
            Bone(B.LeftEye, head, -0.03f, 1.7f, 0.08f);
            Bone(B.RightEye, head, 0.03f, 1.7f, 0.08f);
            // s mirrors x (−1 for the left side) and l steps from a Left bone to its Right one;
            // this works for legs, arms and hands because each Right id directly follows its Left
            // id in HumanBodyBones.
            foreach (var (s, l) in new[] { (-1f, 0), (1f, 1) })
            {
                // Upper leg at ±0.1 and 0.9; shoulder, elbow and wrist at ±0.2, ±0.5 and ±0.8, all
                // at height 1.45, the same points Body gives.
                Bone(B.LeftUpperLeg + l, hips, 0.1f * s, 0.9f, 0);
                var hand = Bone(B.LeftHand + l, Bone(B.LeftLowerArm + l, Bone(B.LeftUpperArm + l, spine, 0.2f * s, 1.45f, 0), 0.5f * s, 1.45f, 0), 0.8f * s, 1.45f, 0);
                // The finger ids are not adjacent in HumanBodyBones, so each side's id is chosen
                // explicitly.
                Bone(l == 0 ? B.LeftMiddleProximal : B.RightMiddleProximal, hand, 0.9f * s, 1.45f, 0);
                Bone(l == 0 ? B.LeftThumbIntermediate : B.RightThumbIntermediate, hand, 0.85f * s, 1.45f, 0.05f);
            }
            return anim;
        }

        /// <summary>World landmarks (and derived joints) of a person standing as the humanoid, every score w; no legs.</summary>
        public static Vector4[] Body(float w)
        {
            // Every slot starts at zero with score 0; legs and any landmark not listed stay that
            // way.
            var v = new Vector4[(int)P.Count];
            foreach (var (i, x, y, z) in new[]
                     {
                         (P.Nose, 0f, 1.65f, 0.1f), (P.LeftEar, -0.08f, 1.65f, 0f), (P.LeftShoulder, -0.2f, 1.45f, 0f),
                         (P.LeftElbow, -0.5f, 1.45f, 0f), (P.LeftWrist, -0.8f, 1.45f, 0f), (P.LeftHip, -0.1f, 0.9f, 0f),
                     })
            {
                // For the nose the offset is 0 and x is kept, so the mirrored write repeats the
                // first one into the same slot.
                v[(int)i] = new Vector4(x, y, z, w);
                // Each right landmark follows its left one in the model's order, mirrored.
                v[(int)i + (i == P.Nose ? 0 : 1)] = new Vector4(i == P.Nose ? x : -x, y, z, w);
            }
            (v[(int)P.Neck], v[(int)P.HipCenter], v[(int)P.Head], v[(int)P.Spine]) =
                (new Vector4(0, 1.5f, 0, w), new Vector4(0, 1, 0, w), new Vector4(0, 1.6f, 0, w), new Vector4(0, 1.2f, 0, w));
            return v;
        }
    }
}
