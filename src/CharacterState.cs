/// <summary>
/// Holds the player's move state; a struct, so PlayerMoveManager can write it without creating it.
/// </summary>
public struct CharacterState
{
    public PlayerState playerState;
}
