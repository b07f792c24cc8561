/*
 * Sends a status report for the player to a server, either on demand or on a timer, and applies
 * the XML reply to the game's online info, league position and ad, reward and logging settings.
 * CheckToHitOnlineInfo is the entry point. It decides whether a report is due, builds the
 * encrypted payload with GetHitData and starts PostHit, which hands the reply to GetHitResult and
 * through it to ParseXML. The hitting flag is shared by these steps so that only one report is in
 * flight at a time. onHitDone is a one-shot callback that is run and cleared when a reply is
 * accepted or when the request fails. In game mode outside tournaments, Start also forces a report
 * every 300 seconds.
 */
using System;
using BestHTTP;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using SolvoTix;
using RenteNix;
using UnityEngine;

namespace RenteNix
{
    public class HTTP : MonoBehaviourGM
    {
        /// <summary>
        /// Only game mode starts the periodic report loop in Start; in home mode a report is sent
        /// only when CheckToHitOnlineInfo is called.
        /// </summary>
        public enum HTTPMode
        {
            home,
            game
        }

        public HTTPMode mode;
        /// <summary>
        /// Read from gm.urls under the key "server" each time a report starts, so a changed URL
        /// takes effect on the next report.
        /// </summary>
        private string serverURL;
        /// <summary>
        /// True from the moment a report starts until PostHit finishes; while it is set,
        /// CheckToHitOnlineInfo refuses to start another report.
        /// </summary>
        private bool hitting;
        /// <summary>
        /// One-shot completion callback; every path that runs it sets it back to null, so each
        /// stored value fires at most once.
        /// </summary>
        private Action onHitDone;

        public bool IsHitting { get { return hitting; } }

        void Awake()
        {
            hitting = false;
        }

        void Start()
        {
            // The loop starts once and runs for the life of the component; in tournament mode or
            // home mode it never starts.
            if (mode == HTTPMode.game && !gm.TournamentMode)
            {
                StartCoroutine(HitServerInMinutes());
            }
        }

        private IEnumerator HitServerInMinutes()
        {
            while (true)
            {
                //every 5 minutes => 300 seconds
                yield return new WaitForSeconds(300f);
                // The forced call skips the elapsed-time and points test but still returns early
                // while a report is in flight or when offline; players without a name are skipped
                // until the next tick.
                if (gm.HasPlayerName)
                {
                    CheckToHitOnlineInfo(null, true);
                }
            }
        }

        /// <summary>
        /// Builds the report as a query string with fixed keys and each value URL-escaped, then
        /// returns it passed through Crypt.GetCrypted, so PostHit only ever sends the encrypted
        /// form. It reads league, stats, device and app info from gm and several singletons. Its
        /// one side effect is that pending shop events are cleared once they are included.
        /// </summary>
        private string GetHitData()
        {
            var leaguePoints = gm.league.LeaguePoints.ToString();
            var uid = gm.onlineInfo.UserId;
            var spins = (int) gm.globalStats.GetStat(GlobalStatsConstants.SPINS);

            var s = "ver=" + GameManagerStatics.hitVersion +
                    "&uid=" + WWW.EscapeURL(uid) +
                    "&points=" + WWW.EscapeURL(leaguePoints) +
                    "&level=" + WWW.EscapeURL(gm.ActualLevel.ToString()) +
                    "&spins=" + WWW.EscapeURL(spins.ToString()) +
                    "&name=" + WWW.EscapeURL(gm.PlayerName) +
                    "&os=" + WWW.EscapeURL(SystemInfo.operatingSystem) +
                    "&device=" + WWW.EscapeURL(SystemInfo.deviceModel) +
                    "&lang=" + WWW.EscapeURL(Application.systemLanguage.ToString());
            // Credits are reported only outside tournament mode.
            if (!gm.TournamentMode)
            {
                s = s + "&cr=" + WWW.EscapeURL(gm.ActualCredits.ToString());
            }
            s = s + "&fcbid=" + WWW.EscapeURL(gm.FcbId);

            long allBet = gm.globalStats.GetStat(GlobalStatsLongReloadConstants.BET_ALL_TIME);
            // The average bet is the lifetime bet divided by spins: 5000 bet over 200 spins gives
            // 25, sent as "25.00". With zero spins it is 0 and sent as "0.00" instead of dividing
            // by zero.
            var betAvg = spins != 0 ? (float) allBet / spins : 0;
            var betAvgS = betAvg.ToString("0.00");
            var moneyBought = gm.globalStats.CREDITS_BUY_MONEY.ToString("0.00");
            s = s + "&bavg=" + WWW.EscapeURL(betAvgS) +
                "&mn=" + WWW.EscapeURL(moneyBought);

            MachineInfo favMachine = gm.GetFavoriteMachine();
            // The favourite-machine parameter is left out entirely when there is none.
            if (favMachine != null)
            {
                s = s + "&fmch=" + WWW.EscapeURL(favMachine.assetNum.ToString());
                favMachine = null;
            }

            // The device check result is sent as "1" or "0".
            var isHacked = CHacker.IsDeviceHacked() ? "1" : "0";
            s = s + "&jb=" + isHacked;

            s = s + "&appVer=" + WWW.EscapeURL(CScriptableSingleton<CVersionAsset>.Instance.GetFullVersion());

            if (!CSingleton<CTranslation>.IsNull)
            {
                s = s + "&slng=" + WWW.EscapeURL(CSingleton<CTranslation>.Instance.CurrentLanguage);
            }

            // Each shop event adds one line "key: first -> second", but only when its value list
            // is non-null and has exactly two entries; other entries are skipped silently.
            if (ShopEvents.doneEvents != null)
            {
                var strShop = string.Empty;
                foreach (var eventDone in ShopEvents.doneEvents)
                {
                    if (eventDone.Value == null)
                    {
                        continue;
                    }

                    if (eventDone.Value.Count != 2)
                    {
                        continue;
                    }

                    var balDif = Utils.JoinValues(eventDone.Value, " -> ");
                    strShop = strShop + eventDone.Key + ": " + balDif + "\n";
                }

                // Events are cleared only when at least one line was added, so a set made up only
                // of skipped entries stays in place. Included events are cleared here, before the
                // request is sent, whether or not the post later succeeds.
                if (!string.IsNullOrEmpty(strShop))
                {
                    s = s + "&shp=" + WWW.EscapeURL(strShop);
                    ShopEvents.ClearEvents();
                }


            }

            // gcmId is appended only when it is set.
            if (!string.IsNullOrEmpty(GameManagerStatics.gcmId))
            {
                s = s + "&gcmId=" + WWW.EscapeURL(GameManagerStatics.gcmId);
            }

            s = s + "&appName=" + WWW.EscapeURL(GameManagerStatics.appName);
            var crypt = new Crypt();
            return crypt.GetCrypted(s);
        }

