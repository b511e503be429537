using System.Collections.Generic;
using System.Linq;
using Components;
using Components.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Game.TrackingRig;

namespace Tests.Game
{
    public class TrackingTests
    {
        private static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
            Assert.True((expected - actual).magnitude <= tolerance, $"expected {Show(expected)}, got {Show(actual)}");

        private static string Show(Vector4 v) => $"({v.x}, {v.y}, {v.z}, {v.w})";

        private static void Near(Vector4 expected, Vector4 actual)
        {
            var d = expected - actual;
            Assert.True(Mathf.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z + d.w * d.w) <= 1e-3f, $"expected {Show(expected)}, got {Show(actual)}");
        }

        private static readonly Vector3 Right = new Vector3(1, 0, 0), Up = new Vector3(0, 1, 0);

        private static FaceLandmarkEntity FaceMesh(System.Action<FaceLandmarkEntity> source) => Scene<FaceLandmarkEntity>("FaceMesh", f =>
        {
            f.m_FaceDetectResource = FaceDetect();
            f.m_FaceLandmarkResource = FaceLandmark();
            f._vis = new ComputeShader();
            f.preprocessShader = new Shader();
            source(f);
        });

        /// <summary>Eye corners (a, b) and mouth centre (c) of a face turned by euler, eyes 1 apart, mouth 1 below.</summary>
        private static (Vector3 a, Vector3 b, Vector3 c) FacePoints(Vector3 euler)
        {
            var q = Quaternion.Euler(euler);
            var offset = new Vector3(0.5f, 0.5f, 0);
            return (offset - q * new Vector3(0.5f, 0, 0), offset + q * new Vector3(0.5f, 0, 0), offset - q * Up);
        }

        [Fact]
        public void Job9_FaceMeshNeedsAFace_FCBlendShapeTurnsTheHeadFromTheMesh()
        {
            var arch = StartGame();
            int sent = 0;
            arch.RegisterEvent<FaceMeshEvent>(_ => sent++);
            var camera = Scene<WebcamInput>("Camera");
            FaceMesh(f => f.m_image = new Texture2D(640, 480));
            FaceMesh(f =>
            {
                f.m_useCamera = true;
                Serialized(f, "_webcam", camera);
            });
            Face<FCBlendShape>(FaceShapes, out var head, out _);
            Frames(5);
            // The inference stand-in's zero logits score every anchor 0.5, under the detector's 0.75:
            // no face on the image or the camera frames, so no FaceMeshEvent and the head stays.
            Assert.Equal(0, sent);
            Near(Vector3.zero, head.localEulerAngles);

            // A mesh as the landmark detector sends it: eye corners 21 and 251, mouth corners 397 and
            // 172 on a face turned (20, 30, 10); the head tweens at 60 degrees a second to it, pitch
            // and roll mirrored.
            var (a, b, c) = FacePoints(new Vector3(20, 30, 10));
            var coords = new Vector4[468];
            coords[21] = a;
            coords[251] = b;
            coords[397] = c - (b - a) * 0.3f;
            coords[172] = c + (b - a) * 0.3f;
            arch.SendEvent(new FaceMeshEvent(coords));
            Frames(15);
            Assert.InRange(head.localEulerAngles.y, 5, 25);
            Frames(30);
            Near(new Vector3(340, 30, 350), head.localEulerAngles, 0.01f);
        }

        [Fact]
        public void Job10_BlendShapeEventWeightsListedMeshes_HeadAngleTweens()
        {
            var arch = StartGame();
            var fc = Face<FCBlendShape>(FaceShapes, out var head, out var fcMeshes);
            Face<BlendShapeControl>(ControlShapes, out _, out var controlMeshes);
            Frames(1);
            arch.SendEvent(new BlendShapeEvent(new Dictionary<string, float> { { "eyeBlink_L", 80 }, { "eyeBlinkLeft", 60 }, { "noSuchShape", 5 } }));
            foreach (var mesh in MeshNames)
            {
                // Both blink lists leave out the wet layer; each rig takes only its own spelling.
                Assert.Equal(mesh == "wetLayer_mesh" ? 0 : 80, Weight(fcMeshes[mesh], "eyeBlink_L"));
                Assert.Equal(mesh == "wetLayer_mesh" ? 0 : 60, Weight(controlMeshes[mesh], "eyeBlinkLeft"));
                Assert.Equal(mesh == "wetLayer_mesh" ? 0 : 80, FaceShapes.Sum(s => Weight(fcMeshes[mesh], s)));
                Assert.Equal(mesh == "wetLayer_mesh" ? 0 : 60, ControlShapes.Sum(s => Weight(controlMeshes[mesh], s)));
            }

            fc.HeadAngleProperty.Value = new Vector3(0, -30, 0);
            Frames(16);
            Assert.InRange(head.localEulerAngles.y, 340, 350);
            Frames(20);
            Near(new Vector3(0, 330, 0), head.localEulerAngles, 0.01f);
        }

