/*
 * Gives a character's renderers private material copies so it can flash a rim colour, return to
 * its original look, or fade out on death. RenderController wraps each eligible renderer in a
 * CustomRenerer during Awake, and each wrapper remembers its materials' original shaders and
 * colours. Rim flashes are driven by a RimParameter timer that alternates two callbacks and is
 * advanced in Update; OnTwinkle and OnHurt replace any running timer. While a death fade counts
 * down, Update only lowers the dead alpha and skips the rim timers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomRenerer
{
    private Renderer _pRenderer;

    private Material[] _pMaterials;
    /// <summary>
    /// Shader and colour each material had before any rim or dead shader was applied, restored by
    /// OnNormalDisplay.
    /// </summary>
    private Shader[] _pOriginShaders;
    private Color[] _cOriginColors;

    public void Init(Renderer renderer)
    {
        if(renderer == null)
        {
            return;
        }
        _pRenderer = renderer;

        _pMaterials = new Material[_pRenderer.sharedMaterials.Length];
        _pOriginShaders = new Shader[_pRenderer.sharedMaterials.Length];
        _cOriginColors = new Color[_pRenderer.sharedMaterials.Length];

        for(int ii = 0; ii < renderer.sharedMaterials.Length; ii++ )
        {
            _pMaterials[ii] = renderer.sharedMaterials[ii];

            // check instance of shared materials
            if (!_pMaterials[ii].name.Contains("(Instance)")) {
                _pMaterials[ii] = new Material(renderer.materials[ii]);
            }

            _pOriginShaders[ii] = renderer.materials[ii].shader;

            // Rim shaders keep their tint in _RimColor; other materials keep _Color if they have
            // one, and otherwise the stored colour stays at its default of all zeros.
            if (_pOriginShaders[ii].name == "Custom/Rim") {
                _cOriginColors[ii] = _pMaterials[ii].GetColor("_RimColor");
            }
            else if (_pOriginShaders[ii].name == "Custom/RimLightAlpha") {
                _cOriginColors[ii] = _pMaterials[ii].GetColor("_RimColor");
            }
            else if (_pMaterials[ii].HasProperty("_Color")) {
                _cOriginColors[ii] = _pMaterials[ii].color;
            }
        }
        // The renderer now draws the arrays held here, so later changes to _pMaterials show
        // directly.
        renderer.sharedMaterials = _pMaterials;
    }

    public void SwitchMainTexture(Texture tex)
    {
        if (tex == null || _pMaterials == null)
        {
            return;
        }
        for (int ii = 0; ii < _pMaterials.Length; ii++)
        {
            if (_pMaterials[ii].HasProperty("_MainTex"))
            {
                _pMaterials[ii].SetTexture("_MainTex", tex);
            }
        }
    }

    public void OnNormalDisplay()
    {
        for (int ii = 0; ii < _pMaterials.Length; ++ii)
        {
            _pMaterials[ii].shader = _pOriginShaders[ii];
            if (_pOriginShaders[ii].name == "Custom/Rim") {
                _pMaterials[ii].SetColor("_RimColor", _cOriginColors[ii]);
            }
            else if (_pOriginShaders[ii].name == "Custom/RimLightAlpha") {
                _pMaterials[ii].SetColor("_RimColor", _cOriginColors[ii]);
            }
            else {
                _pMaterials[ii].color = _cOriginColors[ii];
            }
        }
    }

    public void OnRimDisplay(Color color, Shader rimShader)
    {
        for (int ii = 0; ii < _pMaterials.Length; ++ii)
        {
            // RimLightAlpha materials keep their own shader and only take the new colour; all
            // others switch to the shared rim shader.
            if (_pOriginShaders[ii].name != "Custom/RimLightAlpha") {
                _pMaterials[ii].shader = rimShader;
            }
			_pMaterials[ii].SetVector("_RimColor", color);
        }
    }

    public void OnDeadDisplay()
    {
        for (int ii = 0; ii < _pMaterials.Length; ii++)
        {
            if (_pOriginShaders[ii].name == "Custom/RimLightAlpha") {
                _pMaterials[ii].shader = Shader.Find("Custom/DeadRimAlpha");
            }
            else {
                _pMaterials[ii].shader = Shader.Find("Custom/DeadDisplay");
            }
            // Dead shaders start fully opaque; UpdateDeadDisplay then lowers _DeadAlpha.
            _pMaterials[ii].SetFloat("_DeadAlpha", 1.0f);
        }
    }

    public void UpdateDeadDisplay(float alpha)
    {
        for (int ii = 0; ii < _pMaterials.Length; ++ii)
        {
            _pMaterials[ii].SetFloat("_DeadAlpha", alpha);
        }
    }
}

public class RimParameter
{
    private float _fTotalTime;
    private float _fRimTime;
    private float _fNormalTime;
    private float _fCurrentTime;

    private bool _bIsRim;

    private Action _RimFunction;
    private Action _NormalFunction;

    /// <summary>
    /// True once the whole duration has run out; RenderController drops the timer then.
    /// </summary>
    public bool IsOver
    {
        get
        {
            return _fTotalTime <= 0;
        }
    }

    public void Init(float totalTime, float rimTime, float normalTime, Action rimFunction, Action normalFunction)
    {
        _fTotalTime = totalTime;
        _fRimTime = rimTime;
        _fNormalTime = normalTime;
        _fCurrentTime = rimTime;

        _RimFunction = rimFunction;
        _NormalFunction = normalFunction;

        _bIsRim = true;

        _RimFunction();
    }

    /// <summary>
    /// With totalTime 1, rimTime 0.2 and normalTime 0.3, the phases are rim to 0.2 s, normal to 0.5
    /// s, rim to 0.7 s, then normal to 1.0 s. Each phase timer is reset to the full length rather
    /// than carrying over the overshoot, so with frame-sized steps a phase ends on the first frame
    /// at or past its limit.
    /// </summary>
    public void Update(float deltTime)
    {
        _fTotalTime -= deltTime;
        // The phase timer starts at rimTime, so the first rim phase lasts rimTime.
        _fCurrentTime -= deltTime;
        // When the total runs out, the normal callback runs even in the middle of a rim phase.
        if (_fTotalTime <= 0)
        {
            _NormalFunction();
            return;
        }

        if (_fCurrentTime <= 0)
        {
            if (_bIsRim)
            {
                _NormalFunction();
                _fCurrentTime = _fNormalTime;
            }
            else
            {
                _RimFunction();
                _fCurrentTime = _fRimTime;
            }
            _bIsRim = !_bIsRim;
        }
    }
}

public class RenderController : MonoBehaviour
{
    private bool _bInit = false;

    /// <summary>
    /// Seconds left in the death fade; while above 0, Update only drives the fade.
    /// </summary>
    private float _fDeadCounter = 0;
    private float _fDeadDuration = 0.5f;

    private Shader _pRimShader;

    private List<CustomRenerer> _pCustomRenderers = new List<CustomRenerer>();
    private List<RimParameter> _pRimParameters = new List<RimParameter>();

    void Awake()
    {
        Init();
    }

	void Start () {
	}
	
	void Init()
    {
        List<Renderer> renderers = new List<Renderer>();
        
        // check character animation
        if (GetComponent<CharAnimation>()) {
            // CharAnimation characters use their skinned meshes, falling back to every renderer
            // when there are none.
            renderers.AddRange(GetComponentsInChildren<SkinnedMeshRenderer>());
            if(renderers.Count == 0)
                renderers.AddRange(GetComponentsInChildren<Renderer>());
        }
        else
            renderers.AddRange(GetComponentsInChildren<Renderer>());

        for (int ii = 0; ii < renderers.Count; ii++)
        {
		    // Particle and "Blob" renderers are left untouched; the index steps back after
		    // RemoveAt so the next element isn't skipped.
		    if (renderers[ii].GetComponent<ParticleSystem>() || renderers[ii].name == "Blob")
			{
			    renderers.RemoveAt(ii);
			    ii--;
			}
        }

        _pCustomRenderers.Clear();
        for (int ii = 0; ii < renderers.Count; ++ii)
        {
            CustomRenerer render = new CustomRenerer();
            render.Init(renderers[ii]);

            _pCustomRenderers.Add(render);
        }

        _pRimShader = Shader.Find("Custom/Rim");

        _bInit = true;
    }

    void Update () 
    {
	    if (_fDeadCounter > 0)
	    {
            _fDeadCounter -= Time.deltaTime;
            for (int ii = 0; ii < _pCustomRenderers.Count; ++ii)
            {
                // Alpha is the remaining fraction: duration 0.5 with 0.2 s left gives 0.4.
                _pCustomRenderers[ii].UpdateDeadDisplay(_fDeadCounter / _fDeadDuration);
            }
            return;
	    }

        // Finished timers are removed in place, stepping the index back after RemoveAt.
        for (int ii = 0; ii < _pRimParameters.Count; ++ii)
        {
            _pRimParameters[ii].Update(Time.deltaTime);
            if (_pRimParameters[ii].IsOver)
            {
                _pRimParameters.RemoveAt(ii);
                ii--;
            }
        }
    }

    /// <summary>
    /// Makes all renderers under sourceObj share one copied material per material name, skipping
    /// particle renderers. Reading renderer.materials instantiates per-renderer copies. The first
    /// copy seen for a name is cloned into the pool, and every renderer using that name is then
    /// pointed at the same clone through sharedMaterials.
    /// </summary>
    static public void CombineMaterials(GameObject sourceObj)
    {
        Dictionary<string, Material> material_pool = new Dictionary<string, Material>();
        List<Renderer> renderers = new List<Renderer>();
        renderers.AddRange(sourceObj.GetComponentsInChildren<Renderer>());
		for (int ii = 0; ii < renderers.Count; ii++)
		{
			if (renderers[ii].GetComponent<ParticleSystem>())
			{
				renderers.RemoveAt(ii);
				ii--;
			}
		}
        for (int i = 0; i < renderers.Count; i++)
        {
            List<Material> material = new List<Material>();
            for (int j = 0; j < renderers[i].materials.Length; j++)
            {
                if (!material_pool.ContainsKey(renderers[i].materials[j].name))
                {
                    Material newMaterial = new Material(renderers[i].materials[j]);
                    material_pool.Add(renderers[i].materials[j].name, newMaterial);
                }
                material.Add(material_pool[renderers[i].materials[j].name]);
            }
            renderers[i].sharedMaterials = material.ToArray();
        }

        material_pool.Clear();		
    }

    public void SwitchMainTexture(Texture tex)
    {
        for (int ii = 0; ii < _pCustomRenderers.Count; ++ii)
        {
            _pCustomRenderers[ii].SwitchMainTexture(tex);
        }
    }

    public void StopTwinkle() {
        _pRimParameters.Clear();
        OnNormalDisplay();
    }

    public void OnTwinkle(Color color, float speed, float time, float brightTime, float faintTime)
    {
        // Only one timer runs at a time; a new twinkle replaces the current one.
        _pRimParameters.Clear();
        RimParameter param = new RimParameter();
        speed = speed == 0 ? 1 : speed;
        param.Init(time, brightTime, faintTime,
            delegate () { OnRimDisplay(color); return; },
            delegate () { OnNormalDisplay(); return; });

        _pRimParameters.Add(param);
    }

    public void OnHurt(Color color)
    {
        // Hurt flashes are ignored during the death fade so they don't replace the dead shader.
        if (_fDeadCounter > 0)
        {
            return;
        }
        _pRimParameters.Clear();
        RimParameter param = new RimParameter();
        // A single 0.05 s flash.
        param.Init(0.05f, 0.05f, 0.0f,
            delegate () { OnRimDisplay(color); return; },
            delegate () { OnNormalDisplay(); return; });

        _pRimParameters.Add(param);
    }

    public void OnNormalDisplay()
    {
        for (int ii = 0; ii < _pCustomRenderers.Count; ++ii)
        {
            _pCustomRenderers[ii].OnNormalDisplay();
        }
    }

    public void OnRimDisplay(Color color)
    {
        for (int ii = 0; ii < _pCustomRenderers.Count; ++ii)
        {
            _pCustomRenderers[ii].OnRimDisplay(color, _pRimShader);
        }
    }

    public void OnDeadDisplay(float duration) {
        // Clearing the timers stops a twinkle from restoring the normal look over the dead shader.
        _pRimParameters.Clear();
        for (int ii = 0; ii < _pCustomRenderers.Count; ++ii)
        {
            _pCustomRenderers[ii].OnDeadDisplay();
        }
        // Counter and duration start equal, so the first fade ratio in Update is 1.
        _fDeadCounter = _fDeadDuration = duration;
    }
}
