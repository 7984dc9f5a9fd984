/*
 * Updates the card's visuals for a one-based card index. OnNext reads the card's rarity and flags
 * from the manager, then calls applyNextTexture to show the card's image. After that it toggles
 * the halo, evolution, new and boost objects. The image is either an animated card, played by an
 * added AnimationCardPlayerMeshRenderer, or a plain texture written into the body renderer's
 * material property block.
 */
namespace Jalvabex.Gacha.Gacha
{
    using Jalvabex.AnimationCard;
    using System;
    using UnityEngine;

    public class GachaGachaCard : Jalvabex.Tween.TweenObject, IGachaGachaStateListener
    {
        [SerializeField]
        private MeshRenderer body;
        [SerializeField]
        private GameObject gameObjectHalo;
        [SerializeField]
        private GameObject gameObjectNew;
        [SerializeField]
        private GameObject gameObjectEventPower;
        [SerializeField]
        private GameObject gameObjectEvolutionGacha;

        private void applyNextTexture(int index)
        {
            System.Type type = null;
            // The image key is zero-based while the index is one-based, so index 3 reads
            // card_img_id[2]. The out parameter reports which kind of asset came back.
            object t = this.manager.GetTexture(string.Format("card_img_id[{0}]", (index - 1).ToString()), out type, true);

            // Players added by earlier calls are destroyed so that they don't pile up on this
            // object from card to card.
            foreach (var oldPlayer in gameObject.GetComponents<AnimationCardPlayerMeshRenderer>())
            {
                UnityEngine.Object.Destroy(oldPlayer);
            }

            if (type == typeof(AnimationCardData))
            {
                var animationCardComponent = gameObject.AddComponent<AnimationCardPlayerMeshRenderer>();

                animationCardComponent.AnimationCardData = t as AnimationCardData;

                return;
            }

            // Writing the texture through a property block changes only this renderer and leaves
            // the shared material as it is.
            MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
            this.body.GetPropertyBlock(materialPropertyBlock);
            materialPropertyBlock.SetTexture("_MainTex", t as Texture2D);
            this.body.SetPropertyBlock(materialPropertyBlock);
            materialPropertyBlock.Clear();
            materialPropertyBlock = null;
        }

        public void OnNext(int index)
        {
            int num = this.manager.GetInt(string.Format("card_rare_{0}", index.ToString()));
            applyNextTexture(index);
            // Rarity 4 or more shows the halo. Rarity 3 gets no halo, but it can show the
            // evolution marker when evolution_num is set.
            this.gameObjectHalo.SetActive(num >= 4);
            this.gameObjectEvolutionGacha.SetActive(num >= 3 && this.manager.GetBool("evolution_num"));
            // The new flag is an integer compared with 1, while the boost flag is read as a bool.
            this.gameObjectNew.SetActive(this.manager.GetInt(string.Format("is_new_{0}", index.ToString())) == 1);
            this.gameObjectEventPower.SetActive(this.manager.GetBool(string.Format("is_boost{0}", index.ToString())));
        }
    }
}
