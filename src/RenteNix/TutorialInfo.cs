/*
 * Holds the tutorial step definitions read from XML and decides which step is eligible.
 * TutorialInfo.Load reads the "tut" elements under tutorial/home and tutorial/game into two lists
 * in document order. It builds a TutInfo from each element's attributes and drops those whose jb
 * value does not match the device check. CheckShowTutorial returns the first step in list order
 * whose WannaShow passes, so XML order sets priority. A step counts as done past its level or spin
 * limit, or once Storage holds true under "tut_" plus its id, the key SetAllToDone also writes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

using Libs;
using SolvoTix;

namespace RenteNix
{
    public class TutInfo : ObjectGM, IXmlInfo
    {
        #region PROPS

        public string id{ get; private set;}

        public string text {get; private set; }

        public int minLevel {get; private set; }
        public int maxLevel {get; private set; }
        public int maxSpins {get; private set; }

        public int dir {get; private set; }

        public float xDiff {get; private set; }
        public float yDiff {get; private set; }
        public float qyDiff {get; private set; }

        public bool clickEnd { get; private set; }
        public bool wannaHighlight { get; private set; }

        public int group { get; private set; }
        public string window { get; private set; }
        public string clickObject { get; private set; }

        public int jb { get; private set; }
        public string firstPass { get; private set; }
        #endregion

        #region PUBLIC
        public TutInfo(XElement xel) {
            Load(xel);
        }

        /*
        * This method reads the information from the XML element and store it into the class properties.
        */
        public void Load(XElement xel) {
            // maxSpins, group and jb default to -1. xDiff, yDiff and qyDiff are read as integers
            // and stored as floats, and clickEnd and highlight are true only when the attribute
            // equals 1.
            id = xel.StringAttribute("id");
            text = xel.StringAttribute("text");
            minLevel = xel.IntAttribute("minLevel");
            maxLevel = xel.IntAttribute("maxLevel");
            maxSpins = xel.IntAttribute("maxSpins", -1);
            dir = xel.IntAttribute("dir");
            xDiff = xel.IntAttribute("xDiff");
            yDiff = xel.IntAttribute("yDiff");
            qyDiff = xel.IntAttribute("qyDiff");
            clickEnd = xel.IntAttribute("clickEnd") == 1;
            wannaHighlight= xel.IntAttribute("highlight") == 1;
            group = xel.IntAttribute("group", -1);
            window = xel.StringAttribute("window");
            clickObject = xel.StringAttribute("clickObject");
            jb = xel.IntAttribute("jb", -1);
            firstPass = xel.StringAttribute("firstPass");
        }

        /// <summary>
        /// A jb of -1 accepts any caller value; otherwise the values must match exactly, so an
        /// entry with jb 1 is kept only when the caller passes 1.
        /// </summary>
        public bool ValidToShow(int jb){
            if(this.jb == -1){
                return true;
            }
            return this.jb == jb;
        }

        /// <summary>
        /// A done step never shows. minLevel 0 or less means no lower bound; for example, minLevel
        /// 3 at level 2 is refused. A step tied to a window needs that window open, named the same,
        /// and active.
        /// </summary>
        public bool WannaShow(Windows windows){
            if(IsDone()) {
                return false;
            }
            
            if(minLevel > 0) {
                if((int)gm.ActualLevel < minLevel) {
                    return false;
                }
            }

            if(!string.IsNullOrEmpty(window)) {
                if(!windows.WindowOpened()) {
                    return false;
                }
              
                if(windows.OpenedWindowName() != window) {
                    return false;
                }

                if(!windows.WindowOpenedAndActive()) {
                    return false;
                }
            }

            return true;
        }

        public bool IsDone(){
            // The level cap applies only when both the current level and maxLevel are positive;
            // maxLevel 5 at level 6 is done.
            if((int)gm.ActualLevel > 0 && maxLevel > 0) {
                if((int)gm.ActualLevel > maxLevel) {
                    return true;
                }
            }
                
            // A maxSpins of -1 disables the spin cap. With maxSpins 10, 10 spins is not done but
            // 11 is.
            if(maxSpins > -1) {
                int spins = (int)gm.globalStats.GetStat(GlobalStatsConstants.SPINS);
                if(spins > maxSpins) {
                    return true;
                }
            }

            return Storage.GetBool("tut_" + id, false);
        }
        #endregion
    }

    public class TutorialInfo : IXmlInfo
    {
        #region VARIABLES
        /// <summary>
        /// Kept in XML order, which is the priority order CheckShowTutorial and TutorialNeeded
        /// walk.
        /// </summary>
        private List<TutInfo> homeTutorials = new List<TutInfo>();
        private List<TutInfo> gameTutorials = new List<TutInfo>();

        #endregion

        #region GET & SET
        bool TutorialDone {
            get { return Utils.GetBoolPref("tutorialDone"); }
            set { Utils.SetBoolPref("tutorialDone", value); }
        }
        #endregion

        #region PUBLIC
        /*
         * This method reads the information from the XML element
         * and store it into the class properties.
         */
        public void Load(XElement xel) {
            // A null element leaves both lists as they are; each call appends to them.
            if(xel == null) {
                return;
            }

            // The device check becomes 1 or 0 for ValidToShow.
            bool jb = CHacker.IsDeviceHacked();

            XElement tutSect = xel.Element("tutorial");
            if(tutSect != null) {
                IEnumerable<XElement> tutElem;

                XElement homeElem = tutSect.Element("home");
                if(homeElem != null) {
                    tutElem = homeElem.Elements("tut");
                    foreach(XElement el in tutElem) {
                        TutInfo ti = new TutInfo(el);
                        if(ti.ValidToShow(jb ? 1 : 0)) {
                            homeTutorials.Add(ti);
                        }
                        ti = null;
                    }
                    tutElem = null;
                    homeElem = null;
                }

                XElement gameElem = tutSect.Element("game");
                if(gameElem != null) {
                    tutElem = gameElem.Elements("tut");
                    foreach(XElement el in tutElem) {
                        TutInfo ti = new TutInfo(el);
                        if(ti.ValidToShow(jb ? 1 : 0)) {
                            gameTutorials.Add(ti);
                        }
                        ti = null;
                    }
                    tutElem = null;
                    gameElem = null;
                }
            }
        }

        /// <summary>
        /// True when at least one step of the mode is not done yet.
        /// </summary>
        public bool TutorialNeeded(TutorialMode mode){
            bool res = false;
            switch(mode) {
                case TutorialMode.home:
                    foreach(TutInfo ti in homeTutorials) {
                        if(!ti.IsDone()) {
                            res = true;
                            break;
                        }
                    }
               break;
               
               case TutorialMode.game:
                    foreach(TutInfo ti in gameTutorials) {
                        if(!ti.IsDone()) {
                            res = true;
                            break;
                        }
                    }
                break;
            }
            return res;
        }

        /// <summary>
        /// Returns the first step of the mode whose WannaShow passes, or null when none does.
        /// </summary>
        public TutInfo CheckShowTutorial(TutorialMode mode, Windows windows) {
            TutInfo res = null;
            switch(mode) {
                case TutorialMode.home:
                    foreach(TutInfo ti in homeTutorials) {
                        if(ti.WannaShow(windows)) {
                            res = ti;
                            break;
                        }
                    }
                break;
                
                case TutorialMode.game:
                    foreach(TutInfo ti in gameTutorials) {
                        if(ti.WannaShow(windows)) {
                            res = ti;
                            break;
                        }
                    }
                break;
            }
            return res;
        }

        /*
        * This method finds for all tutorial objects the GameObject.
        */
        public void FindGameObjects(TutorialMode mode, Action<GameObject> actionOnFind) {
            // Steps with no object carrying their id tag are skipped, so the callback gets only
            // the found objects.
            List<TutInfo> tutInfo = (mode == TutorialMode.home ? homeTutorials : gameTutorials);
            foreach(TutInfo ti in tutInfo) {
                GameObject go = GameObject.FindGameObjectWithTag(ti.id);
                if(go) {
                    actionOnFind.Invoke(go);
                    go = null;
                }
            }

            tutInfo = null;
        }

        public void SetAllToDone() {
            // Does nothing outside debug mode.
            if(!ConfigDebug.Instance.debugMode) {
                return;
            }

            foreach(TutInfo ti in homeTutorials) {
                Storage.SetBool("tut_" + ti.id, true);
            }

            foreach(TutInfo ti in gameTutorials) {
                Storage.SetBool("tut_" + ti.id, true);
            }
        }

        /// <summary>
        /// An id not in the list counts as done; with duplicate ids, the first entry decides.
        /// </summary>
        public bool IsDone(TutorialMode mode, string tutId) {
            bool res = true;
            List<TutInfo> tutInfo = (mode == TutorialMode.home ? homeTutorials : gameTutorials);
            foreach(TutInfo ti in tutInfo) {
                if(ti.id == tutId) {
                    res = ti.IsDone();
                    break;
                }
            }
            tutInfo = null;

            return res;
        }
        #endregion
    }
}
