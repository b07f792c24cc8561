/*
 * Drives a two-page player profile window: one page shows the player's name, level, league rank
 * with a trend arrow, league-point progress and a column of stat rows, and the other a scrollable
 * list of nearby league players fetched from a server. A swipe or an arrow button slides the
 * hidden page in while the visible one slides out. OnEnable hooks the click handlers and builds
 * the stat rows, and OnDisable destroys the cloned rows and unhooks the handlers. OnShowWindowEnd
 * starts the server request, whose encrypted reply is decrypted, parsed as XML and laid out as
 * rows around the player's own row.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using BestHTTP;
using SolvoTix;

namespace RenteNix
{
public class ProfileWindow: Window
{
	/// <summary>
	/// Stored as a date-time preference; OnEnable stamps it with the current time and
	/// WannaShowProfile measures the time since it.
	/// </summary>
	static public DateTime ProfileWindowLastSeeen
	{
		get{ return Utils.GetDateTimePref("profileWindowLastSeeen"); }
		set{ Utils.SetDateTimePref("profileWindowLastSeeen", value); }
	}

	[Space(10)]
	public tk2dUIItem changeNameButton;
	public GameObject playerNameGroup;
	
	[Space(10)]
	public GameObject CFX_EffectPrefab;

	[Space(10)]
	public GameObject page1;
	public GameObject page2;
	public tk2dUIItem arrowLeft;
	public tk2dUIItem arrowRight;

	[Header("Player Info")]
	public tk2dTextMesh playerNameShadow;
	public tk2dTextMesh playerLevel;
	public tk2dTextMesh playerPosition;
	public tk2dSprite playerPositionTrend;
	public tk2dTextMesh playerLeague;
	public tk2dUIItem onlineProfile;
	[Space(10)]
	public tk2dSprite playerFoto;
	public tk2dSprite playerLeagueIcon;
	public tk2dTextMesh playerLeaguePoints;


	[Header("My Stats")]
	public GameObject statsGroup;
	public ProfileStatItem statItem;
	
	[Header("League Position")]
	public DragObject leaguePositionItems;
	public ProfileLeaguePositionItem leaguePosItem;
	public tk2dTextMesh leaguePostionInfoText;
	public GameObject leaguPosFocus;

	[Header("League")]
	public tk2dTextMesh leaguePoints;
	public tk2dTextMesh leagueProgressPoints;
	[Space(10)]
	public tk2dSprite leagueProgressStart;
	public tk2dSprite leagueProgressEnd;
	public tk2dClippedSprite leagueProgressProgress;

	[Space(10)]
	public GameObject leagueFocus;

	[Space(10)]
	public List<ProfileLeagueItem> leagueItems = new List<ProfileLeagueItem>();
	public List<string> leagueSprites = new List<string>();

	/// <summary>
	/// Every row in the league list, including the template leaguePosItem itself, which is reused
	/// as the player's own row; OnDisable destroys everything here except that template.
	/// </summary>
	private List<ProfileLeaguePositionItem> addedItems = new List<ProfileLeaguePositionItem>(128);
	/// <summary>
	/// Index 0 is always the template statItem and later entries are its clones, which is why
	/// OnDisable starts destroying at index 1.
	/// </summary>
	private List<ProfileStatItem> statItems = new List<ProfileStatItem>();

	/// <summary>
	/// Rows created since the last OnDisable; while it is 0, the next CreateStatItem reuses the
	/// template instead of cloning.
	/// </summary>
	private int statsCreated = 0;
	/// <summary>
	/// Local Y of the first stat row; each further row sits 30 units lower, so the third row (index
	/// 2) lands at 190 - 60 = 130.
	/// </summary>
	private float statStartY = 190f;

	/// <summary>
	/// The page currently on screen; wantedPage is set only while a slide is running and is null
	/// otherwise.
	/// </summary>
	private GameObject actualPage;
	private GameObject wantedPage;
	private float swipeMinDist = 50f;
	private Vector2 swipeStartPos;

	/// <summary>
	/// Set for the whole 0.6 s slide so that a second swipe or click cannot start an overlapping
	/// transition.
	/// </summary>
	private bool pageMoving = false;

	public override void Awake()
	{
		base.Awake();

		Libs.Assert.IsAssigned( changeNameButton);
		Libs.Assert.IsAssigned( playerNameGroup);
		Libs.Assert.IsAssigned( CFX_EffectPrefab);
		Libs.Assert.IsAssigned( page1);
		Libs.Assert.IsAssigned( page2);
		Libs.Assert.IsAssigned( arrowLeft);
		Libs.Assert.IsAssigned( arrowRight);

		Libs.Assert.IsAssigned( playerNameShadow);
		Libs.Assert.IsAssigned( playerLevel);
		Libs.Assert.IsAssigned( playerPosition);
		Libs.Assert.IsAssigned( playerPositionTrend);
		Libs.Assert.IsAssigned( playerLeague);
		Libs.Assert.IsAssigned( onlineProfile);
		Libs.Assert.IsAssigned( playerFoto);
		Libs.Assert.IsAssigned( playerLeagueIcon);
		Libs.Assert.IsAssigned( playerLeaguePoints);


		Libs.Assert.IsAssigned( leagueFocus);

		Libs.Assert.IsAssigned( statsGroup);
		Libs.Assert.IsAssigned( statItem);


		Libs.Assert.IsAssigned( leaguePositionItems);
		Libs.Assert.IsAssigned( leaguePosItem);
		Libs.Assert.IsAssigned( leaguePostionInfoText);
		Libs.Assert.IsAssigned( leaguPosFocus);


		Libs.Assert.IsAssigned( leaguePoints);
		Libs.Assert.IsAssigned( leagueProgressPoints);
		Libs.Assert.IsAssigned( leagueProgressStart);
		Libs.Assert.IsAssigned( leagueProgressEnd);
		Libs.Assert.IsAssigned( leagueProgressProgress);
	}

	// Use this for initialization
	void Start()
	{
		// The online profile button is shown only when the player has a non-empty SID, since
		// GoToOnlineProfile builds its link from it.
		onlineProfile.gameObject.SetActive(!string.IsNullOrEmpty(gm.onlineInfo.SID));
		// page2 starts parked one page width (1268) to the left, the same offset ShowAnotherPage
		// uses for the incoming page.
		page2.SetLocalPositionX(-1268);
		actualPage = page1;
	}

	public override void Update()
	{
		base.Update();
		// Only the first touch is tracked: Began records the start point and Ended compares the
		// end point against it.
		if (Input.touchCount > 0)
		{
			UnityEngine.Touch touch = Input.touches[0];

			switch(touch.phase)
			{
			case UnityEngine.TouchPhase.Began:
			{
				swipeStartPos = touch.position;
				break;
			}
			case UnityEngine.TouchPhase.Ended:
			{
				float dx = touch.position.x - swipeStartPos.x;
				float dy = touch.position.y - swipeStartPos.y;
				// A swipe must be mostly horizontal and longer than swipeMinDist; for example dx
				// 80, dy 20 brings the page in from the left, while dx 40 is ignored. A rightward
				// finger move (dx > 0) means fromLeft.
				if (Mathf.Abs(dx) > Mathf.Abs(dy) && Mathf.Abs(dx) > swipeMinDist)
				{
					ShowAnotherPage(dx > 0);
				}
				break;
			}
			default: break;
			}
		}
	}

	/// <summary>
	/// Always swaps between page1 and page2. The arrows are disabled until ShowAnotherPageEnded
	/// re-enables them.
	/// </summary>
	private void ShowAnotherPage(bool fromLeft)
	{
		if (pageMoving) { return; }
		pageMoving = true;

		arrowLeft.enabled = false;
		arrowRight.enabled = false;

		wantedPage = (actualPage == page2) ? page1 : page2;

		// With fromLeft the incoming page starts at -1268 and the outgoing page leaves to +1268;
		// otherwise the signs flip.
		float posX = fromLeft ? -1268 : 1268;
		wantedPage.SetLocalPositionX(posX);
		wantedPage.Activate();
		LeanTween.moveLocalX(wantedPage, 0, 0.6f).setEase(LeanTweenType.easeInOutQuad);
		// Only this tween gets the completion callback; both use the same duration and easing, so
		// they finish together.
		LeanTween.moveLocalX(actualPage, -posX, 0.6f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(ShowAnotherPageEnded);
	}

	/// <summary>
	/// Runs once the slide completes: hides the page that left, makes the incoming page current and
	/// reopens the guard and arrows.
	/// </summary>
	private void ShowAnotherPageEnded()
	{
		this.pageMoving = false;
		actualPage.Deactivate();
		actualPage = wantedPage;
		wantedPage = null;

		arrowLeft.enabled = true;
		arrowRight.enabled = true;
	}

	private void ShowPageFromLeft()
	{
		this.ShowAnotherPage(true);
	}

	private void ShowPageFromRight()
	{
		this.ShowAnotherPage(false);
	}

	/// <summary>
	/// Subscriptions added here are removed in OnDisable, so each enable adds exactly one handler
	/// per button. Guests see the change-name button, and the name group is moved to make room for
	/// it.
	/// </summary>
	public override void OnEnable()
	{
		base.OnEnable();

		gm.FontObserver.RegisterText(this.leaguePostionInfoText);
		// This is the timestamp that WannaShowProfile compares against.
		ProfileWindowLastSeeen = System.DateTime.Now;

		fcbPlayerName.text = gm.DisplayPlayerName;
		playerNameShadow.text = gm.DisplayPlayerName;

		bool isGuest = gm.PlayerIsGuest;
		changeNameButton.gameObject.SetActive(isGuest);
		if (isGuest)
		{
			playerNameGroup.transform.localPosition = new Vector3(-35, 20, -0.6f);
		}

		arrowLeft.OnClick += this.ShowPageFromLeft;
		arrowRight.OnClick += this.ShowPageFromRight;

		onlineProfile.OnClick += GoToOnlineProfile;
		changeNameButton.OnClick += ChangeNameClick;

		// Rebuilds the stat rows, which OnDisable destroyed, along with the rank and league
		// widgets.
		Refresh();
	}

	public override void OnDisable()
	{
		// The font observer is reached through the game manager, so unregistering is skipped when
		// no game manager exists.
		if (!GameManager.IsNull)
		{
			gm.FontObserver.UnregisterText(this.leaguePostionInfoText);
		}

		base.OnDisable();
		// Clones are destroyed, but the template at index 0 must survive because CreateStatItem
		// reuses it on the next enable.
		for (int statInd = 1; statInd < statItems.Count; statInd++)
		{
			UnityEngine.Object.Destroy(statItems[statInd].gameObject);
		}
		statItems.Clear();
		// The league rows are cleared the same way, all but the template leaguePosItem.
		foreach (ProfileLeaguePositionItem item in addedItems)
		{
			if (item != leaguePosItem)
				UnityEngine.Object.Destroy(item.gameObject);
		}
		addedItems.Clear();

		arrowLeft.OnClick -= this.ShowPageFromLeft;
		arrowRight.OnClick -= this.ShowPageFromRight;

		onlineProfile.OnClick -= GoToOnlineProfile;
		changeNameButton.OnClick -= ChangeNameClick;
		// Resetting the counter makes the next RefreshStats start again from the template row.
		statsCreated = 0;


	}

	public override void OnBecameVisible()
	{
		
	}

	/// <summary>
	/// The league list is fetched only after the show animation ends; the player's picture is
	/// requested only for non-guests and arrives through SetPlayerPicture.
	/// </summary>
	public override void OnShowWindowEnd()
	{
		base.OnShowWindowEnd();

		StartCoroutine(HitForLeagueInfo());
		Init();

		playerNameShadow.text = gm.DisplayPlayerName;

		if (!gm.PlayerIsGuest)
		{
			PlayerImages.Instance.GetTexture(gm.FcbId, SetPlayerPicture);
		}
	}

	void SetPlayerPicture(Texture2D texture)
	{
		// Unity's bool conversion rejects both null and destroyed textures, leaving the current
		// picture as it is.
		if (!texture) { return; }
		
		fcbPicture.texture = texture;
		if (fcbGuestPicture)
		{
			fcbGuestPicture.Deactivate();
		}

		fcbPicture.gameObject.SetActive(true);
	}

	/// <summary>
	/// Spawns the prefab under this window at a world position, turned 180 degrees about Y. OnEnd
	/// runs after the particle system's startLifetime in seconds, not when the effect object goes
	/// away.
	/// </summary>
	public void ShowWinEffect(Vector3 pos, System.Action OnEnd)
	{
		GameObject newEffect = Instantiate(CFX_EffectPrefab);
		newEffect.transform.parent = this.gameObject.transform;
		newEffect.transform.position = pos;
		newEffect.transform.rotation = Quaternion.identity;
		newEffect.transform.Rotate(0, 180, 0);

		if (OnEnd != null)
		{
			LeanTween.delayedCall( newEffect.GetComponent<ParticleSystem>().startLifetime, OnEnd);
		}
		
	}

	/// <summary>
	/// The first call fills the template and later calls clone it; each row is parented to
	/// statsGroup and placed 30 units below the previous, so the sixth row (statsCreated 5) sits at
	/// 190 - 150 = 40.
	/// </summary>
	private void CreateStatItem(string title, string value)
	{
		ProfileStatItem item = null;
		if (statsCreated == 0)
		{
			item = statItem;
		}
		else 
		{
			item = Instantiate(statItem);
		}

		item.Set(statsCreated, title, value);
		item.transform.parent = statsGroup.transform;
		item.transform.localPosition = new Vector3(0, statStartY - statsCreated * 30, 0);
		statItems.Add(item);

		statsCreated++;
		item = null;
	}

	/// <summary>
	/// Creates fourteen rows in a fixed order, with labels from translation keys; the two credit
	/// rows use the signed number format. With 14 rows the last lands at 190 - 13 × 30 = -200.
	/// </summary>
	private void RefreshStats()
	{
		// My Stats
		CreateStatItem(SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("Profile.CreditsEarned"), Utils.GetNumberWithSign(gm.globalStats.GetStat(GlobalStatsLongReloadConstants.CREDITS_ALL_TIME)));
		CreateStatItem(SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("Profile.ActualCredits"), Utils.GetNumberWithSign(gm.ActualCredits));
		CreateStatItem(SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("Profile.Experience"), Utils.GetNumber(gm.globalStats.GetStat(GlobalStatsLongReloadConstants.EXPERIENCE_ALL_TIME), 9));
		CreateStatItem(SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("Profile.NumberOfSpins"), Utils.GetNumber(gm.globalStats.GetStat(GlobalStatsConstants.SPINS), 9));
		CreateStatItem(SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("Profile.BiggestWin"), Utils.GetNumber(gm.globalStats.GetStat(GlobalStatsLongReloadConstants.CREDITS_MAX_WIN), 9));
		CreateStatItem(SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("Profile.BonusGames"), Utils.GetNumber(gm.globalStats.GetStat(GlobalStatsConstants.BONUS_GAME_SHOWN), 9));
		CreateStatItem(SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("Profile.MegaWinGames"), Utils.GetNumber(gm.globalStats.GetStat(GlobalStatsConstants.SPECIAL_GAME_MEGAWIN), 9));
		CreateStatItem(SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("Profile.BigWins"), Utils.GetNumber(gm.globalStats.GetStat(GlobalStatsConstants.BIG_WIN), 9));
		CreateStatItem(SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("Profile.RiskGameGoodTips"), Utils.GetNumber(gm.globalStats.GetStat(GlobalStatsConstants.RISK_GAME_WINS), 9));
		CreateStatItem(SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("Profile.MysteryWins"), Utils.GetNumber(gm.globalStats.GetStat(GlobalStatsConstants.MYSTERY_WIN), 9));
		CreateStatItem(SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("Profile.SuperWilds"), Utils.GetNumber(gm.globalStats.GetStat(GlobalStatsConstants.SUPER_WILD), 9));
		CreateStatItem(SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("Profile.QuestsDone"), Utils.GetNumber(gm.quests.GetNumDoneQuests(), 9));
		CreateStatItem(SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("Profile.TournamentWinPositions"), Utils.GetNumber(gm.globalStats.GetStat(GlobalStatsConstants.TOURNAMENT_WINS), 9));
		MachineInfo fav = gm.GetFavoriteMachine();
		// With no favorite machine, the row shows "???" instead of a name.
		CreateStatItem(SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("Profile.FavoriteMachine"), fav == null ? "???":fav.name);
		fav = null;
	}

	private void Refresh()
	{
		// My Stats
		RefreshStats();

		playerLevel.text = Utils.GetNumber(gm.ActualLevel, 9);

		// The trend arrow is shown only when a previous league position is known (non-zero) and
		// the rank actually changed.
		bool showDiff = (gm.onlineInfo.LastLeaguePosition != 0);
		int posDiff = Mathf.Abs(gm.onlineInfo.LastLeaguePositionDiff);
		bool visibleTrend = posDiff == 0 ? false : showDiff;
		playerPosition.text = gm.onlineInfo.LeaguePositionString;
		playerPosition.Commit();

		float maxTextWidth = 106;

		// Text wider than 106 is shrunk in steps of 0.1, down to a floor of 0.5, until it fits. A
		// width of 130 gives 117 at 0.9 (too wide) and 104 at 0.8, so 0.8 is used. If even 0.5
		// does not fit, 0.5 stays.
		if (playerPosition.GetEstimatedMeshBoundsForString(playerPosition.text).size.x > maxTextWidth)
		{
			float scale = 1.0f;			
			for (int i = 1; i <= 5; i++)
			{
				scale = 1.0f - i*0.1f;
				if (playerPosition.GetEstimatedMeshBoundsForString(playerPosition.text).size.x * scale <= maxTextWidth)
				{
					break;
				}
			}
			playerPosition.transform.localScale = new Vector3(scale, scale, 1.0f);
		}else{
			playerPosition.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}

		playerPositionTrend.SetActive(visibleTrend);
		if (visibleTrend)
		{
			// The sign of the position difference picks which of the two arrow sprites is shown.
			if (gm.onlineInfo.LastLeaguePositionDiff > 0)
			{
				playerPositionTrend.SetSprite("SipkaCervena");
			}
			else
			{
				playerPositionTrend.SetSprite("SipkaZelena");
			}
		}

		Vector3 pos = playerPosition.transform.position;

		// Uses the renderer bounds after scaling, so the arrow sits 12 units right of the text's
		// actual right edge while keeping the text's Y and Z.
		var bounds = playerPosition.GetComponent<Renderer>().bounds;
		pos.x = bounds.max.x + 12;
		playerPositionTrend.transform.position = pos;



		long leaguePoints = gm.league.LeaguePoints;
		this.leaguePoints.text = Utils.GetNumber(leaguePoints, 9);
		int leagueLvl = 0;
		var leagueInfo = gm.league.GetActualLeague(out leagueLvl);

		// The highlight moves 40 units per league level; level 2 puts it at -60 + 80 = 20.
		leagueFocus.SetLocalPositionY(-60 + leagueLvl * 40);

		playerLeague.text = leagueInfo.Value.name.ToLower();
		// leagueSprites is indexed by league level and needs one entry per level.
		playerLeagueIcon.SetSprite(leagueSprites[leagueLvl]);

		playerLeaguePoints.text = Utils.GetNumber( gm.league.LeaguePoints, 9);

		int nextLevel = gm.league.GetLeagueLevel(leagueLvl + 1);

		leagueProgressPoints.text = Utils.GetNumber(leaguePoints, 9) + "/" + Utils.GetNumber(nextLevel, 9);
		// The fraction of the next league's threshold reached so far sets the clip width; 1500
		// points against 3000 gives 0.5.
		float percentageProgress = (float)leaguePoints / nextLevel;

		leagueProgressProgress.ClipRect = new Rect(0.0f, 0.0f, percentageProgress, 1.0f);
		leagueProgressStart.SetSprite(leagueSprites[leagueLvl]);


		// When the current level is the last sprite index, there is no next league, so the end
		// icon and progress bar are hidden.
		if (leagueLvl+1 > leagueSprites.Count-1)
		{
			leagueProgressEnd.Deactivate();
			leagueProgressProgress.gameObject.Deactivate();
		}else{
			leagueProgressEnd.SetSprite(leagueSprites[leagueLvl+1]);
			leagueProgressEnd.Activate();
		}

		// Leagues are listed in reverse: leagueItems[0] shows league 3 and leagueItems[3] shows
		// league 0. Each row shows the threshold points (Key) and the diamond bonus, and the
		// current level is marked. At least four leagues and four items are required.
		for (int i = 3; i >= 0; i--)
		{
			var league = this.gm.league.leagues[i];
			leagueItems[3-i].Set(league.Value.name + " League", Utils.GetNumber(league.Key, 9), string.Format("+{0}%", league.Value.diamondPercents), i == leagueLvl);
		}
	}

	public override void OnHideWindowEnd()
	{
		base.OnHideWindowEnd();
		// Deactivating the window's own GameObject triggers OnDisable, which tears down the rows
		// and handlers.
		this.gameObject.Deactivate();
	}

	/// <summary>
	/// Unlike ShowLeagueError, this only sets the text and leaves the object's active state as it
	/// is.
	/// </summary>
	private void CallErrorCallback()
	{
		leaguePostionInfoText.text = SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("Profile.Error");
	}

	/// <summary>
	/// Sends the version and the escaped user id, encrypted, as the "data" POST field. Being
	/// offline or getting no response shows the error text; a 200 hides the info text and parses
	/// the body; any other status is only logged.
	/// </summary>
	private IEnumerator HitForLeagueInfo()
	{
		if (Utils.IsOffline())
		{
			CallErrorCallback();
			yield break;
		}

		string serverURL		= gm.urls.Get("serverProfile");

		string uid				= gm.onlineInfo.UserId;
		string dataString = "ver=" + GameManagerStatics.hitVersion + "&uid=" + WWW.EscapeURL(uid);

		Crypt cr = new Crypt();
		string crData = cr.GetCrypted(dataString);
		cr = null;

		HTTPRequest request = new HTTPRequest(new System.Uri(serverURL), HTTPMethods.Post);
		request.AddField("data", crData);
		request.Send();

		// The coroutine waits here until the HTTP request finishes before the response is read.
		yield return StartCoroutine(request);

		HTTPResponse response = request.Response;

		if (response == null)
		{
			DebugUtils.Log("## HIT league Request Failed! No internet connection!");
			CallErrorCallback();

			yield break;
		}

		if (response.StatusCode == 200)
		{
			leaguePostionInfoText.gameObject.Deactivate();
			yield return StartCoroutine(ParseLeague(response.DataAsText));
		}else{
			DebugUtils.Log("## HIT league Request Finished! status: " + response.StatusCode);
		}
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// An empty body, a failed decryption, unparsable XML or a non-zero &lt;error&gt; value each
	/// shows the error and stops. Otherwise rows go 50 units apart from Y 190: usersUp first, then
	/// the player's own row, then usersDown.
	/// </summary>
	private IEnumerator ParseLeague(string xtxt)
	{
		if (string.IsNullOrEmpty(xtxt))
		{ 
			ShowLeagueError(); 
			yield break; 
		}

		Crypt cr = new Crypt();
		string dec = cr.GetDecrypted(xtxt);
		cr = null;
		if (string.IsNullOrEmpty(dec))
		{ 
			ShowLeagueError(); 
			yield break; 
		}

		XDocument doc = null;
		try
		{
			// NUL characters are stripped before parsing, since XDocument.Parse rejects them.
			dec = dec.Replace("\0", string.Empty);
			doc = XDocument.Parse(dec);
		}
		catch (System.Exception ex){ Debug.LogError("ERROR ParseLeague:\n\n"+ex.StackTrace+"\n\n\n"+ex.Message); }
		if (doc == null)
		{
			ShowLeagueError();
			yield break; 
		}

		XElement root = doc.Root;
		XElement verr = root.Element("error");
		if (verr != null)
		{
			int err = verr.IntValue(0);
			if (err != 0)
			{ 
				ShowLeagueError(); 
				yield break; 
			}
			else
			{ 
				verr = null; 
			}
		}

		float yDf = 50f;
		int ccnt = 0;

		int numUp = 0;
		int numDown = 0;

		float start = 190;

		int userPos = gm.onlineInfo.LastLeaguePosition;
		long userPoints = gm.league.LeaguePoints;

		// The focus marker leaves the player's row before rows are copied from it, so no copy
		// carries one; it goes back to that row below.
		leaguPosFocus.transform.parent = leaguePosItem.transform.parent;

		XElement xUsersUp = root.Element("usersUp");
		if (xUsersUp != null)
		{
			var users = xUsersUp.Elements("user");
			numUp = 0;
			// The elements are counted first because each upper row's rank is computed from the
			// total.
			int numUsersUp = 0; foreach(var user in users) { numUsersUp++; }
			foreach(var x in users)
			{
				string playerName = x.ChildStringValue("name");
				int points = x.ChildIntValue("points");

				int level = x.ChildIntValue("level", 1);
				bool online = x.ChildIntValue("online", 0) == 1;

				ProfileLeaguePositionItem newitem = GameObject.Instantiate(leaguePosItem);
				newitem.transform.parent = leaguePosItem.transform.parent;
				newitem.transform.position = leaguePosItem.transform.position;
				// Upper rows count up to just above the player: with userPos 10 and three users
				// they get ranks 7, 8 and 9, so usersUp is read as best-ranked first.
				int lp = userPos + numUp - numUsersUp;
				newitem.Set(ccnt, online, lp, playerName, level, points, false);
				newitem.gameObject.SetLocalPositionY(start - ccnt * yDf);
				addedItems.Add(newitem);
				numUp++;
				ccnt++;
			}
		}

		// The template becomes the player's own row, so its index ourInd equals the number of
		// upper rows.
		leaguePosItem.Set(ccnt, true, userPos, gm.DisplayPlayerName, gm.ActualLevel, userPoints, true);

		float ourPos = start - ccnt * yDf;
		int ourInd = ccnt;
		leaguePosItem.gameObject.SetLocalPositionY(ourPos);
		addedItems.Add(leaguePosItem);
		ccnt++;

		XElement xUsersDown = root.Element("usersDown");
		if (xUsersDown != null)
		{
			var users = xUsersDown.Elements("user");
			numDown = 0;
			foreach(var x in users)
			{
				string playerName = x.ChildStringValue("name");
				int points = x.ChildIntValue("points");
				int level = x.ChildIntValue("level", 1);

				// Lower entries with no name or zero points are skipped and use no rank; usersUp
				// has no such filter.
				if (string.IsNullOrEmpty(playerName)) { continue; }
				if (points == 0) { continue; }

				bool online = x.ChildIntValue("online", 0) == 1;
				
				ProfileLeaguePositionItem newitem = GameObject.Instantiate(leaguePosItem);
				newitem.transform.parent = leaguePosItem.transform.parent;
				newitem.transform.position = leaguePosItem.transform.position;
				// Lower rows get consecutive ranks after the player: userPos + 1, + 2 and so on,
				// counting only the entries kept.
				newitem.Set(ccnt, online, userPos + numDown + 1, playerName, level, points, false);
				newitem.gameObject.SetLocalPositionY(start - ccnt * yDf);
				addedItems.Add(newitem);
				numDown++;
				ccnt++;
			}
		}

		// Rows are activated one frame later; entries that Unity reports as destroyed are skipped.
		yield return new WaitForEndOfFrame();

		foreach (var item in addedItems)
		{
			if (item)
			{
				item.gameObject.Activate();
				item.loaded = true;
			}
		}

		leaguePositionItems.OnUpdatePosition = UpdateLeaguePositionItems;
		float itemSize = 8;
		// The size returned by InitDrag turns the pixel offset of the row two above the player
		// into a slider fraction; for example ourInd 5 and size 1000 give 150 / 1000 = 0.15.
		float size = leaguePositionItems.InitDrag(itemSize * yDf, -28);
		float pc = (ourInd - 2) * yDf / size;
		leaguePositionItems.SetSliderToPosition(pc);

		yield return new WaitForEndOfFrame();

		// Runs CheckActivation on every row once after the slider moves; the same method is the
		// drag callback, and its argument is not used.
		UpdateLeaguePositionItems( 0);

		// The focus marker returns to the player's row at its origin now that the cloning is done.
		leaguPosFocus.transform.parent = leaguePosItem.transform;
		leaguPosFocus.transform.localPosition = Vector3.zero;
		leaguPosFocus.Activate();

		XElement xCountries = root.Element("countries");
		if (xCountries != null)
		{
			xCountries = null;
		}
		
		root = null;
		doc = null;
		dec = null;
		
	}

	private void UpdateLeaguePositionItems (float pc)
	{
		foreach (var item in addedItems)
		{
			item.CheckActivation ();
		}
	}

	private void ShowLeagueError()
	{
		leaguePostionInfoText.text = SolvoTix.CSingleton<SolvoTix.CTranslation>.Instance.GetText("Profile.Error");
		leaguePostionInfoText.gameObject.Activate();
	}

	/// <summary>
	/// Opens the league web page in the system browser, with the player's SID as a query parameter.
	/// </summary>
	private void GoToOnlineProfile()
	{
		string url = "http://league.example/online-league/?rs_id=" + gm.onlineInfo.SID;

		Application.OpenURL(url);
	}

	/// <summary>
	/// True once at least 120 minutes have passed since OnEnable last stamped the time; a visit 90
	/// minutes ago gives false.
	/// </summary>
	static public bool WannaShowProfile()
	{
		var lastSeen = ProfileWindowLastSeeen;
		var diff = System.DateTime.Now.Subtract(lastSeen);
		double needMinDiff = 120;
		return diff.TotalMinutes >= needMinDiff;
	}

	/// <summary>
	/// Opens the name entry window first, then hides this one.
	/// </summary>
	private void ChangeNameClick()
	{
		this.windows.ShowWindow(WindowType.enterName);
		this.HideWindow();
	}

	/// <summary>
	/// Drops the row list and page references when the window is destroyed.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();
		addedItems.ClearItems();
		addedItems = null;

		actualPage = null;
		wantedPage = null;
	}
}
}