        [Fact]
        public void Job11_FastPoseSends136Points_BlendShapeControlHeadFollows()
        {
            var arch = StartGame();
            FastPoseData last = null;
            int sent = 0;
            arch.RegisterEvent<FastPoseData>(d =>
            {
                last = d;
                sent++;
            });
            var post = new ComputeShader();
            var view = Scene<RawImage>("View");
            Scene<FastposeDetect>("FastPose", f =>
            {
                f.displayPoints = true;
                f.m_rawimage = view;
                f.m_image = new Texture2D(480, 640);
                f.preprocess = new ComputeShader();
                f.postprocess1 = post;
                f.m_model = Model(new[] { 1, 1, 1, 1, 1, 256, 192, 3 }, ("landmarks", 64 * 48 * 136), ("maxvals", 136));
            });
            var control = Face<BlendShapeControl>(ControlShapes, out var head, out _);
            Frames(2);
            // Zero outputs leave all 136 points at the origin: a face of no size gives no angle, and
            // nothing is published.
            Assert.Equal(2, sent);
            Assert.Equal(136, last.m_coords.Length);
            Assert.All(last.m_coords, p => Assert.Equal(Vector2.zero, p));
            Assert.Equal(Vector3.zero, control.HeadAngleProperty.Value);
            Assert.Equal(512, view.texture.width);

            // The points as the postprocess kernel writes them into its _coords buffer: eyes level,
            // the nose half a face width right of the centre.
            var points = FastFace(175);
            ((ComputeBuffer)post.GetRecorded("0/_coords")).SetData(points);
            Frames(40);
            Assert.Equal(points[0], last.m_coords[0]);
            float yaw = Mathf.Sin(0.5f) * 180 / Mathf.PI;
            Near(new Vector3(yaw, 0, 0), control.HeadAngleProperty.Value);
            Near(new Vector3(yaw, 0, 0), head.localEulerAngles, 0.01f);
        }

        private static Vector2[] FastFace(float noseX)
        {
            var points = Enumerable.Repeat(new Vector2(-1, -1), 136).ToArray();
            points[26] = new Vector2(100, 200);
            points[42] = new Vector2(200, 200);
            points[17] = new Vector2(150, 100);
            points[34] = new Vector2(150, 300);
            points[0] = new Vector2(noseX, 240);
            return points;
        }

        [Fact]
        public void Job12_BodyPoseEventsCarryTheDerivedJoints()
        {
            var arch = StartGame();
            var sent = new List<Vector4[]>();
            arch.RegisterEvent<BodyPoseEvent>(e => sent.Add(e.m_coords.ToArray()));
            var image = new Texture2D(640, 480);
            var view = Scene<RawImage>("View");
            Scene<PoseDetectEntity>("Pose", p =>
            {
                p.m_PoseDetectionResource = PoseDetect();
                p.m_PoseLandmarkResource = PoseLandmark();
                p.m_image = image;
                p.m_view = view;
            });
            Frames(4);
            // Zero scores: the detector counts nobody, so PoseDetectEntity withholds its event.
            Assert.Empty(sent);
            Assert.Same(image, view.texture);

            var landmark = PoseLandmark();
            Scene<OnePoseDetectEntity>("OnePose", p =>
            {
                p.m_PoseDetectionResource = PoseDetect();
                p.m_PoseLandmarkResource = landmark;
                p.m_image = image;
                p.m_view = view;
            });
            Frames(1);
            // OnePoseDetectEntity sends its first region whatever the detector found: zeros here.
            Assert.All(Assert.Single(sent), p => Assert.Equal(new Vector4(), p));

            // World landmarks as the smoothing kernel writes them into its _postOutput buffer; the
            // four derived slots left empty.
            var body = Body(0.9f);
            for (int i = PositionIndex.Neck.Int(); i < body.Length; i++) body[i] = new Vector4();
            ((ComputeBuffer)landmark.postProcess2CS.GetRecorded("0/_postOutput")).SetData(body);
            Frames(2);
            var v = sent.Last();
            Near(new Vector4(0, 1.45f, 0, 0.9f), v[PositionIndex.Neck.Int()]);
            Near(new Vector4(0, 0.955f, 0, 0.9f), v[PositionIndex.HipCenter.Int()]);
            Near(new Vector4(0, 1.65f, 0, 0.9f), v[PositionIndex.Head.Int()]);
            Near(new Vector4(0, 1.175f, 0, 0.9f), v[PositionIndex.Spine.Int()]);
        }

