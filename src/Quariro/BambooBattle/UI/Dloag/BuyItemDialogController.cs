/*
 * Purchase or gift dialog for one item. Setting itemIconController fills the icon, price texts,
 * title and description from the item's type. A gift relabels the buy button as accept, hides
 * cancel and uses a smaller title. Buy closes the dialog. If the user can afford the item, or it
 * is a gift, it raises the icon's count, takes 4 item stars for a gift and passes a one-item list
 * to Utils.PurchaseItems, with a price of 0 for gifts.
 */
using Quariro.BambooBattle.Cloud;
using Quariro.BambooBattle.Item;
using Quariro.BambooBattle.UI.Item;
using Quariro.Unity;
using Quariro.Unity.UI.Dialog;
using UnityEngine;
using UnityEngine.UI;

namespace Quariro.BambooBattle.UI.Dloag
{
    public class BuyItemDialogController : DialogController
    {
        public Image Icon;
        public Text Description;
        public GameObject BuyButton;
        public GameObject CancelButton;
        public Text Price;
        public Text Title;
        public Text PriceTag;
        private bool mIsGift;
        private ItemIconController mItemIconController;

        /// <summary>
        /// The setter reads mIsGift, so isGift must be set before this property for a gift to be
        /// labelled as one.
        /// </summary>
        public ItemIconController itemIconController
        {
            set
            {
                var gameUser = Utils.GetGameUser();
                var messageBundle = Utils.GetMessageBundle();
                var itemType = ItemObject.TypeMap[value.ID];

                mItemIconController = value;

                Icon.sprite = itemType.icon;

                Price.text = Utils.GetMessageBundle().Get("item_price_warning", itemType.price.ToString());
                PriceTag.text = Utils.GetMessageBundle().Get("item_dialog_price", itemType.price.ToString());

                if (mIsGift)
                {
                    BuyButton.GetComponentInChildren<Text>().text = messageBundle.Get("accept_gift_bn");
                    CancelButton.SetActive(false);
                    Title.text = messageBundle.Get("item_reward");
                    Description.text = Utils.GetMessageBundle().Get(itemType.descriptionKey + "_name");
                    Title.fontSize = 64;
                }
                else
                {
                    BuyButton.GetComponentInChildren<Text>().text = messageBundle.Get("buy_bn");
                    Description.text = messageBundle.Get(itemType.descriptionKey);
                    Title.text = Utils.GetMessageBundle().Get(itemType.descriptionKey + "_name");
                    Title.fontSize = 90;
                }

                // Hidden last: the button's label is not found once it is inactive.
                if (gameUser.coins < itemType.price && !mIsGift)
                {
                    // Non-gift users without enough coins see the price warning instead of the buy
                    // button.
                    Price.gameObject.SetActive(true);
                    BuyButton.SetActive(false);
                }
            }
        }

        public void Buy()
        {
            DelayDestroy();

            if (mItemIconController != null)
            {
                int price = ItemObject.TypeMap[mItemIconController.ID].price;
                // Coins are checked again at purchase time; a shortfall only shows a toast.
                if (Utils.GetGameUser().coins >= price || mIsGift)
                {
                    var list = new System.Collections.Generic.List<ItemObject>();

                    // The icon's count rises before the purchase call, and the icon is passed
                    // along with the list.
                    mItemIconController.count++;

                    list.Add(new ItemObject(ItemObject.TypeMap[mItemIconController.ID]));

                    if (mIsGift)
                    {
                        Utils.GetGameUser().numItemStars -= 4;
                    }

                    Utils.PurchaseItems(list, mIsGift ? 0 : price, mIsGift, mItemIconController);
                }
                else
                {
                    QuariroUtils.ShowToast(Utils.GetMessageBundle().Get("item_price_warning", price.ToString()));
                }
            }
        }

        public void Cancel()
        {
            DelayDestroy();
        }

        public bool isGift
        {
            get
            {
                return mIsGift;
            }
            set
            {
                mIsGift = value;
            }
        }
    }
}
