using System;
using System.Reflection;
using UnityEngine;


namespace MeldeRia
{
	/// <summary>
	/// Builds the patch's buttons and list boxes on the game's widgets.
	/// </summary>
	public class SenUIUtil
	{
		// Sprite of each button type: 0 tab, 1 list entry, 4 menu button.
		static readonly string[] button_sprites = new string[]{
			"btn_common_01_m_off", "btn_common_01_s_off", "btn_common_02_m_off", "btn_common_02_s_off", "btn_decision_04_off",
		};

		/// <summary>
		/// The game's atlas that holds the common frame and button sprites.
		/// </summary>
		public UIAtlas common_atlas {
			get { return UIManager.GetInstance().CommonAtlas; }
		}


		/// <summary>
		/// A title and a list box of the options. The choice is the index held in the SenCfg field
		/// of that name, and a new choice is written back into it.
		/// </summary>
		public void AddListBox(UIWidget parent, float x, float y, int font_size, string title, string[] options, string cfg_field)
		{
			FieldInfo field = typeof(SenCfg).GetField(cfg_field);

			UILabel title_label = NGUITools.AddChild<UILabel>(parent.gameObject);
			title_label.pivot = UIWidget.Pivot.Left;
			title_label.color = Color.white;
			title_label.width = 200;
			title_label.text = title;
			title_label.fontSize = font_size;
			title_label.transform.localPosition = new Vector3(x, y, 0);
			title_label.depth = parent.depth + 1;

			UIPopupList list_box = NGUITools.AddChild<UIPopupList>(parent.gameObject);
			list_box.name = cfg_field;
			list_box.transform.localPosition = new Vector3(x + 220, y, 0);
			list_box.items.AddRange(options);
			list_box.value = options[(int)field.GetValue(SenCfgMgr.GetInstance().getCfg())];

			UILabel value_label = NGUITools.AddChild<UILabel>(list_box.gameObject);
			value_label.pivot = UIWidget.Pivot.Left;
			value_label.color = Color.white;
			value_label.width = 120;
			value_label.text = list_box.value;
			value_label.fontSize = font_size;
			value_label.depth = parent.depth + 1;

			EventDelegate.Add(list_box.onChange, delegate(){
				field.SetValue(SenCfgMgr.GetInstance().getCfg(), Array.IndexOf(options, list_box.value));
				value_label.text = list_box.value;
			});
		}


		/// <summary>
		/// A button with its sprite, collider, and either the picture of a registered asset or a
		/// text. Returns the button's object.
		/// </summary>
		public GameObject CreateButton(UIWidget parent, float x, float y, int width, int height, string asset_tag, string text, int type, int font_size = 24)
		{
			UISprite button_sp = NGUITools.AddChild<UISprite>(parent.gameObject);
			GameObject button_obj = button_sp.gameObject;
			button_obj.name = asset_tag ?? text;
			button_obj.transform.localPosition = new Vector3(x, y, 0);
			button_sp.atlas = common_atlas;
			button_sp.spriteName = button_sprites[type];
			button_sp.width = width;
			button_sp.height = height;
			button_sp.depth = parent.depth + 1;

			UIButton button = button_obj.AddComponent<UIButton>();
			button.normalSprite = button_sp.spriteName;
			button_obj.AddComponent<BoxCollider>().size = new Vector2(width, height);

			if (asset_tag != null) {
				SenResMgr res_mgr = SenResMgr.GetInstance();
				res_mgr.LoadAsset(asset_tag, res_mgr.GetAssetPath(asset_tag));

				UITexture button_texture = NGUITools.AddChild<UITexture>(button_obj);
				button_texture.mainTexture = (Texture)res_mgr.asset_bundle_dic[asset_tag].objectArray[0].obj;
				button_texture.width = width;
				button_texture.height = height;
				button_texture.depth = button_sp.depth + 1;
			}

			if (text != null) {
				UILabel button_label = NGUITools.AddChild<UILabel>(button_obj);
				button_label.pivot = UIWidget.Pivot.Center;
				button_label.color = Color.white;
				button_label.width = width;
				button_label.text = text;
				button_label.fontSize = font_size;
				button_label.depth = button_sp.depth + 2;
			}

			return button_obj;
		}


		private SenUIUtil() {}
		private static SenUIUtil instance;
		public static SenUIUtil GetInstance()
		{
			if (instance == null) {
				instance = new SenUIUtil();
			}
			return instance;
		}
	}
}
