using System.Text;
using System.Security;
using System.Security.Cryptography;


public class CryptoSHAHashHelper
{
	//computes a sha256 hash from input string and container a hash
	public static string getHashSha256(string text)
	{
		// Returns the hash as 64 lowercase hex characters.
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
		var sha256 = new SHA256Managed();
		byte[] hash = sha256.ComputeHash(bytes);
		
		string hashString = string.Empty;
		foreach (byte x in hash)
		{
			hashString += string.Format("{0:x2}", x);
		}
		return hashString;
	}
}
