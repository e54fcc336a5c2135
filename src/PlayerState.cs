///What type of movement the player is doing
public enum PlayerState { Idle, Walking, Running, Jumping, Falling }
