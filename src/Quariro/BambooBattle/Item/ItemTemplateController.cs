/*
 * Binds one item to a row of icon, price and count widgets, and passes the row's toggle changes
 * and icon clicks on to subscribers as events that carry the item or its localized description.
 */
using UnityEngine;
using UnityEngine.UI;
using Quariro.Unity;

namespace Quariro.BambooBattle.Item{
	public class ItemTemplateController : MonoBehaviour {
		public Image Icon;
	
		public Text Price;
	
		public Text Number;

		public Toggle SelectToggle;
		
		private ItemObject mItem;

		private RectTransform mRootTransform;

		public event OnDescriptionShowedHandler OnDescriptionShowed;

		public event OnSelectedChangedHandler OnSelectedChanged;

		public ItemObject item{
			set{
				mItem = value;
				Icon.sprite = mItem.icon;
				Price.text = mItem.price.ToString();
				Number.text = "X " + mItem.count;

				// The setter keeps one of two widgets per row. A row for an owned item (count
				// above 0) loses its selection toggle, and any other row loses its count label.
				if(mItem.count>0){
					Destroy(SelectToggle.gameObject);
				}else{
					Destroy(Number);
				}
			}

			get{
				return mItem;
			}
		}
	
		public void OnSelectedValueChanged(bool b){
			
			if(OnSelectedChanged != null){
				OnSelectedChanged(mItem, b);
			}
		}

		public void OnIconClicked(){
			if(OnDescriptionShowed != null){
				// The position is always Vector2.zero, and the text is looked up by the item's
				// description key.
				OnDescriptionShowed(Vector2.zero, QuariroUtils.GetMessageBundle().Get(mItem.descriptionKey));
			}
		}

		public RectTransform rootTransform {
			set
			{
				mRootTransform = value;
			}
			
			get
			{
				return mRootTransform;
			}
		}


		public delegate void OnDescriptionShowedHandler(Vector2 position, string text);


		public delegate void OnSelectedChangedHandler(ItemObject io, bool b);
	}
    
}
