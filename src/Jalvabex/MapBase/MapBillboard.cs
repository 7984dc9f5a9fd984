/*
 * Copies the camera's rotation every LateUpdate so the object faces the way the camera faces;
 * Initialize must run first.
 */
using UnityEngine;

namespace Jalvabex.MapBase
{
    public class MapBillboard : MonoBehaviour
    {
        private Transform cameraTransform;

        public void Initialize(Transform transform)
        {
            this.cameraTransform = transform;
        }

        private void LateUpdate()
        {
            this.transform.rotation = this.cameraTransform.rotation;
        }
    }
}
