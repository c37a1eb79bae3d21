/*
 * Builds the settings panel on the my-page screen, held by a lazily created singleton.
 * CreateSettingUI adds a round button, and its click handler builds the panel on first use through
 * CreateSettingMenu. Each click then toggles the panel, hides or shows the current page item, and
 * saves the config when the panel closes. CreateSettingMenu makes the frame, its title, five tab
 * content widgets and five tab buttons; clicking a tab highlights it and turns on only its
 * content. Tab 1 holds option list boxes. Tab 2 lists replay files, and each replay button loads
 * its file into the shared replay state. Tabs 3 to 5 show a placeholder label.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using LitJson;


namespace MeldeRia
{
	public class SenSettingUI
	{
		/// <summary>
		/// Indexed by the footer's current index when the panel opens or closes, so it must be set
		/// before the first click and cover every index the footer can report.
		/// </summary>
		public MyPageItem[] my_page_items;

		/// <summary>
		/// Null until the first menu click builds the panel; after that it is reused and only shown
		/// or hidden.
		/// </summary>
		GameObject setting_frame;
		bool b_show_setting_frame = false;

		GameObject SetupSettingTab1(UISprite frame_sp)
		{
			UIWidget widget = NGUITools.AddChild<UIWidget>(frame_sp.gameObject);
			widget.depth = frame_sp.depth + 1;

			//-- 取得生成位置等
			int base_width = frame_sp.width;
			int base_height = frame_sp.height;
			SenUIUtil ui_util = SenUIUtil.GetInstance();
			SenResMgr res_mgr = SenResMgr.GetInstance();

			//-- 列表生成
			ui_util.AddListBox(widget, base_width/2*-1 + base_width/15, base_height/10*2.5f, 30, res_mgr.GetJsonString("setting_tab_1_text_4"), new string[]{
				res_mgr.GetJsonString("setting_tab_1_text_5"),
				res_mgr.GetJsonString("setting_tab_1_text_7"),
			}, "fontIndex");
			ui_util.AddListBox(widget, base_width/2*-1 + base_width/15, base_height/10*1.5f, 30, res_mgr.GetJsonString("setting_tab_1_text_8"), new string[]{
				res_mgr.GetJsonString("ui_disable"),
				res_mgr.GetJsonString("ui_enable"),
			}, "replayShowCard");
			ui_util.AddListBox(widget, base_width/2*-1 + base_width/15, base_height/10*0.5f, 30, res_mgr.GetJsonString("setting_tab_1_text_9"), new string[]{
				res_mgr.GetJsonString("ui_disable"),
				res_mgr.GetJsonString("ui_enable"),
			}, "allConllection");

			ui_util.AddListBox(widget, base_width/15, base_height/10*2.5f, 30, res_mgr.GetJsonString("setting_tab_1_text_18"), new string[]{
				res_mgr.GetJsonString("ui_disable"),
				res_mgr.GetJsonString("ui_enable"),
			}, "showCardWords");

			ui_util.AddListBox(widget, base_width/15, base_height/10*1.5f, 30, res_mgr.GetJsonString("setting_tab_1_text_22"), new string[]{
				res_mgr.GetJsonString("ui_disable"),
				res_mgr.GetJsonString("ui_enable"),
			}, "senDestruct");

			ui_util.AddListBox(widget, base_width/15, base_height/10*0.5f, 30, res_mgr.GetJsonString("setting_tab_1_text_28"), new string[]{
				res_mgr.GetJsonString("ui_disable"),
				res_mgr.GetJsonString("ui_enable"),
			}, "showDeckMatches");

			ui_util.AddListBox(widget, base_width/15, base_height/10*-0.5f, 30, res_mgr.GetJsonString("setting_tab_1_text_29"), new string[]{
				res_mgr.GetJsonString("ui_disable"),
				res_mgr.GetJsonString("ui_enable"),
			}, "showLegendSums");

			//-- リスト設定の説明文
			UILabel message_label_0 = NGUITools.AddChild<UILabel>(widget.gameObject);
			message_label_0.pivot = UIWidget.Pivot.Left;
			message_label_0.color = Color.yellow;
			message_label_0.width = 500;
			message_label_0.text = res_mgr.GetJsonString("setting_tab_1_text_23");
			message_label_0.fontSize = 20;
			message_label_0.transform.localPosition = new Vector3(base_width/2*-1 + base_width/50, base_height/2*-1 + base_height/30 + 25, 0);
			message_label_0.depth = widget.depth + 1;

			UILabel message_label_1 = NGUITools.AddChild<UILabel>(widget.gameObject);
			message_label_1.pivot = UIWidget.Pivot.Left;
			message_label_1.color = Color.red;
			message_label_1.width = 500;
			message_label_1.text = res_mgr.GetJsonString("setting_tab_1_text_14");
			message_label_1.fontSize = 20;
			message_label_1.transform.localPosition = new Vector3(base_width/2*-1 + base_width/50, base_height/2*-1 + base_height/30 + 0, 0);
			message_label_1.depth = widget.depth + 1;

			return widget.gameObject;
		}


		/// <summary>
		/// UpdateLocalReplays reads this field, so it has to be assigned before that method runs.
		/// </summary>
		GameObject setting_tab2 = null;
		GameObject SetupSettingTab2(UISprite frame_sp)
		{
			UIWidget widget = NGUITools.AddChild<UIWidget>(frame_sp.gameObject);
			widget.depth = frame_sp.depth + 1;
			// Assigned before UpdateLocalReplays because that method looks up the widget through
			// this field.
			setting_tab2 = widget.gameObject;

			UpdateLocalReplays();

			return widget.gameObject;
		}


		GameObject SetupSettingTab3(UISprite frame_sp)
		{
			SenResMgr res_mgr = SenResMgr.GetInstance();

			UIWidget widget = NGUITools.AddChild<UIWidget>(frame_sp.gameObject);
			widget.depth = frame_sp.depth + 1;

			UILabel widget_label = NGUITools.AddChild<UILabel>(widget.gameObject);
			widget_label.pivot = UIWidget.Pivot.Center;
			widget_label.color = Color.white;
			widget_label.width = 500;
			widget_label.text = res_mgr.GetJsonString("ui_under_development");
			widget_label.fontSize = 30;
			widget_label.transform.localPosition = new Vector3(0, 0, 0);
			widget_label.depth = frame_sp.depth + 1;

			return widget.gameObject;
		}


		/// <summary>
		/// Adds one button per .rep file in the replays folder to the SetupSettingTab2 widget. That
		/// widget must exist first; a missing folder adds none.
		/// </summary>
		public void UpdateLocalReplays()
		{
			// These are fixed to the frame size set in CreateSettingMenu, so the buttons line up
			// with the tab buttons there.
			int base_width = 750;
			int base_height = 450;
			int tab_width = (int)(base_width * 0.18f);
			UIWidget widget = setting_tab2.GetComponent<UIWidget>();

			string path = Application.dataPath;
			// Replaces the last path segment with "replays", so "/x/y/Data" becomes
			// "/x/y/replays".
			path = path.Substring(0, path.LastIndexOf("/")) + "/replays";
			string[] fileNames = Directory.Exists(path) ? Directory.GetFiles(path) : new string[0];
			// Counts only the .rep files that got a button; it sets the grid slot.
			int num = 0;

			// ファイルをすべてループ
			foreach (var file in fileNames)
			{
				// 拡張子で判定
				if ( Path.GetExtension(file) != ".rep" ) continue;

				// リプレイファイル名(拡張子を無しのファイル名)
				var file_name = Path.GetFileNameWithoutExtension(file);

				// 表示名を作る
				var replay_name = file_name;
				// The display name is the first four characters, so "match01" becomes "matc". A
				// name that starts with "replay_" uses its last six characters instead, so
				// "replay_123456" becomes "123456".
				if ( replay_name.Length > 4 ) replay_name = replay_name.Substring(0, 4);
				if ( file_name.StartsWith("replay_") ) replay_name = file_name.Substring(file_name.Length - 6);

				// ボタン作成
				GameObject tmp_preset_btn = SenUIUtil.GetInstance().CreateButton(widget,
					base_width/2*-1 - 61 + tab_width + (base_width/5)*(num%5),
					 base_height/2 - 100 - 45 * (num/5),
					120, 40, null, replay_name, 1, 20);
				var tmp_btn = tmp_preset_btn.GetComponent<UIButton>();

				// クリック時のイベントを登録
				EventDelegate.Add(tmp_btn.onClick, delegate(){
					// Each handler captures the file_name of its own loop pass, so every button
					// loads its own file.
					SenBattleHelperUI.GetInstance().current_replay_data = null;

					// リプレイバトル情報の登録
					Wizard.Data.ReplayInfo.Items = new List<ReplayInfoItem>();// 途中でゲームを終了してしまった場合にReplayInfo.Itemsがnullになるので対策
					// Reads the path relative to "replays/", while the buttons were listed from
					// the folder next to the data path; these two must point at the same place.
					JsonData replay_info = JsonMapper.ToObject(SenTool.ReadFromFile("replays/"+file_name+".rep"));
					Wizard.Data.ReplayBattleInfo = new ReplayDetail(JsonMapper.ToObject(replay_info["data"].ToString()));
					// Boolean.Parse throws a FormatException on any text other than true or false,
					// whatever the case, and the handler then stops before the replay controller
					// is set.
					Wizard.Data.ReplayBattleInfo.is_win = Boolean.Parse(replay_info["is_win"].ToString());
					Wizard.Data.ReplayBattleInfo.is_two_pick = Boolean.Parse(replay_info["is_two_pick"].ToString());
					string format = replay_info["format"].ToString();
					// A format other than these three strings leaves CurrentFormat as it was.
					if( format == "Rotation" )  Wizard.Data.CurrentFormat = Wizard.Format.Rotation;
					else if( format == "Unlimited" ) Wizard.Data.CurrentFormat = Wizard.Format.Unlimited;
					else if( format == "None" ) Wizard.Data.CurrentFormat = Wizard.Format.None;

					// リプレイコントロール作成@バトルに進んだ際にはリプレイモード起動
					GameMgr.GetIns()._ReplayControl = new Wizard.Replay.ReplayController();
				});

				num++;
			}

		}

		GameObject SetupSettingTab4(UISprite frame_sp)
		{
			SenResMgr res_mgr = SenResMgr.GetInstance();

			UIWidget widget = NGUITools.AddChild<UIWidget>(frame_sp.gameObject);
			widget.depth = frame_sp.depth + 1;

			UILabel widget_label = NGUITools.AddChild<UILabel>(widget.gameObject);
			widget_label.pivot = UIWidget.Pivot.Center;
			widget_label.color = Color.white;
			widget_label.width = 500;
			widget_label.text = res_mgr.GetJsonString("ui_under_development");
			widget_label.fontSize = 30;
			widget_label.transform.localPosition = new Vector3(0, 0, 0);
			widget_label.depth = frame_sp.depth + 1;

			return widget.gameObject;
		}


		GameObject SetupSettingTab5(UISprite frame_sp)
		{
			SenResMgr res_mgr = SenResMgr.GetInstance();

			UIWidget widget = NGUITools.AddChild<UIWidget>(frame_sp.gameObject);
			widget.depth = frame_sp.depth + 1;

			UILabel widget_label = NGUITools.AddChild<UILabel>(widget.gameObject);
			widget_label.pivot = UIWidget.Pivot.Center;
			widget_label.color = Color.white;
			widget_label.width = 500;
			widget_label.text = res_mgr.GetJsonString("ui_under_development");
			widget_label.fontSize = 30;
			widget_label.transform.localPosition = new Vector3(0, 0, 0);
			widget_label.depth = frame_sp.depth + 1;

			return widget.gameObject;
		}


		void CreateSettingMenu(GameObject root, float x, float y)
		{
			SenResMgr res_mgr = SenResMgr.GetInstance();

			// 設定メニューの外枠
			UISprite frame_sp = NGUITools.AddChild<UISprite>(root);
			setting_frame = frame_sp.gameObject;
			// The z value of -10 places the frame in front of the page content on its parent.
			setting_frame.transform.localPosition = new Vector3(x, y, -10);
			frame_sp.atlas = SenUIUtil.GetInstance().common_atlas;
			frame_sp.spriteName = "frame_02";
			// The frame and its children are drawn one level above the top bar's name label.
			frame_sp.depth = MyPageMenu.Instance.TopBar.NameLabel.depth + 1;
			frame_sp.width = 750;
			frame_sp.height = 450;
			setting_frame.AddComponent<BoxCollider>();
			// The collider is twice the frame's size, 1500x900, and its center sits one frame
			// height below, at y = -450.
			setting_frame.GetComponent<BoxCollider>().size = new Vector2(frame_sp.width*2, frame_sp.height*2);
			setting_frame.GetComponent<BoxCollider>().center = new Vector2(0, -frame_sp.height*1);

			// 外枠のタイトル
			UILabel frame_title_label = NGUITools.AddChild<UILabel>(setting_frame);
			frame_title_label.pivot = UIWidget.Pivot.Center;
			frame_title_label.color = Color.white;
			frame_title_label.width = 500;
			frame_title_label.text = res_mgr.GetJsonString("setting_menu_text_1");
			frame_title_label.fontSize = 30;
			frame_title_label.transform.localPosition = new Vector3(0, frame_sp.height/2-17, 0);
			frame_title_label.depth = frame_sp.depth + 1;


			// All five tabs are built up front and then turned off, so that only the selected one
			// is ever active.
			GameObject[] tab_objs = new GameObject[5];
			tab_objs[0] = SenSettingUI.GetInstance().SetupSettingTab1(frame_sp);
			tab_objs[1] = SenSettingUI.GetInstance().SetupSettingTab2(frame_sp);
			tab_objs[2] = SenSettingUI.GetInstance().SetupSettingTab3(frame_sp);
			tab_objs[3] = SenSettingUI.GetInstance().SetupSettingTab4(frame_sp);
			tab_objs[4] = SenSettingUI.GetInstance().SetupSettingTab5(frame_sp);
			for (int i=0; i < 5; i++) {
				tab_objs[i].SetActive(false);
			}

			UIButton[] tab_buttons = new UIButton[5];
			string[] tab_names = new string[]{
				res_mgr.GetJsonString("setting_menu_text_2"),
				res_mgr.GetJsonString("setting_menu_text_3"),
				res_mgr.GetJsonString("setting_menu_text_4"),
				res_mgr.GetJsonString("setting_menu_text_5"),
				res_mgr.GetJsonString("setting_menu_text_6"),
			};
			int base_width = frame_sp.width;
			int base_height = frame_sp.height;
			// Tab buttons are 135 wide (750 x 0.18) and 37 high (450/12, int division), at x =
			// -301 + 150*i.
			int tab_width = (int)(base_width * 0.18f);
			int tab_height = base_height/12;
			for (int i=0; i < 5; i++) {
				GameObject tmp_preset_btn = SenUIUtil.GetInstance().CreateButton(frame_sp,
					base_width/2*-1 - 61 + tab_width + (base_width/5)*i,
					base_height/2 - 53,
					tab_width, tab_height, null, tab_names[i], 0);

				tab_buttons[i] = tmp_preset_btn.GetComponent<UIButton>();

				// Each click compares UIButton.current with all five buttons. The array is filled
				// before any click can happen, so every entry is there when the handler runs.
				EventDelegate.Add(tab_buttons[i].onClick, delegate(){

					GameMgr.GetIns().GetSoundMgrIns().PlaySe(Se.TYPE.MENU_OK);

					for (int j=0; j < 5; j++) {
						if (UIButton.current == tab_buttons[j]) {
							tab_buttons[j].normalSprite = "btn_common_02_m_off";
							tab_buttons[j].hoverSprite = "btn_common_02_m_off";
							tab_buttons[j].pressedSprite = "btn_common_02_m_off";
							tab_objs[j].SetActive(true);
						} else {
							tab_buttons[j].normalSprite = "btn_common_01_m_off";
							tab_buttons[j].hoverSprite = "btn_common_01_m_off";
							tab_buttons[j].pressedSprite = "btn_common_01_m_on";
							tab_objs[j].SetActive(false);
						}
					}

				});
			}
			// Tab 0 starts out selected, with the same sprites the click handler gives a chosen
			// tab.
			tab_buttons[0].normalSprite = "btn_common_02_m_off";
			tab_buttons[0].hoverSprite = "btn_common_02_m_off";
			tab_buttons[0].pressedSprite = "btn_common_02_m_off";
			tab_objs[0].SetActive(true);

		}


		public void CreateSettingUI(UIWidget root_widget)
		{
			// Each call adds a new menu button. If the panel was open, the lines below hide it so
			// the new button starts out closed.
			GameObject tmp_preset_btn = SenUIUtil.GetInstance().CreateButton(root_widget, 274, -13, 90, 90, "ui/logo/logo_circle", null, 4);
			UIButton menu_btn = tmp_preset_btn.GetComponent<UIButton>();

			if (b_show_setting_frame) {
				b_show_setting_frame = false;
				if (setting_frame != null) {
					setting_frame.SetActive(false);
				}
			}

			EventDelegate.Add(menu_btn.onClick, delegate(){
				GameMgr.GetIns().GetSoundMgrIns().PlaySe(Se.TYPE.MENU_OK);

				// 設定フレーム表示
				if (setting_frame == null) {
					SenSettingUI.GetInstance().CreateSettingMenu(MyPageMenu.Instance.gameObject, 0, -10);
				}

				// Opening the panel hides the current page item. Closing it shows the item again
				// and writes the config, so changes are saved only when the panel closes.
				b_show_setting_frame = !b_show_setting_frame;
				setting_frame.SetActive(b_show_setting_frame);

				if (b_show_setting_frame) {
					menu_btn.normalSprite = "btn_decision_04_on";
					my_page_items[UIManager.GetInstance()._Footer.CurrentIndex].Hide();
				} else {
					menu_btn.normalSprite = "btn_decision_04_off";
					my_page_items[UIManager.GetInstance()._Footer.CurrentIndex].Show(false);

					// コンフィグを保存する
					SenCfgMgr.GetInstance().saveCfg();
				}
			});

		}


		private SenSettingUI() {}
		private static SenSettingUI instance;
		public static SenSettingUI GetInstance()
		{
			if (instance == null) {
				instance = new SenSettingUI();
			}
			return instance;
		}
	}
}
