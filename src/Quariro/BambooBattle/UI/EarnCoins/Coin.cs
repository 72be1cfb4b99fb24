/*
 * Wraps one coin image on a slot reel. It exposes the image's vertical anchored position, the
 * positions one slot below and above it, and a random sort priority fixed at construction. Setting
 * type also swaps the sprite.
 */
namespace Quariro.BambooBattle.UI.EarnCoins
{
	using UnityEngine;
	using UnityEngine.UI;

	public class Coin
	{
		/// <summary>
		/// Vertical spacing between neighbouring coins; for a coin at y 100, nextY is -189 and
		/// previousY is 389.
		/// </summary>
		public const int COIN_GAP = 289;
		GameObject gameObject;
		RectTransform mTransform;
		int mCoinType;
		float mPriority;

		public Coin(GameObject coinObject){
			gameObject = coinObject;
			mTransform = coinObject.GetComponent<RectTransform> ();
			// Drawn once per coin, so the coin keeps the same rank in every sort by priority.
			mPriority = Random.value;
		}

		public float priority{
			get{ 
				return mPriority;
			}
		}

		public int type{
			get{
				return mCoinType;
			}

			set{
				string sprite;

				// Types 0 to 2 load EarnCoins/coin0 to coin2, and every type of 3 or more loads
				// EarnCoins/video.
				if (value >= 3) {
					sprite = "video";
				} else {
					sprite = "coin" + value;
				}

				mCoinType = value;
				gameObject.GetComponent<Image> ().sprite = Resources.Load<Sprite> ("EarnCoins/" + sprite);
			}
		}

		public float y{
			get{
				return mTransform.anchoredPosition.y;
			}

			set{
				Vector2 position = mTransform.anchoredPosition;

				position.y = value;
				mTransform.anchoredPosition = position;

			}
		}

		public float nextY{
			get{
				return mTransform.anchoredPosition.y - COIN_GAP;
			}
		}

		public float previousY{
			get{
				return mTransform.anchoredPosition.y + COIN_GAP;
			}
		}

		public float height{
			get{
				return mTransform.sizeDelta.y;
			}
		}
	}

}
