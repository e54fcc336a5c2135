///For future use: key assignments per input device
public class CharacterProperties
{
}
