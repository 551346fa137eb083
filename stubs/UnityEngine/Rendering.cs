// Stand-in for the Unity engine's renderer: nothing is drawn; sprites, trail and camera keep the
// state that the scripts set and read.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    //------------------------------------------------------------------------------

    public class SpriteRenderer : Renderer
    {
        // The placeholder sprite is one cell wide and high.
        const float spriteSize = 1.28f;

        public Color color { get; set; } = Color.white;
        public int sortingOrder { get; set; }

        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.Scale(transform.lossyScale, new Vector3(spriteSize, spriteSize, 0))); }
        }
    }

    //------------------------------------------------------------------------------

    public class TrailRenderer : Renderer
    {
        // No trail points are kept, so there are none to drop.
        public void Clear()
        {
        }
    }

    //------------------------------------------------------------------------------

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        // The first camera made.
        public static Camera main { get; internal set; }

        public float orthographicSize { get; set; } = 5;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public Camera()
        {
            if (main == null)
            {
                main = this;
            }
        }
    }
}
