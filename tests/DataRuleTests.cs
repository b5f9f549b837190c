/*
 * Checks three data rules outside any scene. The first is which words Dictionary accepts. The
 * second is that Crypter reads and writes the AES form named in its test with Config's key and IV.
 * The third is that the encrypted writer and reader round-trip a file line by line. The dictionary
 * test swaps in its own word lists through Engine.RegisterAsset and calls Engine.Reset in a
 * finally block. The file test works in a temporary file that it deletes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Assets.Scripts.Game;
using UnityStandIn;
using Xunit;

public class DataRuleTests
{
    [Fact]
    public void DictionaryKnowsTheWordsOfEachLengthFromFirstToLast()
    {
        Dictionary dictionary = new Dictionary();
        // The first and last word of each list, and some between.
        foreach (string word in new[] { "ace", "zoo", "cat", "quiz", "zoos", "tacos", "zooms", "abacus", "zoomed" })
        {
            // The word is the assertion's message, so a failure names the word that was rejected.
            Assert.True(dictionary.IsValid(word), word);
        }
        // Other lengths, capitals and signs are no words either.
        foreach (string word in new[] { "zzz", "tca", "aba", "zooz", "tacoss", "abacuz", "", "at", "abalone", "Cat", "-ace" })
        {
            // Each of these fails one rule: it is not on a list, its length (0, 2 or 7) has no
            // list, or it holds a capital or a sign. Because "Cat" fails while "cat" passes, the
            // lookup is case-sensitive.
            Assert.False(dictionary.IsValid(word), word);
        }

        // Lists that end with a newline, as text files often do, read the same.
        for (int n = 3; n < 7; n++)
        {
            // All four lists, for lengths 3 to 6, become the same two words with a final newline,
            // so the check below passes only if "zoo", the last line, is still found.
            Engine.RegisterAsset("dictionary-" + n, new UnityEngine.TextAsset("ace\nzoo\n"));
        }
        try
        {
            Assert.True(new Dictionary().IsValid("zoo"));
        }
        finally
        {
            // Reset sits in finally so that it runs even when the assertion fails.
            Engine.Reset();
        }
    }

    [Fact]
    public void CrypterReadsAndWritesAesCbcWithTheHexKeyAndIso10126PaddingAsBase64()
    {
        Crypter crypter = new Crypter(Config.STORAGE_KEY, Config.STORAGE_IV);
        // The text mixes ASCII with Cyrillic and accented letters, so the round trip also covers
        // characters of more than one byte.
        string plain = "coins=150 ключ ü";

        string secret = crypter.encrypt(plain);
        // The secret is Base64 of ciphertext, so the word "coins" must not show in it.
        Assert.DoesNotContain("coins", secret);
        Assert.Equal(plain, crypter.decrypt(secret));
        // A second Crypter with the same key and IV also decrypts, so decrypting needs nothing
        // left behind by the instance that encrypted.
        Assert.Equal(plain, new Crypter(Config.STORAGE_KEY, Config.STORAGE_IV).decrypt(secret));

        // "x=1" padded as ISO 10126 does: any 12 bytes, then the pad length 13.
        byte[] padded = Encoding.UTF8.GetBytes("x=1").Concat(Enumerable.Repeat((byte)0x55, 12)).Concat(new byte[] { 13 }).ToArray();
        // Aes.Create defaults to CBC, so one block written by the platform with no padding of its
        // own checks the mode, the hex key and the pad reading of decrypt together. The block is 3
        // text bytes, 12 filler bytes and the length byte 13, which make 16, and decrypt must
        // strip 13 bytes to leave "x=1".
        using (Aes aes = Aes.Create())
        {
            aes.Key = Convert.FromHexString(Config.STORAGE_KEY);
            aes.IV = Config.STORAGE_IV;
            aes.Padding = PaddingMode.None;
            byte[] written = aes.CreateEncryptor().TransformFinalBlock(padded, 0, padded.Length);
            Assert.Equal("x=1", crypter.decrypt(Convert.ToBase64String(written)));
        }
        // Every IV byte gets its lowest bit flipped, and encrypting the same text under that IV
        // must not give the earlier secret.
        byte[] otherIV = Config.STORAGE_IV.Select(b => (byte)(b ^ 1)).ToArray();
        Assert.NotEqual(secret, new Crypter(Config.STORAGE_KEY, otherIV).encrypt(plain));
    }

    [Fact]
    public void EncryptedFilesHoldNoPlainTextAndReadBackLineByLine()
    {
        // GetTempFileName creates an empty file, and the finally block deletes it whatever the
        // assertions do.
        string path = Path.GetTempFileName();
        try
        {
            string[] lines = { "high_score=42", "sfx=False", "name=a=b" };
            Write(path, lines);
            string file = File.ReadAllText(path);
            // Three plain lines give three non-empty lines in the file.
            Assert.Equal(3, file.Split('\n', StringSplitOptions.RemoveEmptyEntries).Length);
            Assert.DoesNotContain("high_score", file);
            // Neither a key nor a value may appear in the file.
            Assert.DoesNotContain("=4", file);
            // "name=a=b" checks that a line holding more than one '=' comes back whole.
            Assert.Equal(lines, Read(path));

            // A new writer starts the file over.
            Write(path, "coins=1");
            // Only the new line is read back, so a new writer truncates the file rather than
            // appending to it.
            Assert.Equal(new[] { "coins=1" }, Read(path));
        }
        finally
        {
            File.Delete(path);
        }
    }

    private static void Write(string path, params string[] lines)
    {
        EncryptedLocalWriter writer = new EncryptedLocalWriter(path, Config.STORAGE_KEY, Config.STORAGE_IV);
        foreach (string line in lines)
        {
            writer.WriteLine(line);
        }
        writer.Close();
    }

    private static List<string> Read(string path)
    {
        EncryptedLocalReader reader = new EncryptedLocalReader(path, Config.STORAGE_KEY, Config.STORAGE_IV);
        List<string> lines = new List<string>();
        // ReadLine returns null after the last line, which ends the loop.
        for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
        {
            lines.Add(line);
        }
        reader.Close();
        return lines;
    }
}
