namespace Assets.Scripts.Framework.Services.AudioService.Dictionary {
    /// <summary>
    /// Sound effects. DEFAULT plays CLICK and SILENT nothing (ButtonAudio); MERGE and
    /// MERGE_CHAIN_2_1 pick one of their numbered clips at random (AudioData).
    /// </summary>
    public enum Effect {
        DEFAULT,
        SILENT,
        CLICK,
        ROTATE,
        NEW_PIECE,
        EXPLOSION,
        GAIN_COIN,
        MERGE,
        MERGE1,
        MERGE2,
        MERGE3,
        MERGE4,
        MERGE5,
        MERGE6,
        MERGE_CHAIN_2_1,
        MERGE_CHAIN_2_2,
        MERGE_CHAIN_2_3
    }
}
