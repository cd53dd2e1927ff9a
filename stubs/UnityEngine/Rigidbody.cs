// Stand-in for the Unity engine's Rigidbody: while not kinematic, gravity (0, -9.81, 0) speeds it up and its
// velocity moves the object each frame. AddForce adds force / mass to the velocity (an instant push).
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        internal static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);

        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public Vector3 velocity { get; set; }

        public void AddForce(Vector3 force)
        {
            if (!isKinematic)
            {
                velocity += force / mass;
            }
        }

        internal override void EnginePhysics()
        {
            if (isKinematic)
            {
                return;
            }
            if (useGravity)
            {
                velocity += Gravity * Time.deltaTime;
            }
            transform.position += velocity * Time.deltaTime;
        }
    }
}
