using System.IO;
using UnityEngine;


namespace MeldeRia
{
	public class SenTool
	{
		/// <summary>
		/// Reads the text of a file whose path is relative to the game's folder, the one that holds
		/// the data folder.
		/// </summary>
		public static string ReadFromFile(string path)
		{
			string game_path = Application.dataPath;
			game_path = game_path.Substring(0, game_path.LastIndexOf("/"));
			return File.ReadAllText(game_path + "/" + path);
		}
	}
}
