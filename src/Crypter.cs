/*
 * Encrypts and decrypts single strings with Rijndael in CBC mode, turning UTF-8 text into Base64
 * and back. The key is given as a hex string and the IV as bytes. One key and IV serve every call.
 */
using System;
using System.Text;
using System.Security.Cryptography;

public class Crypter {

	private readonly RijndaelManaged _aes;
	
	public Crypter(string i_key, byte[] i_iv) {

        _aes = new RijndaelManaged();
        _aes.Mode = CipherMode.CBC;
        // ISO 10126 padding fills the last block with random bytes and a length byte, so the final
        // ciphertext block can differ between encryptions of the same text.
        _aes.Padding = PaddingMode.ISO10126;
        // The decoded key must be 16, 24 or 32 bytes (32, 48 or 64 hex digits), or setting it
        // throws.
        _aes.Key = fromHexString(i_key);
        _aes.IV = i_iv;
		
	}
	
	public string encrypt(string i_value) {
		
		string result = string.Empty;

		// Null, empty and whitespace-only input all give an empty string.
		if (i_value != null && i_value.Trim() != string.Empty) {
			ICryptoTransform encryptor = _aes.CreateEncryptor();
			byte[] plainBytes = Encoding.UTF8.GetBytes(i_value);
			byte[] encryptedBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
			result = Convert.ToBase64String(encryptedBytes);
		}

		return result;
	}
	
	public string decrypt(string i_value) {
		
		string result = string.Empty;

		if (i_value != null && i_value.Trim() != string.Empty) {
            ICryptoTransform decryptor = _aes.CreateDecryptor();
			// The input must be Base64 produced by encrypt with the same key and IV. Otherwise the
			// Base64 decoding or the padding check may throw.
			byte[] encryptedBytes = Convert.FromBase64CharArray(i_value.ToCharArray(), 0, i_value.Length);
			byte[] plainBytes = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);
			result = Encoding.UTF8.GetString(plainBytes);
		}
		
		return result;
	}

    private byte[] fromHexString(string i_hexString) {

        if(i_hexString == null || i_hexString.Trim() == String.Empty) {
            return new byte[0];
        }

        // Uses two hex digits per byte, so "0aff" gives {0x0A, 0xFF}. An odd-length string throws
        // when reading the missing last digit.
        byte[] rawData = new byte[i_hexString.Length / 2];
        char[] hexValue = i_hexString.ToCharArray();

        for (int i = 0; i < hexValue.Length; i += 2) {
            rawData[i / 2] = (byte)Convert.ToInt32(Convert.ToString(hexValue[i]) + hexValue[i + 1], 16);
        }

        return rawData;
    }
}
