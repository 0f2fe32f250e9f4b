using System;
using System.Text;

namespace DrabeVan
{
	/// <summary>
	/// Base64 of the UTF-8 bytes of a text, and back.
	/// </summary>
	public static class Base64
	{
		public static string Encode(string text)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
		}

		/// <summary>
		/// Throws FormatException on text that is not Base64.
		/// </summary>
		public static string Decode(string encodedText)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(encodedText));
		}
	}
}
