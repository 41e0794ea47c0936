using System;
using System.Text;

namespace MelroVel
{
	public class MD5
	{
		public enum codemode
		{
			Bit16
		}

		// 16位 MD5：32位小写十六进制的中间16位
		public string get(string str, codemode mode)
		{
			// mode is never read; the result is always 16 hex characters, from hex positions 8 to
			// 23 (bytes 4 to 11).
			byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(str));
			return BitConverter.ToString(hash).Replace("-", "").ToLower().Substring(8, 16);
		}
	}
}
