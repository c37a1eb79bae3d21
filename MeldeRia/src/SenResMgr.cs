/*
 * Central store for patch resources: asset bundles loaded from disk under string tags, a
 * tag-to-path registry, text tables read from JSON files under patch/json, a two-pick score table
 * fetched from the server, and built-in id tables for class skins and alternate card and voice
 * ids. LoadJsonText is the setup step. It fills the text dictionaries, starts the score download
 * and builds the skin table, and the lookups that read those dictionaries rely on it having run.
 * Other code pushes in card parameter rows, and SenHttpMgr's callback writes the two ten_thousand
 * figures.
 */
using UnityEngine;
using System;
using System.IO;
using Cute;
using LitJson;
using System.Collections.Generic;
using BestHTTP;

namespace MeldeRia {
    public class SenResMgr {

        private static SenResMgr instance;

        /// <summary>
        /// Public so that callers can read the loaded objects for each tag. It is filled only by
        /// LoadAsset.
        /// </summary>
        public Dictionary<string, AssetBundleObject> asset_bundle_dic;

        /// <summary>
        /// Only the dictionaries created in the constructor exist from the start. card_name_dic,
        /// string_dic and card_words_dic come from LoadJsonText, two_pick_score_dic comes from its
        /// server reply, and the sp tables are built on their first lookup.
        /// </summary>
        private Dictionary<string, string> card_name_dic;
        private Dictionary<int, string[]> card_params_dic;
        private Dictionary<int, int> sp_card_dic;
        private Dictionary<int, int> sp_voice_dic;
        private Dictionary<string, string> string_dic;
        private Dictionary<string, string> two_pick_score_dic;
        private Dictionary<string, Dictionary<string, string>> card_words_dic;
        private Dictionary<int, int[]> skin_dic;
        private Dictionary<string, string> asset_path_dic;

        public int ten_thousand_limit;
        public int ten_thousand_nolimit;


        private SenResMgr() {
            asset_bundle_dic = new Dictionary<string, AssetBundleObject>();
            card_params_dic = new Dictionary<int, string[]>();
            skin_dic = new Dictionary<int, int[]>();
            asset_path_dic = new Dictionary<string, string>();
        }


        public static SenResMgr GetInstance() {
            if (instance == null) {
                instance = new SenResMgr();
            }
            return instance;
        }


        /// <summary>
        /// Loads a bundle once per tag, so a second call with the same tag does nothing unless
        /// overwrite is true. With overwrite, the old bundle is first unloaded with false, which
        /// keeps objects already taken from it alive, and the new bundle then replaces the entry.
        /// </summary>
        public void LoadAsset(string tag, string path, bool overwrite = false) {

            if (asset_bundle_dic.ContainsKey(tag) && !overwrite) {
                return;
            }
            if (asset_bundle_dic.ContainsKey(tag)) {
                asset_bundle_dic[tag].assetBundle.Unload(false);
            }

            AssetBundle assetBundle = AssetBundle.LoadFromFile(Application.dataPath + "/" + path);

            string[] names = assetBundle.GetAllAssetNames();
            UnityEngine.Object[] objs = assetBundle.LoadAllAssets();
            int name_length = names.Length;
            int obj_length = objs.Length;
            List<AssetObject> objList = new List<AssetObject>();
            // Pairs each loaded object with the first asset path whose file name equals the
            // object's name, ignoring case and extension. That path is stored with its extension
            // replaced by .any, so assets/ui/black.png becomes assets/ui/black.any. Objects with
            // no matching path are left out of the list.
            for (int j = 0; j < obj_length; j++) {
                for (int i = 0; i < name_length; i++) {
                    string asset_name = Path.GetFileNameWithoutExtension(names[i]);


                    if (objs[j].name.ToLower().Equals(asset_name.ToLower())) {
                        AssetObject assetObject = new AssetObject(Path.ChangeExtension(names[i], ".any"), objs[j]);
                        objList.Add(assetObject);
                        break;
                    }
                }
            }
            AssetBundleObject assetBundleObject = new AssetBundleObject();
            assetBundleObject.assetBundle = assetBundle;
            assetBundleObject.objectArray = objList;

            if (asset_bundle_dic.ContainsKey(tag)) {
                asset_bundle_dic[tag] = assetBundleObject;
            } else {
                asset_bundle_dic.Add(tag, assetBundleObject);
            }
        }


