using System.Collections.Generic;
using System.Linq;
using Components;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Game.GameHost;
using static Tests.Game.TrackingRig;
using B = UnityEngine.HumanBodyBones;
using P = PositionIndex;

namespace Tests.Game
{
    public class TrackingTests
    {
        private static Vector3 V(float x, float y, float z = 0) => new Vector3(x, y, z);

        private static void Near(Vector4 expected, Vector4 actual, float tolerance = 1e-3f)
        {
            var d = expected - actual;
            Assert.True(Mathf.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z + d.w * d.w) <= tolerance, $"off by {d.x}, {d.y}, {d.z}, {d.w}");
        }

        /// <summary>Eye corners (a, b) and mouth centre (c) of a face turned by euler: eyes 1 apart, mouth 1 below.</summary>
        private static (Vector3 a, Vector3 b, Vector3 c) FacePoints(Vector3 euler)
        {
            var q = Quaternion.Euler(euler);
            return (V(0.5f, 0.5f) - q * V(0.5f, 0), V(0.5f, 0.5f) + q * V(0.5f, 0), V(0.5f, 0.5f) - q * V(0, 1));
        }

        /// <summary>FastPose points: eyes (26, 42) level, face height (17, 34) 200, nose (0) noseX, 20 below the eyes; the rest missing.</summary>
        private static Vector2[] FastFace(float noseX)
        {
            var points = Enumerable.Repeat(new Vector2(-1, -1), 136).ToArray();
            (points[26], points[42], points[17], points[34], points[0]) =
                (new Vector2(100, 200), new Vector2(200, 200), new Vector2(150, 100), new Vector2(150, 300), new Vector2(noseX, 220));
            return points;
        }

        [Fact]
        public void Job9_FaceMeshNeedsAFace_FCBlendShapeTurnsTheHeadFromTheMesh()
        {
            GameHost.Start();
            var arch = Architecture;
            int sent = 0;
            arch.RegisterEvent<FaceMeshEvent>(_ => sent++);
            var camera = Scene<WebcamInput>("Camera");
            var (detect, mesh) = (FaceDetect(), FaceLandmark());
            foreach (var useCamera in new[] { false, true })
            {
                Scene<FaceLandmarkEntity>("FaceMesh", f =>
                {
                    (f.m_FaceDetectResource, f.m_FaceLandmarkResource) = useCamera ? (FaceDetect(), FaceLandmark()) : (detect, mesh);
                    (f._vis, f.preprocessShader) = (new ComputeShader(), new Shader());
                    (f.m_useCamera, f.m_image) = (useCamera, new Texture2D(640, 480));
                    Serialized(f, "_webcam", camera);
                });
            }
            Face<FCBlendShape>(FaceShapes, out var head, out _);
            Frames(5);
            // The inference stand-in's zero logits score every anchor 0.5, under the detector's 0.75:
            // no face on the image or the camera frames, so no FaceMeshEvent and the head stays.
            Assert.Equal(0, sent);
            Near(Vector3.zero, head.localEulerAngles);

            // The mesh as the landmark postprocess kernel writes it: eye corners 21, 251 and mouth
            // corners 397, 172 of a face turned (20, 30, 10).
            var (a, b, c) = FacePoints(V(20, 30, 10));
            var coords = new Vector4[468];
            (coords[21], coords[251], coords[397], coords[172]) = (a, b, c - (b - a) * 0.3f, c + (b - a) * 0.3f);
            mesh.postprocess.OnDispatch("0/_Output", () => coords);
            // One face on the image for one frame: logit 1 (0.73) stays under the detector's 0.75,
            // logit 3 (0.95) is a face, and its mesh is sent.
            foreach (var (logit, meshes) in new[] { (1f, 0), (3f, 1) })
            {
                var box = new float[16];
                (box[2], box[3]) = (40, 40);
                detect.model.AnswerNext("classificators", new[] { logit });
                detect.model.AnswerNext("regressors", box);
                Frames(1);
                Assert.Equal(meshes, sent);
            }
            // The head tweens to the detected face, pitch and roll mirrored.
            Frames(45);
            Near(V(340, 30, 350), head.localEulerAngles, 0.01f);
        }