        /// <summary>
        /// Posts the encrypted payload as form field "data" and waits for it by checking isDone
        /// once per frame. On success the UTF-8 reply text goes to GetHitResult. On a transport
        /// error it resets the position and online values and runs the callback, the same way
        /// CallErrorCallback does.
        /// </summary>
        private IEnumerator PostHit(string data)
        {
            var form = new WWWForm();
            form.AddField("data", data);
            var www = new WWW(serverURL, form);
            while (!www.isDone)
            {
                yield return new WaitForEndOfFrame();
            }

            if (www.error == null)
            {
                var txtXML = Encoding.UTF8.GetString(www.bytes, 0, www.bytes.Length);
                GetHitResult(txtXML);
            }
            else
            {
                gm.onlineInfo.LastLeaguePosition = 0;
                gm.onlineInfo.LastOnlineInfo = -1;
                if (onHitDone != null)
                {
                    onHitDone();
                    onHitDone = null;
                }
            }

            // Cleared after the callback has run, so a callback that calls CheckToHitOnlineInfo
            // again is still refused with false.
            hitting = false;
        }

        /// <summary>
        /// Returns true only when a report was actually started. A report is due when it is forced,
        /// when at least gm.HitServerTime minutes have passed since the last one, or when league
        /// points rose above the value sent last time. Otherwise the given callback is neither
        /// stored nor run.
        /// </summary>
        public bool CheckToHitOnlineInfo(Action OnHitDone, bool force = false)
        {
            if (hitting)
            {
                return false;
            }

            var ts = System.DateTime.Now.Subtract(gm.onlineInfo.LastHitTime);
            // With HitServerTime 10 and the last report 4 minutes ago, nothing is sent unless
            // points rose, say from 120 to 130, which triggers an early report.
            if ((force || ts.TotalMinutes >= gm.HitServerTime
                 || gm.league.LeaguePoints > gm.onlineInfo.LastHitPointsLeague))
            {
                // Stored before the offline test so that CallErrorCallback can run it when there
                // is no connection.
                onHitDone = OnHitDone;

                if (Utils.IsOffline())
                {
                    CallErrorCallback();
                    return false;
                }

                hitting = true;
                serverURL = gm.urls.Get("server");
                // Time and points are saved before the request goes out, so a failed request still
                // restarts the interval and resets the points baseline.
                gm.onlineInfo.LastHitTime = System.DateTime.Now;
                gm.onlineInfo.LastHitPointsLeague = gm.league.LeaguePoints;
                Storage.Save();
                StartCoroutine(PostHit(GetHitData()));
                return true;
            }

            return false;
        }

