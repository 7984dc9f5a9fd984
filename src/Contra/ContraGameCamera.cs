/*
 * Subclasses the library GameCamera without adding any members.
 */
using UnityEngine;

namespace Contra
{
    public class ContraGameCamera : LORBERIA.GameCamera
    {
    }
}