        [Fact]
        public void Job10_BlendShapeEventWeightsListedMeshes_HeadAngleTweens()
        {
            GameHost.Start();
            var arch = Architecture;
            var fc = Face<FCBlendShape>(FaceShapes, out var head, out var fcMeshes);
            Face<BlendShapeControl>(ControlShapes, out _, out var controlMeshes);
            Frames(1);
            arch.SendEvent(new BlendShapeEvent(new Dictionary<string, float> { ["eyeBlink_L"] = 80, ["eyeBlinkLeft"] = 60, ["noSuchShape"] = 5 }));
            foreach (var mesh in MeshNames)
            {
                // Both blink lists leave out the wet layer; each rig takes only its own spelling.
                float listed = mesh == "wetLayer_mesh" ? 0 : 1;
                Assert.Equal(80 * listed, Weight(fcMeshes[mesh], "eyeBlink_L"));
                Assert.Equal(60 * listed, Weight(controlMeshes[mesh], "eyeBlinkLeft"));
                Assert.Equal(80 * listed, FaceShapes.Sum(s => Weight(fcMeshes[mesh], s)));
                Assert.Equal(60 * listed, ControlShapes.Sum(s => Weight(controlMeshes[mesh], s)));
            }

            fc.HeadAngleProperty.Value = V(0, -30);
            Frames(16);
            Assert.InRange(head.localEulerAngles.y, 340, 350);
            // A new angle while turning: the head stops there, not at the old target.
            fc.HeadAngleProperty.Value = V(0, -20);
            Frames(40);
            Near(V(0, 340), head.localEulerAngles, 0.01f);
        }

        [Fact]
        public void Job11_FastPoseSends136Points_BlendShapeControlHeadFollows()
        {
            GameHost.Start();
            var arch = Architecture;
            var sent = new List<Vector2[]>();
            arch.RegisterEvent<FastPoseData>(d => sent.Add(d.m_coords.ToArray()));
            var post = new ComputeShader();
            var view = Scene<RawImage>("View");
            Scene<FastposeDetect>("FastPose", f =>
            {
                (f.displayPoints, f.m_rawimage, f.m_image) = (true, view, new Texture2D(480, 640));
                (f.preprocess, f.postprocess1) = (new ComputeShader(), post);
                f.m_model = Model(new[] { 1, 1, 1, 1, 1, 256, 192, 3 }, ("landmarks", 64 * 48 * 136), ("maxvals", 136));
            });
            var control = Face<BlendShapeControl>(ControlShapes, out var head, out _);
            Frames(2);
            // Zero outputs leave all 136 points at the origin: a face of no size has no angle, and
            // none is published.
            Assert.Equal(2, sent.Count);
            Assert.All(sent, points => Assert.Equal(136, points.Length));
            Assert.All(sent.SelectMany(points => points), p => Assert.Equal(Vector2.zero, p));
            Assert.Equal(Vector3.zero, control.HeadAngleProperty.Value);
            Assert.Equal(512, view.texture.width);

            // The points as the postprocess kernel writes them into its _coords buffer: the nose half
            // a face width right of the centre.
            var points = FastFace(175);
            ((ComputeBuffer)post.GetRecorded("0/_coords")).SetData(points);
            Frames(40);
            Assert.Equal(points, sent.Last());
            // Pitch from the nose's drop below the eye line over 0.3 of the face height.
            float yaw = Mathf.Sin(0.5f) * 180 / Mathf.PI, pitch = Mathf.Sin(-1 / 3f) * 180 / Mathf.PI;
            Near(V(yaw, 0, pitch), control.HeadAngleProperty.Value);
            Near(V(yaw, 0, 360 + pitch), head.localEulerAngles, 0.01f);
        }

