/*
 * Shows one item type's icon and owned count, and opens the buy dialog bound to itself. The count
 * label also serves as the stored count.
 */
using UnityEngine;
using Quariro.Unity.UI;
using UnityEngine.UI;
using Parse;
using Quariro.Unity;
using Quariro.BambooBattle.UI.Dloag;
using Quariro.BambooBattle.Item;

namespace Quariro.BambooBattle.UI.Item
{
[ExecuteInEditMode]
	public class ItemIconController : MonoBehaviour {
		
		public int ID ;
		
		public Image Icon;
		
		public Text Number;

		public GameObject BuyItemDialog;

		public Image StarIcon;

		public Sprite LikeStar;

		public Sprite UnlikeStar;

		void Awake ()
		{
			if(ItemObject.TypeMap.ContainsKey(ID)){
				Icon.sprite = ItemObject.TypeMap[ID].icon;
				count = 0;
			}
		}

		public void Buy(){
			QuariroUtils.ShowDialog(BuyItemDialog).GetComponent<BuyItemDialogController>().itemIconController = this;
		}
		
		/// <summary>
		/// Reading parses Number.text, so the label must hold a plain integer. Setting 0 or less
		/// dims the icon to half alpha and shows the unliked star.
		/// </summary>
		public int count {
			get{
				return int.Parse(Number.text);
			}
			
			set {
				if(value<=0){
					Icon.canvasRenderer.SetAlpha(0.5f);
					StarIcon.sprite = UnlikeStar;
				}else{
					Icon.canvasRenderer.SetAlpha(1);
					StarIcon.sprite = LikeStar;
				}
				Number.text = value.ToString();
			}
		}
	}		
}
