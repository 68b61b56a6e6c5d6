/*
 * Enumerates three battle control values: Rush, Fight and Result.
 */
namespace data
{
    public enum EBattleControls
    {
        Rush,
        Fight,
        Result,
    }
}
