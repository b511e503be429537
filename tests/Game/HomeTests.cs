using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Components.Utils;
using DanielLochner.Assets.SimpleScrollSnap;
using UI.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Game
{
    public class HomeTests
    {
        public HomeTests()
        {
            GameHost.Start();
        }

        // ---- HomePage (job 3)

        private static (Toggle[] tabs, SimpleScrollSnap snap) BuildHome(params string[] toggleNames)
        {
            Toggle[] tabs = null;
            SimpleScrollSnap snap = null;
            GameHost.SceneObject("HomePage", root =>
            {
                var groupGo = GameHost.Child(root, "Tabs");
                var group = groupGo.AddComponent<ToggleGroup>();
                tabs = toggleNames.Select(n => GameHost.Child(groupGo, n).AddComponent<Toggle>()).ToArray();
                foreach (var tab in tabs) tab.group = group;
                var snapGo = GameHost.Child(root, "ScrollSnap");
                snap = snapGo.AddComponent<SimpleScrollSnap>();
                snap.Content = GameHost.Child(snapGo, "Content").transform;
                // There are always three panels, 800 units apart. Centring panel 2 (at x = 1600)
                // moves Content to -1600, which puts that panel at x = 0.
                for (int i = 0; i < 3; i++) GameHost.Child(snap.Content.gameObject, "Panel" + i).transform.localPosition = new Vector3(800 * i, 0, 0);
                var page = root.AddComponent<HomePage>();
                page.m_SimpleScrollSnap = snap;
                page.m_tabToggleGroup = group;
                page.m_startButton = GameHost.Child(root, "Start").AddComponent<ButtonAniAction>();
            });
            return (tabs, snap);
        }

        [Fact]
        public void HomeTabsAndScrollSnapKeepInStep()
        {
            var (tabs, snap) = BuildHome("Tab1", "Tab2", "Tab3");
            var model = GameHost.Architecture.GetModel<HomePageModel>();

            tabs[2].isOn = true;
            Assert.Equal(2, snap.CenteredPanel);
            Assert.Equal(-1600f, snap.Content.localPosition.x);
            Assert.Equal(2, model.PanelIndex.Value);

            // A swipe: the snap selects panel 0 and the matching toggle turns on.
            snap.GoToPanel(0);
            Assert.True(tabs[0].isOn);
            Assert.False(tabs[2].isOn);
            Assert.Equal(0, model.PanelIndex.Value);
        }

        [Fact]
        public void ToggleNamesOtherThanTabsMapToPanelOneAndTheLastOfAnIndexWins()
        {
            // "News" is no tab name: it stands for panel 1, and as the last toggle of index 1 it is the
            // one a swipe to panel 1 turns on.
            var (tabs, snap) = BuildHome("Tab1", "Tab2", "Tab3", "News");
            // Tab3 goes on first, so turning News on is a move away from panel 2. Landing on panel
            // 1 shows that News maps there.
            tabs[2].isOn = true;
            tabs[3].isOn = true;
            Assert.Equal(1, snap.CenteredPanel);

            // This moves the snap off panel 1, so the GoToPanel(1) below is a real change. That
            // change turns on News, the last toggle of index 1, and not Tab2.
            tabs[0].isOn = true;
            snap.GoToPanel(1);
            Assert.True(tabs[3].isOn);
            Assert.False(tabs[1].isOn);
        }

        [Fact]
        public void ToggleAndSnapEchoOnceAndStop()
        {
            var (tabs, snap) = BuildHome("Tab1", "Tab2", "Tab3");
            int selected = 0, tabEvents = 0;
            // Both counters are registered after BuildHome, so events raised during the build are
            // not counted.
            snap.OnPanelSelected.AddListener(_ => selected++);
            GameHost.Architecture.RegisterEvent<HomeTabEvent>(_ => tabEvents++);

            // The toggle's event moves the snap once; the snap's echo changes nothing.
            tabs[2].isOn = true;
            Assert.Equal((1, 2), (selected, tabEvents));

            // The swipe's event turns Tab1 on; its echo changes nothing and the snap is not moved again.
            snap.GoToPanel(0);
            // The counts are cumulative. The swipe adds one selection (1 to 2) and two tab events
            // (2 to 4), the same pattern the toggle produced.
            Assert.Equal((2, 4), (selected, tabEvents));
        }

        // ---- UserItem (job 4)

        private static void BuildFaceRecognizer() => GameHost.SceneObject("FaceRecognizeVideoEntity", go => GameHost.FaceRecognizer(go));

        private static UserItem BuildUserItem(Sprite defaultSprite)
        {
            UserItem item = null;
            GameHost.SceneObject("UserItem", root =>
            {
                item = root.AddComponent<UserItem>();
                var container = GameHost.Child(root, "Container");
                item.m_ContainerButton = container.AddComponent<Button>();
                container.AddComponent<Image>();
                item.m_ChangeUserButton = GameHost.Child(root, "ChangeUser").AddComponent<Button>();
                item.m_Icon = GameHost.Child(root, "Icon").AddComponent<Image>();
                // One sprite object serves as both m_default and the starting icon. The cancel
                // fact checks by identity that cancelling restores it.
                item.m_default = defaultSprite;
                item.m_Icon.sprite = defaultSprite;
            });
            // SetData runs on the already woken item. Every item built here gets id face1, which
            // is the GlobalData.m_faceEmbeding key the facts seed and read.
            item.SetData(new FaceItem { m_id = "face1" });
            return item;
        }

        /// <summary>
        /// Writes a PNG of width × 3 under persistentDataPath/faces, replacing any file of that
        /// name, and returns its full path. Facts tell photos apart by texture width (4, 5 or 6).
        /// </summary>
        private static string Photo(string name, int width)
        {
            var dir = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "faces")).FullName;
            var path = Path.Combine(dir, name);
            File.WriteAllBytes(path, Png(width, 3, new Color32(200, 10, 10, 255)));
            return path;
        }

        /// <summary>A PNG of one colour (RGBA, no filter).</summary>
        private static byte[] Png(int width, int height, Color32 c)
        {
            // Each row starts with filter byte 0 (none) followed by width RGBA pixels, so a row is
            // 1 + 4·width bytes; width 4 gives 17.
            var raw = new MemoryStream();
            // leaveOpen keeps raw usable after z is disposed. Disposing is what finishes the zlib
            // stream, so raw must be read only after this block ends.
            using (var z = new ZLibStream(raw, CompressionLevel.NoCompression, true))
            {
                for (int y = 0; y < height; y++)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < width; x++) z.Write(new[] { c.r, c.g, c.b, c.a });
                }
            }
            var png = new MemoryStream();
            // The 8-byte PNG signature, which must come before the first chunk.
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            // Writes one chunk in this order: data length (big-endian, excluding type and CRC),
            // then type and data, then the CRC-32 of type and data.
            void Chunk(string type, byte[] data)
            {
                var body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
                // A bitwise CRC-32 over the reflected polynomial that PNG uses. It starts from all
                // ones and is complemented when written.
                uint crc = 0xFFFFFFFF;
                foreach (var b in body)
                {
                    crc ^= b;
                    // (uint)-(int)(crc & 1) is all ones when the low bit is 1 and zero otherwise.
                    // The polynomial is therefore XORed in only on a 1 bit, without a branch.
                    for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
                }
                png.Write(BigEndian((uint)data.Length));
                png.Write(body);
                png.Write(BigEndian(~crc));
            }
            // Width and height as 4-byte big-endian values, then bit depth 8, colour type 6
            // (RGBA), and compression, filter and interlace methods 0.
            Chunk("IHDR", BigEndian((uint)width).Concat(BigEndian((uint)height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            Chunk("IDAT", raw.ToArray());
            Chunk("IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>
        /// Most significant byte first, as PNG stores integers; for example, 17 becomes 00 00 00 11
        /// in hex.
        /// </summary>
        private static byte[] BigEndian(uint v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        /// <summary>
        /// Feeds typed as one line of standard input while the change-user click runs, because the
        /// click reads the chosen path from there. An empty line cancels, and a bare name is looked
        /// up in the remembered folder. The real input is restored even if the click throws.
        /// </summary>
        private static void Pick(UserItem item, string typed)
        {
            var input = System.Console.In;
            System.Console.SetIn(new StringReader(typed + "\n"));
            try
            {
                item.m_ChangeUserButton.onClick.Invoke();
            }
            finally
            {
                System.Console.SetIn(input);
            }
        }

        [Fact]
        public void ChangingThePhotoStoresItSavesAndSendsChangeUser()
        {
            // GlobalData is static and its file survives the per-fact restart, so this fact starts
            // from a deleted store.
            GlobalData.Delete();
            // Supplies the FaceRecognizeVideoEntity, with blank resources, that the photo pick's
            // face inference uses.
            BuildFaceRecognizer();
            var item = BuildUserItem(null);
            EngineHost.Frame();
            // Seeds an old vector so the fact can see the new photo clear it.
            GlobalData.Instance.m_faceEmbeding["face1"] = new EmbedingData { m_embeding = new[] { 1f } };
            var sent = new List<ActionType>();
            GameHost.Architecture.RegisterEvent<FaceItem>(e => sent.Add(e.m_ActionType));
            var photo = Photo("a.png", 4);

            Pick(item, photo);

            Assert.Equal(4, item.m_Icon.sprite.texture.width);
            Assert.Equal(new[] { ActionType.CHANGE_USER }, sent);
            // The folder of the picked photo is remembered in preferences. The cancel fact shows
            // that a later bare name is resolved against it.
            Assert.Equal(Path.GetDirectoryName(photo), PrefsTools.LoadStringData("_OpenUserFacePath", ""));
            var stored = SavedGlobalData().m_faceEmbeding["face1"];
            // This reads the file itself, so it checks what was saved: the id, the full path and
            // the photo's length in bytes.
            Assert.Equal(("face1", photo, new FileInfo(photo).Length), (stored.m_id, stored.m_file, stored.m_size));
            // The inference stand-in finds no face, so the old vector is cleared and none is stored.
            Assert.Null(stored.m_embeding);

            item.m_ContainerButton.onClick.Invoke();
            Assert.Equal(ActionType.CHANGE_SELECTED, sent.Last());
            // Another item of this entry shows the stored photo.
            Assert.Equal(4, BuildUserItem(null).m_Icon.sprite.texture.width);
        }

        [Fact]
        public void CancelClearsTheEntryAndTheNextDialogOpensInTheRememberedFolder()
        {
            GlobalData.Delete();
            BuildFaceRecognizer();
            // The default is 2 × 2, so it cannot be mistaken for a picked photo (4 or 6 wide).
            var defaultSprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
            var item = BuildUserItem(defaultSprite);
            EngineHost.Frame();
            var photo = Photo("a.png", 4);
            // b.png sits in the same folder but is not picked yet; the last pick names it bare.
            Photo("b.png", 6);
            Pick(item, photo);
            // The counter is registered after the first pick, so only the cancel and the later
            // pick can raise its count, and the cancel must raise none.
            int events = 0;
            GameHost.Architecture.RegisterEvent<FaceItem>(_ => events++);

            Pick(item, "");
            Assert.Same(defaultSprite, item.m_Icon.sprite);
            Assert.Equal(0, events);
            Assert.Null(SavedGlobalData().m_faceEmbeding["face1"].m_file);

            // A bare name is looked for in the folder of the last pick.
            Pick(item, "b.png");
            Assert.Equal(6, item.m_Icon.sprite.texture.width);
            Assert.Equal(Path.Combine(Path.GetDirectoryName(photo), "b.png"), SavedGlobalData().m_faceEmbeding["face1"].m_file);
        }

        // ---- GlobalData (job 5)

        private static string GlobalDataPath => (string)typeof(GlobalData).GetField("_DataPath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>
        /// Deserializes the file at GlobalData's private path, bypassing Instance, so the
        /// assertions see what reached disk.
        /// </summary>
        private static GlobalData SavedGlobalData() => NativePersistent.DeSerialise<GlobalData>(GlobalDataPath);

        [Fact]
        public void GlobalDataStartsWithDefaultsSavesAndReadsBackAndChecksItsVectors()
        {
            GlobalData.Delete();
            var data = GlobalData.Instance;
            Assert.Empty(data.m_faceEmbeding);
            Assert.False(data.m_faceManagerStat);

            var photo = Photo("a.png", 4);
            data.m_faceManagerStat = true;
            data.m_faceEmbeding["a"] = new EmbedingData { m_id = "a", m_file = photo, m_size = new FileInfo(photo).Length, m_embeding = new[] { 0.5f, 0.25f } };
            GlobalData.SaveData();
            // With Instance cleared, the next access loads from the file; NotSame shows a new
            // object was read.
            GlobalData.Instance = null;
            var read = GlobalData.Instance;
            Assert.NotSame(data, read);
            Assert.True(read.m_faceManagerStat);
            var entry = read.m_faceEmbeding["a"];
            Assert.Equal(new[] { 0.5f, 0.25f }, entry.m_embeding);

            // The photo has not changed since it was saved, so Check keeps the vector.
            entry.Check();
            Assert.NotNull(entry.m_embeding);
            // Rewriting a.png 5 wide makes it 12 bytes longer (three rows of 21 bytes instead of
            // 17). The file then no longer matches m_size, and Check drops the file and vector but
            // keeps the id.
            Photo("a.png", 5);
            entry.Check();
            Assert.Equal("a", entry.m_id);
            Assert.Null(entry.m_file);
            Assert.Null(entry.m_embeding);
            // A path with no file behind it also makes Check drop the vector.
            var gone = new EmbedingData { m_file = photo + ".gone", m_embeding = new[] { 1f } };
            gone.Check();
            Assert.Null(gone.m_embeding);
        }

        [Fact]
        public void GlobalDataIsRecreatedAfterDeleteAndStartsAnewOverUnreadableContent()
        {
            var path = GlobalDataPath;
            GlobalData.Delete();
            GlobalData.Instance.m_faceManagerStat = true;
            GlobalData.SaveData();
            // After Delete the file is gone. The next Instance access builds defaults and writes
            // the file again.
            GlobalData.Delete();
            Assert.False(File.Exists(path));
            Assert.False(GlobalData.Instance.m_faceManagerStat);
            Assert.True(File.Exists(path));

            // Loading unreadable content falls back to an empty store. The file is left untouched
            // until SaveData overwrites it.
            File.WriteAllText(path, "not json");
            GlobalData.Instance = null;
            Assert.Empty(GlobalData.Instance.m_faceEmbeding);
            Assert.Equal("not json", File.ReadAllText(path));
            GlobalData.SaveData();
            Assert.Empty(SavedGlobalData().m_faceEmbeding);
            GlobalData.Delete();
        }

        // ---- SpriteLoad (job 17)

        private static void ClearSpriteCaches()
        {
            // The caches are static: a new game process starts with them empty.
            foreach (var name in new[] { "m_SpritesCache", "m_Texture2DsCache" })
            {
                ((System.Collections.IDictionary)typeof(SpriteLoad).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
            }
        }

        /// <summary>
        /// Fills a texture with one colour and wraps it in a centre-pivot sprite. By default it
        /// sits in a SpriteRenderer on a prefab at path. Passing false registers the bare sprite
        /// instead, as the atlas facts use it.
        /// </summary>
        private static Sprite SpriteAsset(string path, int width, int height, Color32 color, bool inRenderer = true)
        {
            var texture = new Texture2D(width, height);
            texture.SetPixels32(Enumerable.Repeat(color, width * height).ToArray());
            var sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
            if (!inRenderer)
            {
                EngineHost.RegisterAsset(path, sprite);
                return sprite;
            }
            GameHost.Prefab(path, prefab => prefab.AddComponent<SpriteRenderer>().sprite = sprite);
            return sprite;
        }

        [Fact]
        public void SpriteLoadCachesLoadsPacksAndSizes()
        {
            ClearSpriteCaches();
            var coin = SpriteAsset("Prefabs/UI/coin", 200, 100, new Color32(1, 2, 3, 255));
            Assert.Same(coin, SpriteLoad.GetSprite("coin"));
            // A 10 × 10 replacement at the same path still yields the first sprite, so the first
            // GetSprite call cached it.
            SpriteAsset("Prefabs/UI/coin", 10, 10, default);
            Assert.Same(coin, SpriteLoad.GetSprite("coin"));

            var texture = new Texture2D(8, 8);
            EngineHost.RegisterAsset("Textures/bg", texture);
            // The folder and name are joined into the Resources path Textures/bg.
            Assert.Same(texture, SpriteLoad.GetTexture2D("bg", "Textures"));

            SpriteAsset("Icons/gem", 8, 8, new Color32(9, 8, 7, 255), false);
            // The atlas is keyed job17. The packed sprite keeps the last path segment as its name
            // and lands on a 1024-wide page.
            var gem = SpriteLoad.GetSpriteFromAtlas("Icons/gem", "job17");
            Assert.Equal(("gem", 1024, 8f), (gem.name, gem.texture.width, gem.rect.width));
            // Pixels are row-major from the bottom row, so rect.y · 1024 + rect.x is the sprite's
            // first pixel on the page. It holding the gem colour shows the pixels were copied in.
            Assert.Equal(new Color32(9, 8, 7, 255), gem.texture.GetPixels32()[(int)gem.rect.y * 1024 + (int)gem.rect.x]);
            Assert.Same(gem, SpriteLoad.GetSpriteFromAtlas("Icons/gem", "job17"));

            var image = new GameObject("Image");
            image.AddComponent<RectTransform>();
            var uiImage = image.AddComponent<Image>();
            SpriteLoad.ColletionGetSprite(new ItemLists { m_spriteName = "coin" }, uiImage);
            Assert.Equal(new Vector2(90, 45), image.GetComponent<RectTransform>().sizeDelta);
            SpriteLoad.PlayerLevelPageGetSprite(new ItemLists { m_spriteName = "coin" }, uiImage, new Vector3(100, 100, 0));
            Assert.Equal(new Vector2(100, 150), image.GetComponent<RectTransform>().sizeDelta);
        }

        [Fact]
        public void MissingSpritesShareOneCachedFallback()
        {
            ClearSpriteCaches();
            var fallback = SpriteAsset("Prefabs/UI/1002_OrderBoxOpen0", 4, 4, default);
            var log = GameHost.Console(() =>
            {
                Assert.Same(fallback, SpriteLoad.GetSprite("nothing"));
                // Registering a new asset at the fallback's path between the two misses shows that
                // the second miss reuses the cached fallback rather than loading again.
                SpriteAsset("Prefabs/UI/1002_OrderBoxOpen0", 4, 4, default);
                Assert.Same(fallback, SpriteLoad.GetSprite("nothing either"));
            });
            Assert.Single(Regex.Matches(log, "is missing"));
        }

        [Fact]
        public void AFullAtlasPageSpillsIntoANewOne()
        {
            SpriteAsset("Big/a", 600, 600, default, false);
            SpriteAsset("Big/b", 600, 600, default, false);
            SpriteAsset("Big/c", 100, 100, default, false);
            // The atlas caches are not cleared here; the key spill is used by no other fact.
            var a = SpriteLoad.GetSpriteFromAtlas("Big/a", "spill");
            var b = SpriteLoad.GetSpriteFromAtlas("Big/b", "spill");
            var c = SpriteLoad.GetSpriteFromAtlas("Big/c", "spill");
            // b fits neither beside a nor above it; c still fits beside a.
            Assert.NotSame(a.texture, b.texture);
            // On a 1024 page a takes (0,0). Placing b beside or above a needs 600 + 600 = 1200 >
            // 1024, so b opens a new page at (0,0). Placing c beside a needs only 600 + 100 = 700
            // ≤ 1024, so c goes on the first page at (600,0).
            Assert.Equal((0f, 0f), (b.rect.x, b.rect.y));
            Assert.Same(a.texture, c.texture);
            Assert.Equal((600f, 0f), (c.rect.x, c.rect.y));
        }

        // ---- WebcamInput (job 18)

        private static WebcamInput BuildWebcam(int width, int height, Action<WebcamInput> serialized = null)
        {
            WebcamInput cam = null;
            GameHost.SceneObject("Webcam", go =>
            {
                cam = go.AddComponent<WebcamInput>();
                // Set before the object wakes, so the texture is created at this size.
                cam._resolution = new Vector2Int(width, height);
                cam.m_view = GameHost.Child(go, "View").AddComponent<RawImage>();
                // Lets a fact set private fields such as _IsPixel or _dummyImage before Awake.
                serialized?.Invoke(cam);
            });
            return cam;
        }

        /// <summary>
        /// Records every UpdateTextureEvent raised after this call.
        /// </summary>
        private static List<UpdateTextureEvent> Frames()
        {
            var frames = new List<UpdateTextureEvent>();
            GameHost.Architecture.RegisterEvent<UpdateTextureEvent>(frames.Add);
            return frames;
        }

        [Fact]
        public void TheWebcamSendsEachFrameAsAnUpdateTextureEvent()
        {
            var cam = BuildWebcam(64, 48);
            var frames = Frames();
            EngineHost.Frame();
            EngineHost.Frame();

            Assert.Equal(2, frames.Count);
            Assert.Equal("WebcamInput", frames[1].m_id);
            Assert.Same(cam.Texture, frames[1].m_texture);
            Assert.Same(cam.Texture, cam.m_view.texture);
            Assert.Equal((64, 48), (cam.Texture.width, cam.Texture.height));
        }

        [Fact]
        public void PixelModeFillsPinnedPixelsFromTheSecondFrame()
        {
            var cam = BuildWebcam(8, 4, c => GameHost.Serialized(c, "_IsPixel", true));
            var frames = Frames();
            EngineHost.Frame();
            // After one frame the pixels are still zero; they fill only from the second frame.
            Assert.All(cam.Pixels, p => Assert.Equal(0, p.a));

            EngineHost.Frame();
            // The camera stand-in's frames are opaque black.
            Assert.All(cam.Pixels, p => Assert.Equal(255, p.a));
            // Byte 3 is the first pixel's alpha (Color32 stores r, g, b, a), so the memory at
            // PixelsPtr holds the same data as Pixels.
            Assert.Equal(255, Marshal.ReadByte(cam.PixelsPtr, 3));
            Assert.Empty(frames);
        }

        [Fact]
        public void ADummyImageStandsInForTheCamera()
        {
            var dummy = new Texture2D(4, 4);
            var cam = BuildWebcam(8, 4, c => GameHost.Serialized(c, "_dummyImage", dummy));
            var frames = Frames();
            // 0.1 s × 60 = 6 frames.
            GameHost.Run(0.1f);
            Assert.Same(dummy, cam.Texture);
            Assert.Null(cam._WebCamTexture);
            Assert.Empty(frames);
        }
    }
}
