// The states of the smart AI's state machine (keys only).
namespace GALMEZA.Game.AI
{
    public enum States
    {
        Idle,
        Patrol,
        Escape,
        Purscue,
        Attack,
        Evade,
        Tame,
        Die
    }
}
