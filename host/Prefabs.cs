// The prefabs the scenes hand to the scripts: blocks, hammers and their effects, the hammer queue's
// panels and icons, the ranking rows and the speed break ribbon, with placeholder art and clips.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
    /// <summary>
    /// Holds the shared effect prefabs made once in the constructor and per-kind caches for blocks
    /// and hammers, so a kind is built only once per Prefabs instance.
    /// </summary>
    class Prefabs
    {
        // The encyclopedia's order: BlockContainer01 is the first block, HammerContainer01 the first hammer.
        public static readonly string[] BlockKinds = { "Wood Block", "Stone Block", "Puller Block" };
        /// <summary>
        /// The order of both arrays matters: LevelScenes turns a container key's number into an
        /// index here and builds its sprite arrays in the same order.
        /// </summary>
        public static readonly string[] HammerKinds = { "Wooden Hammer", "Stone Hammer" };

        /// <summary>
        /// The default branch covers Stone Hammer and any other unmatched kind, all of them "Attack
        /// 2.".
        /// </summary>
        public static string Description(string kind)
        {
            switch (kind)
            {
                case "Wood Block": return "Breaks under any hammer.";
                case "Stone Block": return "Only a Stone Hammer can hit it.";
                case "Puller Block": return "Pushes its neighbours away when it breaks.";
                case "Wooden Hammer": return "Attack 1.";
                default: return "Attack 2.";
            }
        }

        readonly Dictionary<string, GameObject> blocks = new Dictionary<string, GameObject>();
        readonly Dictionary<string, GameObject> hammers = new Dictionary<string, GameObject>();
        public readonly GameObject MiniStar, Explosion, Barrier, Crack, Highlight, HammerPanel, BlockIcon, RankingItem, SpeedBreakRibbon, BannerExplosion;

        /// <summary>
        /// MiniStar is made before Explosion, which points to it, and Barrier, Explosion, Highlight
        /// and Crack all exist before Block hands them to each block.
        /// </summary>
        public Prefabs()
        {
            MiniStar = Engine.Prefab(UI("MiniStar", null, typeof(Image), typeof(AudioSource), typeof(MiniStarAnimationScript)));
            Animator(MiniStar, Clip("MiniStarPopAnimation", 0.2f, Event(0.2f, "StartMoving")));

            Explosion = Engine.Prefab(Node("BlockExplosion", null, typeof(BlockExplosion)));
            Explosion.tag = "ExplodeBlocks";
            Explosion.GetComponent<BlockExplosion>().miniStar = MiniStar;
            // Twenty fragments on a grid 0.2 apart: x uses i % 5 and y the integer i / 5, so i = 1
            // sits at (-0.2, -0.4) and i = 20 at (-0.4, 0.4).
            for (int i = 1; i <= 20; i++)
            {
                GameObject part = Node("Fragment" + i, Explosion.transform, new Vector3((i % 5 - 2) * 0.2f, (i / 5 - 2) * 0.2f, 0), typeof(Rigidbody), typeof(MeshRenderer));
                // Each fragment gets two new materials, since Material never caches.
                part.GetComponent<MeshRenderer>().sharedMaterials = new[] { Material("BlockSurface"), Material("Fracture") };
            }

            Barrier = Engine.Prefab(Node("BarrierRoot", null));
            GameObject shield = Node("Barrier", Barrier.transform, typeof(BoxCollider), typeof(MeshRenderer), typeof(AudioSource), typeof(Barrier));
            // Collider and renderer start disabled; the shake clip calls DestroyBarrier at its 0.6
            // s end.
            shield.GetComponent<BoxCollider>().enabled = false;
            shield.GetComponent<BoxCollider>().size = new Vector3(1.4f, 1.4f, 1.4f);
            shield.GetComponent<MeshRenderer>().enabled = false;
            Animator(shield, Clip("BarrierIdle", 0.1f), Clip("BarrierShakeAnimation", 0.6f, Event(0.6f, "DestroyBarrier")));

            Crack = Engine.Prefab(Node("CrackDecal", null, typeof(MeshRenderer)));
            Highlight = Engine.Prefab(Node("BlockSelectEffect", null, typeof(MeshFilter), typeof(MeshRenderer)));
            HammerPanel = Engine.Prefab(UI("HammerPanelImage", null, typeof(Image)));
            BlockIcon = Engine.Prefab(UI("BlockIcon", null, typeof(Image)));
            RankingItem = Engine.Prefab(RankingRow("RankingItemPanel", null));
            BannerExplosion = Engine.Prefab(UI("BannerExplosion", null, typeof(Image)));

            SpeedBreakRibbon = Engine.Prefab(UI("SpeedBreakPanel", null, typeof(Image), typeof(Button)));
            Label("SpeedBreakLabel", UI("RibbonPanel", SpeedBreakRibbon.transform).transform);
        }

        /// <summary>
        /// Static and public so the same row layout serves both this prefab and callers elsewhere.
        /// </summary>
        public static GameObject RankingRow(string name, Transform parent)
        {
            GameObject row = UI(name, parent, typeof(Image));
            Label("PlaceNumber", row.transform);
            Label("PlayerName", row.transform);
            Label("PlayerScore", row.transform);
            UI("ProfileImage", row.transform, typeof(Image));
            return row;
        }

        // A block: a body that moves, holding the block that is tapped, hit and broken.
        public GameObject Block(string kind)
        {
            // Cached per kind: LevelScenes instantiates copies of this one prefab, so changes made
            // to a placed copy do not reach it.
            if (blocks.TryGetValue(kind, out GameObject found)) return found;
            GameObject body = Engine.Prefab(Node(kind, null, typeof(Rigidbody)));
            GameObject cube = Node("Block", body.transform, typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer), typeof(AudioSource));
            cube.tag = "Blocks";
            cube.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = kind };
            cube.GetComponent<MeshRenderer>().material = Material(kind);
            Animator(cube, Clip("BlockIdle", 0.1f), Clip("BlockHitAnimation", 0.3f));
            // Only "Puller Block" gets a PullerBlock, which is assignable to the Block variable;
            // every other kind gets a plain Block.
            Block block = kind == "Puller Block" ? cube.AddComponent<PullerBlock>() : cube.AddComponent<Block>();
            block.blockName = kind;
            // Health: Puller Block 1, Stone Block 2, any other kind 3.
            block.blockHealth = kind == "Puller Block" ? 1 : kind == "Stone Block" ? 2 : 3;
            // Stone Block lists only "Stone Hammer"; every other kind gets an empty array.
            block.blockRules = kind == "Stone Block" ? new[] { "Stone Hammer" } : new string[0];
            block.blockBarrier = Barrier;
            block.blockExplosion = block.lowMeshBlockExplosion = Explosion;
            block.blockSelectMeshEffect = Highlight;
            block.blockCracksDecal = Crack;
            block.blockStatsImage = Sprite(kind + "Stats");
            if (block is PullerBlock puller) puller.moveForce = 2f;
            // The assignment both stores the body in the cache and returns it.
            return blocks[kind] = body;
        }

        // A hammer: a pivot tagged Hammer, with its own body, holding the hammer that swings.
        public GameObject Hammer(string kind)
        {
            // Cached per kind like blocks; the level's hammer queue reuses these objects.
            if (hammers.TryGetValue(kind, out GameObject found)) return found;
            GameObject pivot = Engine.Prefab(Node(kind, null, typeof(Rigidbody)));
            pivot.tag = "Hammer";
            pivot.GetComponent<Rigidbody>().isKinematic = true;
            GameObject head = Node("HammerModel", pivot.transform, typeof(BoxCollider), typeof(MeshFilter), typeof(MeshRenderer), typeof(Hammer));
            head.GetComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
            head.GetComponent<MeshFilter>().sharedMesh = new Mesh { name = kind };
            head.GetComponent<MeshRenderer>().material = Material(kind);
            Animator(head, Clip("HammerSwingAnimation", 0.5f));
            Hammer hammer = head.GetComponent<Hammer>();
            hammer.hammerName = kind;
            // Wooden Hammer deals 1 and leaves Stone Block out of its list; any other kind deals 2
            // and lists all three block kinds.
            hammer.hammerDamage = kind == "Wooden Hammer" ? 1 : 2;
            hammer.blockRules = kind == "Wooden Hammer" ? new[] { "Wood Block", "Puller Block" } : new[] { "Wood Block", "Stone Block", "Puller Block" };
            return hammers[kind] = pivot;
        }
    }
}
