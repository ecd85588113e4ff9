/*
 * Plays a one-second intro effect on the volume's post-processing. Start first zeroes film grain
 * and lens distortion, then starts a coroutine that updates both every frame until the elapsed
 * time reaches one second. Both methods fetch the FilmGrain and LensDistortion overrides from the
 * same profile, so the profile must contain both.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

public class AnimationController : MonoBehaviour
{
    public Volume PostProcessingVolume;

    // Start is called before the first frame update
    void Start(){
        ResetEffects();
        StartCoroutine(UpdateEffects());
    }

    void ResetEffects(){
        PostProcessingVolume.profile.TryGet(out FilmGrain grain);
        PostProcessingVolume.profile.TryGet(out LensDistortion lDistortion);
        grain.intensity.SetValue(new MinFloatParameter(0, 0, true));
        lDistortion.intensity.SetValue(new MinFloatParameter(0, 0, true));
        lDistortion.scale.SetValue(new MinFloatParameter(1, 1, true));
    }
    IEnumerator UpdateEffects()
    {
        PostProcessingVolume.profile.TryGet(out FilmGrain grain);
        PostProcessingVolume.profile.TryGet(out LensDistortion lDistortion);
        float time = 0;
        while (time < 1){
            grain.intensity.SetValue(new MinFloatParameter(time*2, time*2, true));
            // For the first half second the size stays at 1, so there is no distortion. After that
            // it falls linearly: at time 0.75 the size is 0.5, which gives a distortion intensity
            // of -0.5 and a grain of 1.5.
            float lenseSize = Mathf.Min(2-2*time, 1);
            lDistortion.intensity.SetValue(new MinFloatParameter(lenseSize-1,lenseSize-1, true));
            lDistortion.scale.SetValue(new MinFloatParameter(lenseSize, lenseSize, true));
            time+=Time.deltaTime;
            yield return null;
        }
    }
    // Update is called once per frame
    void Update(){
    }
}
