// Stand-in of the engine's player: "Player.exe DATA_FOLDER" loads the game's DLL, and the patch's DLL
// through it, from DATA_FOLDER/Managed, and plays the game from commands on standard input, one a line:
// boot, mypage NAME VIEWER_ID, click TEXT, select N OPTION, deck NAME, battle NAME win|lose,
// buy PACKS LEGENDS, shop, show.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

static class Program
{
	static void Main(string[] args)
	{
		string data_path = Path.GetFullPath(args[0]).TrimEnd('/');
		AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => {
			string path = data_path + "/Managed/" + new AssemblyName(e.Name).Name + ".dll";
			return File.Exists(path) ? Assembly.LoadFrom(path) : null;
		};
		Play(data_path);
	}

	// Every object of the scene, depth first, with its depth in the tree.
	static IEnumerable<KeyValuePair<Transform, int>> Tree(Transform transform, int level)
	{
		yield return new KeyValuePair<Transform, int>(transform, level);
		for (int i = 0; i < transform.childCount; i++) {
			foreach (var child in Tree(transform.GetChild(i), level + 1)) yield return child;
		}
	}

	// The active objects of the scene that hold a T, depth first, each with its depth in the tree.
	static IEnumerable<KeyValuePair<T, int>> Active<T>(List<GameObject> scene) where T : Component
	{
		return scene.SelectMany(root => Tree(root.transform, 0))
			.Where(node => node.Key.gameObject.activeInHierarchy && node.Key.GetComponent<T>() != null)
			.Select(node => new KeyValuePair<T, int>(node.Key.GetComponent<T>(), node.Value));
	}

	static GameObject Open(List<GameObject> scene, string name)
	{
		scene.RemoveAll(root => root.name == name);
		GameObject root_obj = new GameObject(name);
		scene.Add(root_obj);
		return root_obj;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	static void Play(string data_path)
	{
		Application.dataPath = data_path;
		Application.persistentDataPath = Path.GetDirectoryName(data_path) + "/save";
		Directory.CreateDirectory(Application.persistentDataPath);
		List<GameObject> scene = new List<GameObject>();
		Dictionary<string, DeckListItem> decks = new Dictionary<string, DeckListItem>();

		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] words = line.Split(new[] { ' ' }, 2);
			string rest = words.Length > 1 ? words[1] : "";
			string[] args = rest.Split(' ');
			switch (words[0]) {
			case "boot":
				Open(scene, "GameMgr").AddComponent<GameMgr>().Start();
				break;
			case "mypage":
				PlayerStaticData.UserName = args[0];
				PlayerStaticData.UserViewerID = long.Parse(args[1]);
				GameObject menu = Open(scene, "MyPageMenu");
				MyPageItem home = NGUITools.AddChild<MyPageItem>(menu);
				NGUITools.AddChild<UILabel>(home.gameObject).text = "home";
				menu.AddComponent<MyPageMenu>().Setup(NGUITools.AddChild<UIWidget>(menu), new[] { home });
				break;
			case "click":
				Active<UIButton>(scene).Select(node => node.Key).First(b => b.name == rest || b.transform.FindChild("UILabel") != null && b.transform.FindChild("UILabel").GetComponent<UILabel>().text == rest).OnClick();
				break;
			case "select":
				Active<UIPopupList>(scene).ElementAt(int.Parse(args[0])).Key.value = rest.Substring(args[0].Length + 1);
				break;
			case "deck":
				if (!decks.ContainsKey(args[0])) {
					GameObject deck = Open(scene, "deck " + args[0]);
					decks[args[0]] = deck.AddComponent<DeckListItem>();
					NGUITools.AddChild<UILabel>(deck);
				}
				decks[args[0]].SetDeck(decks[args[0]].transform.GetChild(0).GetComponent<UILabel>(), args[0]);
				break;
			case "battle":
				new BattleResult().Finish(args[0], args[1] == "win");
				break;
			case "buy":
				new ShopCardPack().Buy(int.Parse(args[0]), int.Parse(args[1]));
				break;
			case "shop":
				new ShopCardPack().Setup(NGUITools.AddChild<UIButton>(Open(scene, "Shop")));
				break;
			case "show":
				foreach (var node in Active<UILabel>(scene)) {
					Console.WriteLine(new string(' ', 2 * node.Value) + node.Key.text);
				}
				ReplayDetail replay = Wizard.Data.ReplayBattleInfo;
				Console.WriteLine(replay == null ? "replay: none" : "replay: " + replay.data.ToJson() + " win=" + replay.is_win
					+ " two_pick=" + replay.is_two_pick + " format=" + Wizard.Data.CurrentFormat
					+ " controller=" + (GameMgr.GetIns() != null && GameMgr.GetIns()._ReplayControl != null));
				break;
			}
		}
	}
}
