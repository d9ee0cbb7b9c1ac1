/*
 * Keeps the camera at the target plus an offset that is scaled by the static zoom factor and
 * shifted by the guide offset. LateUpdate eases it toward that point each frame, and SyncTarget
 * jumps there at once. SacleCameraArea sets the zoom factor and the visible zone size together.
 */
using UnityEngine;

/// <summary>
/// 战斗相机跟随主角(加在 Battle 预制体的 "Main Camera" 上)
/// </summary>
public class CameraFollow : MonoBehaviour
{
	//基础可视范围(格子数), 超出范围的角色和地块不显示
	public const int BaseZoneSize = 30;
	public static int zonesize = BaseZoneSize;
	//视野放大比例(等级,加速技能), 0 为正常
	public static float m_areaScale = 0;

	public Transform target;
	//相机相对目标的位置
	public Vector3 offset = new Vector3(0, 24, -24);
	public float followSpeed = 8f;

	private Vector3 m_offsetTargetLocalPos = Vector3.zero;

	void Awake()
	{
		// These statics outlive the scene, so each new camera resets them.
		m_areaScale = 0;
		zonesize = BaseZoneSize;
	}

	Vector3 CurrentOffset
	{
		get { return offset * (1 + m_areaScale) + m_offsetTargetLocalPos; }
	}

	Vector3 ToWorld(Vector3 localpos)
	{
		if (target != null && target.parent != null)
		{
			return target.parent.TransformPoint(localpos);
		}
		return localpos;
	}

	//立即移到目标位置(角色坐标, 单位格子)
	public void SyncTarget(Vector3 localpos)
	{
		transform.position = ToWorld(localpos) + CurrentOffset;
	}

	//按比例拉远相机, 同时扩大可视范围
	public void SacleCameraArea(float scale)
	{
		m_areaScale = scale - 1;
		// For example, a scale of 1.5 gives m_areaScale 0.5 and zonesize CeilToInt(45) = 45.
		zonesize = Mathf.CeilToInt(BaseZoneSize * (1 + m_areaScale));
	}

	//相机看向目标前方的偏移(引导中移动镜头)
	public void SetOffsetTargetLoalPos(Vector3 pos)
	{
		m_offsetTargetLocalPos = pos;
	}

	void LateUpdate()
	{
		if (target == null)
		{
			return;
		}
		Vector3 despos = target.position + CurrentOffset;
		float t = Time.deltaTime * followSpeed;
		// The clamp keeps a long frame from lerping past the target.
		if (t > 1)
		{
			t = 1;
		}
		transform.position = Vector3.Lerp(transform.position, despos, t);
	}
}
