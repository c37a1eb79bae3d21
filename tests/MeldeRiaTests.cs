/*
 * Exercises the MeldeRia config, save, resource, HTTP and UI managers, with every test starting
 * from Env.NewGame and, where the game must be running, Env.Boot. Each manager is reached through
 * its GetInstance singleton. Saved state is checked by loading it back or by reading the written
 * file. The UI tests call the same entry points that the patched game methods call, then inspect
 * the labels and buttons those calls leave behind.
 */
using System.IO;
using MeldeRia;
using UnityEngine;
using Xunit;

public class MeldeRiaTests
{
	[Fact]
	public void SettingsLoadTheDefaultsSaveAndLoadBack_AndLockTurnsTheHelperOff()
	{
		// NewGame returns the game's data folder, and the lock file and saved config both live
		// under its patch subfolder.
		string data = Env.NewGame();
		SenCfgMgr cfg_mgr = SenCfgMgr.GetInstance();
		// In a fresh game this load gives the defaults: replays show cards, the battle helper is
		// on and the server URL is the debug one.
		cfg_mgr.loadCfg();
		Assert.Equal(1, cfg_mgr.getCfg().replayShowCard);
		Assert.True(SenCfgMgr.showBattleHelper);
		Assert.Equal(SenCfgMgr.DebugUrl, SenCfgMgr.ServerUrl);

		cfg_mgr.getCfg().replayShowCard = 0;
		cfg_mgr.saveCfg();
		// An empty lock.sv is enough for the next loadCfg to turn the helper off, while the saved
		// replayShowCard of 0 still comes back.
		File.WriteAllText(data + "/patch/lock.sv", "");
		cfg_mgr.loadCfg();
		Assert.Equal(0, cfg_mgr.getCfg().replayShowCard);
		Assert.False(SenCfgMgr.showBattleHelper);
	}

	[Fact]
	public void SaveDataCountsDecksAndPacks_AndLoadsThemBack()
	{
		Env.NewGame();
		// A win then a loss: the sum with true counts wins (1) and the sum with false counts all
		// matches (2), as the asserts below expect.
		SenSavMgr.GetInstance().UpdateDeckMatches("Aggro", true);
		SenSavMgr.GetInstance().UpdateDeckMatches("Aggro", false);
		// Packs bought and legends pulled add up: 10 + 5 = 15 packs and 2 + 1 = 3 legends.
		SenSavMgr.GetInstance().UpdateCardPackSum(10, 2);
		SenSavMgr.GetInstance().UpdateCardPackSum(5, 1);

		string save = Application.persistentDataPath;
		Env.NewGame();
		// Restoring the first run's data path after the second NewGame means loadSav must read
		// back what the first run saved.
		Application.persistentDataPath = save;
		SenSavMgr sav_mgr = SenSavMgr.GetInstance();
		sav_mgr.loadSav();
		Assert.Equal(2, sav_mgr.GetDeckMatchSum("Aggro", false));
		Assert.Equal(1, sav_mgr.GetDeckMatchSum("Aggro", true));
		Assert.Equal(0, sav_mgr.GetDeckMatchSum("Control", false));
		Assert.Equal(15, sav_mgr.GetBuyCardpackSum());
		Assert.Equal(3, sav_mgr.GetAllLegendSum());
	}

	[Fact]
	public void ResourcesLoadTheTextsAssetsAndTwoPickScores_AndAnswerEachKind()
	{
		string data = Env.NewGame();
		// The scores file goes in the folder above the data folder, which is the folder Env.Server
		// serves while Boot runs.
		File.WriteAllText(data + "/../2p.json", "{\"100011010\": \"7\"}");
		Env.Server(data + "/..", Env.Boot);
		SenResMgr res_mgr = SenResMgr.GetInstance();

		Assert.Equal("Sample card", res_mgr.GetCardShortName(100011010));
		// Misses differ by kind: an unknown card name is null, unknown json and words keys give an
		// empty string, and an unknown 2Pick score gives 0.
		Assert.Null(res_mgr.GetCardShortName(1));
		Assert.Equal("On", res_mgr.GetJsonString("ui_enable"));
		Assert.Equal("", res_mgr.GetJsonString("missing"));
		Assert.Equal("Sample words", res_mgr.GetCardWords("100011010", "play"));
		Assert.Equal("", res_mgr.GetCardWords("100011010", "missing"));
		Assert.Equal(7, res_mgr.GetCard2PScore(100011010));
		Assert.Equal(0, res_mgr.GetCard2PScore(1));

		// Loading the same key a second time, with the third argument true, must still leave the
		// entry resolving to the same logo object.
		res_mgr.LoadAsset("ui/logo/logo_circle", res_mgr.GetAssetPath("ui/logo/logo_circle"));
		Assert.Equal("logo_circle", res_mgr.asset_bundle_dic["ui/logo/logo_circle"].objectArray[0].obj.name);
		res_mgr.LoadAsset("ui/logo/logo_circle", res_mgr.GetAssetPath("ui/logo/logo_circle"), true);
		Assert.Equal("logo_circle", res_mgr.asset_bundle_dic["ui/logo/logo_circle"].objectArray[0].obj.name);

		// Ids without a special card come back as 0, while the skin lookups below return class 8
		// and skin 999 unchanged.
		Assert.Equal(701141011, res_mgr.GetSpCardId(101141021));
		Assert.Equal(0, res_mgr.GetSpCardId(1));
		Assert.Equal(703641010, res_mgr.GetSpVoiceCardId(104641011));
		Assert.Equal(201, res_mgr.GetClassSkinId(1, 2));
		Assert.Equal(8, res_mgr.GetClassSkinId(8, 2));
		Assert.Equal(3, res_mgr.GetSkinClassId(303));
		Assert.Equal(999, res_mgr.GetSkinClassId(999));
		// A second SetCardParam for an id already set is ignored, so the first array stays; an id
		// never set gives null.
		res_mgr.SetCardParam(5, new[] { "first" });
		res_mgr.SetCardParam(5, new[] { "second" });
		Assert.Equal("first", res_mgr.GetCardParam(5)[0]);
		Assert.Null(res_mgr.GetCardParam(6));
	}

