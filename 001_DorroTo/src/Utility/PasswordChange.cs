using System;
using System.Text;
using System.Security.Cryptography;
namespace DorroTo.Utility
{
	public class PasswordChange
	{
		
		/// <summary>
		/// Access interface to get random number
		/// </summary>
		public string GenRandomNumber()
		{
			// Four random bytes give eight uppercase hex characters, so 0A 1B 2C 3D becomes
			// "0A1B2C3D"; any failure yields "".
			string sr ="";
			try
			{
				sr=CreateKey(4);
			}
			catch(Exception){}
			
			return sr;
		}
		private string CreateKey(int numBytes)
		{
			RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
			 byte []buff = null;
			try
			{
				// Create an array of bytes that will hold our key
				buff = new byte[numBytes];
				// Generate a cryptographically strong sequence of bytes
				// and store them in our array of bytes
				rng.GetBytes(buff);
			}
			catch(Exception)
			{
			}
			return BytesToHexString(buff);
		}
		private string BytesToHexString(byte []bytes)
		{
            StringBuilder hexString = new StringBuilder(64);
			try
			{
				for (int i= 0 ;i < bytes.Length; i++)
				{
					hexString.Append(String.Format("{0:X2}", bytes[i]));
				}
			}
			catch(Exception)
			{

			}
			return hexString.ToString();
		}

    }
}
