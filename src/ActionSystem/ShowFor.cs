/*
 * Enables the first of MeshRenderer, SpriteRenderer and UI Image found on the target at Start, and
 * disables that same one at End or Cancel. isSprite and isImage record which was found; with
 * neither set, End and Cancel go to the MeshRenderer branch.
 */
using UnityEngine;
using static Easing;

namespace ActionSystem {
    public class ShowFor : TargetedAction {
        MeshRenderer renderer;

        bool isSprite = false;
        SpriteRenderer spriteRenderer;

        UnityEngine.UI.Image image;
        bool isImage = false;

        public ShowFor(GameObject target, float dur, float delay = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlock = false, EaseType easeType = EaseType.Linear)
        : base(dur, delay, group, isBlock, easeType, target) {
        }

        public override void Start() {
            base.Start();
            renderer = target.transform.GetComponent<MeshRenderer>();
            if (renderer == null) {
                spriteRenderer = target.transform.GetComponent<SpriteRenderer>();
                if (spriteRenderer == null) {
                    image = target.transform.GetComponent<UnityEngine.UI.Image>();
                    // A target with none of the three is left as it is, and End and Cancel then
                    // find every reference null and do nothing.
                    if (image == null) return;
                    image.enabled = true;
                    isImage = true;
                    return;
                }
                spriteRenderer.enabled = true;
                isSprite = true;
                return;
            }
            renderer.enabled = true;
        }

        public override bool Execute(float dt) {
            return IsDone;
        }

        /// <summary>
        /// The flags are set only in Start, so an End with no prior Start reaches the last line
        /// with renderer null and does nothing.
        /// </summary>
        public override void End() {
            base.End();
            if (isSprite) {
                spriteRenderer.enabled = false;
                return;
            } else if (isImage) {
                image.enabled = false;
                return;
            }
            if (renderer != null) renderer.enabled = false;
        }

        public override void Cancel() {
            base.Cancel();
            if (isSprite) {
                spriteRenderer.enabled = false;
                return;
            } else if (isImage) {
                if (image != null) image.enabled = false;
                return;
            }
            if (renderer) renderer.enabled = false;
        }
    }
}
