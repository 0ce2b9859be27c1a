/*
 * Fades a mesh's vertex-colour alpha between a dimmed and a transparent colour set, in a coroutine
 * timed on real time so Time.timeScale does not slow it. EnableDimm and DisableDimm both stop this
 * component's coroutines and start a fade from the mesh's current colours, so a reversal continues
 * from a partial fade. The renderer is hidden at start and whenever a fade ends with the first
 * target alpha at zero. On completion DimmerEnabled or DimmerDisabled fires, according to
 * isEnabled at that moment.
 */
using UnityEngine;
using System.Collections;
using System;

public class Dimmer : MonoBehaviour 
{
    public float animationTime;
    public Color[] colorsDimm;
    public Color[] colorsTransparent;
    public bool isEnabled;


    public event Action<Dimmer> DimmerEnabled;
    public event Action<Dimmer> DimmerDisabled;

    private bool  isAnimating;

    private Mesh mesh;

	// Use this for initialization
	void Awake () 
    {
        mesh = GetComponent<MeshFilter>().mesh;
        mesh.colors = colorsTransparent;
        GetComponent<Renderer>().enabled = false;
        isEnabled = false;
	}

    public void EnableDimm()
    {
        GetComponent<Renderer>().enabled = true;
        isEnabled = true;
        if (isAnimating)
            StopAllCoroutines();

        isAnimating = true;
        StartCoroutine(LerpAlpha(mesh.colors, colorsDimm));
    }

    public void DisableDimm()
    {
        isEnabled = false;
        if (isAnimating)
            StopAllCoroutines();

        isAnimating = true;
        StartCoroutine(LerpAlpha(mesh.colors, colorsTransparent));
    }

    IEnumerator LerpAlpha(Color[] colorsFrom, Color[] colorsTo)
    {
        GetComponent<Renderer>().enabled = true;
        var startTime = Time.realtimeSinceStartup;
        var elapsedTime = 0f;

        yield return new WaitForEndOfFrame();

        // Only alpha is lerped and RGB keeps colorsFrom. The loop runs over the mesh's vertex
        // count, so both colour arrays need at least that many entries. The first pass uses an
        // elapsed time of 0, so it shows colorsFrom unchanged.
        Color[] colors = colorsFrom.Clone() as Color[];

        do 
        {

            for (int i = 0; i < mesh.colors.Length; i++)
            {
                colors[i].a = Mathf.Lerp(colorsFrom[i].a, colorsTo[i].a, elapsedTime / animationTime);
            }

            mesh.colors = colors;

            elapsedTime = Time.realtimeSinceStartup - startTime;
            yield return 0;
        } while (elapsedTime < animationTime);

        mesh.colors = colorsTo;

        if (colorsTo[0].a == 0)
        {
            GetComponent<Renderer>().enabled = false;
        }

        if (isEnabled)
        {
            OnDimmerEnabled();
        }
        else
        {
            OnDimmerDisabled();
        }
    }

    void OnDimmerEnabled()
    {
        if (DimmerEnabled != null)
        {
            DimmerEnabled(this);
        }
    }

    void OnDimmerDisabled()
    {
        if (DimmerDisabled != null)
        {
            DimmerDisabled(this);
        }
    }

}