        /// <summary>
        /// Registers the path for a tag, replacing any earlier one. Tags are ordinary
        /// case-sensitive keys, and GetAssetPath returns null for a tag that was never registered.
        /// </summary>
        public void RegisterAsset(string tag, string path) {

            if (asset_path_dic.ContainsKey(tag)) {
                asset_path_dic[tag] = path;
            } else {
                asset_path_dic.Add(tag, path);
            }
        }

        public string GetAssetPath(string tag) {
            if(asset_path_dic.ContainsKey(tag))  {
                return asset_path_dic[tag];
            }

            return null;
        }


        public void RegisterAssets() {

            RegisterAsset("ui/logo/logo_circle", "patch/assets/logo_circle.unity3d");
            RegisterAsset("ui/black", "patch/assets/black.unity3d");
            RegisterAsset("Ui/timer_bg", "patch/assets/timer_bg.unity3d");

            // Also loads the settings through getCfg, so calling RegisterAssets is enough to have
            // sv_cfg ready.
            SenCfgMgr.GetInstance().getCfg();
        }



        public void LoadJsonText() {

            // Each JSON file is optional, and a missing file leaves its dictionary unassigned.
            if (File.Exists(Application.dataPath + "/patch/json/card_name.json")) {
                StreamReader reader = new StreamReader(Application.dataPath + "/patch/json/card_name.json");

                if (reader != null) {
                    string str = reader.ReadToEnd();
                    card_name_dic = JsonMapper.ToObject<Dictionary<string, string>>(str);
                    reader.Close();
                }
            }

            if (File.Exists(Application.dataPath + "/patch/json/string.json")) {
                StreamReader reader = new StreamReader(Application.dataPath + "/patch/json/string.json");

                if (reader != null) {
                    string str = reader.ReadToEnd();
                    string_dic = JsonMapper.ToObject<Dictionary<string, string>>(str);
                    reader.Close();
                }
            }

            if (File.Exists(Application.dataPath + "/patch/json/card_words.json")) {
                StreamReader reader = new StreamReader(Application.dataPath + "/patch/json/card_words.json");

                if (reader != null) {
                    string str = reader.ReadToEnd();
                    card_words_dic = JsonMapper.ToObject<Dictionary<string, Dictionary<string, string>>>(str);
                    reader.Close();
                }
            }

            // 2p
            HTTPRequest request = new HTTPRequest(new Uri(SenCfgMgr.ServerUrl + "2p"), (req, res) => {
                // Runs when the download finishes. Until then, or if the download fails,
                // two_pick_score_dic stays null and GetCard2PScore returns 0.
                if (res != null && res.DataAsText != null) {
                    two_pick_score_dic = JsonMapper.ToObject<Dictionary<string, string>>(res.DataAsText);
                }
            });
            request.Send();

            // Builds the skin table right after sending the request, without waiting for the score
            // download.
            InitSkinDic();
        }

        /// <summary>
        /// Each class id from 1 to 8 maps to an array whose first item is the class id itself.
        /// Class 8 has two entries and the others have five.
        /// </summary>
        private void InitSkinDic() {
            skin_dic.Add(1, new int[] { 1, 101, 201, 301, 401 });
            skin_dic.Add(2, new int[] { 2, 102, 202, 302, 402 });
            skin_dic.Add(3, new int[] { 3, 103, 203, 303, 403 });
            skin_dic.Add(4, new int[] { 4, 104, 204, 304, 404 });
            skin_dic.Add(5, new int[] { 5, 105, 205, 305, 405 });
            skin_dic.Add(6, new int[] { 6, 106, 206, 306, 406 });
            skin_dic.Add(7, new int[] { 7, 107, 207, 307, 407 });
            skin_dic.Add(8, new int[] { 8, 508 });
        }


