/*
 * Sends player and ranking data to the patch server and reads one value back, all through BestHTTP
 * requests whose URLs are built from SenCfgMgr.ServerUrl at the moment of the call. Each Send
 * returns at once. The sign-in and master-rank posts ignore the reply, while the callback in
 * SendMasterTenThousandRequest writes two figures into SenResMgr. SendMasterRankRequest first runs
 * MyMasterPointHistoriesTask through a coroutine on the caller's MonoBehaviour and only posts once
 * that task's callback fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Wizard;
using Wizard.Template;
using Wizard.Template.UI;
using Wizard.Scripts.Application.Configuration;
using Cute;
using BestHTTP;
using LitJson;
using BestHTTP.Forms;
using Cute.Toolbox;
using Wizard.Scripts.Network.Manager;
using Wizard.Scripts.Network.Task.Ranking;
using Wizard.Scripts.Network.Task.Shop;
using Wizard.Scripts.Network.Data.TableData.Ranking;
using Wizard.Scripts.Network.Data.TableData.Shop;

namespace MeldeRia {
    public class SenHttpMgr {

        private static SenHttpMgr instance;


        private SenHttpMgr() {
            
        }



        public static SenHttpMgr GetInstance() {
            if (instance == null) {
                instance = new SenHttpMgr();
            }
            return instance;
        }


        /// <summary>
        /// Posts a snapshot of PlayerStaticData as form fields, with every value prefixed by its
        /// kind. Numbers get I, and booleans go out as I1 or I0. Strings get S, so a name abc is
        /// sent as Sabc and a crystal count of 30 as I30. The four promotion fields are always sent
        /// as I0. Each ranked figure is sent twice: the _limit field from Format.Rotation and the
        /// _nolimit field from Format.Unlimited.
        /// </summary>
        public void SendSignInRequest() {
            HTTPRequest request = new HTTPRequest(new Uri(SenCfgMgr.ServerUrl + "signin"), HTTPMethods.Post);

            WWWForm form = new WWWForm();
            form.AddField("IsOfficialUser", PlayerStaticData.IsOfficialUser ? "I1" : "I0");
            form.AddField("IsOfficialUserDisplay", PlayerStaticData.IsOfficialUserDisplay ? "I1" : "I0");
            form.AddField("UserBirthDay", "S" + PlayerStaticData.UserBirthDay);
            form.AddField("UserCountryCode", "S" + PlayerStaticData.UserCountryCode);
            form.AddField("UserCrystalCount", "I" + PlayerStaticData.UserCrystalCount);
            form.AddField("UserDegreeID", "I" + PlayerStaticData.UserDegreeID);
            form.AddField("UserEmblemID", "I" + PlayerStaticData.UserEmblemID);
            form.AddField("UserName", "S" + PlayerStaticData.UserName);
            form.AddField("UserOrbNum", "I" + PlayerStaticData.UserOrbNum);
            form.AddField("UserPromotionFlag", "I0");
            form.AddField("UserPromotionLoseCount", "I0");
            form.AddField("UserPromotionMatchCount", "I0");
            form.AddField("UserPromotionWinCount", "I0");
            form.AddField("UserRedEtherCount", "I" + PlayerStaticData.UserRedEtherCount);
            form.AddField("UserRegionCode", "S" + PlayerStaticData.UserRegionCode);
            form.AddField("UserRupyCount", "I" + PlayerStaticData.UserRupyCount);
            form.AddField("UserTwoPickTicketNum", "I" + PlayerStaticData.UserTwoPickTicketNum);
            form.AddField("UserViewerID", "I" + PlayerStaticData.UserViewerID);
            form.AddField("IsGrandMasterRank_limit", PlayerStaticData.IsGrandMasterRank(Format.Rotation) ? "I1" : "I0");
            form.AddField("IsGrandMasterRank_nolimit", PlayerStaticData.IsGrandMasterRank(Format.Unlimited) ? "I1" : "I0");
            form.AddField("IsMasterRank_limit", PlayerStaticData.IsMasterRank(Format.Rotation) ? "I1" : "I0");
            form.AddField("IsMasterRank_nolimit", PlayerStaticData.IsMasterRank(Format.Unlimited) ? "I1" : "I0");
            form.AddField("IsMaxRank_limit", PlayerStaticData.IsMaxRank(Format.Rotation) ? "I1" : "I0");
            form.AddField("IsMaxRank_nolimit", PlayerStaticData.IsMaxRank(Format.Unlimited) ? "I1" : "I0");
            form.AddField("UserBattlePoint_limit", "I" + PlayerStaticData.UserBattlePoint(Format.Rotation));
            form.AddField("UserBattlePoint_nolimit", "I" + PlayerStaticData.UserBattlePoint(Format.Unlimited));
            form.AddField("UserBattlePointEachRank_limit", "I" + PlayerStaticData.UserBattlePointEachRank(Format.Rotation));
            form.AddField("UserBattlePointEachRank_nolimit", "I" + PlayerStaticData.UserBattlePointEachRank(Format.Unlimited));
            form.AddField("UserMasterPoint_limit", "I" + PlayerStaticData.UserMasterPoint(Format.Rotation));
            form.AddField("UserMasterPoint_nolimit", "I" + PlayerStaticData.UserMasterPoint(Format.Unlimited));
            form.AddField("UserNextRankExp_limit", "I" + PlayerStaticData.UserNextRankExp(Format.Rotation));
            form.AddField("UserNextRankExp_nolimit", "I" + PlayerStaticData.UserNextRankExp(Format.Unlimited));
            form.AddField("UserRank_limit", "I" + PlayerStaticData.UserRank(Format.Rotation));
            form.AddField("UserRank_nolimit", "I" + PlayerStaticData.UserRank(Format.Unlimited));

            request.SetForm(new UnityForm(form));

            request.Send();
        }


        public void SendMasterRankRequest(MonoBehaviour mono_obj) {

            // The callback ignores the status code. It reads entry 0 of MyMasterPointHistories as
            // the _limit side and entry 1 as the _nolimit side, each taking its first
            // rankingHistories item, so both lists must already have been filled by the task.
            mono_obj.StartCoroutine(NetworkManager.Connect(new MyMasterPointHistoriesTask(), (code) => {

                MyMasterRanking history_limit = Wizard.Data.MyMasterPointHistories[0].rankingHistories[0];
                MyMasterRanking history_nolimit = Wizard.Data.MyMasterPointHistories[1].rankingHistories[0];

                HTTPRequest request = new HTTPRequest(new Uri(SenCfgMgr.ServerUrl + "masterrank"), HTTPMethods.Post);

                WWWForm form = new WWWForm();
                // Unlike the sign-in form, these values carry no type prefix.
                form.AddField("UserViewerID", "" + PlayerStaticData.UserViewerID);
                form.AddField("MasterRank_limit", "" + history_limit.rank);
                form.AddField("MasterRank_nolimit", "" + history_nolimit.rank);
                form.AddField("MasterPoint_limit", "" + history_limit.score);
                form.AddField("MasterPoint_nolimit", "" + history_nolimit.score);

                request.SetForm(new UnityForm(form));
                request.Send();
                


            }));


        }


        public void SendMasterTenThousandRequest() {

            // The response arrives through BestHTTP's callback. A missing response or body leaves
            // the two SenResMgr fields as they were.
            HTTPRequest request = new HTTPRequest(new Uri(SenCfgMgr.ServerUrl + "mastertenthousand"), (req, res) => {
                
                if (res == null || res.DataAsText == null) {
                    return;
                }

                // Each key is copied only if present, and its value is cast straight to int. A
                // reply carrying only Point_Limit updates ten_thousand_limit and keeps the old
                // ten_thousand_nolimit.
                Dictionary<string, object> dic = JsonMapper.ToObject<Dictionary<string, object>>(res.DataAsText);
                SenResMgr res_mgr = SenResMgr.GetInstance();

                if (dic.ContainsKey("Point_Limit")) {
                    res_mgr.ten_thousand_limit = (int)dic["Point_Limit"];
                }

                if (dic.ContainsKey("Point_noLimit")) {
                    res_mgr.ten_thousand_nolimit = (int)dic["Point_noLimit"];
                }

            });
            request.Send();
        }


    }
}
