using UnityEngine;

/// <summary> 存储盛装公告类容辅助类 </summary>
class BulletinContainer : MonoBehaviour
{
	/// <summary> 公告内容间隔 </summary>
	public float offsetY = 10;
	/// <summary> 公告上一条位置 </summary>
	public float lastY = 0;
}
