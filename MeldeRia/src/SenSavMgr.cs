/*
 * Keeps per-deck match and win counts plus running card-pack and legend totals, and persists them
 * to svpatch.sav under the persistent data path. loadSav restores them. Each update method changes
 * memory and then rewrites the whole file, so the file mirrors the latest totals. The dictionaries
 * are first turned into JSON strings with LitJson and stored in SenSav's string fields, because
 * JsonUtility does not serialize Dictionary.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using LitJson;

namespace MeldeRia {
    public class SenSav {

        //key=deck, value=matches
        public string deckAllMatches;
        /// <summary>
        /// Same encoding as deckAllMatches, but counting only games that were won.
        /// </summary>
        public string deckWinMatches;

        public int buy_cardpack_sum;
        public int all_legend_sum;

    }

    public class SenSavMgr {

        private static SenSavMgr instance;

        private Dictionary<string, int> deck_all_matches_dic;
        private Dictionary<string, int> deck_win_matches_dic;

        private int buy_cardpack_sum;
        private int all_legend_sum;


        public static SenSavMgr GetInstance() {
            if(instance == null) {
                instance = new SenSavMgr();
            }
            return instance;
        }


        private SenSavMgr() {
            deck_all_matches_dic = new Dictionary<string, int>();
            deck_win_matches_dic = new Dictionary<string, int>();
        }


        private void saveSav() {
            string path = Application.persistentDataPath + "/svpatch.sav";
            StreamWriter writer = null;

            if (!File.Exists(path)) {
                writer = File.CreateText(path);
            } else {
                // With append set to false, the previous file contents are replaced.
                writer = new StreamWriter(path, false);
            }

            if (writer != null) {

                SenSav sav = new SenSav();
                sav.deckAllMatches = JsonMapper.ToJson(deck_all_matches_dic);
                sav.deckWinMatches = JsonMapper.ToJson(deck_win_matches_dic);
                sav.buy_cardpack_sum = buy_cardpack_sum;
                sav.all_legend_sum = all_legend_sum;

                writer.Write(JsonUtility.ToJson(sav));
                writer.Close();
            }
        }



        public void loadSav() {
            string path = Application.persistentDataPath + "/svpatch.sav";
           
            // A missing or empty file keeps the empty dictionaries and zero totals from the
            // constructor.
            if (File.Exists(path)) {
                using (StreamReader reader = new StreamReader(path)) {

                    if (reader != null) {
                        string str = reader.ReadToEnd();
                        if (str.Length > 0) {

                            SenSav sav = JsonUtility.FromJson<SenSav>(str);
                            deck_all_matches_dic = JsonMapper.ToObject<Dictionary<string, int>>(sav.deckAllMatches);
                            deck_win_matches_dic = JsonMapper.ToObject<Dictionary<string, int>>(sav.deckWinMatches);

                            buy_cardpack_sum = sav.buy_cardpack_sum;
                            all_legend_sum = sav.all_legend_sum;
                        }
                    }
                }
            }
        }


        public int GetDeckMatchSum(string deck_name, bool win) {
            if (win) {
                if (deck_win_matches_dic.ContainsKey(deck_name)) {
                    return deck_win_matches_dic[deck_name];
                } else {
                    return 0;
                }
            } else {
                if (deck_all_matches_dic.ContainsKey(deck_name)) {
                    return deck_all_matches_dic[deck_name];
                } else {
                    return 0;
                }
            }
        }


        public void UpdateDeckMatches(string deck_name, bool win) {

            // Every call counts one game for the deck, and counts a win only when win is true. Two
            // calls for deck A, one of them a win, leave the total at 2 and the wins at 1, so
            // GetDeckMatchSum(A, false) gives 2.
            if (deck_all_matches_dic.ContainsKey(deck_name)) {
                deck_all_matches_dic[deck_name]++;
            } else {
                deck_all_matches_dic.Add(deck_name, 1);
            }

            if (win) {
                if (deck_win_matches_dic.ContainsKey(deck_name)) {
                    deck_win_matches_dic[deck_name]++;
                } else {
                    deck_win_matches_dic.Add(deck_name, 1);
                }
            }

            saveSav();
        }

        public void UpdateCardPackSum(int cardpack_sum, int legend_sum) {
            // The arguments are increments added to the stored totals, not new totals.
            buy_cardpack_sum += cardpack_sum;
            all_legend_sum += legend_sum;

            saveSav();
        }

        public int GetBuyCardpackSum() {
            return buy_cardpack_sum;
        }

        public int GetAllLegendSum() {
            return all_legend_sum;
        }

    }

}
