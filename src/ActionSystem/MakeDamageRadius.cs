/*
 * Works like MakeDamageBox but builds a DamageRadius: the four constructors differ only in whether
 * an owner and a hit callback are stored, Start creates the radius, and Cancel destroys its
 * GameObject early. End is not overridden, so a normally finished action leaves the radius in
 * place.
 */
using UnityEngine;
using static Easing;

namespace ActionSystem {
	/// <summary>
	/// Spawns a DamageRadius at the offset from the target for the action's duration.
	/// </summary>
	public class MakeDamageRadius : TargetedAction {
		DamageData data;
		Vector3 hitOffset;
		/// <summary>
		/// Copy of dur, passed to GenerateDamageRadius as the lifetime; the delay is not part of
		/// it, as the radius is only created once Start runs.
		/// </summary>
		float lifetime;
		Vector3 scale;
		LayerMask layer;

		DamageRadius hitbox;
		/// <summary>
		/// Reuses MakeDamageBox's delegate type, so one hit callback can serve both kinds of damage
		/// area.
		/// </summary>
		MakeDamageBox.OnHitFunction func;
		GameObject owner;

		public MakeDamageRadius(GameObject targ, float dur, DamageData damageData, Vector3 offset, Vector3 scale, LayerMask layer, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, EaseType easeType = EaseType.Linear) :
			base(dur, del, group, isBlocking, easeType, targ) {
			data = damageData;
			hitOffset = offset;
			lifetime = dur;
			this.scale = scale;
			this.layer = layer;
		}

		public MakeDamageRadius(GameObject targ, float dur, DamageData damageData, Vector3 offset, Vector3 scale, LayerMask layer, GameObject owner, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, EaseType easeType = EaseType.Linear) :
			base(dur, del, group, isBlocking, easeType, targ) {
			data = damageData;
			hitOffset = offset;
			lifetime = dur;
			this.owner = owner;
			this.scale = scale;
			this.layer = layer;
		}

		public MakeDamageRadius(GameObject targ, float dur, DamageData damageData, Vector3 offset, Vector3 scale, LayerMask layer, MakeDamageBox.OnHitFunction hitFunction, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, EaseType easeType = EaseType.Linear) :
			base(dur, del, group, isBlocking, easeType, targ) {
			data = damageData;
			hitOffset = offset;
			lifetime = dur;
			func = hitFunction;
			this.scale = scale;
			this.layer = layer;
		}

		public MakeDamageRadius(GameObject targ, float dur, DamageData damageData, Vector3 offset, Vector3 scale, LayerMask layer, MakeDamageBox.OnHitFunction hitFunction, GameObject owner, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, EaseType easeType = EaseType.Linear) :
			base(dur, del, group, isBlocking, easeType, targ) {
			data = damageData;
			hitOffset = offset;
			lifetime = dur;
			func = hitFunction;
			this.owner = owner;
			this.scale = scale;
			this.layer = layer;
		}

		public override void Start() {
			// An owner, when given, replaces the sender in data before the radius is built from
			// it; without one, data keeps the sender it arrived with.
			if (owner != null) {
				data.sender = owner;
			}
			// Only scale.x is passed, as the radius. The position, the offset in the target's own
			// space as MakeDamageBox places it, is fixed at Start and does not follow the target.
			hitbox = DamageRadius.GenerateDamageRadius(data, target.transform.TransformPoint(hitOffset), scale.x, lifetime, layer, false);
			// Subscribed before base.Start; a null func leaves OnHit untouched.
			if (func != null) {
				hitbox.OnHit += func;
			}
			base.Start();
		}

		public override bool Execute(float dt) {


			return IsDone;
		}

		/// <summary>
		/// hitbox is still null if Cancel arrives before Start, and then nothing is destroyed.
		/// </summary>
		public override void Cancel() {
			base.Cancel();
			if (hitbox != null) { GameObject.Destroy(hitbox.gameObject); return; }
		}
	}
}
