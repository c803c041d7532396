// Stand-in for the Unity engine's built-in components and assets: Camera (orthographic),
// SpriteRenderer, Sprite, AudioClip, AudioSource (logs what it plays), Rigidbody2D and the 2D box
// colliders that the Engine stand-in moves and overlaps. No renderer, no audio output.
namespace UnityEngine
{
    public sealed class Camera : MonoBehaviour
    {
        public Color backgroundColor;
        public float orthographicSize = 5f;

        /// <summary>Screen y grows upward from the bottom edge, as in the engine.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2 * orthographicSize / Screen.height;
            Vector3 camera = transform.position;
            return new Vector3(camera.x + (position.x - Screen.width / 2f) * unitsPerPixel,
                    camera.y + (position.y - Screen.height / 2f) * unitsPerPixel, camera.z + position.z);
        }
    }

    /// <summary>A blank placeholder of a size in world units.</summary>
    public sealed class Sprite : Object
    {
        public readonly Vector2 size;

        public Sprite(string name, float width = 1f, float height = 1f)
        {
            this.name = name;
            size = new Vector2(width, height);
        }
    }

    public sealed class SpriteRenderer : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;

        public Bounds bounds
        {
            get { return new Bounds(transform.position, sprite == null ? Vector3.zero : (Vector3)sprite.size); }
        }
    }

    public sealed class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public sealed class AudioSource : MonoBehaviour
    {
        public void PlayOneShot(AudioClip clip) { Debug.Log("AudioSource.PlayOneShot " + clip.name); }
    }

    public sealed class Rigidbody2D : MonoBehaviour
    {
        public Vector2 velocity;
    }

    public abstract class Collider2D : MonoBehaviour
    {
        public bool isTrigger;

        public bool IsTouching(Collider2D collider)
        {
            return gameObject.activeInHierarchy && collider.gameObject.activeInHierarchy && Engine.Overlap((BoxCollider2D)this, (BoxCollider2D)collider);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
    }

    public sealed class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }
}
