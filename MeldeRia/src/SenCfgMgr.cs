/*
 * Keeps one settings record per run, reading it from and writing it to a JSON file under the
 * game's data folder, and holds the server address that the other managers build request URLs
 * from. getCfg loads the settings the first time it is called. loadCfg fills sv_cfg from the file,
 * or from loadDefault when the file is absent or empty, and then sets showBattleHelper and may
 * swap ServerUrl depending on marker files. saveCfg writes sv_cfg back whole, so the settings must
 * be loaded before saving.
 */
using UnityEngine;
using System.IO;


namespace MeldeRia {
    /// <summary>
    /// A flat record serialized by JsonUtility, which writes public fields by name. Every field is
    /// an int, and loadDefault sets most of them to 0 or 1.
    /// </summary>
    public class SenCfg {

        public int fontIndex;
        public int replayShowCard;
        public int watchShowCard;
        public int allConllection;
        public int battleShowMyDeck;
        public int battleHelperShort;
        public int showCardWords;
        public int senDestruct;
        public int language;
        public int showDeckMatches;
        public int showLegendSums;

    }


    public class SenCfgMgr {

        private static SenCfgMgr instance = null;

        public static string ServerUrl = "http://203.0.113.6:8080/sen_patch/";
        public static string DebugUrl = "http://127.0.0.1:8080/sen_patch/";

        public static bool showBattleHelper = true;

        private SenCfg sv_cfg;


        private SenCfgMgr() {
            
        }


        public static SenCfgMgr GetInstance() {
            if (instance == null) {
                instance = new SenCfgMgr();
            }
            return instance;
        }



       

        public void saveCfg() {
            string path = Application.dataPath + "/patch/cfg/sen_sv.cfg";
            StreamWriter writer = null;

            if (!File.Exists(path)) {
                writer = File.CreateText(path);
            } else {
                // With append set to false the file is truncated, so it ends up holding only the
                // new JSON.
                writer = new StreamWriter(path, false);
            }


            if (writer != null) {
                writer.Write(JsonUtility.ToJson(sv_cfg));
                writer.Close();
            }
        }


        public void loadCfg() {
            string path = Application.dataPath + "/patch/cfg/sen_sv.cfg";

            if (!File.Exists(path)) {
                loadDefault();
            } else {
                using (StreamReader reader = new StreamReader(path)) {

                    if (reader != null) {
                        string str = reader.ReadToEnd();
                        if (str.Length > 0) {
                            sv_cfg = JsonUtility.FromJson<SenCfg>(str);
                        } else {
                            loadDefault();
                        }
                    } else {
                        loadDefault();
                    }
                }
            }

            // The marker files are checked on every load, so showBattleHelper follows the lock
            // file each time. The switch to DebugUrl only goes one way, and it stays for the rest
            // of the run even if debug.sv is later removed.
            if (File.Exists(Application.dataPath + "/patch/lock.sv")) {
                showBattleHelper = false;
            } else {
                showBattleHelper = true;
            }

            if (File.Exists(Application.dataPath + "/patch/debug.sv")) {
                ServerUrl = DebugUrl;
            }
        }

        private void loadDefault() {
            // language is not assigned here, so it keeps the int default of 0.
            sv_cfg = new SenCfg();

            sv_cfg.fontIndex = 1;
            sv_cfg.replayShowCard = 1;
            sv_cfg.watchShowCard = 0;
            sv_cfg.allConllection = 1;
            sv_cfg.battleShowMyDeck = 1;
            sv_cfg.battleHelperShort = 0;
            sv_cfg.showCardWords = 0;
            sv_cfg.senDestruct = 0;
            sv_cfg.showDeckMatches = 0;
            sv_cfg.showLegendSums = 0;

        }


        public SenCfg getCfg() {
            // The first call runs loadCfg, including its marker-file checks. Later calls return
            // the cached object.
            if (sv_cfg == null) {
                loadCfg();
            }
            return sv_cfg;
        }

    }
}
