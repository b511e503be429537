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
        // time from the pool. The inference stand-in's zero outputs hold no object and no face, so the
        // files keep the video's path, size and duration and no frames.
        [Fact]
        public void VideoObjectDetectTurnsAnMp4IntoItsResultFile()
        {
            string dir = GameHost.Start();
            ObjectPrefab("ObjectVideo");
            RunTwoVideos(dir, "VideoDetect", parent => VideoObjectDetect.Spawn(parent), (e, path) => ((VideoObjectDetect)e).LoadMedia(path));
        }

        [Fact]
        public void VideoFaceDetectTurnsAnMp4IntoItsResultFile()
        {
            string dir = GameHost.Start();
            FacePrefab("FaceVideo");
            StoreFaces(("1", new[] { 1f, 0f, 0f }));
            RunTwoVideos(dir, "FaceDetect", parent => VideoFaceDetect.Spawn(parent), (e, path) => ((VideoFaceDetect)e).LoadMedia(path));
        }

        private static void RunTwoVideos(string dir, string folder, Func<Transform, Entity> spawn, Func<Entity, MediaPath, bool> load)
        {
            var progress = new List<int>();
            GameHost.Architecture.RegisterEvent<ProgressEvent>(e => progress.Add(e.Progress));
            Transform parent = GameHost.SceneObject("Page", go => { }).transform;
            Entity first = null;
            foreach (var (name, seconds) in new[] { ("first", 2.0), ("second", 1.5) })
            {
                string video = WriteMp4(Path.Combine(dir, name + ".mp4"), seconds, 320, 240, (int)(seconds * 25));
                Entity entity = spawn(parent);
                Assert.Same(first ?? entity, entity);
                first = entity;
                progress.Clear();
                Assert.True(load(entity, new MediaPath(video, MediaPathType.AbsolutePathOrURL)));
                Assert.True(GameHost.RunUntil(() => !entity.gameObject.activeSelf, 0.1f));

                Assert.True(progress.Count > 5);
                Assert.Equal(progress.OrderBy(p => p), progress);
                Assert.Equal(100, progress[^1]);
                var saved = NativePersistent.DeSerialise<VideoDetectData>(Path.Combine(dir, folder, name + ".bytes"));
                Assert.Equal(video, saved.m_path);
                Assert.Equal(new FileInfo(video).Length, saved.m_size);
                Assert.Equal(seconds, saved.m_duration, 3);
                Assert.Empty(saved.m_frameDatas);
                Assert.Equal(video, GlobalData.VideoDetectData.m_path);
                Assert.Same(Components.Singleton.PoolManager.Instance.transform, entity.transform.parent);
            }
        }

        // Job 8: detections of three frames, out of order, saved sorted; the saved data gives the ranges.
        [Fact]
        public void DetectionsAreSavedSortedAndReadAsTimeRanges()
        {
            string dir = GameHost.Start();
            var data = new VideoDetectData { m_path = WriteMp4(Path.Combine(dir, "v.mp4"), 100, 64, 64, 100), m_duration = 100 };
            var classes = new Dictionary<int, bool> { [0] = true };
            foreach (float time in new[] { 20f, 10f, 12f })
            {
                data.AddDetectData(Yolo(time, 0), classes);
            }
            string file = NativePersistent.PathForFile("v.bytes", "VideoDetect");
            data.Completed(file);

            Assert.Same(data, GlobalData.VideoDetectData);
            var saved = NativePersistent.DeSerialise<VideoDetectData>(file);
            Assert.Equal(new[] { 10f, 12f, 20f }, saved.m_frameDatas.Select(f => f.m_time));
            Assert.Equal(new FileInfo(data.m_path).Length, saved.m_size);
            // 20 s ends the first range and opens the next; a single hit is widened by 0.5 s.
            Assert.Equal(new[] { new Vector2(0.1f, 0.12f), new Vector2(0.2f, 0.205f) }, saved.Parse());
            Assert.Equal(new[] { new Vector2(10f, 12f), new Vector2(20f, 20f) }, saved.GetCategoryTimes(0));
        }

        [Fact]
        public void ParseMergesHitsCloserThanTheInterval()
        {
            var data = Frames(50, (0f, 0), (3f, 0), (4f, 0), (20f, 0));
            // A gap of exactly the interval opens a new range.
            Assert.Equal(new[] { new Vector2(0f, 0.01f), new Vector2(0.06f, 0.08f), new Vector2(0.4f, 0.41f) }, data.Parse());
            Assert.Equal(new[] { new Vector2(0f, 0.08f), new Vector2(0.4f, 0.41f) }, data.Parse(4));
            Assert.Empty(Frames(50).Parse());
        }

        [Fact]
        public void GetCategoryTimesGroupsOnlyTheFramesOfThatCategory()
        {
            var data = Frames(50, (10f, 0), (11f, 1), (12f, 0), (13f, 1), (15f, 0), (30f, 0));
            Assert.Equal(new[] { new Vector2(10f, 12f), new Vector2(15f, 15f), new Vector2(30f, 30f) }, data.GetCategoryTimes(0));
            Assert.Equal(new[] { new Vector2(11f, 13f) }, data.GetCategoryTimes(1));
            Assert.Empty(data.GetCategoryTimes(2));
        }

        [Fact]
        public void AddDetectDataKeepsTheFirstSupportedClassOfAFrame()
        {
            var data = new VideoDetectData();
            var classes = new Dictionary<int, bool> { [0] = true, [2] = true };
            data.AddDetectData(Yolo(1f, 5, 2, 0), classes);
            data.AddDetectData(Yolo(2f, 5, 7), classes);
            data.AddDetectData(new YoloDetectEvent("v", null, Texture(UpdateTextureEventType.Finished, 3f)), classes);

            var frame = Assert.Single(data.m_frameDatas);
            Assert.Equal(1f, frame.m_time);
            var hit = Assert.Single(frame.m_detectObjectDatas);
            Assert.Equal(2, hit.m_category);
            Assert.Equal(new Vector2(0.1f, 0f), hit.m_point0);
            Assert.Equal(new Vector2(0.6f, 1f), hit.m_point1);
        }

        // The face vectors come in through the bus as FaceRecognizeVideoEntity sends them (the inference
        // stand-in finds no face of its own).
        [Fact]
        public void VideoFaceDetectRecordsFacesNearAStoredVectorUnderItsId()
        {
            string dir = GameHost.Start();
            FacePrefab("FaceVideo");
            StoreFaces(("3", new[] { 1f, 0f, 0f }), ("4", null), ("5", new[] { 0f, 1f, 0f }));
            var detect = VideoFaceDetect.Spawn(null);
            detect.LoadMedia(new MediaPath(WriteMp4(Path.Combine(dir, "faces.mp4"), 10, 64, 64, 10), MediaPathType.AbsolutePathOrURL));
            // The entities start and the player's first frame comes through the chain (FirstFrameReady).
            EngineHost.Frame();
            var near = Face(new Vector2(0.5f, 0.5f), new[] { 0.99f, 0.05f, 0f });
            var far = Face(new Vector2(0.2f, 0.2f), new[] { 0.5f, 0.5f, 0.7f });
            var none = Face(new Vector2(0.8f, 0.8f), null);
            var bus = GameHost.Architecture;
            bus.SendEvent(new FaceRecognitionEvent("FaceVideo", new List<FaceRecognition> { far, near, none }, Texture(UpdateTextureEventType.FrameUpdate, 1f)));
            bus.SendEvent(new FaceRecognitionEvent("FaceVideo", new List<FaceRecognition> { far, none }, Texture(UpdateTextureEventType.FrameUpdate, 2f)));
            bus.SendEvent(new FaceRecognitionEvent("OtherVideo", new List<FaceRecognition> { near }, Texture(UpdateTextureEventType.FrameUpdate, 3f)));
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
        private static void ObjectPrefab(string id)
        {
            VideoPrefab("Prefabs/Entities/VideoObjectDetect", id, (root, getter) =>
            {
                root.AddComponent<VideoObjectDetect>().m_mediaPlayerEntity = getter;
                var resource = ScriptableObject.CreateInstance<YoloDetectionResource>();
                resource.preProcessCS = new ComputeShader();
                resource.postProcessCS = new ComputeShader();
                resource.postProcess2CS = new ComputeShader();
                resource.model = GameHost.Model(null, ("output", 25200 * 85));
                GameHost.Child(root, "Detector").AddComponent<YoloDetectionEntity>().m_YoloDetectionResource = resource;
            });
        }

        private static void FacePrefab(string id)
        {
            VideoPrefab("Prefabs/Entities/VideoFaceDetect", id, (root, getter) =>
            {
                root.AddComponent<VideoFaceDetect>().m_mediaPlayerEntity = getter;
                GameHost.FaceRecognizer(GameHost.Child(root, "Detector"));
            });
        }

        private static void VideoPrefab(string path, string id, Action<GameObject, MediaFrameGetterEntity> addEntities)
        {
            GameHost.Prefab(path, root =>
            {
                var media = GameHost.Child(root, "Media");
                var getter = media.AddComponent<MediaFrameGetterEntity>();
                getter.m_mediaPlayer = media.AddComponent<MediaPlayer>();
                getter.m_shader = new Shader();
                addEntities(root, getter);
                foreach (var entity in root.GetComponentsInChildren<Entity>(true))
                {
                    entity.m_ClassId = id;
                }
            });
        }

        private static void StoreFaces(params (string id, float[] vector)[] faces)
        {
            GlobalData.Instance = new GlobalData { m_faceEmbeding = faces.ToDictionary(f => f.id, f => new EmbedingData { m_id = f.id, m_embeding = f.vector }) };
        }

        private static FaceRecognition Face(Vector2 center, float[] vector)
        {
            return new FaceRecognition(new Detection { score = 0.9f, center = center, extent = new Vector2(0.2f, 0.2f) }, vector);
        }

        private static UpdateTextureEvent Texture(UpdateTextureEventType type, float time)
        {
            return new UpdateTextureEvent { m_type = type, m_currentTime = time, m_duration = 10 };
        }

        /// <summary>
        /// A frame at time with one box per category, in order.
        /// </summary>
        private static YoloDetectEvent Yolo(float time, params int[] categories)
        {
            var boxes = categories.Select((c, i) => new YoloDetectionData { category = c, p0 = new Vector2(0.1f * i, 0f), p1 = new Vector2(0.1f * i + 0.5f, 1f) });
            return new YoloDetectEvent("v", boxes.ToList(), Texture(UpdateTextureEventType.FrameUpdate, time));
        }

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
            byte[] stsz = Box("stsz", Fields(12, (4, 1000), (8, (uint)frames)));
            byte[] mdia = Box("mdia", Box("hdlr", Fields(25, (8, 0x76696465))), Box("minf", Box("stbl", stsz)));
            byte[] trak = Box("trak", Box("tkhd", Fields(84, (0, 3), (12, 1), (76, (uint)width << 16), (80, (uint)height << 16))), mdia);
            byte[] moov = Box("moov", Box("mvhd", Fields(100, (12, 1000), (16, (uint)(seconds * 1000)))), trak);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Box("ftyp", Encoding.ASCII.GetBytes("isom\0\0\0\0isom")).Concat(moov).ToArray());
            return path;
        }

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
