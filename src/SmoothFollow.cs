using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Battle camera on the main camera. Every frame it places itself distance behind and height
/// above Target (plus targetOffset), keeping the heading it started with, and looks at the
/// target. On top of that it can glide to another target (FocusOn), zoom the field of view or
/// dolly in (Zoom) and shake (DoShake). SetUpLimitPos keeps the camera inside the area marked by
/// the scene's "Boundary" layer objects.
/// </summary>
public class SmoothFollow : MonoBehaviour
{
	public static SmoothFollow Instance { get; private set; }

	public Transform Target;
	public Vector3 targetOffset = Vector3.zero;
	public float distance = 3.0f;
	public float height = 1.5f;

	/// <summary>
	/// True while a Zoom is still moving.
	/// </summary>
	public bool isZooming = false;
	/// <summary>
	/// True while the camera glides to a new focus (FocusOn / FocusOnBoss).
	/// </summary>
	public bool _isCamMovement = false;
	/// <summary>
	/// True while a shake runs.
	/// </summary>
	public bool bShake = false;

	private const float Damping = 5.0f;

	private float _fYaw;
	private float _fBaseFov = -1f;
	private float _fDolly = 1f;
	private Vector3 _vShake = Vector3.zero;
	private bool _bLimit = false;
	private Vector3 _vLimitMin;
	private Vector3 _vLimitMax;
	private Coroutine _pFocus;
	private Coroutine _pZoom;
	private Coroutine _pShake;

