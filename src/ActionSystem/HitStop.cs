/*
 * Registers with HitstopManager at Start and tells the target's IHittable, when it has one, to
 * apply hitstop at the stored weight; End and Cancel each unregister it. Execute compares
 * UnscaledTimeElapsed against the shortened duration, and Merge takes the weight of another
 * HitStop.
 */
using UnityEngine;

namespace ActionSystem {
	public class HitStop : TargetedAction {

		public float hitstopWeight;
		IHittable hittable;

		/// <summary>
		/// The base duration is dur scaled by one minus the weight: dur 0.5 with weight 0.8 gives
		/// 0.5 × 0.2 = 0.1.
		/// </summary>
		public HitStop(GameObject targ, float hitStopWeight, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) :
			base(dur * (1 - hitStopWeight), del, group, isBlocking, easeType, targ) {
			hitstopWeight = hitStopWeight;
			hittable = targ.GetComponent<IHittable>();
		}

		public override void Start() {
			base.Start();
			HitstopManager.instance.AddHitstop(this);
			if (hittable != null) {
				hittable.ApplyHitstop(hitstopWeight);
			}
		}

		public override bool Execute(float dt) {
			return (UnscaledTimeElapsed / duration) >= 1;
		}

		public override void End() {
			base.End();
			HitstopManager.instance.RemoveHitstop(this);
			// End and Cancel both tell the target its hitstop is over.
			if (hittable != null) {
				hittable.EndHitstop();
			}
		}

		public override void Merge(Action other) {
			base.Merge(other);
			if (other.GetType() == typeof(HitStop)) {
				HitStop otherHitStop = (HitStop) other;
				hitstopWeight = otherHitStop.hitstopWeight;
			}
		}

		public override void Cancel() {
			base.Cancel();
			HitstopManager.instance.RemoveHitstop(this);
			if (hittable != null) {
				hittable.EndHitstop();
			}
		}
	}
}
