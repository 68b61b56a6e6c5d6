namespace EvnoLor.Player.Events
{
}
