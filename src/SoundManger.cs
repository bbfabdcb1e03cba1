/// <summary>
/// Plays the interface's sound effects. Sound output is a device, which this build has none of, so
/// nothing is played here.
/// </summary>
public class SoundManger
{
    public enum SoundEffectType
    {
        btn_nonFooter,
    }

    public static void PlaySound(SoundEffectType type)
    {
    }
}