        [Fact]
        public void Job12_BodyPoseEventsCarryTheDerivedJoints()
        {
            GameHost.Start();
            var arch = Architecture;
            var sent = new List<(int index, Vector4[] coords, float x)>();
            arch.RegisterEvent<BodyPoseEvent>(e => sent.Add((e.m_index, e.m_coords.ToArray(), e.m_detect.center.x)));
            var image = new Texture2D(640, 480);
            var view = Scene<RawImage>("View");
            var (detect, landmark) = (PoseDetect(), PoseLandmark());
            var pose = Scene<PoseDetectEntity>("Pose", p => (p.m_PoseDetectionResource, p.m_PoseLandmarkResource, p.m_image, p.m_view) = (detect, landmark, image, view));
            Frames(4);
            // Zero scores: the detector counts nobody, so PoseDetectEntity withholds its event.
            Assert.Empty(sent);
            Assert.Same(image, view.texture);

            // Two people, the first found right of the second: the suppression kernel writes both into
            // _output and _outputCount, and the smoothing kernel writes each region's world landmarks
            // (the region the crop kernel was given) into _postOutput, the four derived slots empty.
            // Person 0 is the left one, with its own region's landmarks; both carry the derived joints.
            var bodies = new[] { Body(0.9f), Body(0.7f).Select(b => b + new Vector4(1, 0, 2, 0)).ToArray() };
            detect.postProcess2CS.OnDispatch("0/_output", () => new[] { new PoseDetection { center = new Vector2(0.7f, 0.5f) }, new PoseDetection { center = new Vector2(0.3f, 0.5f) } });
            detect.postProcess2CS.OnDispatch("0/_outputCount", () => new[] { 2 });
            landmark.postProcess2CS.OnDispatch("0/_postOutput", () => bodies[(int)landmark.preProcessCS.GetRecorded("_regionindex")].Take((int)P.Neck).Concat(new Vector4[4]).ToArray());
            pose.humanCount = 2;
            Frames(3);
            Assert.Equal(new[] { 0, 1 }, sent.Select(e => e.index).Distinct().Order());
            foreach (var (index, coords, x) in sent)
            {
                Assert.Equal(index == 0 ? 0.3f : 0.7f, x);
                Derived(coords, index == 0 ? new Vector4(1, 0, 2, 0.7f) : new Vector4(0, 0, 0, 0.9f));
            }
            // The left one walks off: the one found is person 0, not the detection read last frame.
            detect.postProcess2CS.OnDispatch("0/_outputCount", () => new[] { 1 });
            Frames(1);
            sent.Clear();
            Frames(2);
            Assert.Equal((0, 0.7f), (Assert.Single(sent).index, sent[0].x));
            Derived(sent[0].coords, new Vector4(0, 0, 0, 0.9f));
            Object.Destroy(pose.gameObject);
            Frames(2);
            sent.Clear();

            var onePose = PoseLandmark();
            Scene<OnePoseDetectEntity>("OnePose", p => (p.m_PoseDetectionResource, p.m_PoseLandmarkResource, p.m_image, p.m_view) = (PoseDetect(), onePose, image, view));
            Frames(2);
            // OnePoseDetectEntity sends its first region whatever the detector found: zeros here.
            Assert.All(Assert.Single(sent).coords, p => Assert.Equal(new Vector4(), p));

            // World landmarks as the smoothing kernel writes them into its _postOutput buffer, the four
            // derived slots empty.
            var body = Body(0.9f).Take((int)P.Neck).Concat(new Vector4[4]).ToArray();
            ((ComputeBuffer)onePose.postProcess2CS.GetRecorded("0/_postOutput")).SetData(body);
            Frames(2);
            Derived(sent.Last().coords, new Vector4(0, 0, 0, 0.9f));
        }

        /// <summary>The joints derived from a Body landmark set placed at offset (w its score).</summary>
        private static void Derived(Vector4[] v, Vector4 offset)
        {
            foreach (var (joint, y) in new[] { (P.Neck, 1.45f), (P.HipCenter, 0.955f), (P.Head, 1.65f), (P.Spine, 1.175f) })
                Near(offset + new Vector4(0, y, 0, 0), v[(int)joint]);
        }

