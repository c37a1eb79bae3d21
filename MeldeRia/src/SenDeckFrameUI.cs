/*
 * Shows a deck's record on its name label as wins, matches and win rate. It reads two totals from
 * the save data, takes the rate from them, and then finds or creates one child label under the
 * name label to show it, through a lazily created singleton.
 */
using UnityEngine;


namespace MeldeRia
{
	public class SenDeckFrameUI
	{
		public void CreateDeckFrameUI(UILabel name_label, string deck_name)
		{
			// 勝敗をセーブデータから取得
			int match_count = SenSavMgr.GetInstance().GetDeckMatchSum(deck_name, false);
			int win_count = SenSavMgr.GetInstance().GetDeckMatchSum(deck_name, true);

			// 勝率を計算
			int result_percent = 0;
			if (match_count > 0) {
				// The second total is divided by the first, and the int cast truncates: 7 of 9
				// gives 77.77 and is shown as 77. A count of zero skips this step and shows 0.
				result_percent = (int)((float)win_count/match_count*100);
			}

			// The label is reused by its name, so calling this again for the same name label
			// updates its one child label and does not stack a new one.
			Transform percent_text_tf = name_label.transform.FindChild("sen_percent_text");
			UILabel percent_label = null;
			if (percent_text_tf != null) {
				percent_label = percent_text_tf.GetComponent<UILabel>();
			} else {
				percent_label = NGUITools.AddChild<UILabel>(name_label.gameObject);
			}
			percent_label.name = "sen_percent_text";
			percent_label.transform.localScale = new Vector3(1, 1, 1);
			percent_label.pivot = UIWidget.Pivot.Center;
			percent_label.color = Color.white;
			percent_label.width = 500;

			percent_label.text = string.Format(SenResMgr.GetInstance().GetJsonString("deck_frame_text_0"), win_count, match_count, result_percent);
			percent_label.fontSize = 16;
			percent_label.transform.localPosition = new Vector3(-50, 30, 0);
			percent_label.effectStyle = UILabel.Effect.Outline;
			percent_label.effectColor = new Color(0.75f, 0.5f, 0);
			percent_label.depth = name_label.depth + 1;
		}


		private SenDeckFrameUI() {}
		private static SenDeckFrameUI instance;
		public static SenDeckFrameUI GetInstance()
		{
			if (instance == null) {
				instance = new SenDeckFrameUI();
			}
			return instance;
		}
	}
}
