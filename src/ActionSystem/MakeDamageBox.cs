/*
 * Spawns a DamageBox on the target at Start through DamageBox.GenerateDamageBox, passing the
 * offset, target transform, scale, layer and the action's duration as lifetime. The four
 * constructors differ only in whether an owner, written into the damage data as sender, and a hit
 * callback are stored. Cancel destroys the box early; End is not overridden, so a finished action
 * leaves the box in place.
 */
using UnityEngine;
using static Easing;

namespace ActionSystem {
	public class MakeDamageBox : TargetedAction {
		/// <summary>
		/// Signature for hit callbacks, given the IHittable struck; MakeDamageRadius reuses this
		/// type.
		/// </summary>
		public delegate void OnHitFunction(IHittable hitTarget);

		DamageData data;
		Vector3 hitOffset;
		float lifetime;
		Vector3 scale;
		LayerMask layer;

		DamageBox hitbox;
		OnHitFunction func;
		GameObject owner;

		public MakeDamageBox(GameObject targ, float dur, DamageData damageData, Vector3 offset, Vector3 scale, LayerMask layer, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, EaseType easeType = EaseType.Linear) :
			base(dur, del, group, isBlocking, easeType, targ) {
			data = damageData;
			hitOffset = offset;
			lifetime = dur;
			this.scale = scale;
			this.layer = layer;
		}

		public MakeDamageBox(GameObject targ, float dur, DamageData damageData, Vector3 offset, Vector3 scale, LayerMask layer, GameObject owner, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, EaseType easeType = EaseType.Linear) :
			base(dur, del, group, isBlocking, easeType, targ) {
			data = damageData;
			hitOffset = offset;
			lifetime = dur;
			this.owner = owner;
			this.scale = scale;
			this.layer = layer;
		}

		public MakeDamageBox(GameObject targ, float dur, DamageData damageData, Vector3 offset, Vector3 scale, LayerMask layer, OnHitFunction hitFunction, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, EaseType easeType = EaseType.Linear) :
			base(dur, del, group, isBlocking, easeType, targ) {
			data = damageData;
			hitOffset = offset;
			lifetime = dur;
			func = hitFunction;
			this.scale = scale;
			this.layer = layer;
		}

		public MakeDamageBox(GameObject targ, float dur, DamageData damageData, Vector3 offset, Vector3 scale, LayerMask layer, OnHitFunction hitFunction, GameObject owner, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, EaseType easeType = EaseType.Linear) :
			base(dur, del, group, isBlocking, easeType, targ) {
			data = damageData;
			hitOffset = offset;
			lifetime = dur;
			func = hitFunction;
			this.owner = owner;
			this.scale = scale;
			this.layer = layer;
		}

		/// <summary>
		/// Without an owner, data keeps whatever sender it arrived with; a null func leaves OnHit
		/// untouched.
		/// </summary>
		public override void Start() {
			if (owner != null) {
				data.sender = owner;
			}
			hitbox = DamageBox.GenerateDamageBox(data, hitOffset, target.transform, lifetime, scale, layer, false, false);
			if (func != null) {
				hitbox.OnHit += func;
			}
			base.Start();
		}

		public override bool Execute(float dt) {


			return IsDone;
		}

		/// <summary>
		/// hitbox is still null if Cancel arrives before Start, and then nothing is destroyed;
		/// otherwise the whole box GameObject goes.
		/// </summary>
		public override void Cancel() {
			base.Cancel();
			if (hitbox != null) { GameObject.Destroy(hitbox.gameObject); return; }
		}
	}
}
