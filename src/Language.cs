/// <summary>
/// The languages the game's texts come in.
/// </summary>
public enum Language {
    English,
    German
}

/// <summary>
/// Names a language in itself, for the language menu.
/// </summary>
public static class LanguageExtensions {
    public static string GetName(this Language language) {
        switch (language) {
            case Language.German:
                return "Deutsch";
            default:
                return "English";
        }
    }
}