        [Fact]
        public void Job13_PoseControlTurnsJointsToThePose_LowScoreJointsGoBackToRest()
        {
            var arch = StartGame();
            var anim = Humanoid(out var nose, out var leftEar, out var rightEar);
            Scene<PoseControl>("PoseControl", p =>
            {
                p.m_ModelObject = anim.gameObject;
                p.m_Nose = nose;
                p.m_LeftEar = leftEar;
                p.m_RightEar = rightEar;
            });
            Frames(1);
            var shoulder = anim.GetBoneTransform(HumanBodyBones.RightUpperArm);
            var elbow = anim.GetBoneTransform(HumanBodyBones.RightLowerArm);
            var hand = anim.GetBoneTransform(HumanBodyBones.RightHand);
            var leftShoulder = anim.GetBoneTransform(HumanBodyBones.LeftUpperArm);
            var leftElbow = anim.GetBoneTransform(HumanBodyBones.LeftLowerArm);
            var headBone = anim.GetBoneTransform(HumanBodyBones.Head);
            var headRest = headBone.rotation;

            // The right arm raised, the forearm leaning forward; the rest as the avatar stands.
            var pose = Body(0.9f);
            pose[PositionIndex.RightElbow.Int()] = new Vector4(0.2f, 1.75f, 0, 0.9f);
            pose[PositionIndex.RightWrist.Int()] = new Vector4(0.2f, 2f, 0.15f, 0.9f);
            arch.SendEvent(new BodyPoseEvent(pose, default, 1));
            Frames(5);
            Near(Right, (elbow.position - shoulder.position).normalized);
            arch.SendEvent(new BodyPoseEvent(pose, default, 0));
            Frames(60);
            Near(Up, (elbow.position - shoulder.position).normalized);
            Near(((Vector3)(pose[PositionIndex.RightWrist.Int()] - pose[PositionIndex.RightElbow.Int()])).normalized, (hand.position - elbow.position).normalized);
            Near(Right * -1, (leftElbow.position - leftShoulder.position).normalized);
            Assert.True(Quaternion.Angle(headRest, headBone.rotation) < 0.1f);

            // The elbow's score drops under the threshold: shoulder and elbow ease back to rest.
            pose[PositionIndex.RightElbow.Int()].w = 0;
            arch.SendEvent(new BodyPoseEvent(pose, default, 0));
            Frames(30);
            Assert.InRange(System.MathF.Acos(Vector3.Dot(Right, (elbow.position - shoulder.position).normalized)) * Mathf.Rad2Deg, 30, 85);
            Frames(900);
            Near(Right, (elbow.position - shoulder.position).normalized, 0.01f);
            Near(Right, (hand.position - elbow.position).normalized, 0.01f);
        }

