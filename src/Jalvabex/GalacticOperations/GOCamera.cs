/*
 * Points the base map camera's target at a transform given from outside.
 */
using Jalvabex.MapBase;
using UnityEngine;

namespace Jalvabex.GalacticOperations
{
    public class GOCamera : MapCamera<GOManager>
    {
        public void SetTarget(Transform target)
        {
            targetObj = target;
        }
    }
}