        [Fact]
        public void Job13_PoseControlTurnsJointsToThePose_LowScoreJointsGoBackToRest()
        {
            GameHost.Start();
            var arch = Architecture;
            var anim = Humanoid(out var nose, out var leftEar, out var rightEar);
            var control = Scene<PoseControl>("PoseControl", p => (p.m_ModelObject, p.m_Nose, p.m_LeftEar, p.m_RightEar) = (anim.gameObject, nose, leftEar, rightEar));
            Frames(1);
            Assert.Equal(anim.GetBoneTransform(B.RightEye), control.JointPoints[(int)P.RightEye].Transform);
            Vector3 Arm(B from, B to) => (anim.GetBoneTransform(to).position - anim.GetBoneTransform(from).position).normalized;
            var head = anim.GetBoneTransform(B.Head);
            var headRest = head.rotation;

            // The right arm raised, the forearm leaning forward; the rest as the avatar stands. Another
            // person's pose (index 1) moves nothing.
            var pose = Body(0.9f);
            (pose[(int)P.RightElbow], pose[(int)P.RightWrist]) = (new Vector4(0.2f, 1.75f, 0, 0.9f), new Vector4(0.2f, 2f, 0.15f, 0.9f));
            arch.SendEvent(new BodyPoseEvent(pose, default, 1));
            Frames(5);
            Near(V(1, 0), Arm(B.RightUpperArm, B.RightLowerArm));
            arch.SendEvent(new BodyPoseEvent(pose, default, 0));
            Frames(60);
            Near(V(0, 1), Arm(B.RightUpperArm, B.RightLowerArm));
            Near(V(0, 0.25f, 0.15f).normalized, Arm(B.RightLowerArm, B.RightHand));
            Near(V(-1, 0), Arm(B.LeftUpperArm, B.LeftLowerArm));
            Assert.True(Quaternion.Angle(headRest, head.rotation) < 0.1f);

            // The elbow's score drops under the threshold: shoulder and elbow ease back to rest.
            pose[(int)P.RightElbow].w = 0;
            arch.SendEvent(new BodyPoseEvent(pose, default, 0));
            Frames(30);
            Assert.InRange(Arm(B.RightUpperArm, B.RightLowerArm).x, 0.1f, 0.8f);
            Frames(900);
            Near(V(1, 0), Arm(B.RightUpperArm, B.RightLowerArm), 0.01f);
            Near(V(1, 0), Arm(B.RightLowerArm, B.RightHand), 0.01f);
        }

        [Fact]
        public void Job14_PoseSimilarityPicksNormalisesAndCompares()
        {
            var coords = new Vector4[37];
            (coords[0], coords[1], coords[2]) = (new Vector4(1, 2, 0, 1), new Vector4(6, 4, 5, 1), new Vector4(10, 3, 1, 1));
            PoseSimilarityData Pick(Vector4[] c, params int[] indexs) => new PoseSimilarityData(new BodyPoseEvent(c, default), indexs);
            var picked = Pick(coords, 1, 2, 0, 40);
            // Index 40 is past the pose: a zero entry that moves neither the minimum nor the maximum.
            Assert.Equal(new Vector4(), picked.m_coords[3]);
            Assert.Equal(V(1, 2), picked.m_min);
            Assert.Equal(10, picked.m_max);

            // Shifted by the minimum, divided by the maximum, then scaled to one unit vector.
            var pose = Pick(coords, 0, 1, 2).Normalization();
            var norm = Mathf.Sqrt(0.25f + 0.04f + 0.25f + 0.81f + 0.01f + 0.01f);
            Near(new Vector4(), pose.m_coords[0]);
            Near(V(0.5f, 0.2f, 0.5f) / norm, pose.m_coords[1]);
            Near(V(0.9f, 0.1f, 0.1f) / norm, pose.m_coords[2]);

            // The same pose moved and scaled is a match; another pose is not.
            var same = Pick(coords.Select(c => c * 2 + new Vector4(5, 5, 5, 0)).ToArray(), 0, 1, 2).Normalization();
            Assert.Equal(1, pose.CosineSimilarity(same), 4);
            coords[2] = new Vector4(1, 9, 1, 1);
            Assert.InRange(pose.CosineSimilarity(Pick(coords, 0, 1, 2).Normalization()), -1, 0.9f);
        }