	[Fact]
	public void DeckFrameAddsOneRateLabelAndUpdatesIt()
	{
		Env.NewGame();
		Env.Boot();
		UILabel name_label = NGUITools.AddChild<UILabel>(new GameObject("deck"));
		SenSavMgr.GetInstance().UpdateDeckMatches("Aggro", true);
		// The first call adds the rate label under the name label; the second must update it
		// rather than add another, so one child remains.
		SenDeckFrameUI.GetInstance().CreateDeckFrameUI(name_label, "Aggro");
		SenSavMgr.GetInstance().UpdateDeckMatches("Aggro", true);
		SenSavMgr.GetInstance().UpdateDeckMatches("Aggro", false);
		SenDeckFrameUI.GetInstance().CreateDeckFrameUI(name_label, "Aggro");

		Assert.Equal(1, name_label.transform.childCount);
		// 2 wins of 3 matches is 66.7, shown as 66%, so the percentage is truncated rather than
		// rounded.
		Assert.Equal("2 wins / 3 matches (66%)", name_label.transform.GetChild(0).GetComponent<UILabel>().text);
		SenDeckFrameUI.GetInstance().CreateDeckFrameUI(name_label, "Control");
		// A deck with no matches shows 0% rather than dividing by zero.
		Assert.Equal("0 wins / 0 matches (0%)", name_label.transform.GetChild(0).GetComponent<UILabel>().text);
	}

	[Fact]
	public void ShopAddsOneLegendRateLabelToTheCardPackPictureAndUpdatesIt()
	{
		Env.NewGame();
		Env.Boot();
		UIButton cardpack_button = NGUITools.AddChild<UIButton>(new GameObject("Shop"));
		new ShopCardPack().Setup(cardpack_button);
		SenShopUI.GetInstance().CreateCardPackButtonUI(cardpack_button);
		SenSavMgr.GetInstance().UpdateCardPackSum(15, 3);
		SenShopUI.GetInstance().CreateCardPackButtonUI(cardpack_button);

		// The legend label hangs under the button's first child, the pack picture, not under the
		// button itself.
		Transform picture = cardpack_button.transform.GetChild(0);
		Assert.Equal(1, picture.childCount);
		// 3 legends of 15 packs gives 3 * 100 / 15 = 20%.
		Assert.Equal("Legends 3 / packs 15 (20%)", picture.GetChild(0).GetComponent<UILabel>().text);
	}

	// The my page as the patched MyPageMenu.Setup leaves it; returns its page item.
	static MyPageItem MyPage(out GameObject menu)
	{
		menu = new GameObject("MyPageMenu");
		MyPageItem home = NGUITools.AddChild<MyPageItem>(menu);
		UIWidget root_widget = NGUITools.AddChild<UIWidget>(menu);
		menu.AddComponent<MyPageMenu>().Setup(root_widget, new[] { home });
		// These two steps mirror the hook PatcherTests expects at the end of MyPageMenu.Setup: the
		// items argument goes into my_page_items and the root widget into CreateSettingUI.
		SenSettingUI.GetInstance().my_page_items = new[] { home };
		SenSettingUI.GetInstance().CreateSettingUI(root_widget);
		return home;
	}