	void Awake()
	{
		Instance = this;
		_fYaw = transform.eulerAngles.y;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void OnDisable()
	{
		_isCamMovement = false;
		isZooming = false;
		bShake = false;
		_vShake = Vector3.zero;
	}

	void LateUpdate()
	{
		if (Target == null || _isCamMovement)
		{
			return;
		}

		Vector3 wanted = _WantedPosition(Target);
		float t = Mathf.Clamp01(Time.deltaTime * Damping);
		transform.position = Vector3.Lerp(transform.position - _vShake, wanted, t) + _vShake;
		transform.LookAt(Target.position + targetOffset);
	}

	Vector3 _WantedPosition(Transform target)
	{
		Vector3 look = target.position + targetOffset;
		Vector3 back = Quaternion.Euler(0f, _fYaw, 0f) * Vector3.forward;
		Vector3 pos = look - back * (distance * _fDolly) + Vector3.up * (height * _fDolly);
		if (_bLimit)
		{
			pos.x = Mathf.Clamp(pos.x, _vLimitMin.x, _vLimitMax.x);
			pos.z = Mathf.Clamp(pos.z, _vLimitMin.z, _vLimitMax.z);
		}
		return pos;
	}

	/// <summary>
	/// Takes the area the camera may move in from the positions of the objects on the "Boundary"
	/// layer; without such objects the camera is not limited.
	/// </summary>
	public void SetUpLimitPos()
	{
		_bLimit = false;
		int layer = LayerMask.NameToLayer("Boundary");
		if (layer < 0)
		{
			return;
		}

		foreach (GameObject obj in FindObjectsOfType<GameObject>())
		{
			if (obj.layer != layer)
			{
				continue;
			}
			Vector3 p = obj.transform.position;
			if (!_bLimit)
			{
				_vLimitMin = _vLimitMax = p;
				_bLimit = true;
			}
			else
			{
				_vLimitMin = new Vector3(Mathf.Min(_vLimitMin.x, p.x), Mathf.Min(_vLimitMin.y, p.y), Mathf.Min(_vLimitMin.z, p.z));
				_vLimitMax = new Vector3(Mathf.Max(_vLimitMax.x, p.x), Mathf.Max(_vLimitMax.y, p.y), Mathf.Max(_vLimitMax.z, p.z));
			}
		}
	}

	/// <summary>
	/// Glides to target in fMoveTime seconds. With bBack the camera looks at it for fStayTime
	/// seconds and then glides back to the target it followed before; otherwise target becomes
	/// the followed one. onFinish runs when the camera is back under normal following.
	/// </summary>
	public void FocusOn(Transform target, bool bBack = false, Action onFinish = null, float fMoveTime = 0.5f, float fStayTime = 1.5f)
	{
		_StartFocus(target, bBack, onFinish, 0f, fMoveTime, fStayTime);
	}

	/// <summary>
	/// Jumps to target at once and follows it from now on.
	/// </summary>
	public void DirectFocusOn(Transform target)
	{
		if (_pFocus != null)
		{
			StopCoroutine(_pFocus);
			_pFocus = null;
		}
		_isCamMovement = false;
		Target = target;
		if (target != null)
		{
			transform.position = _WantedPosition(target);
			transform.LookAt(target.position + targetOffset);
		}
	}

	/// <summary>
	/// Boss entrance: waits fWaitTime, glides to the boss in fMoveTime, holds fStayTime, then
	/// returns when bBack is set. The boss's name is logged as its entrance.
	/// </summary>
	public void FocusOnBoss(Transform target, GameObject boss, bool bBack, Action onFinish, float fWaitTime, float fMoveTime, float fStayTime, string bossName, int monsterID)
	{
		if (!string.IsNullOrEmpty(bossName))
		{
			Debug.Log(string.Format("Boss {0} ({1}) appears", bossName, monsterID));
		}
		_StartFocus(target, bBack, onFinish, Mathf.Max(0f, fWaitTime), fMoveTime, fStayTime);
	}

	void _StartFocus(Transform target, bool bBack, Action onFinish, float fWait, float fMoveTime, float fStayTime)
	{
		if (target == null)
		{
			return;
		}
		if (_pFocus != null)
		{
			StopCoroutine(_pFocus);
		}
		_pFocus = StartCoroutine(_Focus(target, bBack, onFinish, fWait, fMoveTime, fStayTime));
	}

	IEnumerator _Focus(Transform target, bool bBack, Action onFinish, float fWait, float fMoveTime, float fStayTime)
	{
		Transform orgTarget = Target;
		if (fWait > 0f)
		{
			yield return new WaitForSeconds(fWait);
		}

		_isCamMovement = true;
		yield return StartCoroutine(_Glide(target, fMoveTime));

		if (bBack && orgTarget != null)
		{
			if (fStayTime > 0f)
			{
				yield return new WaitForSeconds(fStayTime);
			}
			yield return StartCoroutine(_Glide(orgTarget, fMoveTime));
			Target = orgTarget;
		}
		else
		{
			Target = target;
		}

		_isCamMovement = false;
		_pFocus = null;
		if (onFinish != null)
		{
			onFinish();
		}
	}

	IEnumerator _Glide(Transform target, float fTime)
	{
		Vector3 from = transform.position;
		float elapsed = 0f;
		while (target != null && elapsed < fTime)
		{
			elapsed += Time.deltaTime;
			float t = Mathf.SmoothStep(0f, 1f, elapsed / fTime);
			transform.position = Vector3.Lerp(from, _WantedPosition(target), t) + _vShake;
			transform.LookAt(target.position + targetOffset);
			yield return null;
		}
		if (target != null)
		{
			transform.position = _WantedPosition(target) + _vShake;
			transform.LookAt(target.position + targetOffset);
		}
	}

	/// <summary>
	/// Scales the view over duration seconds: scale 0.5 shows half as much. With dolly the camera
	/// moves closer instead of narrowing the field of view. Zoom(1, ...) goes back.
	/// </summary>
	public void Zoom(float scale, float duration, bool dolly)
	{
		if (_pZoom != null)
		{
			StopCoroutine(_pZoom);
		}
		_pZoom = StartCoroutine(_Zoom(Mathf.Max(0.05f, scale), duration, dolly));
	}

	IEnumerator _Zoom(float scale, float duration, bool dolly)
	{
		Camera cam = camera;
		if (cam != null && _fBaseFov < 0f)
		{
			_fBaseFov = cam.fieldOfView;
		}

		isZooming = true;
		float fromFov = cam != null ? cam.fieldOfView : 0f;
		float toFov = (dolly || cam == null) ? (cam != null ? _fBaseFov : 0f) : _fBaseFov * scale;
		float fromDolly = _fDolly;
		float toDolly = dolly ? scale : 1f;
		float elapsed = 0f;
		while (elapsed < duration)
		{
			elapsed += Time.unscaledDeltaTime;
			float t = Mathf.Clamp01(elapsed / duration);
			if (cam != null)
			{
				cam.fieldOfView = Mathf.Lerp(fromFov, toFov, t);
			}
			_fDolly = Mathf.Lerp(fromDolly, toDolly, t);
			yield return null;
		}
		if (cam != null)
		{
			cam.fieldOfView = toFov;
		}
		_fDolly = toDolly;
		isZooming = false;
		_pZoom = null;
	}

	/// <summary>
	/// A short light shake (traps, heavy hits).
	/// </summary>
	public void DoShake()
	{
		DoShake(8, 0f, 0.04f, 0.3f, 0.02f, 0.002f);
	}

	/// <summary>
	/// Shakes iTimes times, starting after fDelay: every fInterval seconds the camera is pushed
	/// fAmplitude in a random direction, the amplitude losing fDecay on each push; the whole shake
	/// ends after fDuration seconds at most.
	/// </summary>
	public void DoShake(int iTimes, float fDelay, float fInterval, float fDuration, float fAmplitude, float fDecay)
	{
		if (_pShake != null)
		{
			StopCoroutine(_pShake);
			_vShake = Vector3.zero;
		}
		_pShake = StartCoroutine(_Shake(iTimes, fDelay, fInterval, fDuration, fAmplitude, fDecay));
	}

	IEnumerator _Shake(int iTimes, float fDelay, float fInterval, float fDuration, float fAmplitude, float fDecay)
	{
		if (fDelay > 0f)
		{
			yield return new WaitForSeconds(fDelay);
		}

		bShake = true;
		float elapsed = 0f;
		float step = 0f;
		float amplitude = fAmplitude;
		int count = 0;
		while (count < iTimes && amplitude > 0f && (fDuration <= 0f || elapsed < fDuration))
		{
			elapsed += Time.deltaTime;
			step += Time.deltaTime;
			if (step >= fInterval)
			{
				step = 0f;
				Vector3 offset = UnityEngine.Random.insideUnitSphere * amplitude;
				transform.position += offset - _vShake;
				_vShake = offset;
				amplitude -= fDecay;
				++count;
			}
			yield return null;
		}

		transform.position -= _vShake;
		_vShake = Vector3.zero;
		bShake = false;
		_pShake = null;
	}

	/// <summary>
	/// The battle is over: everything stops and the camera is left to the win scene.
	/// </summary>
	public void OnFightingFinish()
	{
		StopAllCoroutines();
		transform.position -= _vShake;
		_vShake = Vector3.zero;
		_pFocus = _pZoom = _pShake = null;
		_isCamMovement = isZooming = bShake = false;
		enabled = false;
	}

	/// <summary>
	/// Hides the whole battle HUD (everything under the HUD camera).
	/// </summary>
	public void OnHideAllHUD()
	{
		GameObject hud = GameObject.Find("HUDCamera");
		if (hud == null)
		{
			return;
		}
		for (int i = 0; i < hud.transform.childCount; ++i)
		{
			hud.transform.GetChild(i).gameObject.SetActive(false);
		}
	}
}
