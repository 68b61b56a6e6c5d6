/*
 * Identifies each of three player abilities.
 */
namespace EvnoLor.Player.Abilities
{
    public enum EAbilityId
    {
        IncreaseFollowers,
        Invisible,
        SpeedUp,
    }
}
