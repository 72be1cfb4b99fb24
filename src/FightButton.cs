/*
 * Starts the fight from the bet screen. The button becomes clickable once a SelectBet message
 * arrives. A click reports the bet, loads the scene set on the SceneLoader and, during an
 * invitation, sends the chosen bet to the opponent through the push service.
 */
using Quariro.BambooBattle;
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.UI;
using UnityEngine;
using UnityEngine.UI;

public class FightButton : GameBehaviour {
    private Button mButton;

    protected override void ReadyStart()
    {
        mGameUser = Utils.GetGameUser();
        mButton = GetComponent<Button>();

        if(mGameUser.state == GameUser.STATE_INVITING){
            // During an invitation the loader is pointed at the scene the invite names, before any
            // click can load it.
            GetComponent<SceneLoader>().mSceneName = mGameUser.inviteSceneName;
        }
    }

    private void SelectBet(int coin)
    {
        mButton.interactable = true;
    }
    
    public void OnClick()
    {
        GA.report("SelectBet", "Fight", string.Empty, mGameUser.spentCoins);

        GetComponent<SceneLoader>().LoadScene();
        if(mGameUser.state == GameUser.STATE_INVITING){ 
            var push = Utils.GetPushService();
            if(push != null){
                push.BetSelected(mGameUser.oppUserObject);
            }else{
                Debug.LogError("No push service");
            }
        }
    }
}
