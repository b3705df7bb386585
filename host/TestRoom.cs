using UnityEngine;

namespace Host
{
    /// <summary>
    /// A plain room to stand in: a floor, walls at both ends and a one-way platform above the floor.
    /// The floor's top is at y = 0, from x = -20 to 20; the platform's top at y = 3.5, from x = -12 to -8.
    /// </summary>
    public static class TestRoom
    {
        public static GameObject Build()
        {
            GameObject room = new GameObject("TestRoom");
            Solid("Floor", room.transform, new Vector2(0f, -1f), new Vector2(40f, 2f));
            Solid("WallLeft", room.transform, new Vector2(-21f, 5f), new Vector2(2f, 14f));
            Solid("WallRight", room.transform, new Vector2(21f, 5f), new Vector2(2f, 14f));
            BoxCollider2D oneWay = Solid("OneWay", room.transform, new Vector2(-10f, 3f), new Vector2(4f, 1f));
            oneWay.usedByEffector = true;
            oneWay.gameObject.tag = "OneWay";
            return room;
        }

        /// <summary>A solid box collider centred at the position.</summary>
        public static BoxCollider2D Solid(string name, Transform parent, Vector2 position, Vector2 size)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.transform.position = position;
            BoxCollider2D box = go.AddComponent<BoxCollider2D>();
            box.size = size;
            return box;
        }
    }
}
