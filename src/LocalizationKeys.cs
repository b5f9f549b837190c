/// <summary>
/// The game's texts, looked up in the current language with Localization.GetString.
/// </summary>
public enum LocalizationKeys {
    GREAT,
    FANTASTIC,
    AMAZING,
    AWESOME,
    SUPER,
    BRILLIANT,
    OUTSTANDING,
    CREATIVE,
    INNOVATIVE,
    MASTERPIECE,
    COINS,
    /// <summary>{0} is the coin multiplier.</summary>
    DOUBLE_COINS_QUESTION,
    SOUNDS_ON,
    SOUNDS_OFF,
    NOTIFICATIONS_ON,
    NOTIFICATIONS_OFF,
    TAP_TO_SWAP_PIECES
}
