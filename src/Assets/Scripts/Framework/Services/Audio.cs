namespace Assets.Scripts.Framework.Services {
    /// <summary>
    /// Plays sound effects.
    /// </summary>
    public interface Audio : Provider {
        void PlayEffect(AudioService.Dictionary.Effect effect);
    }
}
