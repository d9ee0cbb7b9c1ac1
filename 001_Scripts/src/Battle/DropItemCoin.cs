/*
 * Animates a dropped coin: it reuses an inactive pooled sibling of the coin template or clones the
 * template, arcs the coin from the start cube to the end cube, and on pickup flies it into the
 * picking character before hiding it. The arc coroutine is stored so the pickup animation can stop
 * it. ChangeY and the pickup lift share the linear MoveToDesPos helper. Every coroutine runs on
 * the GameBattle instance, not on the coin.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	public class DropItemCoin : DropItem
	{
		/// <summary>
		/// Landing point of the arc, set in OnCreate before the arc coroutine reads it.
		/// </summary>
		public Vector3 desPos;
		/// <summary>
		/// Kept so PickUpAnimation can stop the arc if the coin is picked up while still flying.
		/// </summary>
		public Coroutine createMoveCoroutine;
		
		Vector3 offsetPos = new Vector3(-32, 0, 18);

		public override void OnCreate (BattleCube startcube, BattleCube endcube,float value)
		{
			Transform parentTf = GameBattle.TempleteCoin.transform.parent;
			// Pool scan: the first inactive sibling whose name does not end in itemtemplate is
			// reused, and a new clone is made only when none is found.
			for (int i = 0; i < parentTf.childCount; i++)
			{
				if (!parentTf.GetChild (i).name.EndsWith ("itemtemplate") && !parentTf.GetChild (i).gameObject.activeSelf)
				{
					myTran = parentTf.GetChild (i);
					break;
				}
			}
			if (myTran == null)
			{
				myTran = GameObject.Instantiate (GameBattle.TempleteCoin,parentTf).transform;
                myTran.name = itemID.ToString();
            }
            myTran.transform.localPosition = startcube.tran.localPosition;
			myTran.gameObject.SetActive (true);
			rectAutoPick = false;
			// The landing height comes from the end cube's height type, so the coin comes to rest
			// at that cube's level.
			desPos = new Vector3 (endcube.pos.x, GetYByCubeHeight(endcube.height),endcube.pos.z );
			createMoveCoroutine = GameBattle.Instance.StartCoroutine(createMoveAnimation(0.7f, 5.0f));
        }

		IEnumerator createMoveAnimation(float time,float maxheight)
		{
			float delayTime = Random.Range(0.0f, 0.5f);
			float startTime = 0;
			// Share of the flight spent rising. With maxheight 5 and desPos.y 0.1 it is 5/9.9,
			// about 0.505, so over 0.7 s the coin climbs for about 0.35 s and falls for the rest,
			// while x and z move linearly throughout.
			float heightScale = maxheight / (2 * maxheight - desPos.y);
			Vector3 startPos = myTran.localPosition;
			while (true)
			{
				startTime += Time.deltaTime;
				float scale = startTime / time;
				if (scale > 1f)
				{
					scale = 1f;
					if (myTran == null)
						yield break ; 
					myTran.localPosition = desPos;
					break;
				}
                float x = Mathf.Lerp(startPos.x,desPos.x,scale);
                float y;
                if (startTime <= time * heightScale)
                {
                    y = Mathf.Lerp(startPos.y, maxheight, startTime / (time * heightScale));
                }
                else
                {
                    y = Mathf.Lerp(maxheight, desPos.y, (startTime - time * heightScale) / (time * (1f -heightScale)));
                }
                float z = Mathf.Lerp(startPos.z,desPos.z,scale);	
				if (myTran == null) 
					yield break ; 
				myTran.localPosition = new Vector3(x, y, z); 
				yield return 1;
			}
		}

		IEnumerator MoveToDesPos(float time,Vector3 desPos)
		{
			float totalTime = 0;
			Vector3 startPos = myTran.localPosition;
			while (true)
			{
				totalTime += Time.deltaTime;
				float scale = totalTime / time;
				if (scale > 1f)
				{
					myTran.localPosition = desPos;
					scale = 1f;
					break;
				}
				myTran.localPosition = Vector3.Lerp (startPos, desPos, scale); 
				yield return 1; 
			}
		}


		IEnumerator PickUpAnimation(ExternalCharacter ch)
		{
			// Lifts the coin to y 4 over 0.2 s. The 0.3 s wait lets that finish before the flight
			// to the character starts.
			GameBattle.Instance.StartCoroutine (MoveToDesPos(0.2f,new Vector3(myTran.localPosition.x,4f,myTran.localPosition.z)));
			yield return new WaitForSeconds (0.3f);
			float totaltime = 0;
			Vector3 startPos = myTran.localPosition;
			while (true)
			{
				totaltime += Time.deltaTime;
				float scale = totaltime / 0.3f;
				if (scale > 1f)
				{
					scale = 1f;
					myTran.localPosition = ch.myTran.localPosition;
					break;
				}
				// The target is read again every frame, so the coin follows a character that is
				// moving.
				myTran.localPosition = Vector3.Lerp (startPos, ch.myTran.localPosition, scale); 
				yield return 1; 
			}
			myTran.gameObject.SetActive(false);
			// Only the local player's pickup raises the coin event.
			if(ch.roleId == Main.MyUserId)
				Messenger.Broadcast ("EVENT_PICKCOIN_MOVE"); 
			if (myTran != null)
			{
				GameBattle.Instance.StopCoroutine (createMoveCoroutine);
			}
		}

		public override void pickUpItem (Character ch)
		{
			ExternalCharacter character = CharacterManager.singleton().GetCharacterByID(ch.roleId);
			// The count is credited at once, and the animation that follows is only visual.
			character.pickcoin++;
			GameBattle.Instance.StartCoroutine (PickUpAnimation (character));
		}

		public override void ChangeY (BattleCube.HeightType height)
		{
			
			Vector3 despos = new Vector3 (myTran.localPosition.x, GetYByCubeHeight(height), myTran.localPosition.z);
			GameBattle.Instance.StartCoroutine (MoveToDesPos (0.3f, despos));
		}

		/// <summary>
		/// Maps cube height to a y level: Height4 gives 2, Height3 gives 1, and any other height
		/// gives 0.1.
		/// </summary>
		public float GetYByCubeHeight(BattleCube.HeightType height)
		{
			float heightY = 0;

			if (height == BattleCube.HeightType.Height4)
			{
				heightY = 2;
			}
			else if(height == BattleCube.HeightType.Height3)
			{
				heightY = 1;
			}
			else
			{
				heightY = 0.1f;
			}
			return heightY;
		}

	}
}
