/*
 * Numbered action categories, from NoGroup to AllGroup, stored as unsigned integers.
 */
namespace ActionSystem
{
	public enum ActionGroup : uint
	{
		NoGroup = 0,
		KrillMovement = 1,
		KrillAbility = 2,
		AttackAnimation = 3,
		IdleAnimation = 4,
		Knockdown = 5,
		AllGroup = 6
	}


}
