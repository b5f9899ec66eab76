/*
 * Sets Time.timeScale to 1 − weight at Start and again on every Execute, so other changes to the
 * scale are overwritten while it runs; End and Cancel put it back to 1. As in HitStop, the base
 * duration is dur × (1 − weight), timed in unscaled time: weight 0.5 and dur 2 give 1.
 */
using UnityEngine;

namespace ActionSystem {
	public class Slow : Action {
		float weight;

		public Slow(float slowWeight, float dur, float del = 0, ActionGroup group = ActionGroup.NoGroup, bool isBlocking = false, Easing.EaseType easeType = Easing.EaseType.Linear) :
			base(dur * (1 - slowWeight), del, group, isBlocking, easeType) {
			weight = slowWeight;
		}

		public override void Start() {
			base.Start();
			Time.timeScale = 1 - weight;
		}

		public override bool Execute(float dt) {
			Time.timeScale = 1 - weight;
			return (UnscaledTimeElapsed / duration) >= 1;
		}

		public override void End() {
			base.End();
			// End, like Cancel, restores normal speed.
			Time.timeScale = 1;
		}

		public override void Merge(Action other) {
			base.Merge(other);
			if (other.GetType() == typeof(Slow)) {
				Slow otherSlow = (Slow) other;
				weight = otherSlow.weight;
			}
		}

		public override void Cancel() {
			base.Cancel();
			Time.timeScale = 1;
		}
	}
}