        [Fact]
        public void Job14_PoseSimilarityPicksNormalisesAndCompares()
        {
            var coords = new Vector4[37];
            coords[0] = new Vector4(1, 2, 0, 1);
            coords[1] = new Vector4(6, 4, 5, 1);
            coords[2] = new Vector4(10, 3, 1, 1);
            var picked = new PoseSimilarityData(new BodyPoseEvent(coords, default), new[] { 1, 2, 0, 40 });
            // Index 40 is past the pose: a zero entry that moves neither the minimum nor the maximum.
            Assert.Equal(new Vector4(), picked.m_coords[3]);
            Assert.Equal(new Vector3(1, 2, 0), picked.m_min);
            Assert.Equal(10, picked.m_max);

            var pose = new PoseSimilarityData(new BodyPoseEvent(coords, default), new[] { 0, 1, 2 }).Normalization();
            // Shifted by the minimum, divided by the maximum, then scaled to one unit vector.
            var norm = Mathf.Sqrt(0.5f * 0.5f + 0.2f * 0.2f + 0.5f * 0.5f + 0.9f * 0.9f + 0.1f * 0.1f + 0.1f * 0.1f);
            Near(new Vector4(), pose.m_coords[0]);
            Near(new Vector4(0.5f, 0.2f, 0.5f, 0) / norm, pose.m_coords[1]);
            Near(new Vector4(0.9f, 0.1f, 0.1f, 0) / norm, pose.m_coords[2]);

            // The same pose moved and scaled is a match; another pose is not.
            var moved = coords.Select(c => c * 2 + new Vector4(5, 5, 5, 0)).ToArray();
            var same = new PoseSimilarityData(new BodyPoseEvent(moved, default), new[] { 0, 1, 2 }).Normalization();
            Assert.Equal(1, pose.CosineSimilarity(same), 4);
            coords[2] = new Vector4(1, 9, 1, 1);
            var other = new PoseSimilarityData(new BodyPoseEvent(coords, default), new[] { 0, 1, 2 }).Normalization();
            Assert.InRange(pose.CosineSimilarity(other), -1, 0.9f);
        }

        [Fact]
        public void Job15_FaceGeometry()
        {
            // Segment intersection: a crossing, a vertical against a sloped one, and every no-point case.
            Assert.Equal(new Vector3(1, 1, 0), FastPose.GetIntersection(new Vector3(0, 0, 5), new Vector3(2, 2, 5), new Vector3(0, 2, 0), new Vector3(2, 0, 0)));
            Assert.Equal(new Vector3(1, 1, 0), FastPose.GetIntersection(new Vector3(1, 0, 0), new Vector3(1, 3, 0), new Vector3(0, 0, 0), new Vector3(2, 2, 0)));
            Assert.Equal(new Vector3(1, 2, 0), FastPose.GetIntersection(new Vector3(0, 0, 0), new Vector3(2, 4, 0), new Vector3(0, 2, 0), new Vector3(3, 2, 0)));
            Assert.Equal(Vector3.zero, FastPose.GetIntersection(new Vector3(0, 0, 0), new Vector3(0, 2, 0), new Vector3(1, 0, 0), new Vector3(1, 2, 0)));
            Assert.Equal(Vector3.zero, FastPose.GetIntersection(new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 1, 0), new Vector3(2, 1, 0)));
            Assert.Equal(Vector3.zero, FastPose.GetIntersection(new Vector3(0, 0, 0), new Vector3(2, 2, 0), new Vector3(0, 1, 0), new Vector3(2, 3, 0)));
            Assert.Equal(Vector3.zero, FastPose.GetIntersection(new Vector3(0, 0, 0), new Vector3(1, 1, 0), new Vector3(3, 0, 0), new Vector3(2, 1, 0)));

            // Angles in degrees from 2D landmarks.
            Assert.Equal(45, FastPose.getRoll(new Vector2(0, 0), new Vector2(1, 1)), 3);
            Assert.Equal(0, FastPose.getRoll(new Vector2(1, 0), new Vector2(1, 5)));
            Assert.Equal(48.21f, FastPose.getYaw(150, 100, 100), 2);
            Assert.Equal(-48.21f, FastPose.getPitch(200, 100, 100f / 0.3f), 2);
            Assert.Equal(new Vector2(0, 18), FastPose.getYawPitch(new Vector2(0, -0.5f), new Vector2(-1, 0), new Vector2(1, 0)));
            Assert.Equal(new Vector2(72, 21), FastPose.getYawPitch(new Vector2(-1, 2), new Vector2(-1, 0), new Vector2(1, 0)));

