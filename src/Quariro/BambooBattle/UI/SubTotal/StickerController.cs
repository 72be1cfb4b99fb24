/*
 * When clicked, spawns a physics sticker on the left with a red background pushed rightward, sends
 * a sticker event carrying ID to the opponent and plays a sound. RemoteUserFly spawns the mirrored
 * blue sticker on the right, pushed leftward, without sending anything.
 */
using UnityEngine;
using Quariro.BambooBattle.Network;
using Quariro.BambooBattle.Cloud;
using SimpleJSON;
using Quariro.Unity;
using Quariro.Unity.Audio;

namespace Quariro.BambooBattle.UI.SubTotal
{
	public class StickerController : GameBehaviour
	{
		public int ID;
        /// <summary>
        /// Shared by every controller and bumped once per spawned sticker, so each new sticker gets
        /// a z 0.01 smaller than the one before; the third has z 4.97.
        /// </summary>
        public static int StickerCount = 0;
		public GameObject Sticker;
		public AudioClip Clip;
		public string TextureName;

		public AudioEffectPlayer AudioEffectPlayer;

		public float ScaleDown = 0.25f;
		public float MoveScale = 1.5f;
		public float LocalMoveTime = 1.5f;
		public float MoveTime = 3f;
		public float UpStep = 1f;

		public Vector3 PushVector = new Vector3 (1f, 0, 0);

		protected override void ReadyStart()
		{
			AudioEffectPlayer.clip = Clip;
		}

		public void PlayAudio()
		{
			// The clip is not restarted while it is already playing.
			if(!AudioEffectPlayer.isPlaying)
			{
				AudioEffectPlayer.Play();
			}
		}

		public void OnClick()
		{
			LocalUserFly (gameObject);

			GA.report("SubTotal", "Sticker", ID.ToString(), 0);
		}

		public void LocalUserFly(GameObject trigger)
		{
			UserPlayerEvent evt = new UserPlayerEvent(UserPlayerEvent.EVENT_STICKER);
			UserPlayer player = Utils.GetLocalGamePlayer ();
			evt ["#"].AsInt = ID;
			
			GameObject sticker = Instantiate (Sticker);
			StickerObject stickerObject = sticker.GetComponent<StickerObject> ();
            sticker.layer = LayerMask.NameToLayer ("LocalSticker");
            stickerObject.backgroundName = "redBg.png";
            stickerObject.faceName = TextureName;
            // x starts at -2.5 minus half the sticker's scale, so the sticker begins beyond that
            // edge; y is random between 0 and 5.
            stickerObject.position = new Vector3 (-2.5f - sticker.transform.localScale.x * 0.5f, Random.Range (0f, 5f), (5 - (++StickerCount) * 0.01f));
            stickerObject.Push (PushVector);

			player.SendEvent (evt, NetworkEvent.QosType.Unreliable);
            
            PlayAudio ();
		}

		public void RemoteUserFly(GameObject trigger)
		{
			GameObject sticker = Instantiate (Sticker);
			StickerObject stickerObject = sticker.GetComponent<StickerObject> ();
            sticker.layer = LayerMask.NameToLayer ("RemoteSticker");
            stickerObject.backgroundName = "blueBg.png";
            stickerObject.faceName = TextureName;
            stickerObject.position = new Vector3 (2.5f + sticker.transform.localScale.x * 0.5f, Random.Range (0f, 5f), (5 - (++StickerCount) * 0.01f));
            stickerObject.Push (PushVector * -1);
            
			PlayAudio ();
		}

		public int id
		{
			get{return ID;}
		}
	}
}
