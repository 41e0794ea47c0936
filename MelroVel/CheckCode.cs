using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace MelroVelCheckCode
{
	/// <summary>
	/// 验证码：随机的大写字母与数字，画成 GIF
	/// </summary>
	public class CheckCode
	{
		private const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		private static Random rnd = new Random();
		public string Code_str;

		public CheckCode()
		{
			// Four characters drawn from 36 symbols give 36^4 = 1,679,616 possible codes.
			char[] code = new char[4];
			// The Random instance is static and shared, and Random is not thread-safe, so
			// concurrent constructors must not call it at once.
			lock (rnd)
			{
				for (int i = 0; i < code.Length; i++)
				{
					code[i] = Chars[rnd.Next(Chars.Length)];
				}
			}
			Code_str = new string(code);
		}

		public byte[] ImageByte()
		{
			return new CheckImg().ImageByte(Code_str);
		}
	}

	/// <summary>
	/// 把给定的文字画成 GIF
	/// </summary>
	public class CheckImg
	{
		public byte[] ImageByte(string str)
		{
			// Width is 14 pixels per character plus a 10-pixel margin; 4 characters give 66 x 22.
			using (Bitmap bmp = new Bitmap(14 * str.Length + 10, 22))
			using (Graphics g = Graphics.FromImage(bmp))
			using (Font font = new Font(FontFamily.GenericSansSerif, 12, FontStyle.Bold))
			{
				g.Clear(Color.White);
				g.DrawString(str, font, Brushes.DarkBlue, 3, 2);
				MemoryStream ms = new MemoryStream();
				bmp.Save(ms, ImageFormat.Gif);
				return ms.ToArray();
			}
		}
	}
}
