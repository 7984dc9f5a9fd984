/*
 * Colors every bar by the force type the manager stores for a given card index. OnNext reads an
 * integer under "is_side" plus the index and maps Light to the blue sprite, Dark to red and
 * Neutral to white. It then assigns that one sprite to all bars.
 */
namespace Jalvabex.Gacha.Gacha
{
    using UnityEngine;

    public class GachaGachaBars : Jalvabex.Tween.TweenObject, IGachaGachaStateListener
    {
        [SerializeField]
        private UnityEngine.Sprite blue;
        [SerializeField]
        private UnityEngine.Sprite red;
        [SerializeField]
        private UnityEngine.Sprite white;
#pragma warning disable 0649
        [SerializeField]
        private UnityEngine.SpriteRenderer[] bars = new UnityEngine.SpriteRenderer[0];
#pragma warning restore 0649

        public void OnNext(int index)
        {
            // A null array ends the call. An empty array passes the check but leaves nothing to
            // change.
            if (this.bars == null)
            {
                return;
            }
            UnityEngine.Sprite sprite = this.white;
            switch ((Consts.Force.ForceType)this.manager.GetInt(string.Format("is_side{0}", index.ToString())))
            {
                case Consts.Force.ForceType.Light:
                    sprite = this.blue;
                    break;
                case Consts.Force.ForceType.Dark:
                    sprite = this.red;
                    break;
                case Consts.Force.ForceType.Neutral:
                    sprite = this.white;
                    break;
                default:
                    // A value outside the three known types clears the bars instead of falling
                    // back to white.
                    sprite = null;
                    break;
            }
            foreach (UnityEngine.SpriteRenderer spriteRenderer in this.bars)
            {
                spriteRenderer.sprite = sprite;
            }
        }
    }
}
