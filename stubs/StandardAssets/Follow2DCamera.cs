// Stand-in for the Standard Assets' 2D follow camera: follows its target on x and y, smoothed by
// damping (0 snaps).
using UnityEngine;

namespace UnityStandardAssets._2D
{
    public class Follow2DCamera : MonoBehaviour
    {
        public Transform target;
        public float damping;

        void LateUpdate()
        {
            if (target == null) return;
            Vector3 goal = new Vector3(target.position.x, target.position.y, transform.position.z);
            if (damping <= 0f) transform.position = goal;
            else transform.position = Vector3.Lerp(transform.position, goal, Time.deltaTime / damping);
        }
    }
}
