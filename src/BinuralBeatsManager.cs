/*
 * Drives two audio sources, one per ear, at a shared volume. BeginGame fades both in from silence
 * to the slider's value over two seconds, and EndGame fades them out from the right ear's volume
 * and then stops them.
 */
using UnityEngine;
using UnityEngine.UI;

public class BinuralBeatsManager : MonoBehaviour
{

    [SerializeField] AudioSource rightEar;
    [SerializeField] AudioSource leftEar;
    [SerializeField] Slider binuralSlider;
    

    public void SetVolume(float vol)
    {
        // Cancelling the running fade keeps it from overwriting a volume that was set directly.
        LeanTween.cancel(gameObject);
        rightEar.volume = vol;
        leftEar.volume = vol;
    }

    internal void BeginGame()
    {
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, 0f, binuralSlider.value, 2f).setOnUpdate(UpdateVolume);
        rightEar.Play();
        leftEar.Play();
    }

    internal void EndGame()
    {
        LeanTween.cancel(gameObject);
        LeanTween.value(gameObject, rightEar.volume, 0f, 2f).setOnUpdate(UpdateVolume).setOnComplete(StopSounds);
    }

    void StopSounds()
    {
        rightEar.Stop();
        leftEar.Stop();
    }

    void UpdateVolume(float vol)
    {
        rightEar.volume = vol;
        leftEar.volume = vol;
    }
}
