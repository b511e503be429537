/*
 * Tests for the video detection pipeline. Two end-to-end tests register a scene prefab, spawn its
 * entity, load a synthetic MP4 and pump the host until the entity deactivates, then read back the
 * serialized result file. Other tests seed network outputs and call the YOLO and face detectors
 * directly, or feed events into VideoDetectData to check its ordering, range building and class
 * filtering. The prefab helpers give every entity in a prefab one class id and blank resources
 * whose model returns queued answers. WriteMp4 nests length-prefixed boxes so the player can read
 * a duration, a size and a frame count without any media data.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Components.Framework;
using Components.Framework.ECS;
using Components.Utils;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class VideoTests
    {
        // Jobs 6 and 7: spawn, load an MP4, run frames until the entity parks itself; twice, the second
        // time from the pool. The network finds one object (one face, near a stored one) on each video's
        // first frame and nothing after: the file keeps the video's path, size and duration and that
        // frame, at the player's time, 0, also on the reused instance.
        [Fact]
        public void VideoObjectDetectTurnsAnMp4IntoItsResultFile()
        {
            string dir = GameHost.Start();
            var model = ObjectPrefab("ObjectVideo").model;
            // A box of the first supported class, objectness 0.9 x class score 0.9.
            var row = new float[85];
            (row[0], row[1], row[2], row[3], row[4], row[5]) = (320, 320, 64, 64, 0.9f, 0.9f);
            // The class score sits at index 5, the first class slot, so the recorded category is
            // 0. Because seedFirstFrame runs before each load, only each video's first inference
            // gets this row.
            RunTwoVideos(dir, "VideoDetect", parent => VideoObjectDetect.Spawn(parent), (e, path) => ((VideoObjectDetect)e).LoadMedia(path),
                () => model.AnswerNext("output", row), 0);
        }

        [Fact]
        public void VideoFaceDetectTurnsAnMp4IntoItsResultFile()
        {
            string dir = GameHost.Start();
            var recognizer = FacePrefab("FaceVideo");
            // The stored vector under id "1" and the face vector (0.99, 0.05) point almost the
            // same way, so the face is recorded under category 1, the id read as a number.
            var stored = new float[128];
            stored[0] = 1;
            StoreFaces(("1", stored));
            var (box, vector) = (new float[16], new float[128]);
            (box[2], box[3], vector[0], vector[1]) = (40, 40, 0.99f, 0.05f);
            RunTwoVideos(dir, "FaceDetect", parent => VideoFaceDetect.Spawn(parent), (e, path) => ((VideoFaceDetect)e).LoadMedia(path), () =>
            {
                // All three outputs are queued before the load. They are answered by the face
                // detect model's classificators and regressors and then the SFace model's
                // norm_layer.
                recognizer.m_FaceDetectResource.model.AnswerNext("classificators", new[] { 3f });
                recognizer.m_FaceDetectResource.model.AnswerNext("regressors", box);
                recognizer.m_SFaceResourceResource.model.AnswerNext("norm_layer", vector);
            }, 1);
        }

        /// <summary>
        /// Loads two videos one after the other into entities from one pool. It checks the progress
        /// events, the saved file and where the entity ends up. category is the one value expected
        /// in the single saved frame.
        /// </summary>
        private static void RunTwoVideos(string dir, string folder, Func<Transform, Entity> spawn, Func<Entity, MediaPath, bool> load, Action seedFirstFrame, int category)
        {
            var progress = new List<int>();
            // The handler stays registered for the whole method, so progress is cleared before
            // each video.
            GameHost.Architecture.RegisterEvent<ProgressEvent>(e => progress.Add(e.Progress));
            Transform parent = GameHost.SceneObject("Page", go => { }).transform;
            Entity first = null;
            foreach (var (name, seconds) in new[] { ("first", 2.0), ("second", 1.5) })
            {
                // The frame count is seconds × 25, truncated: 2.0 s gives 50 frames and 1.5 s
                // gives 37.
                string video = WriteMp4(Path.Combine(dir, name + ".mp4"), seconds, 320, 240, (int)(seconds * 25));
                Entity entity = spawn(parent);
                // On the first pass first is null, so the entity is compared with itself. On the
                // second pass the spawn must return the same instance, which is taken back from
                // the pool.
                Assert.Same(first ?? entity, entity);
                first = entity;
                progress.Clear();
                seedFirstFrame();
                Assert.True(load(entity, new MediaPath(video, MediaPathType.AbsolutePathOrURL)));
                // The entity deactivating is the signal that the video has finished processing.
                Assert.True(GameHost.RunUntil(() => !entity.gameObject.activeSelf, 0.1f));

                Assert.True(progress.Count > 5);
                // Sorting is stable, so equality with the sorted copy means the reports never go
                // down.
                Assert.Equal(progress.OrderBy(p => p), progress);
                Assert.Equal(100, progress[^1]);
                var saved = NativePersistent.DeSerialise<VideoDetectData>(Path.Combine(dir, folder, name + ".bytes"));
                Assert.Equal(video, saved.m_path);
                Assert.Equal(new FileInfo(video).Length, saved.m_size);
                // The duration is compared to 3 decimal places.
                Assert.Equal(seconds, saved.m_duration, 3);
                var frame = Assert.Single(saved.m_frameDatas);
                Assert.Equal(0f, frame.m_time);
                Assert.Equal(category, Assert.Single(frame.m_detectObjectDatas).m_category);
                Assert.Equal(video, GlobalData.VideoDetectData.m_path);
                // After finishing, the entity is reparented under the pool manager, which is what
                // lets the second spawn reuse it.
                Assert.Same(Components.Singleton.PoolManager.Instance.transform, entity.transform.parent);
            }
        }

        // The decode both detectors rest on, over network outputs seeded for a 320x240 frame (padded to
        // a square, y down): a score under the threshold gives nothing, a box is mapped back onto the
        // frame (y up, padding taken off), a weaker box overlapping a better one is dropped (objects:
        // only one of its own class).
        [Fact]
        public void DetectorsKeepScoredBoxesOnTheFrameAndDropWeakerOverlaps()
        {
            var frame = new Texture2D(320, 240);
            var yolo = YoloResource();
            var rows = new float[4 * 85];
            // Objectness (index 4) is 1, so each row's score is its class score. Row 1 overlaps
            // row 0 in the same class with a lower score. Row 2 overlaps at the same place but in
            // class 3. Row 3 scores 0.45, under the threshold.
            foreach (var (r, cx, cy, score, category) in new[] { (0, 320f, 160f, 0.9f, 0), (1, 330f, 165f, 0.8f, 0), (2, 330f, 165f, 0.7f, 3), (3, 100f, 100f, 0.45f, 0) })
            {
                (rows[r * 85], rows[r * 85 + 1], rows[r * 85 + 2], rows[r * 85 + 3], rows[r * 85 + 4], rows[r * 85 + 5 + category]) = (cx, cy, 128, 96, 1, score);
            }
            yolo.model.AnswerNext("output", rows);
            var objects = new YoloDetector(yolo).ProcessImage(frame, 0);
            // Overlap suppression is per class: row 1 is dropped while row 2 survives at the same
            // spot.
            Assert.Equal(new[] { 0, 3 }, objects.Select(o => o.category));
            // Both corners are the box centre ± half its size, scaled to the square. The y values
            // also have the vertical padding removed and are flipped upward. The expected values
            // are rounded, so Close allows 1e-3.
            Close(new Vector2(0.4f, 0.7333f), objects[0].p0);
            Close(new Vector2(0.6f, 0.9333f), objects[0].p1);

            // Anchors 0 and 1 sit on the first cell, anchor 2 on the next, anchor 100 at (0.156, 0.219).
            var faces = GameHost.FaceDetect();
            var (scores, boxes) = (new float[101], new float[101 * 16]);
            // The sigmoid scores are 0.9526, 0.8808, 0.7311 and 0.9241. Anchor 2 (0.7311) falls
            // under the 0.75 passed to ProcessImage. Anchor 1 has the same offsets as anchor 0 on
            // the same cell and a lower score, so it is suppressed.
            foreach (var (anchor, logit, dx, dy) in new[] { (0, 3f, 60, 28), (1, 2f, 60, 28), (2, 1f, 0, 0), (100, 2.5f, 0, 0) })
            {
                scores[anchor] = logit;
                (boxes[anchor * 16], boxes[anchor * 16 + 1], boxes[anchor * 16 + 2], boxes[anchor * 16 + 3]) = (dx, dy, 32, 24);
            }
            faces.model.AnswerNext("classificators", scores);
            faces.model.AnswerNext("regressors", boxes);
            var detector = new FaceDetector(faces);
            detector.ProcessImage(frame, 0.75f);
            var found = detector.GetDetects(-1);
            // Logits 3 and 2.5, best first.
            Assert.Equal(new[] { 0.9526f, 0.9241f }, found.Select(f => MathF.Round(f.score, 4)));
            Close(new Vector2(0.5f, 0.8333f), found[0].center);
            // The box is 32 by 24, yet both extents are 0.25: y is rescaled from the padded square
            // to the frame's 240 of 320, and 24 × 320 / 240 = 32.
            Close(new Vector2(0.25f, 0.25f), found[0].extent);
            Assert.Equal(found.Take(1), detector.GetDetects(1));
        }

        // Job 8: detections of three frames, out of order, saved sorted; the saved data gives the ranges.
        [Fact]
        public void DetectionsAreSavedSortedAndReadAsTimeRanges()
        {
            string dir = GameHost.Start();
            // With a 100 s duration, Parse's normalised values read directly as hundredths of a
            // second.
            var data = new VideoDetectData { m_path = WriteMp4(Path.Combine(dir, "v.mp4"), 100, 64, 64, 100), m_duration = 100 };
            var classes = new Dictionary<int, bool> { [0] = true };
            foreach (float time in new[] { 20f, 10f, 12f })
            {
                data.AddDetectData(Yolo(time, 0), classes);
            }
            string file = NativePersistent.PathForFile("v.bytes", "VideoDetect");
            // Completed writes the file and also publishes this instance as the global video data,
            // as the next assertion checks.
            data.Completed(file);

            Assert.Same(data, GlobalData.VideoDetectData);
            var saved = NativePersistent.DeSerialise<VideoDetectData>(file);
            // The frames were added as 20, 10, 12, and the saved order is by time.
            Assert.Equal(new[] { 10f, 12f, 20f }, saved.m_frameDatas.Select(f => f.m_time));
            Assert.Equal(new FileInfo(data.m_path).Length, saved.m_size);
            // 20 s ends the first range and opens the next; a single hit is widened by 0.5 s.
            Assert.Equal(new[] { new Vector2(0.1f, 0.12f), new Vector2(0.2f, 0.205f) }, saved.Parse());
            // GetCategoryTimes works in seconds and does not widen a lone hit, unlike Parse.
            Assert.Equal(new[] { new Vector2(10f, 12f), new Vector2(20f, 20f) }, saved.GetCategoryTimes(0));
        }

        [Fact]
        public void ParseMergesHitsCloserThanTheInterval()
        {
            // Duration 50 means 0.5 s normalises to 0.01 and 1 s to 0.02.
            var data = Frames(50, (0f, 0), (3f, 0), (4f, 0), (20f, 0));
            // A gap of exactly the interval opens a new range.
            Assert.Equal(new[] { new Vector2(0f, 0.01f), new Vector2(0.06f, 0.08f), new Vector2(0.4f, 0.41f) }, data.Parse());
            // With an interval of 4, gaps of 3 and 1 both merge, so 0, 3 and 4 form one range.
            Assert.Equal(new[] { new Vector2(0f, 0.08f), new Vector2(0.4f, 0.41f) }, data.Parse(4));
            Assert.Empty(Frames(50).Parse());
        }

        [Fact]
        public void GetCategoryTimesGroupsOnlyTheFramesOfThatCategory()
        {
            var data = Frames(50, (10f, 0), (11f, 1), (12f, 0), (13f, 1), (15f, 0), (30f, 0));
            // The category 1 frames between them do not break the category 0 ranges. The gap from
            // 12 to 15 is 3 s and opens a new range.
            Assert.Equal(new[] { new Vector2(10f, 12f), new Vector2(15f, 15f), new Vector2(30f, 30f) }, data.GetCategoryTimes(0));
            Assert.Equal(new[] { new Vector2(11f, 13f) }, data.GetCategoryTimes(1));
            Assert.Empty(data.GetCategoryTimes(2));
        }

        [Fact]
        public void AddDetectDataKeepsTheFirstSupportedClassOfAFrame()
        {
            var data = new VideoDetectData();
            var classes = new Dictionary<int, bool> { [0] = true, [2] = true };
            // The boxes are checked in list order against the supported classes. Class 5 is
            // skipped, and class 2 at index 1 is kept before class 0 is reached, so the kept box
            // spans x 0.1–0.6.
            data.AddDetectData(Yolo(1f, 5, 2, 0), classes);
            // Neither class 5 nor class 7 is supported, so this frame adds no entry.
            data.AddDetectData(Yolo(2f, 5, 7), classes);
            // A finished event with a null box list records nothing.
            data.AddDetectData(new YoloDetectEvent("v", null, Texture(UpdateTextureEventType.Finished, 3f)), classes);

            var frame = Assert.Single(data.m_frameDatas);
            Assert.Equal(1f, frame.m_time);
            var hit = Assert.Single(frame.m_detectObjectDatas);
            Assert.Equal(2, hit.m_category);
            Assert.Equal(new Vector2(0.1f, 0f), hit.m_point0);
            Assert.Equal(new Vector2(0.6f, 1f), hit.m_point1);
        }

        // The face vectors come in through the bus as FaceRecognizeVideoEntity sends them: several faces
        // a frame, another instance's frame, a face with no vector.
        [Fact]
        public void VideoFaceDetectRecordsFacesNearAStoredVectorUnderItsId()
        {
            string dir = GameHost.Start();
            FacePrefab("FaceVideo");
            // Id "4" has no vector and must be passed over without failing.
            StoreFaces(("3", new[] { 1f, 0f, 0f }), ("4", null), ("5", new[] { 0f, 1f, 0f }));
            var detect = VideoFaceDetect.Spawn(null);
            detect.LoadMedia(new MediaPath(WriteMp4(Path.Combine(dir, "faces.mp4"), 10, 64, 64, 10), MediaPathType.AbsolutePathOrURL));
            // The entities start and the player's first frame comes through the chain (FirstFrameReady).
            EngineHost.Frame();
            // near is almost id 3's vector. far lies off both stored vectors. none has no vector
            // at all.
            var near = Face(new Vector2(0.5f, 0.5f), new[] { 0.99f, 0.05f, 0f });
            var far = Face(new Vector2(0.2f, 0.2f), new[] { 0.5f, 0.5f, 0.7f });
            var none = Face(new Vector2(0.8f, 0.8f), null);
            var bus = GameHost.Architecture;
            // near is second in the list, so a match is found wherever it stands among the faces.
            bus.SendEvent(new FaceRecognitionEvent("FaceVideo", new List<FaceRecognition> { far, near, none }, Texture(UpdateTextureEventType.FrameUpdate, 1f)));
            // This frame holds no face that matches, so no time-2 entry is saved.
            bus.SendEvent(new FaceRecognitionEvent("FaceVideo", new List<FaceRecognition> { far, none }, Texture(UpdateTextureEventType.FrameUpdate, 2f)));
            // The class id differs from the prefab's, so this event does not reach this instance.
            bus.SendEvent(new FaceRecognitionEvent("OtherVideo", new List<FaceRecognition> { near }, Texture(UpdateTextureEventType.FrameUpdate, 3f)));
            // The finished event completes the run: the file is written and the entity
            // deactivates.
            bus.SendEvent(new FaceRecognitionEvent("FaceVideo", null, Texture(UpdateTextureEventType.Finished, 10f)));

            Assert.False(detect.gameObject.activeSelf);
            var frame = Assert.Single(NativePersistent.DeSerialise<VideoDetectData>(Path.Combine(dir, "FaceDetect", "faces.bytes")).m_frameDatas);
            Assert.Equal(1f, frame.m_time);
            var hit = Assert.Single(frame.m_detectObjectDatas);
            Assert.Equal(3, hit.m_category);
            Assert.Equal(near.m_p0, hit.m_point0);
            Assert.Equal(near.m_p1, hit.m_point1);
        }

        // The prefabs as the scene holds them: the spawned entity on the root, the player with its frame
        // getter and the detector entity below it, one class id for the three; blank placeholder resources.
        private static YoloDetectionResource ObjectPrefab(string id)
        {
            // The resource is returned so tests can queue answers on its model.
            var resource = YoloResource();
            VideoPrefab("Prefabs/Entities/VideoObjectDetect", id, (root, getter) =>
            {
                root.AddComponent<VideoObjectDetect>().m_mediaPlayerEntity = getter;
                GameHost.Child(root, "Detector").AddComponent<YoloDetectionEntity>().m_YoloDetectionResource = resource;
            });
            return resource;
        }

        private static YoloDetectionResource YoloResource() => GameHost.Asset<YoloDetectionResource>(r =>
        {
            (r.preProcessCS, r.postProcessCS, r.postProcess2CS) = (new ComputeShader(), new ComputeShader(), new ComputeShader());
            // The model gets one declared output named output; AnswerNext fills it for the next
            // inference.
            r.model = GameHost.Model(null, ("output", 25200 * 85));
        });

        private static FaceRecognizeVideoEntity FacePrefab(string id)
        {
            // The builder assigns recognizer only when it runs. The video test reads it only
            // inside seedFirstFrame, after the entity has spawned.
            FaceRecognizeVideoEntity recognizer = null;
            VideoPrefab("Prefabs/Entities/VideoFaceDetect", id, (root, getter) =>
            {
                root.AddComponent<VideoFaceDetect>().m_mediaPlayerEntity = getter;
                recognizer = GameHost.FaceRecognizer(GameHost.Child(root, "Detector"));
            });
            return recognizer;
        }

        private static void VideoPrefab(string path, string id, Action<GameObject, MediaFrameGetterEntity> addEntities)
        {
            GameHost.Prefab(path, root =>
            {
                var media = GameHost.Child(root, "Media");
                // The frame getter drives the media player it holds.
                var getter = media.AddComponent<MediaFrameGetterEntity>();
                getter.m_mediaPlayer = media.AddComponent<MediaPlayer>();
                getter.m_shader = new Shader();
                // addEntities runs before the id loop below, so the entities it adds also receive
                // the id.
                addEntities(root, getter);
                // Inactive components are included (true), so no entity keeps a blank id.
                foreach (var entity in root.GetComponentsInChildren<Entity>(true))
                {
                    entity.m_ClassId = id;
                }
            });
        }

        private static void Close(Vector2 expected, Vector2 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"{actual} is not {expected}");

        /// <summary>
        /// This replaces the whole global instance, dropping earlier state. A repeated id makes
        /// ToDictionary throw.
        /// </summary>
        private static void StoreFaces(params (string id, float[] vector)[] faces)
        {
            GlobalData.Instance = new GlobalData { m_faceEmbeding = faces.ToDictionary(f => f.id, f => new EmbedingData { m_id = f.id, m_embeding = f.vector }) };
        }

        private static FaceRecognition Face(Vector2 center, float[] vector)
        {
            // The score and extent are fixed, so only the centre and vector vary between faces.
            return new FaceRecognition(new Detection { score = 0.9f, center = center, extent = new Vector2(0.2f, 0.2f) }, vector);
        }

        private static UpdateTextureEvent Texture(UpdateTextureEventType type, float time)
        {
            // The duration is always 10; only the type and the time vary.
            return new UpdateTextureEvent { m_type = type, m_currentTime = time, m_duration = 10 };
        }

        /// <summary>
        /// A frame at time with one box per category, in order.
        /// </summary>
        private static YoloDetectEvent Yolo(float time, params int[] categories)
        {
            // Each box is 0.5 wide and full height, and box i starts at x = 0.1 × i. This is how a
            // test can tell which box was kept from its corners.
            var boxes = categories.Select((c, i) => new YoloDetectionData { category = c, p0 = new Vector2(0.1f * i, 0f), p1 = new Vector2(0.1f * i + 0.5f, 1f) });
            return new YoloDetectEvent("v", boxes.ToList(), Texture(UpdateTextureEventType.FrameUpdate, time));
        }

        /// <summary>
        /// Each hit's own class is marked supported, so every hit is recorded. The duration is what
        /// Parse divides by.
        /// </summary>
        private static VideoDetectData Frames(double duration, params (float time, int category)[] hits)
        {
            var data = new VideoDetectData { m_duration = duration };
            foreach (var (time, category) in hits)
            {
                data.AddDetectData(Yolo(time, category), new Dictionary<int, bool> { [category] = true });
            }
            return data;
        }

        /// <summary>
        /// An MP4 holding only the header boxes the player reads: ftyp, moov/mvhd, trak/tkhd, mdia/hdlr
        /// (vide), minf/stbl/stsz.
        /// </summary>
        private static string WriteMp4(string path, double seconds, int width, int height, int frames)
        {
            // In stsz, bytes 0–3 are version and flags, 4 is the common sample size and 8 is the
            // sample count.
            byte[] stsz = Box("stsz", Fields(12, (4, 1000), (8, (uint)frames)));
            // hdlr puts the handler type at offset 8. The 25th byte leaves room for a zero-length,
            // null-terminated name.
            byte[] mdia = Box("mdia", Box("hdlr", Fields(25, (8, 0x76696465))), Box("minf", Box("stbl", stsz)));
            // In tkhd, flags 3 are written over the version/flags word, the track id goes at 12,
            // and width and height are 16.16 fixed point at 76 and 80 (320 becomes 320 << 16).
            byte[] trak = Box("trak", Box("tkhd", Fields(84, (0, 3), (12, 1), (76, (uint)width << 16), (80, (uint)height << 16))), mdia);
            // mvhd has a timescale of 1000 at offset 12, so the duration at 16 is in milliseconds:
            // 1.5 s gives 1500.
            byte[] moov = Box("moov", Box("mvhd", Fields(100, (12, 1000), (16, (uint)(seconds * 1000)))), trak);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The file is ftyp followed by moov. ftyp holds a major brand, a zero minor version
            // and one compatible brand.
            File.WriteAllBytes(path, Box("ftyp", Encoding.ASCII.GetBytes("isom\0\0\0\0isom")).Concat(moov).ToArray());
            return path;
        }

        /// <summary>
        /// The size written in the first four bytes covers the 8-byte header plus every child. For
        /// example, stsz with 12 bytes of fields totals 20 bytes.
        /// </summary>
        private static byte[] Box(string type, params byte[][] content)
        {
            byte[] box = new byte[8 + content.Sum(c => c.Length)];
            BinaryPrimitives.WriteUInt32BigEndian(box, (uint)box.Length);
            Encoding.ASCII.GetBytes(type).CopyTo(box, 4);
            int at = 8;
            foreach (byte[] c in content)
            {
                c.CopyTo(box, at);
                at += c.Length;
            }
            return box;
        }

        /// <summary>
        /// The buffer starts zeroed, and each value is written big-endian. An offset closer than 4
        /// bytes to length makes the write throw.
        /// </summary>
        private static byte[] Fields(int length, params (int at, uint value)[] fields)
        {
            byte[] bytes = new byte[length];
            foreach (var (at, value) in fields)
            {
                BinaryPrimitives.WriteUInt32BigEndian(bytes.AsSpan(at), value);
            }
            return bytes;
        }
    }
}
