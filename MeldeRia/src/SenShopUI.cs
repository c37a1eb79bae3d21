/*
 * Adds or refreshes a text label on a shop card-pack button. The label shows the saved legend and
 * pack totals from SenSavMgr and the legend share as a whole percent, using a format string from
 * SenResMgr.
 */
using UnityEngine;
using System;

namespace MeldeRia {
    public class SenShopUI {

        private static SenShopUI instance;


        private SenShopUI() {
            
        }


        public static SenShopUI GetInstance() {
            if(instance == null) {
                instance = new SenShopUI();
            }
            return instance;
        }



        public void CreateCardPackButtonUI(UIButton cardpack_button) {
            int cardpack_sum = SenSavMgr.GetInstance().GetBuyCardpackSum();
            int legend_sum = SenSavMgr.GetInstance().GetAllLegendSum();

            int percent = 0;
            // The percent is truncated to a whole number, so 1 legend from 4 packs gives 25. With
            // no packs it stays 0, which avoids dividing by zero.
            if (cardpack_sum > 0) {
                percent = (int)((float)legend_sum / cardpack_sum * 100);
            }

            UITexture cardpack_texture = cardpack_button.transform.GetChild(0).GetComponent<UITexture>();
            Transform percent_trans = cardpack_texture.transform.FindChild("sen_percent_text");
            UILabel percent_label = null;

            // The label is found by the name it is given below, so repeat calls reuse one label
            // instead of adding another.
            if (percent_trans != null) {
                percent_label = percent_trans.GetComponent<UILabel>();
            } else {
                percent_label = NGUITools.AddChild<UILabel>(cardpack_texture.gameObject);
            }

            percent_label.name = "sen_percent_text";
            percent_label.transform.localScale = new Vector3(1, 1, 1);
            percent_label.pivot = UIWidget.Pivot.Center;
            percent_label.color = Color.white;
            percent_label.width = 500;
            // The format string receives the legend total as {0}, the pack total as {1} and the
            // percent as {2}.
            percent_label.text = String.Format(SenResMgr.GetInstance().GetJsonString("shop_ui_text_0"), legend_sum, cardpack_sum, percent);
            percent_label.fontSize = 25;
            percent_label.transform.localPosition = new Vector3(0, -120, 0);
            percent_label.effectStyle = UILabel.Effect.Outline;
            percent_label.effectColor = new Color(0.75f, 0.5f, 0f);
            // One above the texture, so the label draws over it.
            percent_label.depth = cardpack_texture.depth + 1;
        }

    }
}
