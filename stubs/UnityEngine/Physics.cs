// Stand-in for the Unity engine (UnityEngine): Camera, colliders, rays and physics. There is no
// renderer and no physics world: raycasts hit nothing.
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The first active, enabled camera.</summary>
        public static Camera main => allCameras.FirstOrDefault();
        /// <summary>The active, enabled cameras.</summary>
        public static Camera[] allCameras =>
            Engine.ActiveObjects().SelectMany(g => g.components).OfType<Camera>().Where(c => c.enabled).ToArray();
        public Ray ScreenPointToRay(Vector3 position) => new Ray(position, Vector3.forward);
        /// <summary>
        /// Returns the screen point unchanged, whereas Unity maps it through the camera's
        /// projection and position.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Collider : Component { }
    public class BoxCollider : Collider { }
    public class Collider2D : Behaviour { }

    public struct Ray
    {
        internal Vector3 origin, direction;
        internal Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        { hitInfo = default; return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        { hitInfo = default; return false; }
    }

    public static class Physics2D
    {
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance) => default;
    }
}
