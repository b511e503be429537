/*
 * Exercises piece spawning and blast particles through GameHost. The constructor starts the host
 * and registers builders for the PieceEntity and BlastParticle prefabs. Each test then drives
 * frames with RunUntil or Run and checks where the objects end up. Spawned pieces whose run ended,
 * hit pieces and finished blasts are expected inactive under the PoolManager's transform, and the
 * next spawn or play of the same kind hands back that same instance.
 */
using System.Collections.Generic;
using Components.Framework.ECS;
using Components.Singleton;
using DG.Tweening;
using Tools.Res;
using UnityEngine;
using Xunit;

namespace Tests.Game
{
    public class PieceGameTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts a fresh host with both
        /// prefab builders registered.
        /// </summary>
        public PieceGameTests()
        {
            GameHost.Start();
            GameHost.Prefab("Prefabs/PieceEntity", piece =>
            {
                var entity = piece.AddComponent<PieceEntity>();
                // Two boxes and two colours; the first test expects exactly one box lit once a
                // piece spawns.
                entity.m_boxs = new[] { Part(piece, "Box0"), Part(piece, "Box1") };
                entity.m_colors = new[] { new Color(1, 0, 0, 1), new Color(0, 0, 1, 1) };
                entity.m_tipsObjs = new[] { Part(piece, "Tip0") };
                entity.m_lightBeam = GameHost.Child(piece, "Beam").AddComponent<MeshRenderer>();
                entity.m_lightBeam.sharedMaterial = new Material(new Shader());
            });
            GameHost.Prefab("Prefabs/BlastParticle", blast =>
            {
                blast.AddComponent<ParticleEntity>();
                var animated = GameHost.Child(blast, "Animated");
                animated.AddComponent<Animator>();
                animated.AddComponent<AnimatorAction>();
            });
        }

        /// <summary>
        /// Parts start inactive, so a lit box or tip seen in a test comes from the spawn and not
        /// from the prefab.
        /// </summary>
        private static GameObject Part(GameObject parent, string name)
        {
            var part = GameHost.Child(parent, name);
            part.SetActive(false);
            return part;
        }

        /// <summary>
        /// Pooled objects are parked under this transform; tests compare parents against it to tell
        /// pooled objects from live ones.
        /// </summary>
        private static Transform Pool => PoolManager.Instance.transform;

        /// <summary>
        /// Each call makes a new scene object, so each test has its own spawner.
        /// </summary>
        private static GameObject Spawner() => GameHost.SceneObject("Spawner", go => go.AddComponent<SpawnPiece>());

        [Fact]
        public void SpawnedPiecesRunOutAndComeBackFromThePool()
        {
            var spawner = Spawner();
            PieceEntity first = null;
            // The assignment inside the condition keeps the first piece found, and the result is
            // asserted true, so a piece must appear within RunUntil's frame limit.
            Assert.True(GameHost.RunUntil(() => (first = spawner.GetComponentInChildren<PieceEntity>()) != null));
            Assert.Single(first.m_boxs, b => b.activeSelf);
            Assert.True(first.m_tipsObjs[0].activeSelf);

            Assert.True(GameHost.RunUntil(() => first.transform.parent == Pool));
            Assert.False(first.gameObject.activeSelf);
            // A parked piece sits at local z 100 with every box off.
            Assert.Equal(100f, first.transform.localPosition.z, 3);
            Assert.All(first.m_boxs, b => Assert.False(b.activeSelf));

            Assert.True(GameHost.RunUntil(() => first.gameObject.activeSelf));
            // The same instance is reused: once reactivated, it is back under the spawner.
            Assert.Same(spawner.transform, first.transform.parent);
        }

        [Fact]
        public void TheSpawnIntervalShrinksToItsMinimum()
        {
            var start = Time.time;
            var spawner = Spawner();
            var spawns = new List<float>();
            var runs = new HashSet<Sequence>();
            GameHost.RunUntil(() =>
            {
                foreach (var piece in spawner.GetComponentsInChildren<PieceEntity>())
                {
                    // HashSet.Add is false for a Sequence already seen, so each run is timed once,
                    // on the frame it is first found; the condition returns false, so all 360
                    // frames run.
                    if (runs.Add(piece.Tweener)) spawns.Add(Time.time);
                }
                return false;
            }, maxFrames: 6 * 60);
            // It starts at 3 s, but after 1.5 s it is down to 1.2 s, and from 2 s on it stays at 1 s.
            Assert.InRange(spawns[0] - start, 1.45f, 1.6f);
            Assert.True(spawns.Count >= 4);
            // Starting at i = 2 skips the first gap, which is still being shrunk.
            for (int i = 2; i < spawns.Count; i++) Assert.InRange(spawns[i] - spawns[i - 1], 0.98f, 1.03f);
        }

        [Fact]
        public void AHitPieceIsDespawnedOnceAndNotAgainWhenItsRunWouldEnd()
        {
            var lane = new GameObject("Lane");
            var piece = PieceEntity.Spawn(lane.transform, new Vector3(2, 0, 0), 0);
            GameHost.Run(0.8f);
            var hitAt = piece.transform.position;
            // At 0.8 s the piece is mid-run, somewhere between z 1 and 29.
            Assert.InRange(hitAt.z, 1f, 29f);

            // SendMessage calls the piece's OnCollisionStay handler; the hit despawns it at once
            // and puts a blast where it was.
            piece.gameObject.SendMessage("OnCollisionStay", new Collision());
            Assert.False(piece.gameObject.activeSelf);
            Assert.Same(Pool, piece.transform.parent);
            var blast = Entity.GetEntity<ParticleEntity>("ParticleEntity");
            Assert.Equal(hitAt, blast.transform.position);

            // Its run stopped with the hit: past the run's end (3 s after the spawn) it has neither moved
            // on nor been despawned again, and the pool holds it once.
            var parkedAt = piece.transform.localPosition;
            // 0.8 + 2.7 = 3.5 s after the spawn, half a second past the run's end.
            GameHost.Run(2.7f);
            Assert.Equal(parkedAt, piece.transform.localPosition);
            // The first spawn takes the pooled piece back; the second gets another instance, so
            // the pool held it once.
            Assert.Same(piece, PieceEntity.Spawn(lane.transform, Vector3.zero, 0));
            Assert.NotSame(piece, PieceEntity.Spawn(lane.transform, Vector3.zero, 0));
        }

        [Fact]
        public void ABlastPlaysInAndReturnsToItsPoolAfterItsDuration()
        {
            var blast = ParticleEntity.PlayParticle("BlastParticle", new Vector3(1, 2, 3));
            Assert.Equal(new Vector3(1, 2, 3), blast.transform.position);
            Assert.Equal("In", blast.GetComponentInChildren<Animator>().currentState);

            // Just under m_duration the blast still shows; after 0.2 s more, past its duration, it
            // is pooled.
            GameHost.Run(blast.m_duration - 0.1f);
            Assert.True(blast.gameObject.activeSelf);
            GameHost.Run(0.2f);
            Assert.False(blast.gameObject.activeSelf);
            Assert.Same(Pool, blast.transform.parent);
            Assert.Same(blast, ParticleEntity.PlayParticle("BlastParticle", Vector3.zero));
        }
    }
}
