using System;
using System.IO;
using System.Text;
using Ionic.Zlib;
using UnityEngine;

namespace JCore
{
	/// <summary>
	/// Local files of the game: caches and replays. A bare file name lives in
	/// Application.persistentDataPath; a full path is used as it is.
	/// Compressed text is the UTF-8 text in a zlib stream (Ionic.Zlib).
	/// </summary>
	public static class JFileHelper
	{
		#region Text
		public static void WriteStringToFile(string fileName, string data)
		{
			string path = _GetFullPath(fileName);
			try
			{
				_CreateFolder(path);
				File.WriteAllText(path, data ?? string.Empty, new UTF8Encoding(false));
			}
			catch (Exception ex)
			{
				JLog.Log(-1, "[JFileHelper] WriteStringToFile " + path + " failed: " + ex.Message);
			}
		}

		public static bool ReadFileToString(string fileName, out string data)
		{
			data = string.Empty;
			string path = _GetFullPath(fileName);
			if (!File.Exists(path))
			{
				return false;
			}

			try
			{
				data = File.ReadAllText(path, Encoding.UTF8);
				return true;
			}
			catch (Exception ex)
			{
				JLog.Log(-1, "[JFileHelper] ReadFileToString " + path + " failed: " + ex.Message);
				data = string.Empty;
				return false;
			}
		}
		#endregion

		#region Compressed text
		public static void WriteCompressTextToFile(string fileName, string text)
		{
			string path = _GetFullPath(fileName);
			try
			{
				_CreateFolder(path);
				File.WriteAllBytes(path, ZlibStream.CompressString(text ?? string.Empty));
			}
			catch (Exception ex)
			{
				JLog.Log(-1, "[JFileHelper] WriteCompressTextToFile " + path + " failed: " + ex.Message);
			}
		}

		/// <summary>
		/// The text of a compressed file, or null when the file is missing or cannot be read.
		/// </summary>
		public static string ReadCompressTextFromFile(string fileName)
		{
			string path = _GetFullPath(fileName);
			if (!File.Exists(path))
			{
				JLog.Log(-1, "[JFileHelper] ReadCompressTextFromFile " + path + " not found");
				return null;
			}

			try
			{
				return ZlibStream.UncompressString(File.ReadAllBytes(path));
			}
			catch (Exception ex)
			{
				JLog.Log(-1, "[JFileHelper] ReadCompressTextFromFile " + path + " failed: " + ex.Message);
				return null;
			}
		}
		#endregion

		#region Binary
		/// <summary>
		/// The bytes of a file in Base64 (for an upload), or null when the file is missing.
		/// </summary>
		public static string ReadFileAsBase64(string fileName)
		{
			string path = _GetFullPath(fileName);
			if (!File.Exists(path))
			{
				return null;
			}

			try
			{
				return Convert.ToBase64String(File.ReadAllBytes(path));
			}
			catch (Exception ex)
			{
				JLog.Log(-1, "[JFileHelper] ReadFileAsBase64 " + path + " failed: " + ex.Message);
				return null;
			}
		}
		#endregion

		#region Path
		private static string _GetFullPath(string fileName)
		{
			if (Path.IsPathRooted(fileName))
			{
				return fileName;
			}
			return Path.Combine(Application.persistentDataPath, fileName);
		}

		private static void _CreateFolder(string path)
		{
			string folder = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
			{
				Directory.CreateDirectory(folder);
			}
		}
		#endregion
	}
}
