// Stand-in of the game (Wizard..., Cute and the game's global classes): plain holders of the data and
// objects that the patch reads and sets, and the game methods that the patcher hooks, each doing only
// the game's own part.
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Wizard;
using Wizard.Scripts.Network.Data.TableData.Ranking;

namespace Wizard
{
	public enum Format { None, Rotation, Unlimited }

	public static class Data
	{
		public static Format CurrentFormat;
		public static ReplayInfo ReplayInfo = new ReplayInfo();
		public static ReplayDetail ReplayBattleInfo;
		public static List<MyMasterPointHistory> MyMasterPointHistories;
	}

	public class ReplayInfo
	{
		public List<ReplayInfoItem> Items;
	}
}

namespace Wizard.Replay
{
	public class ReplayController { }
}

namespace Wizard.Scripts.Network.Manager
{
	public static class NetworkManager
	{
		public static IEnumerator Connect(Task.Ranking.MyMasterPointHistoriesTask task, Action<int> callback)
		{
			task.Run();
			yield return null;
			callback(0);
		}
	}
}

namespace Wizard.Scripts.Network.Task.Ranking
{
	// Fills the histories from the player's data, the limited format (Rotation) first.
	public class MyMasterPointHistoriesTask
	{
		public void Run()
		{
			Wizard.Data.MyMasterPointHistories = new List<MyMasterPointHistory>();
			foreach (Format format in new[] { Format.Rotation, Format.Unlimited }) {
				Wizard.Data.MyMasterPointHistories.Add(new MyMasterPointHistory { rankingHistories = new List<MyMasterRanking> {
					new MyMasterRanking { rank = PlayerStaticData.UserRank(format), score = PlayerStaticData.UserMasterPoint(format) } } });
			}
		}
	}
}

namespace Wizard.Scripts.Network.Data.TableData.Ranking
{
	public class MyMasterRanking
	{
		public int rank;
		public int score;
	}

	public class MyMasterPointHistory
	{
		public List<MyMasterRanking> rankingHistories;
	}
}

// The patch's usings name these namespaces too; the stand-in holds nothing else in them.
namespace Wizard.Template { public static class Namespace { } }
namespace Wizard.Template.UI { public static class Namespace { } }
namespace Wizard.Scripts.Application.Configuration { public static class Namespace { } }
namespace Wizard.Scripts.Network.Task.Shop { public static class Namespace { } }
namespace Wizard.Scripts.Network.Data.TableData.Shop { public static class Namespace { } }
namespace Cute.Toolbox { public static class Namespace { } }

namespace Cute
{
	public class AssetObject
	{
		public string path;
		public UnityEngine.Object obj;

		public AssetObject(string path, UnityEngine.Object obj)
		{
			this.path = path;
			this.obj = obj;
		}
	}

	public class AssetBundleObject
	{
		public AssetBundle assetBundle;
		public List<AssetObject> objectArray;
	}
}

public static class PlayerStaticData
{
	public static bool IsOfficialUser;
	public static bool IsOfficialUserDisplay;
	public static string UserBirthDay;
	public static string UserCountryCode;
	public static string UserName;
	public static string UserRegionCode;
	public static int UserCrystalCount;
	public static int UserDegreeID;
	public static int UserEmblemID;
	public static int UserOrbNum;
	public static int UserRedEtherCount;
	public static int UserRupyCount;
	public static int UserTwoPickTicketNum;
	public static long UserViewerID;

	// The rank data of each format, keyed by the member's name and the format, as "UserRankUnlimited".
	public static readonly Dictionary<string, int> RankData = new Dictionary<string, int>();

	static int Rank(string name, Format format)
	{
		int value;
		RankData.TryGetValue(name + format, out value);
		return value;
	}

	public static bool IsGrandMasterRank(Format format) { return Rank("IsGrandMasterRank", format) != 0; }
	public static bool IsMasterRank(Format format) { return Rank("IsMasterRank", format) != 0; }
	public static bool IsMaxRank(Format format) { return Rank("IsMaxRank", format) != 0; }
	public static int UserBattlePoint(Format format) { return Rank("UserBattlePoint", format); }
	public static int UserBattlePointEachRank(Format format) { return Rank("UserBattlePointEachRank", format); }
	public static int UserMasterPoint(Format format) { return Rank("UserMasterPoint", format); }
	public static int UserNextRankExp(Format format) { return Rank("UserNextRankExp", format); }
	public static int UserRank(Format format) { return Rank("UserRank", format); }
}

public class Se
{
	public enum TYPE { MENU_OK }
}

// The stand-in plays no sound.
public class SoundMgr
{
	public void PlaySe(Se.TYPE type) { }
}

public class GameMgr : MonoBehaviour
{
	static GameMgr ins;
	readonly SoundMgr sound_mgr = new SoundMgr();
	public Wizard.Replay.ReplayController _ReplayControl;

	public static GameMgr GetIns() { return ins; }
	public SoundMgr GetSoundMgrIns() { return sound_mgr; }

	public void Start()
	{
		ins = this;
	}
}

public class Footer
{
	public int CurrentIndex;
}

public class UIManager
{
	static readonly UIManager instance = new UIManager();
	public readonly Footer _Footer = new Footer();
	public readonly UIAtlas CommonAtlas = new UIAtlas { name = "common" };

	public static UIManager GetInstance() { return instance; }
}

public class MyPageTopBar
{
	public UILabel NameLabel;
}

public class MyPageItem : MonoBehaviour
{
	public void Hide() { gameObject.SetActive(false); }
	public void Show(bool animate) { gameObject.SetActive(true); }
}

public class MyPageMenu : MonoBehaviour
{
	public static MyPageMenu Instance;
	public MyPageTopBar TopBar;

	// Builds the top bar with the player's name.
	public void Setup(UIWidget root_widget, MyPageItem[] page_items)
	{
		Instance = this;
		TopBar = new MyPageTopBar { NameLabel = NGUITools.AddChild<UILabel>(root_widget.gameObject) };
		TopBar.NameLabel.text = PlayerStaticData.UserName;
		TopBar.NameLabel.depth = root_widget.depth + 1;
	}
}

public class DeckListItem : MonoBehaviour
{
	public void SetDeck(UILabel name_label, string deck_name)
	{
		name_label.text = deck_name;
	}
}

// The game's result screen and shop purchase are not part of the stand-in.
public class BattleResult
{
	public void Finish(string deck_name, bool is_win) { }
}

public class ShopCardPack
{
	// Gives the card pack button its picture, as its first child.
	public void Setup(UIButton cardpack_button)
	{
		NGUITools.AddChild<UITexture>(cardpack_button.gameObject).depth = 1;
	}

	public void Buy(int cardpack_sum, int legend_sum) { }
}

public class ReplayInfoItem { }

public class ReplayDetail
{
	public JsonData data;
	public bool is_win;
	public bool is_two_pick;

	public ReplayDetail(JsonData data) { this.data = data; }
}
