using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Word lists bucketed by length, then by first letter, for fast lookup.
/// </summary>
public class Dictionary {
	private Dictionary<int,Dictionary<char, List<string>>> _words;
	
	public Dictionary() {
		_words = new Dictionary<int, Dictionary<char, List<string>>>();
		// Only lengths 3 to 6 are loaded, one resource file per length.
		for (int i = 3; i < 7; i++) {
			Dictionary<char, List<string>> d = new Dictionary<char, List<string>>();
			for (int c = 'a'; c <= 'z'; ++c) {
				var key = (char) c;
				var value = new List<string>();
				d.Add(key, value);
			}

			// Throws if a dictionary resource is missing, since the result is used unchecked.
			TextAsset t = Resources.Load<TextAsset>("dictionary-" + i);
			var content = t.text;
			var splittedWords = content.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
			foreach (string w in splittedWords) {
				// Empty lines, such as a trailing newline, are skipped; a first letter outside a to z
				// throws on lookup.
				char f = w[0];
				d[f].Add(w);
			}
			_words.Add(i, d);
		}
	}

	/// <summary>
	/// Word validity is  determined by:
	///		Word's length: 
	///				There should be a dictionary file containing words of that length. They are located inside 'Resources' path.
	///		Word's first character:
	///				This is the index of the represented dictionary list
	/// </summary>
	public bool IsValid(string word) {
		// Lengths outside 3 to 6, empty words included, and first letters outside a to z are not
		// words.
		int len = word.Length;
		Dictionary<char, List<string>> byLetter;
		List<string> words;
		return _words.TryGetValue(len, out byLetter) && byLetter.TryGetValue(word[0], out words) && words.Contains(word);
	}
}
