/*
 * Ranking page for the current local game. It calls the LocalGameRank cloud function, then lists
 * the player's own row, a gap panel and the returned users with their scores. Replies are applied
 * on the main thread through MainActionQueue and discarded once the query id has changed.
 * StartGame plays a sound, records the game and switches to the game's scene.
 */
using UnityEngine;
using System.Collections.Generic;
using Quariro.Unity.UI;
using UnityEngine.UI;
using Parse;
using System.Collections;

using Quariro.Unity.Utils;
using Quariro.Unity;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.Item;
using Quariro.BambooBattle.UI.Item;
using System;
using Quariro.Unity.Audio;

namespace Quariro.BambooBattle.UI.LocalGame
{
public class LocalGameController : PageController {
	public delegate void OnStartGameHandle();

	private MainActionQueue mActionQueue;
    
	public GameObject ScrollView;
    
	public GameObject RankItemTemplate;
    
	public Sprite GraySprite;
    
	public Sprite RedSprite;
    
	public ScrollRect ScrollRectInstance;
    
	public RectTransform MaskTransform;
    
	public GameObject TemporalAudioPlayerObject;
    
	public AudioClip FightClip;
    
	public Text TitleText;
    
	public GameObject GapPanel;
    
	public RectTransform ListViewTransform;
    
	public GameObject Loading;

	private Guid mQueryId = Guid.Empty;

	private Dictionary<string, ParseObject> mUsers = new Dictionary<string, ParseObject>();

	public void clearListView(){
        
		mUsers.Clear();	
        
		Loading.SetActive(true);	
	
		foreach(Transform child in ListViewTransform){
			Destroy(child.gameObject);
		} 
	}

	/// <summary>
	/// Rows are added only while the list container is active; otherwise null is returned and
	/// nothing is shown.
	/// </summary>
	private GameObject addItem(ParseUser user, int state, int index){
		
		if(ListViewTransform != null && ListViewTransform.gameObject.activeSelf){
			return Utils.AddUserItem( user, state, mGameUser, RankItemTemplate, ListViewTransform, mUsers, GraySprite, RedSprite, index);
		}
		return null;
	}

	public void DoQuery() {
		clearListView();	

		IDictionary<string, object> parameters;

		parameters = new Dictionary<string, object>
		{
			{"game", Config.localGameName}
		};
			

		mQueryId = Guid.NewGuid();
		var qid = mQueryId;
		
		Parse.ParseCloud.CallFunctionAsync<IEnumerable>("LocalGameRank", parameters).ContinueWith(t => {
			mActionQueue.InvokeLater( () => {
				if(qid != mQueryId){return;}
				if(t.IsCanceled || t.IsFaulted){
					Loading.GetComponent<Text>().text = mMessageBundle.Get("watch_video_fail");
					Debug.Log("Failed: "+t.Exception);
				}else{
					// The reply is read as a dictionary holding parallel results and scores lists,
					// plus an optional userRecord and rankIndex.
					var result = t.Result as IDictionary<string, object>;
					var objects = result["results"] as IEnumerable;
					var scores = result["scores"] as IEnumerable;
					var scoreList = new List<int>();
					var users = new List<ParseUser>();
					var i = 0;
					var selfIndex = -1;

					ParseObject userRecord;
					if(result.ContainsKey("userRecord")){
						userRecord = result["userRecord"] as ParseObject;
					}else{
						userRecord = null;
					}

					var secondUserIndex = 0;
					if(result.ContainsKey("rankIndex")){
						// rankIndex arrives as a long. For example, rankIndex 9 gives 10, and the
						// first listed user is then numbered 11 by the pre-increment further down.
						secondUserIndex = (int)(long)result["rankIndex"]+1;
					}

					foreach(var score in scores){
						scoreList.Add(int.Parse(score.ToString()));
					}

					var userIndex = secondUserIndex;

					foreach(ParseUser user in objects){ 
						

						if(user != null){
							// For example, with rankIndex 9 and two users already kept, a match
							// gives selfIndex 10+2+1 = 13, the same number that user receives in
							// the list.
							if(String.Compare(user.ObjectId, mGameUser.objectId)==0){
								// The player's rank as the list below numbers it, or -1 if not
								// listed.
								selfIndex = secondUserIndex+users.Count+1;
							}
							// Scores are matched by position i, which also counts null entries, so
							// each score stays aligned with its entry in results.
							user["localScore"] = scoreList[i];
							users.Add(user);
						}
						i++;
					}


					i = 0;

					
					// The player's own score is placed on the user object only for the addItem
					// call below and is removed right after it.
					mGameUser.parseObject["localScore"] = userRecord!=null? userRecord.Get<int>("score"):0;


					addItem(mGameUser.parseObject as ParseUser, 0, selfIndex);

					mGameUser.parseObject.Remove("localScore");
					
					var gapPanel = Instantiate(GapPanel);
					gapPanel.transform.SetParent(ListViewTransform, false);
					
					mUsers.Remove(mGameUser.objectId);
					foreach(var user in users){ 
						if(user != null){
							addItem(user, 0, ++userIndex);
						}
					}
					
					Loading.SetActive(false);
				}
			});	
		});
	}

	protected override void ReadyStart () {
		Loading = GameObject.Find("Loading");

		mActionQueue = GameObject.FindGameObjectWithTag("Cloud").GetComponent<MainActionQueue>();

		TitleText.text = mMessageBundle.Get(Config.localGameName.ToLower()+"_game");

		Reload ();
	}

	public void Reload() {
		DoQuery();
	}

	public void StartGame()
	{
		Instantiate(TemporalAudioPlayerObject).GetComponent<TemporalAudioEffectPlayer>().Play(FightClip);
		
		BambooBattle.Cloud.GA.report("LocalGameMenu", "Game", Config.localGameName);
		
		
		// State 3 and the local-battle counter are set before the scene change, as LoadGame in the
		// local game menu also does.
		mGameUser.state = 3;
		mGameUser.numLocalBattles++;
		Utils.ChangeScene(Config.localGameName);
			
	
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy ();
		mQueryId = Guid.NewGuid();
	}
}		
}