	[Fact]
	public void SettingsMenuOpensWithTabs_ListBoxesChangeTheSettings_AndClosingSavesThem()
	{
		string data = Env.NewGame();
		Directory.Delete(data + "/../replays");  // a fresh install has no replays yet
		Env.Boot();
		GameObject menu;
		MyPageItem home = MyPage(out menu);
		UIButton menu_button = Env.Find<UIButton>(menu.transform, "ui/logo/logo_circle");
		// The logo button toggles the settings frame: this click opens it and hides the page item,
		// and the second click below closes it and saves.
		menu_button.OnClick();

		GameObject frame = Env.Find<UISprite>(menu.transform, "UISprite").gameObject;
		Assert.True(frame.activeSelf);
		Assert.False(home.gameObject.activeSelf);
		UIPopupList list_box = Env.Find<UIPopupList>(frame.transform, "replayShowCard");
		Assert.True(list_box.gameObject.activeInHierarchy);

		// Switching tabs hides the other tab's list boxes and gives the chosen tab the 02 sprite
		// and the rest the 01 sprite.
		Env.Find<UIButton>(frame.transform, "Replays").OnClick();
		Assert.False(list_box.gameObject.activeInHierarchy);
		Assert.Equal("btn_common_02_m_off", Env.Find<UIButton>(frame.transform, "Replays").normalSprite);
		Assert.Equal("btn_common_01_m_off", Env.Find<UIButton>(frame.transform, "Display").normalSprite);
		Env.Find<UIButton>(frame.transform, "Display").OnClick();
		// Choosing Off writes 0 into the config at once, before any save.
		list_box.value = "Off";
		Assert.Equal(0, SenCfgMgr.GetInstance().getCfg().replayShowCard);

		menu_button.OnClick();
		Assert.False(frame.activeSelf);
		Assert.True(home.gameObject.activeSelf);
		// Closing writes the config as JSON into the patch cfg folder.
		Assert.Contains("\"replayShowCard\":0", File.ReadAllText(data + "/patch/cfg/sen_sv.cfg"));
	}

	[Fact]
	public void ReplayTabListsTheRepFilesAndLoadsTheClickedOne()
	{
		string data = Env.NewGame();
		Env.Boot();
		// The data field is itself a JSON string, parsed a second time into ReplayBattleInfo.data.
		File.WriteAllText(data + "/../replays/replay_000123.rep",
			"{\"data\": \"{\\\"turns\\\": 7}\", \"is_win\": true, \"is_two_pick\": false, \"format\": \"Unlimited\"}");
		// Only .rep files get a button, named by the digits after replay_, so notes.txt gets none.
		File.WriteAllText(data + "/../replays/notes.txt", "");
		GameObject menu;
		MyPage(out menu);
		Env.Find<UIButton>(menu.transform, "ui/logo/logo_circle").OnClick();

		Assert.Null(Env.Find<UIButton>(menu.transform, "notes"));
		Env.Find<UIButton>(menu.transform, "000123").OnClick();
		Assert.Equal(7, (int)Wizard.Data.ReplayBattleInfo.data["turns"]);
		Assert.True(Wizard.Data.ReplayBattleInfo.is_win);
		Assert.False(Wizard.Data.ReplayBattleInfo.is_two_pick);
		Assert.Equal(Wizard.Format.Unlimited, Wizard.Data.CurrentFormat);
		Assert.NotNull(GameMgr.GetIns()._ReplayControl);
	}

	[Fact]
	public void ServerReportsPostTheirFormsAndTheTenThousandRequestReadsItsPoints()
	{
		string data = Env.NewGame();
		File.WriteAllText(data + "/../mastertenthousand.json", "{\"Point_Limit\": 1200, \"Point_noLimit\": 900}");
		PlayerStaticData.UserName = "Alice";
		PlayerStaticData.RankData["UserRankRotation"] = 5;
		PlayerStaticData.RankData["UserMasterPointUnlimited"] = 40;
		// Env.Server runs the calls while serving the folder above the data folder and returns its
		// printout of each request: a POST line followed by the indented form fields.
		string printed = Env.Server(data + "/..", () => {
			Env.Boot();
			SenHttpMgr.GetInstance().SendSignInRequest();
			SenHttpMgr.GetInstance().SendMasterRankRequest(new GameObject("MyPageMenu").AddComponent<MyPageMenu>());
			SenHttpMgr.GetInstance().SendMasterTenThousandRequest();
		});

		Assert.Contains("POST signin", printed);
		Assert.Contains("  UserName=SAlice", printed);
		Assert.Contains("  UserRank_limit=I5", printed);
		Assert.Contains("POST masterrank", printed);
		// UserRankRotation 5 is sent both as UserRank_limit and MasterRank_limit, and
		// UserMasterPointUnlimited 40 as MasterPoint_nolimit.
		Assert.Contains("  MasterRank_limit=5", printed);
		Assert.Contains("  MasterPoint_nolimit=40", printed);
		// The ten thousand request reads Point_Limit and Point_noLimit from the served
		// mastertenthousand.json into the resource manager.
		Assert.Equal(1200, SenResMgr.GetInstance().ten_thousand_limit);
		Assert.Equal(900, SenResMgr.GetInstance().ten_thousand_nolimit);
	}
}