        /// <summary>
        /// Values read from a reply. error 0 marks an accepted reply, and online stays -1 when the
        /// reply has no online element.
        /// </summary>
        private struct RetValues
        {
            public int version;
            public int error;
            public int currPos;
            public int online;
            public string leagueLevel;
        }

        /// <summary>
        /// Applies an accepted reply to gm.onlineInfo. It tracks the position change since the
        /// previous reply, then stores level, position and online count and runs the callback. A
        /// reply with a nonzero error changes nothing here and leaves the callback stored.
        /// </summary>
        void GetHitResult(string res)
        {
            RetValues retValues;
            ParseXML(res, out retValues);
            if (retValues.error == 0)
            {
                // Moving from position 12 to 9 within the same league level records a difference
                // of -3. A stored position of 0 means no previous position is known, either after
                // a first reply or after an error reset.
                var dif = retValues.currPos - gm.onlineInfo.LastLeaguePosition;
                if (gm.onlineInfo.LastLeaguePosition == 0) //ignore first set
                {
                    dif = 0;
                }

                // When the position is unchanged, the previously stored difference is kept.
                if (dif != 0)
                {
                    if (gm.onlineInfo.LastLeagueLevel != retValues.leagueLevel)
                    {
                        gm.onlineInfo.LastLeaguePositionDiff = 0; //reset because we changed league levels
                        gm.onlineInfo.LastLeagueLevel = retValues.leagueLevel;
                    }
                    else
                    {
                        gm.onlineInfo.LastLeaguePositionDiff = retValues.currPos - gm.onlineInfo.LastLeaguePosition;
                    }
                }

                // The level is kept on every reply, so a promotion at the same place is not lost.
                gm.onlineInfo.LastLeagueLevel = retValues.leagueLevel;
                gm.onlineInfo.LastLeaguePosition = retValues.currPos;
                gm.onlineInfo.LastOnlineInfo = retValues.online;
                if (onHitDone != null)
                {
                    onHitDone();
                    onHitDone = null;
                }
            }
        }

        /// <summary>
        /// Shared by the offline and failure paths. Position 0 makes the next accepted reply skip
        /// the difference, and online -1 marks the count as unknown.
        /// </summary>
        void CallErrorCallback()
        {
            gm.onlineInfo.LastLeaguePosition = 0;
            gm.onlineInfo.LastOnlineInfo = -1;
            if (onHitDone != null)
            {
                onHitDone();
                onHitDone = null;
            }
        }

        /// <summary>
        /// Completion handler in the form BestHTTP expects. A missing response takes the error path
        /// and status 200 applies the reply. Any other status is only logged, leaving the callback
        /// stored and the online values unchanged.
        /// </summary>
        void OnOnlineInfoRequestFinished(HTTPRequest request, HTTPResponse response)
        {
            hitting = false;
            if (response == null)
            {
                DebugUtils.Log("## HIT Request Failed! No internet connection!");
                CallErrorCallback();
                return;
            }

            if (response.StatusCode == 200)
            {
                DebugUtils.Log("## HIT Request Finished! Text received: " + response.DataAsText);
                GetHitResult(response.DataAsText);
            }
            else
            {
                DebugUtils.Log("#### HIT Request Finished! status: " + response.StatusCode);
            }
        }

