// Stand-in for the account system's AS_Methods: the hash the game sends in place of a password.
using System;
using System.Security.Cryptography;
using System.Text;

public static class AS_Methods
{
	public static string Hash(string input)
	{
		return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
	}
}