        [Fact]
        public void Job15_FaceGeometry()
        {
            // Segment intersection (z ignored): crossing, vertical against sloped, horizontal against
            // sloped; no single point for two verticals, two horizontals, parallels, or a miss.
            Assert.Equal(V(1, 1), FastPose.GetIntersection(V(0, 0, 5), V(2, 2, 5), V(0, 2), V(2, 0)));
            Assert.Equal(V(1, 1), FastPose.GetIntersection(V(1, 0), V(1, 3), V(0, 0), V(2, 2)));
            Assert.Equal(V(1, 2), FastPose.GetIntersection(V(0, 0), V(2, 4), V(0, 2), V(3, 2)));
            Assert.Equal(Vector3.zero, FastPose.GetIntersection(V(0, 0), V(0, 2), V(1, 0), V(1, 2)));
            Assert.Equal(Vector3.zero, FastPose.GetIntersection(V(0, 0), V(2, 0), V(0, 1), V(2, 1)));
            Assert.Equal(Vector3.zero, FastPose.GetIntersection(V(0, 0), V(2, 2), V(0, 1), V(2, 3)));
            Assert.Equal(Vector3.zero, FastPose.GetIntersection(V(0, 0), V(1, 1), V(3, 0), V(2, 1)));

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
            var turned = FacePoints(V(20, 30, 10));
            Near(V(20, 30, 10) / 180, MathUtil.rollPitchYaw(turned.a, turned.b, turned.c));
        }

        [Fact]
        public void BlendShapeTables_EveryNameReachesItsOwnShape()
        {
            GameHost.Start();
            var arch = Architecture;
            Face<FCBlendShape>(FaceShapes, out _, out var fc);
            Face<BlendShapeControl>(ControlShapes, out _, out var control);
            Frames(1);
            for (int i = 0; i < FaceShapes.Length; i++)
            {
                arch.SendEvent(new BlendShapeEvent(new Dictionary<string, float> { [FaceShapes[i]] = i + 1, [ControlShapes[i]] = i + 1 }));
                // Every list holds the head mesh; the shape sits at another index on each mesh.
                Assert.Equal(i + 1, Weight(fc["head_mesh"], FaceShapes[i]));
                Assert.Equal(i + 1, Weight(control["head_mesh"], ControlShapes[i]));
            }
            // Jaw shapes move the head mesh only; brows move the upper lashes, not the lower.
            Assert.Equal(new float[] { 0, 0, 1, 0, 1 }, new[] { Weight(fc["eyeshadow_mesh"], "jawOpen"), Weight(control["eyeshadow_mesh"], "jawOpen"),
                Weight(fc["eyeLashesUpper_mesh"], "browDown_L"), Weight(fc["eyelashesLower_mesh"], "browDown_L"), Weight(control["eyeLashesUpper_mesh"], "browDownLeft") });
        }

        [Fact]
        public void BlendShapeControl_PublishesTheHeadAngleOnlyPastTheThreshold()
        {
            GameHost.Start();
            var arch = Architecture;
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
            var face = new Detection { score = 0.9f, center = new Vector2(0.4f, 0.5f), extent = new Vector2(0.2f, 0.1f), leftEye = new Vector2(0.45f, 0.55f), rightEye = new Vector2(0.35f, 0.55f) };
            var (smooth, raw) = (new FaceRegion(), new FaceRegion());
            Vector3 Centre(FaceRegion r) => r.CropMatrix.MultiplyPoint(V(0.5f, 0.5f));
            Vector3 Across(FaceRegion r) => r.CropMatrix.MultiplyPoint(V(1, 0.5f)) - r.CropMatrix.MultiplyPoint(V(0, 0.5f));
            Assert.True(smooth.TryUpdateWithDetection(face, true));
            // The crop's centre lands on the box centre; its side is 1.5 times the box's longer side.
            Near(V(0.4f, 0.5f), Centre(smooth));
            Near(V(0.3f, 0), Across(smooth));

            face.center = new Vector2(0.6f, 0.5f);
            smooth.TryUpdateWithDetection(face, true);
            raw.TryUpdateWithDetection(face, false);
            Near(V(0.6f, 0.5f), Centre(raw));
            Assert.InRange(Centre(smooth).x, 0.41f, 0.5f);

            // The crop's x axis runs along the eyes; an empty box changes nothing.
            (face.leftEye, face.rightEye) = (new Vector2(0.65f, 0.6f), new Vector2(0.55f, 0.5f));
            raw.TryUpdateWithDetection(face, false);
            Near(V(0.3f, 0.3f) / Mathf.Sqrt(2), Across(raw));
            var kept = raw.CropMatrix;
            Assert.False(raw.TryUpdateWithDetection(new Detection(), false));
            Assert.Equal(kept, raw.CropMatrix);
        }
    }
}