        /// <summary>
        /// Fills rv from the reply XML and applies server-sent settings to gm, AdManager, the
        /// free-coins rewards and UserActions as each element is found. A missing element leaves
        /// its setting as it was. Empty input yields error -1 and nothing else.
        /// </summary>
        void ParseXML(string xtxt, out RetValues rv)
        {
            rv = new RetValues();
            if (string.IsNullOrEmpty(xtxt))
            {
                rv.error = -1;
                return;
            }

            // Any exception is swallowed. Fields and settings applied before the throw stay in
            // place, so a reply that fails to parse keeps error -1 and is ignored by GetHitResult.
            try
            {
                // Defaults: a reply without an error element counts as failed (-1), and one
                // without a position keeps the last known position.
                rv.currPos = gm.onlineInfo.LastLeaguePosition;
                rv.error = -1;
                rv.online = -1;
                rv.leagueLevel = "bronze";

                var doc = XDocument.Parse(xtxt);
                var root = doc.Root;
                var docElement = root.Element("ver");

                if (docElement != null)
                {
                    rv.version = docElement.IntValue(0);
                }

                docElement = root.Element("error");
                if (docElement != null)
                {
                    rv.error = docElement.IntValue(0);
                }

                docElement = root.Element("pos");
                if (docElement != null)
                {
                    rv.currPos = docElement.IntValue(0);
                }

                docElement = root.Element("sid");
                if (docElement != null)
                {
                    gm.onlineInfo.SID = docElement.StringValue(string.Empty);
                }

                // A position inside league is read after the top-level pos, so it wins when both
                // are present.
                var resultElement = root.Element("league");
                if (resultElement != null)
                {
                    var leaguePositionElement = resultElement.Element("pos");
                    if (leaguePositionElement != null)
                    {
                        rv.currPos = leaguePositionElement.IntValue(0);
                        leaguePositionElement = null;
                    }

                    var leagueLevelElement = resultElement.Element("level");
                    rv.leagueLevel = leagueLevelElement.StringValue("bronze");
                    leagueLevelElement = null;
                    resultElement = null;
                }


                // The cheater flag is cleared on every parsed reply and set again only while the
                // server keeps sending messageType "cheater".
                gm.onlineInfo.SetCheater(false);
                var messageType = root.Element("messageType");
                if (messageType != null)
                {
                    var messageTypeVal = messageType.Value;
                    if (messageTypeVal == "cheater")
                    {
                        gm.onlineInfo.SetCheater(true);
                    }
                }

                var onlineElement = root.Element("online");
                if (onlineElement != null)
                {
                    rv.online = onlineElement.IntValue(0);
                }

                var timeStampElement = root.Element("timestamp");
                if (timeStampElement != null)
                {
                    // A value below zero, including the -1 default, falls back to local time; a
                    // missing element leaves serverTime unchanged.
                    var val = timeStampElement.DoubleValue(-1);
                    GameManagerStatics.serverTime = val < 0 ? DateTime.Now : Utils.TimeStampToDateTime(val);
                }

                var macAppVerElement = root.Element("wAppVer");
                if (macAppVerElement != null)
                {
                    gm.wantedVersion = macAppVerElement.StringValue(null);
                }
                
                var ads = root.Element("adsBetween");
                if (ads != null)
                {
                    AdManager.Instance.MinimalSecondsBetweenAds = ads.FloatValue(180);
                    // Debug mode overrides the server value with 20 seconds.
                    if (ConfigDebug.Instance.debugMode)
                    {
                        AdManager.Instance.MinimalSecondsBetweenAds = 20;
                    }
                    ads = null;
                }

                var adU = root.Element("adsUnity");
                if (adU != null)
                {
                    AdManager.Instance.UnityAdsN = adU.IntValue(4);
                    adU = null;
                }

                var videoRewardElement = root.Element("vReward");
                if (videoRewardElement != null)
                {
                    gm.freeCoins.RewardVideoDefault = videoRewardElement.IntValue(100);
                    videoRewardElement = null;
                }

                var videoSecondsElement = root.Element("vSecs");
                if (videoSecondsElement != null)
                {
                    gm.freeCoins.RewardVideoSeconds = videoSecondsElement.IntValue(180);
                    videoSecondsElement = null;
                }

                var adML = root.Element("adLevel");
                if (adML != null)
                {
                    AdManager.Instance.AdsMinimalLevel = adML.IntValue(8);
                    adML = null;
                }

                var sAN = root.Element("startAppN");
                if (sAN != null)
                {
                    AdManager.Instance.StartAppN = sAN.IntValue(1);
                    sAN = null;
                }

                var adBML = root.Element("adsBannerMinimalLevel");
                if (adBML != null)
                {
                    AdManager.Instance.AdsBannerMinimalLevel = adBML.IntValue(2);
                    adBML = null;
                }

                var adsB = root.Element("adsBannerOn");
                if (adsB != null)
                {
                    AdManager.Instance.AdsBannerOn = adsB.IntValue(1) == 1;
                    adsB = null;
                }

                var crossPromoN = root.Element("crossSellPromoN");
                if (crossPromoN != null)
                {
                    AdManager.Instance.CrossSellPromoN = crossPromoN.IntValue(13);
                    crossPromoN = null;
                }

                // Logging is switched only by a value of 1, and 0 leaves it unchanged. When both
                // flags are 1 the off flag wins, because it is read second.
                var loggingOnElement = root.Element("auTurnOn");
                if (loggingOnElement != null)
                {
                    var onVal = loggingOnElement.IntValue(0) == 1;
                    if (onVal)
                    {
                        UserActions.Instance.LoggingActive = true;
                    }
                    loggingOnElement = null;
                }

                var loggingOffElement = root.Element("auTurnOff");
                if (loggingOffElement != null)
                {
                    var offVal = loggingOffElement.IntValue(0) == 1;
                    if (offVal)
                    {
                        UserActions.Instance.LoggingActive = false;
                    }
                    loggingOffElement = null;
                }

                root = null;
                doc = null;
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Clears the pending callback and the in-flight flag along with the base cleanup.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            onHitDone = null;
            hitting = false;
        }
    }
}
