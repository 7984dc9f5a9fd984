/*
 * An Area subclass that adds no members of its own.
 */
using UnityEngine;
using LORBERIA;

namespace Contra
{
    public class DamageEnableArea : Area
    {
    }
}
