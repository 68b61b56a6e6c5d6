/*
 * Callback types that each receive one enemy or one follower controller.
 */
namespace EvnoLor
{
    public delegate void EnemyAction(EnemyController enemy);

    public delegate void FollowerAction(FollowerController follower);
}