        /// <summary>
        /// Returns the skin at position index for the class, falling back to class_id when the
        /// class is unknown or index is past the end. For example, GetClassSkinId(3, 2) gives 203
        /// and GetClassSkinId(8, 3) gives 8.
        /// </summary>
        public int GetClassSkinId(int class_id, int index) {

            if (skin_dic.ContainsKey(class_id)) {
                int[] skins = skin_dic[class_id];
                if(skins.Length > index) {
                    return skins[index];
                }
            }
            return class_id;
        }


        /// <summary>
        /// Reverse lookup that scans classes 1 through 8 in order and stops at the first array
        /// containing skin_id. GetSkinClassId(305) gives 3, a base id such as 5 gives 5, and an id
        /// found in no array is returned unchanged.
        /// </summary>
        public int GetSkinClassId(int skin_id) {

            int class_id = skin_id;
            for(int i = 1; i < 9; i++) {
                int[] skins = skin_dic[i];
                bool is_find = false;
                foreach(int si in skins) {
                    if(si== skin_id) {
                        class_id = i;
                        is_find = true;
                        break;
                    }
                }
                if (is_find) {
                    break;
                }
            }
            return class_id;

        }


        public string GetCardShortName(int card_id) {

            // Keys in card_name.json carry a CN_ prefix, so card 100 is looked up as CN_100. A
            // result of null means the card has no entry.
            if (card_name_dic.ContainsKey("CN_" + card_id)) {
                return card_name_dic["CN_" + card_id];
            } else {
                return null;
            }
        }


        public string GetJsonString(string name) {

            // An unknown name yields an empty string rather than null.
            if (string_dic.ContainsKey(name)) {
                return string_dic[name];
            } else {
                return "";
            }
        }


        public int GetCard2PScore(int card_id) {
            if (two_pick_score_dic == null) {
                return 0;
            }

            // Scores are stored as strings keyed by the decimal card id and are parsed on every
            // call. An unknown card scores 0.
            if (two_pick_score_dic.ContainsKey("" + card_id)) {
                return int.Parse(two_pick_score_dic["" + card_id]);
            } else {
                return 0;
            }
        }


        public void SetCardParam(int card_id, string[] cols) {
            // The first row stored for a card wins, and later calls with the same id are ignored.
            if (!card_params_dic.ContainsKey(card_id)) {
                card_params_dic.Add(card_id, cols);
            }
        }


        public string[] GetCardParam(int card_id) {

            if (card_params_dic.ContainsKey(card_id)) {
                return card_params_dic[card_id];
            } else {
                return null;
            }
        }


