/*
 * Places experience gems on the battle map and handles how they are shown and picked up.
 * CreateMapExpGems seeds the map with gem counts proportional to the cube count. AddMapExpGems
 * later fills free cubes up to a value budget. Both draw positions from BattleRandom and then call
 * OnCreate, which reuses or clones a template per gem ID and adds the gem's value to AllexpValue.
 * pickUpItem moves that value from AllexpValue to the character, so AllexpValue tracks the value
 * of gems still on the map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Battle
{
	public class DropItemXpGem : DropItem
	{
		/// <summary>
		/// Per-tier rates, indexed alongside expGemValue and the IDs 10000100, 10000300 and
		/// 10000500. CreateMapExpGems uses them as each tier's share of cubes, and AddMapExpGems
		/// uses them as ratios between tiers.
		/// </summary>
		public static float[] expGemMapProb = new float[3] {0.0042f, 0.0006f, 0.0002f};
		public static float[] expGemValue = new float[3] { 100f, 300f, 500f }; 
		public static float AllexpValue = 0;
		public static float MaxGemvalue = 8000;
		public static float MaxGemvaluePertime = 1500;
		public float xpValue;
		public Vector3 desPos;

		Vector3 offsetPos = new Vector3(-32, 0, 18);

		/// <summary>
		/// Scratch list reused across AddMapExpGems calls and cleared at the start of each one.
		/// </summary>
		private static List<BattleCube> emptyAndUnSeizedCubes = new List<BattleCube>();

		//创建地图的随机经验珠
		public static void CreateMapExpGems()
		{
			int maxCubesCount = Constants.CUBES_PER_ROW * Constants.CUBES_PER_ROW;

			// Counts are truncated, so a 100 by 100 board would give 42, 6 and 2 gems.
			int maxCount0 = (int)(maxCubesCount * expGemMapProb[0]);
			int maxCount1 = (int)(maxCubesCount * expGemMapProb[1]);
			int maxCount2 = (int)(maxCubesCount * expGemMapProb[2]);

			int allcount = 0;
			while (allcount < (maxCount0 + maxCount1 + maxCount2))
			{
				//随机生成位置
				int index = BattleRandom.GetRandom().Next(0, maxCubesCount);
				BattleCube cube = CubesManager.Instance().CubesArray[index];

				// Occupied cubes are skipped and another random index is drawn. allcount advances
				// only on a placement, so drawing continues until every gem is placed.
				if (cube.m_seizedCh != null || cube.m_dropItem != null)
					continue;
				//随机生成种类
				DropItemXpGem gem = new DropItemXpGem();
				float val = 0;
				// Tiers are handed out lowest first: the first maxCount0 gems get value 100, the
				// next maxCount1 get 300, and the rest get 500.
				if (allcount < maxCount0)
				{
					val = expGemValue[0];
					gem.itemID = 10000100;
				}
				else if (allcount < maxCount1 + maxCount0)
				{
					val = expGemValue[1];
					gem.itemID = 10000300;
				}
				else
				{
					val = expGemValue[2];
					gem.itemID = 10000500;
				}
				allcount++;
				cube.m_dropItem = gem;
				gem.OnCreate(cube, cube, val);
			}
		}

		//查找地图上没有动态道具或占领块的格子生成经验珠
		public static void AddMapExpGems()
		{
			emptyAndUnSeizedCubes.Clear();
			float maxGem = MaxGemvaluePertime;
			//查找地图上没有动态道具或占领块的格子
			for (int row = 0; row < Constants.CUBES_PER_ROW; row++)
			{
				for (int col = 0; col < Constants.CUBES_PER_ROW; col++)
				{
					BattleCube cube = CubesManager.Instance().GetCube(col, row);
					if (cube != null)
					{
						if (cube.m_dropItem == null && cube.m_seizedCh == null)
						{
							emptyAndUnSeizedCubes.Add(cube);
						}
					}
				}
			}
			//根据最多数量计算每种经验珠最大数量
			float avginterval = maxGem / (expGemValue[0] * expGemMapProb[0] / expGemMapProb[2] + expGemValue[1] * expGemMapProb[1] / expGemMapProb[2] + expGemValue[2]);
			int maxCount2 = (int)(avginterval + 0.5f);
			int maxCount1 = (int)(avginterval * expGemMapProb[1] / expGemMapProb[2] + 0.5f);
			int maxCount0 = (int)(avginterval * expGemMapProb[0] / expGemMapProb[2] + 0.5f);
			//计算空闲点数
			int emptycubescount = emptyAndUnSeizedCubes.Count;
			//生成经验珠
			int curcount = 0;
			JALVAVEL.Logger.LogFormat("AddMapExpGems curframe={0}, cubesCount:{1}", GameBattle.currentFrame, emptycubescount);
			// Stops when the free cubes run out or the counts are filled, whichever comes first.
			// Unlike CreateMapExpGems, this places the highest tier first.
			while (emptycubescount > 0)
			{
				int index = BattleRandom.GetRandom().Next(0, emptycubescount);
				BattleCube cube = emptyAndUnSeizedCubes[index];
				DropItemXpGem gem = new DropItemXpGem();
				float val = 0;
				if (curcount < maxCount2)
				{
					val = expGemValue[2];
					gem.itemID = 10000500;
				}
				else if (curcount < maxCount1 + maxCount2)
				{
					val = expGemValue[1];
					gem.itemID = 10000300;
				}
				else if (curcount < maxCount1 + maxCount2 + maxCount0)
				{
					val = expGemValue[0];
					gem.itemID = 10000100;
				}
				else
				{
					//生成数量已满转出
					break;
				}
				curcount++;
				cube.m_dropItem = gem;
				gem.OnCreate(cube, cube, val);
				emptycubescount--;
				//和最后数据互换
				BattleCube tempcube = emptyAndUnSeizedCubes[emptycubescount];
				emptyAndUnSeizedCubes[emptycubescount] = cube;
				emptyAndUnSeizedCubes[index] = tempcube;
			}
		}

		public override void OnCreate (BattleCube startcube, BattleCube endcube, float value)
		{
			Transform parentTf = GameBattle.TempleteLvGem[0].transform.parent;
			for (int i = 0; i < parentTf.childCount; i++)
			{
				// Pooled gems are matched by a name that begins with the item ID, so each tier
				// reuses only its own model.
				if (parentTf.GetChild (i).name.StartsWith(itemID.ToString()) && !parentTf.GetChild (i).gameObject.activeSelf)
				{
					myTran = parentTf.GetChild (i);
					break;
				}
			}
			if (myTran == null)
			{
				switch (itemID)
				{
				case 10000100:
					myTran = GameObject.Instantiate(GameBattle.TempleteLvGem[0],parentTf).transform;
					break;
				case 10000300:
					myTran = GameObject.Instantiate(GameBattle.TempleteLvGem[1],parentTf).transform;
					break;
				case 10000500:
					myTran = GameObject.Instantiate(GameBattle.TempleteLvGem[2],parentTf).transform;
					break;
				}
				myTran.name = itemID.ToString();
			}
			rectAutoPick = true;
			// An ID with no template leaves myTran null, so that gem is logged and is never shown
			// or added to AllexpValue.
			if (myTran == null)
			{
				Debug.LogErrorFormat("DropItemXpGem OnCreate:id{0}",itemID);
				return;
			}
			myTran.localPosition = endcube.tran.localPosition;
			myTran.gameObject.SetActive (true);
			xpValue = value;
			// Running total of gem value on the map, which pickUpItem subtracts again.
			AllexpValue += xpValue;
			GameBattle.Instance.StartCoroutine (createAnimation (1.2f));
		}

		IEnumerator createAnimation(float time)
		{
			// Effect 1 plays for the given time, then effect 2 stays on while the gem sits on the
			// map.
			myTran.Find ("Effect_jinyanbaoshi_1").gameObject.SetActive (true);
			yield return new WaitForSeconds (time);
			myTran.Find ("Effect_jinyanbaoshi_1").gameObject.SetActive (false);
			myTran.Find ("Effect_jinyanbaoshi_2").gameObject.SetActive (true);
		}

		/// <summary>
		/// Moves linearly and snaps to the target once the elapsed time passes the duration.
		/// </summary>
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

		public override void pickUpItem (Character ch)
		{
			ExternalCharacter character = CharacterManager.singleton().GetCharacterByID(ch.roleId);
			character.XpValue += xpValue;
			AllexpValue -= xpValue;
			GameBattle.Instance.StartCoroutine (pickAnimation (1.2f));
		}

		IEnumerator pickAnimation(float time)
		{
			myTran.Find ("Effect_jinyanbaoshi_2").gameObject.SetActive (false);
			myTran.Find ("Effect_jinyanbaoshi_3").gameObject.SetActive (true);
			// Raises the gem to the Height4 level, y 2, over 0.3 s while the pickup effect plays,
			// and hides it after the wait.
			ChangeY (BattleCube.HeightType.Height4);
			yield return new WaitForSeconds (time);
			myTran.Find ("Effect_jinyanbaoshi_3").gameObject.SetActive (false);
			myTran.gameObject.SetActive (false);
		}

		public override void ChangeY (BattleCube.HeightType height)
		{
			
			Vector3 despos = new Vector3 (myTran.localPosition.x, GetYByCubeHeight(height), myTran.localPosition.z);
			GameBattle.Instance.StartCoroutine (MoveToDesPos (0.3f, despos));
		}

		/// <summary>
		/// Same height table as the coin: Height4 gives 2, Height3 gives 1, and anything else gives
		/// 0.1.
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
