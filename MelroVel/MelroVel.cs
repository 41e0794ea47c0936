/*
 * Reads and writes text files addressed by ASP.NET virtual paths, encrypts and decrypts strings
 * with DES into dash-separated hex, and reads single nodes from an XML config file. WebIO maps
 * every path through HttpContext.Current, so it only works while a web request is being served.
 * Its overloads take an explicit path or encoding in place of the stored VirPath and encoding.
 * CRYPT needs its key and IV set before EnCrypt or DECrypt is called, either through the
 * two-argument constructor or through the properties. ReadCfg reloads the XML file on every query.
 */
using System;
using System.Web;
using System.Xml;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace MelroVel
{
	public class WebIO
	{


		private string _VirPath="";
		public string VirPath
		{
			get
			{
				return _VirPath;
			}
			set{
				_VirPath =value ;
			}
		}
		/// <summary>
		/// 根目录详细路径
		/// </summary>
		public string FilePath
		{
			get{
				// The virtual path is mapped again on every access, so a later change to VirPath
				// takes effect at once.
				return HttpContext.Current.Server.MapPath(_VirPath);
			}
		}

		///<summary>
		///档案文件编码格式
		///</summary>
		private Encoding  _encoding=System.Text.Encoding.Default;
		public Encoding encoding
		{
			get{return _encoding;}
			set{_encoding=value;}
		}

		/// <summary>
		/// The path is mapped independently of VirPath, and the time is formatted by the default
		/// DateTime ToString of the current culture.
		/// </summary>
		public string lastdate(string virpath)
		{
			string filepath;
			filepath = System.Web.HttpContext.Current.Server.MapPath(virpath);
			FileInfo fi = new FileInfo(filepath);
			if (fi.Exists)
			{
				return fi.LastWriteTime.ToString();

			}
			else
			{
				throw new System.Exception("file is not exist");
			}
		}

		public void Write(string str,bool Isappend)
		{
			// When Isappend is false the file is created or overwritten; when it is true the text
			// is appended.
			StreamWriter sw = new StreamWriter(FilePath,Isappend,_encoding  );
			sw.Write(str);
			sw.Close();
		}
		
		public void Write(string str,Encoding x_encoding,bool Isappend)
		{
			StreamWriter sw = new StreamWriter(FilePath,Isappend,x_encoding );
			sw.Write(str);
			sw.Close();
		}

		public void Write(string str,string VirtualPath,bool Isappend)
		{
			string  spath = System.Web.HttpContext.Current.Server.MapPath(VirtualPath);
			StreamWriter sw = new StreamWriter(spath,Isappend,_encoding  );
			sw.Write(str);
			sw.Close();
		}

		public void Write(string str,Encoding x_encoding, string VirtualPath,bool Isappend)
		{
			string spath = System.Web.HttpContext.Current.Server.MapPath(VirtualPath);
			StreamWriter sw = new StreamWriter(spath,Isappend,x_encoding );
			sw.Write(str);
			sw.Close();
		}
		/// <summary>
		/// Reads the whole file into one string in memory.
		/// </summary>
		public string Read()
		{
			
			StreamReader sr=new StreamReader(FilePath,_encoding);
			string x = sr.ReadToEnd();
			sr.Close();
			return x;
		}
		
		public string Read(string VirtualPath)
		{
			string  spath = HttpContext.Current.Server.MapPath(VirtualPath);
			StreamReader sr=new StreamReader(spath,_encoding);
			string x = sr.ReadToEnd();
			sr.Close();
			return x;
		}

		public string Read(Encoding x_encoding)
		{
			StreamReader sr=new StreamReader(FilePath,x_encoding );
			string x = sr.ReadToEnd();
			sr.Close();
			return x;
		}
		
		public string Read(Encoding x_encoding,string VirtualPath)
		{
			string  spath = System.Web.HttpContext.Current.Server.MapPath(VirtualPath);
			StreamReader sr=new StreamReader(spath,x_encoding );
			string x = sr.ReadToEnd();
			sr.Close();
			return x;
		}
		public WebIO()
		{
		}

		public WebIO(string virtualpath )
		{
			VirPath = virtualpath;
		}

		public WebIO(Encoding x_encoding )
		{
			encoding = x_encoding;
		}
		public WebIO(string virtualpath,Encoding x_encoding )
		{
			VirPath = virtualpath;
			encoding = x_encoding;
		}
	}

	public class CRYPT
	{
		private string _CryKey;
		private string _CryIV;
		
		public string CryKey
		{		get{return _CryKey;}
				set{_CryKey = value;}
		}

		public string CryIV
		{		get{return _CryIV;}
				set{_CryIV =value ;}
		}

		// DES 加密
		public string EnCrypt(string Crypt_string)
		{
			Byte[] inputByteArray=System.Text.Encoding.Default.GetBytes(Crypt_string);
			byte[] result;
			DESCryptoServiceProvider des=new DESCryptoServiceProvider();
			// DES needs an 8-byte key and IV, and ASCII gives one byte per character, so the
			// 8-character strings produced by setconfig fit exactly.
			des.Key =ASCIIEncoding.ASCII.GetBytes(_CryKey);
			des.IV =ASCIIEncoding.ASCII.GetBytes(_CryIV);
			System.Security.Cryptography.ICryptoTransform desencrypt=des.CreateEncryptor();
			result = desencrypt.TransformFinalBlock(inputByteArray,0,inputByteArray.Length);
			// The default CBC mode with PKCS7 padding rounds the ciphertext up to whole 8-byte
			// blocks, so a 5-byte input becomes 8 bytes, written as "xx-xx-xx-xx-xx-xx-xx-xx".
			return BitConverter.ToString(result);
		}

		//DES 解密
		public string DECrypt(string Crypt_string)
		{
			// A bad hex pair, a wrong key or bad padding all return "", the same result as an
			// empty plaintext.
			try
			{	
				// This reverses EnCrypt's output by splitting on '-' and parsing each pair as one
				// hex byte.
				string [] sInput=Crypt_string.Split("-".ToCharArray());
				byte[] data=new byte[sInput.Length];
				for(int i=0;i<sInput.Length;i++)
				{
					data[i]=byte.Parse(sInput[i],System.Globalization.NumberStyles.HexNumber);
				}
				byte[] result;
				DESCryptoServiceProvider des=new DESCryptoServiceProvider();
				des.Key =ASCIIEncoding.ASCII.GetBytes(_CryKey);
				des.IV =ASCIIEncoding.ASCII.GetBytes(_CryIV);
				System.Security.Cryptography.ICryptoTransform desencrypt=des.CreateDecryptor();
				result = desencrypt.TransformFinalBlock(data,0,data.Length);
				return System.Text.Encoding.Default.GetString(result);
			}
			catch
			{
				return "";
			}
		}

		/// <summary>
		/// Forces both values to exactly 8 characters. For example, "abc" becomes "abc00000" and
		/// "abcdefghij" becomes "abcdefgh".
		/// </summary>
		private void setconfig(string key,string Iv)
		{
			string tempstr= "00000000";
			bool islong=(key.Length>=8);
			if (!islong)
			{
				_CryKey =key +tempstr.Substring(0 , 8-key.Length);
			}
			else
			{_CryKey =key.Substring(0 , 8) ;}
			islong=(Iv.Length>=8);
			if (!islong)
			{
				_CryIV =Iv +tempstr.Substring(0 , 8-Iv.Length);
			}
			else
			{
				_CryIV =Iv.Substring(0 , 8);
			}

		}
		/// <summary>
		/// Leaves the key and IV null, so CryKey and CryIV must each be given 8 ASCII characters
		/// before use.
		/// </summary>
		public CRYPT()
		{
		}

		public CRYPT(string key,string Iv)
		{
			setconfig(key,Iv);
		}
	}

	public class ReadCfg
	{
		private string _filepath;
		public string filepath
		{
			get{ return _filepath; }
			set{ _filepath =value; }
		}
		public string ReadText(string xpath) //节点查询
		{
			string tempstr="";
			XmlDocument xd=new XmlDocument();
			xd.Load(filepath);
			XmlElement xe;
			xe=xd.DocumentElement;
			try		{
				// If no node matches, SelectSingleNode returns null and InnerXml throws; an
				// invalid XPath also fails here, and both cases surface as "Node is not exist".
				// InnerXml returns the child markup, not only the text.
				tempstr = xe.SelectSingleNode(xpath).InnerXml; }
			catch	{	
				throw new System.Exception("Node is not exist");
			}
			return tempstr;
		}

		public ReadCfg(string Cfg_filePath)
		{
			filepath = Cfg_filePath;
		}
	}
}