        //input standard card_id, return specialization card id.
        public int GetSpCardId(int card_id) {
            // The table is built on the first call and then kept. Every mapped result is reached
            // from two inputs, and any id without an entry gives 0.
            if (sp_card_dic == null) {
                sp_card_dic = new Dictionary<int, int>();

                sp_card_dic.Add(101141020, 701141011);
                sp_card_dic.Add(101141021, 701141011);

                sp_card_dic.Add(101341020, 701341011);
                sp_card_dic.Add(101341021, 701341011);

                sp_card_dic.Add(104641010, 703641011);
                sp_card_dic.Add(104641011, 703641011);

                sp_card_dic.Add(103241010, 704241011);
                sp_card_dic.Add(103241011, 704241011);

                sp_card_dic.Add(104441010, 703441011);
                sp_card_dic.Add(104441011, 703441011);

                sp_card_dic.Add(101541010, 704541011);
                sp_card_dic.Add(101541011, 704541011);

                sp_card_dic.Add(101241010, 701241011);
                sp_card_dic.Add(101241011, 701241011);

                sp_card_dic.Add(104341020, 703341011);
                sp_card_dic.Add(104341021, 703341011);

                sp_card_dic.Add(101441020, 701441011);

                sp_card_dic.Add(101441021, 701441011); 

                sp_card_dic.Add(101641010, 701641011);

                sp_card_dic.Add(101641011, 701641011);

                sp_card_dic.Add(104141020, 703141011);

                sp_card_dic.Add(104141021, 703141011);

                sp_card_dic.Add(103541010, 703541011);

                sp_card_dic.Add(103541011, 703541011);

                sp_card_dic.Add(101741030, 701741011);

                sp_card_dic.Add(101741031, 701741011);

                sp_card_dic.Add(103341010, 704341011);

                sp_card_dic.Add(103341011, 704341011);

                sp_card_dic.Add(103441010, 704441011);

                sp_card_dic.Add(103441011, 704441011);

                sp_card_dic.Add(104741020, 703741011);

                sp_card_dic.Add(104741021, 703741011);

                sp_card_dic.Add(100611050, 704611011);

                sp_card_dic.Add(100611051, 704611011);

                sp_card_dic.Add(107141010, 704141011);

                sp_card_dic.Add(107141011, 704141011);

                sp_card_dic.Add(101741020, 704741011);

                sp_card_dic.Add(101741021, 704741011);
            }

            if (sp_card_dic.ContainsKey(card_id)) {
                return sp_card_dic[card_id];
            }
            return 0;
        }


        public int GetSpVoiceCardId(int card_id) {
            // Built on first use like the card table, from a subset of that table's inputs.
            // Unmapped ids give 0.
            if (sp_voice_dic == null) {
                sp_voice_dic = new Dictionary<int, int>();

                sp_voice_dic.Add(104641010, 703641010);
                sp_voice_dic.Add(104641011, 703641010);

                sp_voice_dic.Add(103241010, 704241010);
                sp_voice_dic.Add(103241011, 704241010);

                sp_voice_dic.Add(104441010, 703441010);
                sp_voice_dic.Add(104441011, 703441010);

                sp_voice_dic.Add(101541010, 704541010);
                sp_voice_dic.Add(101541011, 704541010);

                sp_voice_dic.Add(104341020, 703341010);
                sp_voice_dic.Add(104341021, 703341010);

                sp_voice_dic.Add(104141020, 703141010);
                sp_voice_dic.Add(104141021, 703141010);

                sp_voice_dic.Add(103541010, 703541010);
                sp_voice_dic.Add(103541011, 703541010);

                sp_voice_dic.Add(103341010, 704341010);
                sp_voice_dic.Add(103341011, 704341010);

                sp_voice_dic.Add(103441010, 704441010);
                sp_voice_dic.Add(103441011, 704441010);

                sp_voice_dic.Add(104741020, 703741010);
                sp_voice_dic.Add(104741021, 703741010);

                sp_voice_dic.Add(100611050, 704611010);
                sp_voice_dic.Add(100611051, 704611010);
                
                sp_voice_dic.Add(107141010, 704141010);
                sp_voice_dic.Add(107141011, 704141010);

                sp_voice_dic.Add(101741020, 704741010);
                sp_voice_dic.Add(101741021, 704741010);


            }

            if (sp_voice_dic.ContainsKey(card_id)) {
                return sp_voice_dic[card_id];
            }

            return 0;
        }


        public string GetCardWords(string id, string tag) {
            // Two-level lookup into the card_words.json data: id selects a card's entry and tag
            // selects one text within it. A miss at either level gives an empty string.
            if (card_words_dic.ContainsKey(id)) {

                var words_dic = card_words_dic[id];
                if (words_dic.ContainsKey(tag)) {
                    return words_dic[tag];
                } else {
                    return "";
                }
            } else {
                return "";
            }
        }
    }
}
