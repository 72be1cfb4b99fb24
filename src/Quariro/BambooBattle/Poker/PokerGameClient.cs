/*
 * Runs the card slap round. FixedUpdate turns cards from the CardGenerator deck one at a time
 * while the countdown text calls a rank that cycles by card index, and it flags a match when the
 * dealt card's number equals the called rank. Taps go through UserSelect, which applies local
 * penalties or item bonuses and sends select events to the peer and the game master.
 * OnGameMasterEvent adds awarded scores and returns delayed echoes, and OnRemotePlayerEvent
 * animates the other hand. ReadyStart must run before Update and FixedUpdate, since it finds the
 * scene objects and builds both hands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Quariro.BambooBattle.Network;
using UnityEngine.UI;
using Quariro.Unity;
using Quariro.Unity.Audio;
using SimpleJSON;

namespace Quariro.BambooBattle.Poker
{
    public class PokerGameClient : GameBehaviour
    {
        public const float LOCAL_HAND_DEFAULT_Z = 1.5f;
        public const float REMOTE_HAND_DEFAULT_Z = 1.75f;
        public const float LOCAL_HAND_DEFAULT_Y = -0.97f;
        public const float REMOTE_HAND_DEFAULT_Y = 0.97f;
        /// <summary>
        /// Hand idle state, may transfer to HAND_SELECT via select button event or HAND_FAKE via FAKE button event
        /// </summary>
        public const int HAND_IDLE = 0;
        /// <summary>
        /// Hand select state, only transfers to HAND_IDLE
        /// </summary>
        public const int HAND_SELECT = 1;
        /// <summary>
        /// Hand fake state, only transfers to HAND_IDLE
        /// </summary>
        public const int HAND_FAKE = 2;
        /// <summary>
        /// Timeout limit for waiting game master echo poker card local game start event
        /// </summary>
        public const float ECHO_TIMEOUT = 3.0f;

        /// <summary>
        /// Delay before the called rank appears and select is unlocked for the new card.
        /// </summary>
        public float delayToSetSeconds = 0.25f;
        public float LocalGameMaxWaitTime = 4.0f; // Only available for local game. Unit is second. When player do not make decison if a card matches with her last card in this time frame, player will lose a life. This value is only used in first match, the following value will become smaller
        public float LocalGameMinWaitTime = 1.0f; // Local game min wait time after max -> min
        public int LocalGameCardsCycle = 52; // After how many cards processed that decrease the wait time

        /// <summary>
        /// Deck loaded by Reset; while it is null, FixedUpdate deals nothing.
        /// </summary>
        private List<CardController> cards;
        private float startTime;
        private Text countdownText;
        /// <summary>
        /// Set when a matching card is dealt. While it is true no further cards are turned, until a
        /// score response, a standalone miss timeout or a Reset clears it.
        /// </summary>
        private bool lastMatched = false;
        /// <summary>
        /// Index of the last turned card. It is -1 after Reset, so card 0 counts as new and turns
        /// on the next tick.
        /// </summary>
        private int lastTurnCardId = -1;
        private CardGenerator cardGenerator;
        private GameStates gameStates;
        private UserPlayer localPlayer;

        public float turnOverSeconds = 0.75f;
        public float CARD_OFFSET = 0.075f;
        public Vector3 Gravity = new Vector3(0, -10f, 0);

        private Hand localHand;
        private Hand remoteHand;

        private bool localUserSelected;
        private Renderer kbomRenderer;
        private int cardId = 0;

        public LocalGameLife LocalGameLifeInstance;
        public GameObject GameOver;
        public GameObject FakeButton;
        public GameObject MissWarn;
        private GameObject ground;
        private float mPokerTurnTime = 0.0f; // Time of the current card with match content displayed
        private AudioEffectPlayer kbomAudioPlayer;
        private Dictionary<int, float> mCardShowTime = new Dictionary<int, float>(); // Time witch match content appeared
        private float mLastUpdateScoreTime = 0.0f; // Time of the last update score, avoid duplicate update
        private Vector3 mOldPhysics; // Old settings of the physical system
        private float mLastPausedTime = -1.0f; // Lat pause time
        private float mLocaGameWaitTime = 0.0f; // Local game wait time for decision making per hand
        /// <summary>
        /// Cards advanced so far. Reset does not clear it, so the wait time keeps shrinking across
        /// deck restarts.
        /// </summary>
        private int mNumPassCards = 0;
        /// <summary>
        /// -1 when no item is active, otherwise the active item id. It lapses 5 seconds after
        /// mUseItemStartTime, but this is checked only when a card is dealt.
        /// </summary>
        private int mItemState = -1;
        private float mUseItemStartTime = 0.0f;
        public AudioClip SlapClip;
        public AudioClip WrongClip;
        public GameObject OtherScoreBase;
        /// <summary>
        /// Card index that last received an item bonus or penalty, so each card gives at most one.
        /// </summary>
        private int mLastSelectCardId = -1;

        protected override void ReadyStart()
        {
            // Single slot shared by both hands, so whichever hand last selected drives the Kbom
            // fade.
            Hand[] localOwner = new Hand[1];
            countdownText = GameObject.Find("CountdownText").GetComponent<Text>();
            cardGenerator = GameObject.Find("CardGenerator").GetComponent<CardGenerator>();
            ground = GameObject.Find("Ground");
            kbomRenderer = GameObject.Find("Kbom").GetComponentInChildren<Renderer>();
            kbomAudioPlayer = QuariroUtils.FindComponent<AudioEffectPlayer>("Kbom");
            // Kbom starts fully transparent; the hands raise its alpha while selecting.
            Color c = kbomRenderer.material.color;
            c.a = 0.0f;
            kbomRenderer.material.color = c;
            localHand = new Hand(GameObject.Find("LocalHand"), LOCAL_HAND_DEFAULT_Z, LOCAL_HAND_DEFAULT_Y, kbomRenderer, localOwner);
            remoteHand = new Hand(GameObject.Find("RemoteHand"), REMOTE_HAND_DEFAULT_Z, REMOTE_HAND_DEFAULT_Y, kbomRenderer, localOwner);
            gameStates = Utils.GetGameStates();
            gameStates.SetGameStateChangedCallback(OnGameStateChanged);
            LocalGameLifeInstance.OnLifeEvent += OnLocalLifeEvent;

            if (Config.isLocalGameMode || Config.isOfflineBattle)
            {
                FakeButton.SetActive(false);
            }

            if (Config.isLocalGameMode || Utils.isOfflineHostBattle)
            {
                // Local game does not exist echo event
                OtherScoreBase.SetActive(false);
            }

            // Gravity is global, so the old value is kept for OnDestroy to restore.
            mOldPhysics = Physics.gravity;
            Physics.gravity = Gravity;

            if (Config.isOfflineBattle)
            {
                // Offline battle halves the max wait, for example from 4 to 2 seconds, before it
                // seeds mLocaGameWaitTime.
                LocalGameMaxWaitTime *= 0.5f;
            }

            mLocaGameWaitTime = LocalGameMaxWaitTime;
        }

        /// <summary>
        /// Modes without a network opponent. They use the miss timeout and faster card turns, and
        /// they hide the fake button.
        /// </summary>
        private bool isStandalonePlay
        {
            get
            {
                return Config.isLocalGameMode || Config.isOfflineBattle;
            }
        }

        private void OnLocalLifeEvent(bool restart)
        {
            // A life event with restart false spawns the game over object; a restart does nothing
            // here.
            if (restart == false)
            {
                Instantiate(GameOver);
            }
        }

        /// <summary>
        /// Called when game state changed.
        /// We should not only reset but also generate cards for local game mode.
        /// </summary>
        /// <param name="state"></param>
        private void OnGameStateChanged(int state)
        {
            if (state == GameStates.STATE_STARTED)
            {
                localPlayer = Utils.GetLocalGamePlayer();
                // The offline host stores its deck as JSON in offlineMatchInfo, and any other side
                // holding that entry loads the same deck. A parse failure is logged, and the
                // generator keeps its own cards.
                if (Utils.isOfflineHostBattle)
                {
                    Config.offlineMatchInfo["pokerGameParam"] = cardGenerator.GetJsonCards().ToString();
                }
                else if (Config.offlineMatchInfo != null && Config.offlineMatchInfo.ContainsKey("pokerGameParam"))
                {
                    try
                    {
                        JSONArray array = JSONNode.Parse(Config.offlineMatchInfo.Get<string>("pokerGameParam")).AsArray;
                        cardGenerator.SetJsonCards(array);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Fail to read cards: " + e);
                    }
                }
                // Reset then rereads the deck and starts dealing from card 0.
                Reset();
            }
        }

        /// <summary>
        /// Builds a new deck and restarts dealing; FixedUpdate calls it once the index passes the
        /// last card.
        /// </summary>
        private void ResetAll()
        {
            cardGenerator.Reset();
            Reset();
        }

        protected override void Update()
        {
            base.Update();
            localHand.Update();
            remoteHand.Update();
        }

        private IEnumerator DelayToSetText(string text)
        {
            yield return new WaitForSeconds(delayToSetSeconds);
            countdownText.text = text;
            // Select stays locked from a tap until the next card's rank appears here.
            localUserSelected = false;
        }

        public void FixedUpdate()
        {
            if (LocalGameLifeInstance.isPaused)
            {
                // Remembered so that the wait time resets to the maximum for 2 seconds after a
                // pause.
                mLastPausedTime = Time.fixedTime;
            }
            if (gameStates.GetState() == GameStates.STATE_STARTED && cards != null && !LocalGameLifeInstance.isPaused)
            {
                // Real seconds since the current card was turned or since Reset.
                float current = Time.realtimeSinceStartup - startTime;
                // Draw new card
                if (lastMatched == false)
                {
                    // Advances only after turnOverSeconds. startTime is reset at each turn, so
                    // with 0.75 a card turns about every 0.75 s while nothing matches.
                    if (current >= turnOverSeconds)
                    {
                        cardId++;
                        mNumPassCards++;
                    }
                    // Next card
                    if (cardId > lastTurnCardId)
                    {
                        // The called rank cycles by index: index 0 calls 1, and index
                        // numberOfCardEachType calls 1 again.
                        int typeNumber = cardId % CardGenerator.numberOfCardEachType + 1;

                        if (Time.fixedTime - mUseItemStartTime > 5.0f)
                        {
                            mItemState = -1; // Disable item
                        }
                        if (cardId < cards.Count)
                        {
                            CardController card = cards[cardId];

                            // Right after a pause the player gets the full max wait. Otherwise the
                            // wait shrinks linearly with cards passed: max 4, min 1 and 26 of 52
                            // passed give 2.5 s, and from 52 on it stays at the minimum.
                            if (Time.fixedTime - mLastPausedTime < 2.0f)
                            {
                                mLocaGameWaitTime = LocalGameMaxWaitTime;
                            }
                            else
                            {
                                mLocaGameWaitTime = Mathf.Clamp(
                                        Mathf.Lerp(LocalGameMaxWaitTime, LocalGameMinWaitTime, ((float)mNumPassCards) / LocalGameCardsCycle),
                                        LocalGameMinWaitTime,
                                        LocalGameMaxWaitTime
                                    );
                            }
                            startTime = Time.realtimeSinceStartup;
                            mPokerTurnTime = Time.realtimeSinceStartup;
                            Debug.Log(typeNumber);
                            // Y = card go down height + half of card height + other dealed card height + ground see DE-392 for more information
                            card.Turn(new Vector3(0, (cardId * CARD_OFFSET + 0.5f + ground.transform.position.y), 0));
                            if (isStandalonePlay)
                            {
                                // Standalone play turns cards in an eighth of the wait time, with
                                // a floor of 0.125 s: a wait of 4 gives 0.5, and a wait of 1 gives
                                // 0.125.
                                card.rotationTime = Mathf.Max(mLocaGameWaitTime * 0.5f * 0.25f, 0.25f * 0.5f);
                            }

                            lastTurnCardId = cardId;

                            // Local show time per card index, read by the echo delay in
                            // OnGameMasterEvent.
                            mCardShowTime[cardId] = Time.fixedTime;

                            // Shown after delayToSetSeconds; ranks other than A, J, Q and K show
                            // their number.
                            switch (typeNumber)
                            {
                                case 1:
                                    StartCoroutine(DelayToSetText("A"));
                                    break;
                                case CardController.JACK_CARD:
                                    StartCoroutine(DelayToSetText("J"));
                                    break;
                                case CardController.QUEEN_CARD:
                                    StartCoroutine(DelayToSetText("Q"));
                                    break;
                                case CardController.KING_CARD:
                                    StartCoroutine(DelayToSetText("K"));
                                    break;
                                default:
                                    StartCoroutine(DelayToSetText(typeNumber.ToString()));
                                    break;
                            }

                            // Ghost cards never match. A match tells the peer which card is the
                            // target and sets lastMatched, which stops dealing until the match is
                            // resolved.
                            if (typeNumber == card.GetCardNumber() && card.GetCardType() != CardNumber.GHOST_TYPE)
                            {
                                Debug.Log("Matche, type: " + card.GetCardType() + ", number: " + cardId);
                                UserPlayerEvent matchEvent = new UserPlayerEvent(UserPlayerEvent.EVENT_POKER_TARGET_SHOW);
                                matchEvent["#"].AsInt = lastTurnCardId;
                                localPlayer.SendEvent(matchEvent, NetworkEvent.QosType.Unreliable);
                                lastMatched = true;
                            }

                            // Item effects rewrite the card only after the match check, so they
                            // never set lastMatched. The max score item makes the card show the
                            // called rank, and the joker turns it into a ghost.
                            if (mItemState == Item.TypePokerMaxScore.ID)
                            {
                                card.SetCardNumber(typeNumber, card.GetCardType());
                            }
                            else if (mItemState == Item.TypePokerJoker.ID)
                            {
                                card.SetCardNumber(typeNumber, CardNumber.GHOST_TYPE);
                            }
                        }
                        else
                        {
                            // Deck exhausted, so start over with a fresh deck.
                            ResetAll();
                        }
                    }
                }
                else
                {
                    // Wrong answer
                    if (isStandalonePlay && Time.realtimeSinceStartup - mPokerTurnTime > mLocaGameWaitTime)
                    {
                        kbomAudioPlayer.clip = WrongClip;
                        LocalGameLifeInstance.LoseOneLife();
                        kbomAudioPlayer.Play();
                        lastMatched = false;
                        QuariroUtils.ShowDialog(MissWarn).GetComponent<Text>().text = mMessageBundle.Get("poker_miss_warn");
                        if (Config.isVibrateEnabled)
                        {
                            Handheld.Vibrate();
                        }
                    }
                }
            }
            else
            {
                // Fix the bug that developer can not play game because the game is always early paused
                if (LocalGameLifeInstance.isPaused)
                {
                    // While paused, the turn time keeps moving forward, so paused time never
                    // counts toward the miss timeout.
                    mPokerTurnTime = Time.realtimeSinceStartup;
                }
            }
        }

        /// <summary>
        /// Reset the world
        /// </summary>
        public void Reset()
        {
            // cardGenerator is null before ReadyStart, so Reset then only clears the counters.
            if (cardGenerator != null)
            {
                // Reset again to make sure local and remote look the same, although random number seed is fixed
                cardGenerator.SetJsonCards(cardGenerator.GetJsonCards());
                cards = cardGenerator.GetCards();
            }
            // These values make the next FixedUpdate tick turn card 0 at once.
            lastTurnCardId = -1;
            lastMatched = false;
            cardId = 0;
            startTime = Time.realtimeSinceStartup;
        }

        /// <summary>
        /// Process event from remote player
        /// It may also be game master echo event
        /// </summary>
        /// <param name="node"></param>
        public void OnRemotePlayerEvent(JSONClass node)
        {
            // The "." field carries the event id, and "#" carries the card or item id.
            int eventId = node["."].AsInt;

            switch (eventId)
            {
                case UserPlayerEvent.EVENT_USER_SELECT:
                    // The remote slap is shown only in network play.
                    if (!isStandalonePlay)
                    {
                        kbomAudioPlayer.clip = SlapClip;
                        remoteHand.SetState(HAND_SELECT);
                        kbomAudioPlayer.Play();
                    }
                    break;
                case UserPlayerEvent.EVENT_POKER_USER_FAKE:
                    remoteHand.SetState(HAND_FAKE);
                    break;
                case UserPlayerEvent.EVENT_USE_ITEM: // Custom event
                    int itemId = node["#"].AsInt;
                    switch (itemId)
                    {
                        // Only the joker item is honored from the remote player; it takes effect
                        // on this side and lapses as mItemState describes.
                        case Item.TypePokerJoker.ID:
                            mItemState = Item.TypePokerJoker.ID;
                            mUseItemStartTime = Time.fixedTime;
                            break;
                    }
                    break;
            }
        }

        private IEnumerator ReturnEchoEvent(JSONClass node, float delay)
        {
            // Delay is clamped to 0..ECHO_TIMEOUT, so -0.5 becomes 0 and 5 becomes 3.
            if (delay > ECHO_TIMEOUT)
            {
                delay = ECHO_TIMEOUT;
            }
            else if (delay < 0)
            {
                delay = 0;
            }
            yield return new WaitForSeconds(delay);
            localPlayer.SendEventToMaster(node);
        }

        /// <summary>
        /// Process event from game master
        /// Echo event is like a room full of people holding hands to tell game master, who won
        /// </summary>
        /// <param name="node"></param>
        public void OnGameMasterEvent(JSONClass node)
        {
            int eventId = node["."].AsInt;

            switch (eventId)
            {
                case GameMasterEvent.EVENT_SELECT_SCORE_RESPONE:
                    // Only the current card scores, and only while still matched. "(" is read when
                    // this player is the server and ")" otherwise. Clearing lastMatched resumes
                    // dealing, and the time stamp lets UserSelect skip the wrong penalty for
                    // turnOverSeconds.
                    if (node["#"].AsInt == lastTurnCardId && lastMatched)
                    { // DE-393: If not last matched then all the following echo events should be ignored
                        if (localPlayer.isServer)
                        {
                            localPlayer.AddScore(node["("].AsInt);
                        }
                        else
                        {
                            localPlayer.AddScore(node[")"].AsInt);
                        }
                        lastMatched = false;
                        mLastUpdateScoreTime = Time.fixedTime;
                    }
                    else
                    {
                        Debug.LogWarning("Invalid card id: " + node["#"].AsInt + ", current card id: " + lastTurnCardId);
                    }
                    break;
                case GameMasterEvent.EVENT_ECHO:
                    {
                        // This local variable shadows the cardId field.
                        int cardId = node["#"].AsInt;
                        if (mCardShowTime.ContainsKey(cardId))
                        {
                            // Add delayed time on echo event to make fair to different player
                            // born first click first
                            float delay = node["time"].AsFloat - (Time.fixedTime - mCardShowTime[cardId]);
                            StartCoroutine(ReturnEchoEvent(node, delay));
                            Debug.LogWarning("Delay " + cardId + " about " + delay + " to return echo event");
                        }
                        else
                        {
                            // Maybe my device is not stable, delay a while
                            StartCoroutine(ReturnEchoEvent(node, ECHO_TIMEOUT));
                            Debug.LogWarning(cardId + " not exist delay " + ECHO_TIMEOUT);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Called by UI select button
        /// </summary>
        public void UserSelect()
        {
            // One select per card window: localUserSelected stays set until DelayToSetText clears
            // it.
            if (gameStates.GetState() == GameStates.STATE_STARTED && !localUserSelected && !LocalGameLifeInstance.isPaused)
            {
                UserPlayerEvent selectEvent = new UserPlayerEvent(UserPlayerEvent.EVENT_USER_SELECT);
                localHand.SetState(HAND_SELECT);
                localUserSelected = true;
                if (lastMatched)
                {
                    // Under the joker, slapping a match costs 2 points once per card, and the
                    // event carries no card id.
                    if (mItemState == Item.TypePokerJoker.ID)
                    {
                        kbomAudioPlayer.clip = WrongClip;
                        if (mLastSelectCardId != cardId)
                        {
                            mLastSelectCardId = cardId;
                            localPlayer.AddScore(-2);
                        }
                    }
                    else
                    {
                        // Card id and reaction time since the turn let the game master decide who
                        // slapped first.
                        selectEvent["#"].AsInt = lastTurnCardId;
                        selectEvent["time"].AsFloat = Time.realtimeSinceStartup - mPokerTurnTime;
                        kbomAudioPlayer.clip = SlapClip;
                    }
                }
                else
                {
                    // On no match, the max score item pays 3 points once per card. Otherwise a
                    // slap more than turnOverSeconds after the last score update is wrong and
                    // costs a life in local game or 2 points, while an earlier one counts as a
                    // late slap on the card just scored.
                    if (mItemState == Item.TypePokerMaxScore.ID)
                    {
                        kbomAudioPlayer.clip = SlapClip;
                        if (mLastSelectCardId != cardId)
                        {
                            mLastSelectCardId = cardId;
                            localPlayer.AddScore(3);
                        }
                    }
                    else if (Time.fixedTime - mLastUpdateScoreTime > turnOverSeconds)
                    {
                        kbomAudioPlayer.clip = WrongClip;
                        if (Config.isLocalGameMode)
                        {
                            LocalGameLifeInstance.LoseOneLife();
                        }
                        else
                        {
                            localPlayer.AddScore(-2);
                        }
                        if (Config.isVibrateEnabled)
                        {
                            Handheld.Vibrate();
                        }

                        Debug.Log("User select not matched");
                        // DE-379: "Wrong hint" after lighting Kbom should not effect local score(cause client local score not same as host)
                    } 
                    else
                    {
                        kbomAudioPlayer.clip = SlapClip;
                        Debug.Log("User select previous matched");
                    }
                }
                // The event goes to both the peer and the master, whether the slap was right or
                // wrong.
                kbomAudioPlayer.Play();
                localPlayer.SendEvent(selectEvent, NetworkEvent.QosType.Unreliable);
                localPlayer.SendEventToMaster(selectEvent);
            }
        }

        /// <summary>
        /// Called by UI fake button
        /// </summary>
        public void UserFake()
        {
            // Needs localPlayer, which is set when the game starts. A fake only goes to the peer
            // and does not lock select.
            if (!localUserSelected && localPlayer != null)
            {
                UserPlayerEvent fakeEvent = new UserPlayerEvent(UserPlayerEvent.EVENT_POKER_USER_FAKE);
                localHand.SetState(HAND_FAKE);
                localPlayer.SendEvent(fakeEvent, NetworkEvent.QosType.Unreliable);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Physics.gravity = mOldPhysics;
        }

        /// <summary>
        /// Process local player event
        /// </summary>
        /// <param name="node"></param>
        public void OnLocalPlayerEvent(JSONClass node)
        {
            int eventId = node["."].AsInt;
            // Only the max score item is taken from local events; the joker arrives from the
            // remote player.
            if (eventId == UserPlayerEvent.EVENT_USE_ITEM)
            {
                int itemId = node["#"].AsInt;
                switch (itemId)
                {
                    case Item.TypePokerMaxScore.ID:
                        mItemState = Item.TypePokerMaxScore.ID;
                        mUseItemStartTime = Time.fixedTime;
                        break;
                }
            }
        }
    }
}
