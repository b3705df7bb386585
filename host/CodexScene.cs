using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The worker guide's insight pop-ups under the canvas, and the lobby's gallery of contract
    /// shards.
    /// </summary>
    public static class CodexScene
    {
        public static void Build(GameObject managers, Transform canvas)
        {
            WorkerGuideInsightManager insights = managers.AddComponent<WorkerGuideInsightManager>();
            insights.insightUI = Insight("Insight", canvas);
            insights.adviceUI = Insight("Advice", canvas);
        }

        private static InsightElement Insight(string name, Transform canvas)
        {
            InsightElement insight = FirstScene.Module<InsightElement>(name, canvas);
            insight.titleText = FirstScene.UI("Title", insight.transform).AddComponent<Localize>();
            insight.descriptionText = FirstScene.UI("Description", insight.transform).AddComponent<Localize>();
            insight.inputUI = FirstScene.UI("OpenGuideInput", insight.transform);
            return insight;
        }

        /// <summary>
        /// The gallery: a shard for each contract (shown once the contract is bought) rising from
        /// the bottom to the top of the gallery, and the zone that shows them again when entered.
        /// </summary>
        public static GalleryBehavior Gallery(Vector3 position, params ContractData[] contracts)
        {
            GameObject root = new GameObject("Gallery");
            root.SetActive(false);
            root.transform.position = position;
            GalleryBehavior gallery = root.AddComponent<GalleryBehavior>();
            BoxCollider2D zone = root.AddComponent<BoxCollider2D>();
            zone.isTrigger = true;
            zone.size = new Vector2(10f, 6f);
            gallery.input = root.AddComponent<CollidingEnumerator>();
            gallery.input.zone = zone;
            gallery.initPos = Child("Bottom", root.transform, Vector3.zero);
            gallery.maxPos = Child("Top", root.transform, new Vector3(0f, 10f, 0f));
            gallery.shardspeed = new Vector2(1f, 1f);
            gallery.randomScale = new Vector2(1f, 1f);
            gallery.randomScaleLockedItem = new Vector2(0.5f, 0.5f);
            gallery.colorLocked = Colors(GalleryBehavior.Category.Food, Color.black);
            gallery.colorUnlockedButUnusued = Colors(GalleryBehavior.Category.Food, Color.grey);
            gallery.colorByCategorie = new List<GalleryBehavior.ColorByCategorie> { Colors(GalleryBehavior.Category.WeaponScythe, Color.white) };
            foreach (ContractData contract in contracts)
            {
                Transform shard = Child(contract.name, root.transform, Vector3.zero);
                gallery.shardByContracts.Add(new GalleryBehavior.ShardsByContract
                {
                    contract = contract,
                    category = GalleryBehavior.Category.WeaponScythe,
                    shard = shard.gameObject,
                    rootTransform = shard,
                    itemRenderer = Child("Item", shard, Vector3.zero).gameObject.AddComponent<SpriteRenderer>(),
                    cageRenderer = Child("Cage", shard, Vector3.zero).gameObject.AddComponent<SpriteRenderer>(),
                    outsideHalo = Child("Halo", shard, Vector3.zero).gameObject.AddComponent<MeshRenderer>(),
                });
            }
            root.SetActive(true);
            return gallery;
        }

        private static GalleryBehavior.ColorByCategorie Colors(GalleryBehavior.Category category, Color color)
        {
            return new GalleryBehavior.ColorByCategorie { category = category, colorWeapon = color, colorCage = color, colorHalo = color };
        }

        private static Transform Child(string name, Transform parent, Vector3 offset)
        {
            Transform child = new GameObject(name).transform;
            child.SetParent(parent, false);
            child.localPosition = offset;
            return child;
        }
    }
}
