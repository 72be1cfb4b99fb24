/*
 * Reacts to item-use events from both players. Each event is a JSON node with the event code under
 * "." and the item type under "#". Item types missing from the type map are ignored. Known items
 * with a duration below 30 get a positive or negative time bar, stacked under the bars already on
 * screen. Only remote uses also activate the item-use notification.
 */
using Quariro.BambooBattle.Item;
using Quariro.Unity;
using SimpleJSON;
using UnityEngine;

namespace Quariro.BambooBattle.UI {

    public class CommonUIController : MonoBehaviour {
        public UseItemNotificationController UseItemNotification;
        public GameObject PositiveTimeBar;
        public GameObject NegativeTimeBar;
        public Vector2 ItemTimeBarStartPosition = new Vector2(-98f, 1330f);
        public float ItemOffset = -78f;

        public void OnRemotePlayerEvent(JSONClass node)
        {
            var evt = node["."].AsInt;

            switch (evt)
            {
                case Network.UserPlayerEvent.EVENT_USE_ITEM:
                    var itemType = node["#"].AsInt;

                    if (ItemObject.TypeMap.ContainsKey(itemType))
                    {
                        var iType = ItemObject.TypeMap[itemType];
                        
                        UseItemNotification.gameObject.SetActive(true);
                        

                        // Items lasting 30 or more get no time bar.
                        if (iType.duration < 30f)
                        {
                            if (iType.isPositive)
                            {
                                ShowTimeBar(PositiveTimeBar);
                            }
                            else
                            {
                                ShowTimeBar(NegativeTimeBar);
                            }
                        }
                    }
                    break;
            }
        }

        private void ShowTimeBar(GameObject TimeBar)
        {
            // Existing bars are counted before the new one is shown, so it lands below them. With
            // two bars present, y = 1330 + 2 × -78 = 1174.
            var length = GameObject.FindGameObjectsWithTag("ItemTimeBar").Length;
            var dialog = TimeBar.ShowDialog();
            var tf = dialog.GetComponent<RectTransform>();

            tf.anchoredPosition = new Vector2(ItemTimeBarStartPosition.x, ItemTimeBarStartPosition.y + (length * ItemOffset));
        }

        public void OnLocalPlayerEvent(JSONClass node)
        {
            var evt = node["."].AsInt;

            switch (evt)
            {
                case Network.UserPlayerEvent.EVENT_USE_ITEM:
                    var itemType = node["#"].AsInt;

                    if (ItemObject.TypeMap.ContainsKey(itemType))
                    {
                        var iType = ItemObject.TypeMap[itemType];

                        if (iType.duration < 30f)
                        {
                            if (iType.isPositive)
                            {
                                ShowTimeBar(PositiveTimeBar);
                            }
                            else
                            {
                                ShowTimeBar(NegativeTimeBar);
                            }
                        }
                    }
                    break;
            }
        }
    }
}