            // Head angles of a level face and of one turned by Euler (20, 30, 10), as fractions of pi.
            var level = FacePoints(Vector3.zero);
            Near(Vector3.zero, MathUtil.rollPitchYaw(level.a, level.b, level.c));
            var turned = FacePoints(new Vector3(20, 30, 10));
            Near(new Vector3(20, 30, 10) / 180, MathUtil.rollPitchYaw(turned.a, turned.b, turned.c));
        }

        [Fact]
        public void BlendShapeTables_EveryNameReachesItsOwnShape()
        {
            var arch = StartGame();
            Face<FCBlendShape>(FaceShapes, out _, out var fcMeshes);
            Face<BlendShapeControl>(ControlShapes, out _, out var controlMeshes);
            Frames(1);
            for (int i = 0; i < FaceShapes.Length; i++)
            {
                arch.SendEvent(new BlendShapeEvent(new Dictionary<string, float> { [FaceShapes[i]] = i + 1, [ControlShapes[i]] = i + 1 }));
                // Every list holds the head mesh; the shape sits at another index on each mesh.
                Assert.Equal(i + 1, Weight(fcMeshes["head_mesh"], FaceShapes[i]));
                Assert.Equal(i + 1, Weight(controlMeshes["head_mesh"], ControlShapes[i]));
            }
            // Jaw and mouth shapes move the head mesh only; brows move the lashes above, not below.
            Assert.Equal(0, Weight(fcMeshes["eyeshadow_mesh"], "jawOpen"));
            Assert.Equal(0, Weight(controlMeshes["eyeshadow_mesh"], "jawOpen"));
            Assert.NotEqual(0, Weight(fcMeshes["eyeLashesUpper_mesh"], "browDown_L"));
            Assert.Equal(0, Weight(fcMeshes["eyelashesLower_mesh"], "browDown_L"));
            Assert.NotEqual(0, Weight(controlMeshes["eyeLashesUpper_mesh"], "browDownLeft"));
            Assert.Equal(0, Weight(controlMeshes["eyelashesLower_mesh"], "browDownLeft"));
        }

        [Fact]
        public void BlendShapeControl_PublishesTheHeadAngleOnlyPastTheThreshold()
        {
            var arch = StartGame();
            var control = Face<BlendShapeControl>(ControlShapes, out _, out _);
            Frames(1);
            arch.SendEvent(new FastPoseData(FastFace(175)));
            var published = control.HeadAngleProperty.Value;
            // Half a degree more yaw stays under the 1 degree threshold; four more passes it.
            arch.SendEvent(new FastPoseData(FastFace(175.5f)));
            Assert.Equal(published, control.HeadAngleProperty.Value);
            arch.SendEvent(new FastPoseData(FastFace(180)));
            Assert.Equal(Mathf.Sin(0.6f) * 180 / Mathf.PI, control.HeadAngleProperty.Value.x, 3);
        }

        [Fact]
        public void FaceRegion_SmoothsOneFaceOverTime_TakesEachDetectionWhenNot()
        {
            EngineHost.Reset();
            EngineHost.Frame();
            var first = new Detection { score = 0.9f, center = new Vector2(0.4f, 0.5f), extent = new Vector2(0.2f, 0.1f), leftEye = new Vector2(0.45f, 0.55f), rightEye = new Vector2(0.35f, 0.55f) };
            var moved = first;
            moved.center = new Vector2(0.6f, 0.5f);
            var smooth = new FaceRegion();
            var raw = new FaceRegion();
            Assert.True(smooth.TryUpdateWithDetection(first, true));
            // The crop's centre lands on the box centre; its side is 1.5 times the box's longer side.
            Near(new Vector3(0.4f, 0.5f, 0), smooth.CropMatrix.MultiplyPoint(new Vector3(0.5f, 0.5f, 0)));
            Near(new Vector3(0.3f, 0, 0), smooth.CropMatrix.MultiplyPoint(new Vector3(1, 0.5f, 0)) - smooth.CropMatrix.MultiplyPoint(new Vector3(0, 0.5f, 0)));

            smooth.TryUpdateWithDetection(moved, true);
            raw.TryUpdateWithDetection(moved, false);
            Near(new Vector3(0.6f, 0.5f, 0), raw.CropMatrix.MultiplyPoint(new Vector3(0.5f, 0.5f, 0)));
            Assert.InRange(smooth.CropMatrix.MultiplyPoint(new Vector3(0.5f, 0.5f, 0)).x, 0.41f, 0.5f);

            // The crop's x axis runs along the eyes; an empty box changes nothing.
            moved.leftEye = new Vector2(0.65f, 0.6f);
            moved.rightEye = new Vector2(0.55f, 0.5f);
            raw.TryUpdateWithDetection(moved, false);
            var along = raw.CropMatrix.MultiplyPoint(new Vector3(1, 0.5f, 0)) - raw.CropMatrix.MultiplyPoint(new Vector3(0, 0.5f, 0));
            Near(new Vector3(0.3f, 0.3f, 0) / Mathf.Sqrt(2), along);
            var kept = raw.CropMatrix;
            Assert.False(raw.TryUpdateWithDetection(new Detection(), false));
            Assert.Equal(kept, raw.CropMatrix);
        }
    }
}
