using UnityEngine;
using System.Collections;

// Description:
// This code is for fading the alpha of self and all children renderers based on their distance to the camera.
//
// Initial Set Up:
// Do not add mesh's that are not assigned to be rendered by a camera.
// This code was designed around small detailed elements that need to fade in and out based on the users proximity to them.
//
// After Set Up:
// Please use distanceLimits and alphaLimits to create a gradient of visibility.
//
// Ex:
// The distance to the camera is clamped to distanceLimits and mapped onto alphaLimits
//
// After Play:
// There is no way to update the current alpha value of the mesh's based on color in the inspector.
//

/// <remarks>
/// Uses MinMaxRange attributes for the limits and fades in a coroutine. Uses _Color for 
/// compatible with Unlit transparent shader.
/// </remarks>
public class FadeOnCameraProximity : MonoBehaviour
{
    public Renderer[] ignoreRendererForColorChange;

    [MinMaxRange(0f, 1f)]
    public MinMaxRange alphaLimits;

    [MinMaxRange(0f, 100f)]
    public MinMaxRange distanceLimits;

    //Private Vars
    private Renderer[] rendererArray;
    private Color[] originalRendererColors;

    private Coroutine m_fadeRoutine;
    private bool m_hasInit;

    void OnEnable() {
        Init();

        // This guard keeps repeated enables from starting a second fading loop.
        if(m_fadeRoutine == null) {
            m_fadeRoutine = StartCoroutine(DoFading());
        }
    }

    void OnDisable() {
        if(m_fadeRoutine != null) {
            StopCoroutine(m_fadeRoutine);
        }

        // Cleared so that the next OnEnable starts a fresh loop.
        m_fadeRoutine = null;
    }

    //Resets all variables = good to do if you somehow change locations or the camera selection source
    public void Reset() {
        // Takes effect only on the next OnEnable, which then rebuilds the renderer list.
        m_hasInit = false;
    }

    IEnumerator DoFading() {
        while(true) {
            if(null != Camera.main) {
                //Gets distance between camera and self
                float distance = (Camera.main.transform.position - transform.position).magnitude;

                // clamp the distance
                distance = distanceLimits.GetClampedValue(distance);

                // The clamped distance is mapped onto alphaLimits. For example, with distance
                // 10..50 and alpha 0.2..1, a distance of 30 gives 0.5 and an alpha of 0.6.
                float percent = distanceLimits.GetPercentValue(distance);
                //Based off distance the alpha is calculated
                float alpha = alphaLimits.GetLerpValue(percent);

                Color color = Color.black;
                for(int i = 0; i < rendererArray.Length; i++) {
                    // Reading .material gives each renderer its own material instance, so shared
                    // materials on other objects are not faded.
                    color = rendererArray[i].material.color;
                    color.a = alpha;
                    rendererArray[i].material.color = color;
                }
            }

            // Runs for as long as the component is enabled. Frames with no main camera leave the
            // alpha unchanged.
            yield return new WaitForEndOfFrame();
        }
    }

    void Init() {
        //Ensure init only when enable, in case this is spawned in by some group spawn controller
        if(m_hasInit)
            return;
        m_hasInit = true;

        // By default this includes only active renderers. Children activated later are not faded
        // until Reset is called and the component is enabled again.
        rendererArray = GetComponentsInChildren<Renderer>();

        //Convert Arrays to Lists & Remove unwanted renderers
        System.Collections.Generic.List<Renderer> rendererList = new System.Collections.Generic.List<Renderer>(rendererArray);
        // ignoreRendererForColorChange must not be null, or Init throws.
        for(int i = 0; i < ignoreRendererForColorChange.Length; i++) {
            if(rendererList.Contains(ignoreRendererForColorChange[i]))
                rendererList.Remove(ignoreRendererForColorChange[i]);
        }

        // Convert lists to arrays
        rendererArray = rendererList.ToArray();
        // Entries line up by index with rendererArray. Materials without _Color are stored as
        // white.
        originalRendererColors = new Color[rendererArray.Length];

        // Save all original renderer colors
        for(int i = 0; i < rendererArray.Length; i++) {
            if(rendererArray[i].material.HasProperty("_Color"))
                originalRendererColors[i] = rendererArray[i].material.color;
            else
                originalRendererColors[i] = Color.white;
        }
    }
}
