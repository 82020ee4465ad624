/*
 * Each frame moves the camera to the target's x and y, keeping the camera's own depth, and does
 * nothing while no target is set.
 */
using UnityEngine;

namespace UnityStandardAssets._2D
{
    // Keeps the camera over its target.
    public class Follow2DCamera : MonoBehaviour
    {
        public Transform target;

        void Update()
        {
            if (target != null)
                transform.position = new Vector3(target.position.x, target.position.y, transform.position.z);
        }
    }
}
