// Stand-in for part of the Unity engine: rigidbodies and colliders as plain settings; there is no physics
// simulation, so nothing moves or collides by itself.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
    }

    public sealed class Rigidbody2D : Component
    {
        public float gravityScale { get; set; } = 1f;
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
    }
}
