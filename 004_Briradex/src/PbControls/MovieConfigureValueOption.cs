// The movie settings edited in MovieSetterMain. The two pages use different names for three of
// them, so those names are aliases of the same values.
namespace PbControls
{
    public enum MovieConfigureValueOption
    {
        Aspect,
        MovieLength,
        VoiceChoice,
        TacticOrder,
        MixRate,
        MovieMusicType = VoiceChoice,
        MovieMaterialOrderMode = TacticOrder,
        MovieEqualSpeedPlayValue = MixRate,
    }
}
